using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The welcome card of a course just joined: the course is read from the server once the page
    /// shows with its course id.
    /// </summary>
    public class CourseWelcomePassPageViewModel : BasePageViewModel
    {
        private readonly ICoursesApi coursesApi;

        [Reactive] public string CurrentCourseId { get; set; }

        [Reactive] public double CourseFrameHeight { get; set; }

        [Reactive] public CourseItemViewModel Course { get; set; }

        /// <summary>
        /// The banner's text: a course open to all lets the user in, another takes a request.
        /// </summary>
        [Reactive] public string PassText { get; set; }

        public CourseWelcomePassPageViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            this.WhenAnyValue(vm => vm.CurrentCourseId)
                .CombineLatest(IsAppearingObservable, (id, appearing) => appearing ? id : null)
                .Where(id => !string.IsNullOrEmpty(id))
                .DistinctUntilChanged()
                .ObserveOn(RxApp.MainThreadScheduler)
                .Subscribe(async id => await LoadCourse(id))
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task LoadCourse(string id)
        {
            IsBusy = true;
            try
            {
                var response = await RequestApi<Course>(() => coursesApi.View(id));
                if (response.IsSuccess)
                {
                    Course = new CourseItemViewModel(response.Result);
                    PassText = (Course.IsRequest ? "CourseWelcome_RequestSent" : "CourseWelcome_Joined").TryTranslate();
                }
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
