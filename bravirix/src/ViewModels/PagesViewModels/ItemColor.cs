using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// One colour of a design, as "#RRGGBB".
    /// </summary>
    public class ItemColor : ReactiveObject
    {
        [Reactive] public string ColorCode { get; set; }
    }
}
