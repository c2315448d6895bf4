// Stand-in for the Plugin.Badge package: only the members this app calls.
using System;

namespace Plugin.Badge
{
    public static class CrossBadge
    {
        public static Badge Current { get; } = new Badge();
    }

    /// <summary>
    /// The number on the app icon; the host reads Count and hears CountChanged.
    /// </summary>
    public class Badge
    {
        private int count;

        /// <summary>
        /// Raised when the app sets a different number (on the thread that set it).
        /// </summary>
        public event EventHandler CountChanged;

        public int Count
        {
            get { return count; }
        }

        public void SetBadge(int badgeNumber)
        {
            Set(badgeNumber < 0 ? 0 : badgeNumber);
        }

        public void ClearBadge()
        {
            Set(0);
        }

        private void Set(int value)
        {
            if (value == count)
            {
                return;
            }

            count = value;
            CountChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
