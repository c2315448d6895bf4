using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels
{
    /// <summary>
    /// The name of a section or lesson asked on the course structure page; CloseCommand carries
    /// the name on Save and false on Cancel.
    /// </summary>
    public class CourseStructurePopupViewModel : BasePopupViewModel
    {
        [Reactive] public string Title { get; set; }

        [Reactive] public string Name { get; set; }
    }
}
