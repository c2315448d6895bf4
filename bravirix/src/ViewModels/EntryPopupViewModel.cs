using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels
{
    /// <summary>
    /// A popup asking for one line of text; CloseCommand carries the text on Ok and null on
    /// Cancel.
    /// </summary>
    public class EntryPopupViewModel : BasePopupViewModel
    {
        [Reactive] public string Title { get; set; }

        [Reactive] public string Value { get; set; }

        [Reactive] public string Ok { get; set; }

        [Reactive] public string Cancel { get; set; }
    }
}
