// Stand-in for the AndroidSwipeLayout binding (com.daimajia.swipe): the swipe layout of a row,
// whose bottom view (the deleter) shows when the row is swiped.
using Android.Content;
using Android.Runtime;
using Android.Widget;

namespace AndroidSwipeLayout
{
    [Register("com/daimajia/swipe/SwipeLayout")]
    public class SwipeLayout : FrameLayout
    {
        private bool open;

        public SwipeLayout(Context context) : base(context)
        {
        }

        public enum Status
        {
            Middle,
            Open,
            Close
        }

        public Status GetOpenStatus()
        {
            return open ? Status.Open : Status.Close;
        }

        public void Open()
        {
            open = true;
        }

        public void Close()
        {
            open = false;
        }
    }
}
