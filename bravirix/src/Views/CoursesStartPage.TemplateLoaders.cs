using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;

namespace bravirix.Views
{
    public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
    {
        private CoursesStartPage @this;

        private LightGrid MainGrid;

        private RefreshView CourseCollection;

        private CollectionView CoursesCollection;

        private SuccessFrame successFrame;

        /// <summary>
        /// Loader of the "Course" template: one course card.
        /// </summary>
        private sealed class ci
        {
            internal object[] parentValues;

            internal CoursesStartPage root;

            public object LoadDataTemplate()
            {
                return root.CreateCourseView();
            }
        }

        /// <summary>
        /// Loader of the "GroupHeader" template: the "recommended" header.
        /// </summary>
        private sealed class cj
        {
            internal object[] parentValues;

            internal CoursesStartPage root;

            public object LoadDataTemplate()
            {
                return root.CreateRecommendedHeader();
            }
        }

        /// <summary>
        /// Loader of the "GroupHeaderEmpty" template: the header of a group without a title.
        /// </summary>
        private sealed class ck
        {
            internal object[] parentValues;

            internal CoursesStartPage root;

            public object LoadDataTemplate()
            {
                return new LightGrid { HeightRequest = 0 };
            }
        }
    }
}
