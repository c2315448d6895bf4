using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The notification row's template for the platform the app runs on.
    /// </summary>
    public class NotificationDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate Android { get; set; }

        public DataTemplate iOS { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            return Device.RuntimePlatform == Device.iOS ? iOS : Android;
        }
    }
}
