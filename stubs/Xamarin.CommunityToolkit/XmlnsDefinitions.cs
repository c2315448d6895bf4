// Stand-in for the Xamarin.CommunityToolkit package: only the members this app calls.
using Xamarin.Forms;

// The namespaces whose types the app's XAML names through xmlns:xct="http://xamarin.com/schemas/2020/toolkit".
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Extensions")]
[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.Effects")]
