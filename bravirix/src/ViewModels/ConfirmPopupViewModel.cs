using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels
{
    /// <summary>
    /// The texts of the confirm popup; CloseCommand carries the button pressed (true for Ok).
    /// </summary>
    public class ConfirmPopupViewModel : BasePopupViewModel
    {
        [Reactive] public string Title { get; set; }

        [Reactive] public string Body { get; set; }

        [Reactive] public string Ok { get; set; }

        [Reactive] public string Cancel { get; set; }
    }
}
