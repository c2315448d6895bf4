// Stand-in for the Microcharts package: only the members this app calls.
using System.Collections.Generic;
using System.Linq;
using SkiaSharp;

namespace Microcharts
{
    /// <summary>
    /// The data of a chart. The app only builds charts (no chart view shows them), so nothing is
    /// drawn; the entries and settings are kept.
    /// </summary>
    public abstract class Chart
    {
        private IEnumerable<ChartEntry> entries = Enumerable.Empty<ChartEntry>();

        public IEnumerable<ChartEntry> Entries
        {
            get { return entries; }
            set { entries = value ?? Enumerable.Empty<ChartEntry>(); }
        }

        public SKColor BackgroundColor { get; set; }

        public float Margin { get; set; }
    }
}
