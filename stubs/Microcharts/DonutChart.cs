// Stand-in for the Microcharts package: only the members this app calls.
namespace Microcharts
{
    /// <summary>
    /// Entries as slices of a ring; HoleRadius is the hole's share of the radius (0 to 1).
    /// </summary>
    public class DonutChart : Chart
    {
        public float HoleRadius { get; set; }
    }
}
