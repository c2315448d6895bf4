// Stand-in for the Xamarin.CommunityToolkit package: only the members this app calls.
namespace Xamarin.CommunityToolkit.Behaviors
{
    /// <summary>
    /// The app only names this namespace in using directives (ConfirmPopup, WarningFrame) and calls
    /// none of its types; this internal type makes the namespace exist.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
