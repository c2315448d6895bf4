/*
 * Lists the automated mailings of one course and decides whether the user may control the course.
 * Load first fetches the course, setting CanControl from the user's role, then replaces
 * MailingsCollection with the server's list. It runs when the page appears and on refresh. The
 * creation command opens the settings page and hands it the course id. Each row's popup receives
 * this same collection instance and the access flag. IsEmptyView follows the collection count
 * through CollectionChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Enums;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Models.RestResponse.Notifications;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Mailing;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The automated mailings of a course: the list, a new one, and each one's actions popup.
    /// </summary>
    public class MailingViewModel : BasePageViewModel
    {
        private readonly INotificationApi notificationApi;

        private readonly ICoursesApi coursesApi;

        /// <summary>
        /// Starts as an empty Course, so ControlCourseCommand has a Title and Role to read even
        /// when no course has loaded.
        /// </summary>
        private Course course = new Course();

        [Reactive] public string CourseId { get; set; }

        [Reactive] public bool CanControl { get; set; }

        [Reactive] public bool IsEmptyView { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        public ObservableCollection<MailingObjectItemViewModel> MailingsCollection { get; } = new ObservableCollection<MailingObjectItemViewModel>();

        public ReactiveCommand<Unit, Unit> NavigateToCourseNavigationPageCommand { get; }

        public ReactiveCommand<Unit, Unit> ControlCourseCommand { get; }

        public ReactiveCommand<Unit, Unit> CreateMailingCommand { get; }

        public ReactiveCommand<MailingObjectItemViewModel, Unit> ContextMenuCommand { get; }

        public MailingViewModel()
        {
            notificationApi = Locator.Current.GetService<INotificationApi>();
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // The bool argument is ignored. IsBusy is set inside Load rather than bound to
            // IsExecuting.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                await Load();
                IsRefreshing = false;
            });
            NavigateToCourseNavigationPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Interactions.Navigate.Handle($"{Routes.COURSE_DETAILS_PAGE}?course_id={CourseId}");
            });
            // Enabled only while CanControl is true, which Load sets from the role.
            ControlCourseCommand = ReactiveCommand.CreateFromTask(() => CourseDetailsPageViewModel.ControlCourse(CourseId, course.Title, course.Role), this.WhenAnyValue(vm => vm.CanControl));
            CreateMailingCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                // The navigation result is expected to be the settings view model. If it is
                // anything else, no CourseId is set.
                var settings = await Interactions.Navigate.Handle(Routes.SETTING_MAILING_PAGE) as MailingSettingsPageViewModel;
                if (settings != null)
                {
                    settings.CourseId = CourseId;
                }
            });
            ContextMenuCommand = ReactiveCommand.CreateFromTask<MailingObjectItemViewModel>(async item =>
            {
                await Interactions.Popup<MailingPopupViewModel>.Interaction.Handle(popup =>
                {
                    popup.CourseId = CourseId;
                    popup.CurrentMailing = item;
                    // The popup gets the same collection instance, so changes it makes show in
                    // this list.
                    popup.MailingsCollection = MailingsCollection;
                    popup.HasFullAccess = CanControl;
                });
            });

            // Reloaded each time the page appears, so a mailing made or edited on the settings
            // page shows.
            LoadOnAppearing(this.WhenAnyValue(vm => vm.CourseId), Load);

            // Recomputed on every add, remove or clear. During a reload, Clear sets it to true
            // until the first item is added.
            MailingsCollection.CollectionChanged += (sender, args) => IsEmptyView = MailingsCollection.Count == 0;

            SetupErrors();
        }

        private async Task Load()
        {
            IsBusy = true;
            // The course gives the user's role in it, which opens the course control menu.
            var courseResponse = await RequestApi<Course>(() => coursesApi.View(CourseId));
            // On failure, the previous course and CanControl are kept and the mailing list is
            // still requested.
            if (courseResponse.IsSuccess)
            {
                course = courseResponse.Result ?? new Course();
                // Owner, Admin and Partner may control the course; any other role value clears
                // CanControl.
                CanControl = course.Role == (int)UserInCourseRole.Owner || course.Role == (int)UserInCourseRole.Admin || course.Role == (int)UserInCourseRole.Partner;
            }

            var response = await RequestApi<List<MailingObject>>(() => notificationApi.MailingList(CourseId));
            // The busy state ends after the list request, whether or not it succeeded.
            IsBusy = false;
            if (!response.IsSuccess)
            {
                return;
            }

            // The list is cleared only after a successful response, so a failure keeps the current
            // one.
            MailingsCollection.Clear();
            foreach (var mailing in response.Result ?? new List<MailingObject>())
            {
                MailingsCollection.Add(new MailingObjectItemViewModel(mailing));
            }
        }
    }
}
