using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The billing's payment page in a web view; going back reloads the page beneath, which asks
    /// the server whether it is paid now.
    /// </summary>
    public class WebViewForPayment : BaseContentPage<WebViewForPaymentPageViewModel>
    {
        public WebViewForPayment()
        {
            var back = new Label { Text = "Common_BACK".TryTranslate(), AutomationId = "back", Margin = new Thickness(20, 10) };
            back.GestureRecognizers.Add(new TapGestureRecognizer { Command = ViewModel.BackCommand });

            var webView = new WebView { AutomationId = "payment", VerticalOptions = LayoutOptions.FillAndExpand };
            webView.SetBinding(WebView.SourceProperty, nameof(WebViewForPaymentPageViewModel.Source));

            Content = new StackLayout { Spacing = 0, Children = { back, webView } };
        }
    }
}
