using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels
{
    /// <summary>
    /// A lesson image shown over the whole screen; a tap closes it.
    /// </summary>
    public class ImageZoomPopupViewModel : BasePopupViewModel
    {
        [Reactive] public string Image { get; set; }
    }
}
