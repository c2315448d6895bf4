/*
 * Shows a teacher's courses: Shell navigation fills the three write-only properties from the
 * teacher_id, teacher_name and teacher_photo query values, URL-decodes each and hands it to the
 * view model, and each page resize sets the course card height there.
 */
using bravirix.ViewModels.PagesViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty(nameof(TeacherId), "teacher_id")]
    [QueryProperty(nameof(TeacherName), "teacher_name")]
    [QueryProperty(nameof(TeacherPhoto), "teacher_photo")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TeacherCoursesPage : BaseContentPage<TeacherCoursesPageViewModel>
    {
        public TeacherCoursesPage()
        {
            InitializeComponent();
        }

        public string TeacherId
        {
            // Unescaping turns encoded sequences such as %20 back into a space before the view
            // model sees the value.
            set => ViewModel.TeacherId = Uri.UnescapeDataString(value);
        }

        public string TeacherName
        {
            set => ViewModel.TeacherName = Uri.UnescapeDataString(value);
        }

        public string TeacherPhoto
        {
            set => ViewModel.TeacherPhoto = Uri.UnescapeDataString(value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // The cards keep the start page's cover ratio across the list's width.
            if (width > 0 && height > 0)
            {
                // For example, a width of 400 leaves 350, and a ratio of 1.75 would then give a
                // height of 200.
                ViewModel.CourseFrameHeight = (width - 50) / CreateCoursePageViewModel.CoverRatio;
            }
        }
    }
}
