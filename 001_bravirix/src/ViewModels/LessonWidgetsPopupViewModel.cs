using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels
{
    /// <summary>
    /// A new widget of a lesson as the teacher writes it; CloseCommand carries the text on Save
    /// and false on Cancel.
    /// </summary>
    public class LessonWidgetsPopupViewModel : BasePopupViewModel
    {
        [Reactive] public string Text { get; set; }
    }
}
