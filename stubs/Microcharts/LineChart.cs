// Stand-in for the Microcharts package: only the members this app calls.
namespace Microcharts
{
    public enum PointMode
    {
        None,
        Circle,
        Square
    }

    /// <summary>
    /// Entries joined by a line, optionally with a filled area under it (LineAreaAlpha).
    /// </summary>
    public class LineChart : Chart
    {
        public PointMode PointMode { get; set; }

        public float LineSize { get; set; }

        public byte LineAreaAlpha { get; set; }
    }
}
