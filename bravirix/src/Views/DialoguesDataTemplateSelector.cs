using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The dialog row's template for the platform the app runs on.
    /// </summary>
    public class DialoguesDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate iosDevice { get; set; }

        public DataTemplate androidDevice { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return Device.RuntimePlatform == Device.iOS ? iosDevice : androidDevice;
        }
    }
}
