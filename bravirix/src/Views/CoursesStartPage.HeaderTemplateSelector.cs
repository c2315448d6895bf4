/*
 * Chooses list templates for course groups: a CoursesGroup item gets one of two header templates
 * depending on its Visible flag, and the page exposes the selector through a settable property.
 */
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
    {
        public CourseTemplate TemplateSelector { get; set; }

    }

    public class CourseTemplate : DataTemplateSelector
    {
        public DataTemplate GroupeHeaderType { get; set; }

        public DataTemplate CourseCellType { get; set; }

        public DataTemplate GroupeHeaderEmptyType { get; set; }


        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            var group = item as CoursesGroup;
            if (group != null)
            {
                // A group whose Visible is false gets the empty header; any other value picks the
                // normal header.
                return group.Visible == false ? GroupeHeaderEmptyType : GroupeHeaderType;
            }
            // Items that are not a CoursesGroup, including null, get null.
            return null;
        }
    }
}
