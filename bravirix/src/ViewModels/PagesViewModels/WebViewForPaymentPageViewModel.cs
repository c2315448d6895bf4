using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The billing's payment page, shown in a web view; the course or lesson is paid only when
    /// the server says so afterwards.
    /// </summary>
    public class WebViewForPaymentPageViewModel : BasePageViewModel
    {
        [Reactive] public string Source { get; set; }

        [Reactive] public string LessonId { get; set; }
    }
}
