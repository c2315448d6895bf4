// Stand-in for the Plugin.Badge package: only the members this app calls.
namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static Badge Current { get; } = new Badge();
    }

    /// <summary>
    /// The number on the app icon; the host reads Count.
    /// </summary>
    public class Badge
    {
        private int count;

        public int Count
        {
            get { return count; }
        }

        public void SetBadge(int badgeNumber)
        {
            count = badgeNumber < 0 ? 0 : badgeNumber;
        }

        public void ClearBadge()
        {
            count = 0;
        }
    }
}
