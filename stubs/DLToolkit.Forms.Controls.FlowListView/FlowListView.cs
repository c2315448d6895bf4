// Stand-in for the DLToolkit.Forms.Controls.FlowListView package: only the members this app calls.
using Xamarin.Forms;

namespace DLToolkit.Forms.Controls
{
    /// <summary>
    /// A ListView; the app only calls Init at start-up, which marks the control ready for use.
    /// </summary>
    public class FlowListView : ListView
    {
        public static bool IsInitialized { get; private set; }

        public static void Init()
        {
            IsInitialized = true;
        }
    }
}
