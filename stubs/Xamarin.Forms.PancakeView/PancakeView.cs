// Stand-in for the Xamarin.Forms.PancakeView package: only the members this app calls.
namespace Xamarin.Forms.PancakeView
{
    /// <summary>
    /// A ContentView with rounded corners, each corner its own radius ("20,20,0,20" in XAML).
    /// No renderer runs here, so the radius is only kept.
    /// </summary>
    public class PancakeView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty =
            BindableProperty.Create(nameof(CornerRadius), typeof(CornerRadius), typeof(PancakeView), default(CornerRadius));

        public CornerRadius CornerRadius
        {
            get { return (CornerRadius)GetValue(CornerRadiusProperty); }
            set { SetValue(CornerRadiusProperty, value); }
        }
    }
}
