using System.Collections.Generic;
using System.Collections.ObjectModel;
using bravirix.ViewModels.ItemsViewModels.Courses;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// One group of the course start list; a group that is not Visible gets the empty header.
    /// </summary>
    public class CoursesGroup : ObservableCollection<CourseItemViewModel>
    {
        public CoursesGroup(IEnumerable<CourseItemViewModel> items) : base(items)
        {
        }

        public bool Visible { get; set; }
    }
}
