// Stand-in for the Microcharts package: only the members this app calls.
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// One value of a chart and the colour it is drawn in.
    /// </summary>
    public class ChartEntry
    {
        public ChartEntry(float value)
        {
            Value = value;
        }

        public float Value { get; }

        public SKColor Color { get; set; }
    }
}
