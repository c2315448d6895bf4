using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse.Notifications;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Notifications;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The notifications tab: the user's notifications a page at a time, opening what each is
    /// about, and deleting them.
    /// </summary>
    public class NotificationsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Notifications asked for at a time.
        /// </summary>
        public const int PageSize = 20;

        /// <summary>
        /// Rows left before the end of the list that start loading the next page.
        /// </summary>
        private const int Threshold = 5;

        private readonly INotificationApi notificationApi;

        public ObservableCollection<NotificationItemViewModel> NotificationsCollection { get; } = new ObservableCollection<NotificationItemViewModel>();

        /// <summary>
        /// -1 once the server has no more notifications, so scrolling loads nothing more.
        /// </summary>
        [Reactive] public int NotificationsItemsTreshold { get; set; } = -1;

        [Reactive] public bool IsEmptyView { get; set; }

        [Reactive] public bool IsView { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        public ReactiveCommand<Unit, Unit> LoadNextNotificationsListCommand { get; }

        public ReactiveCommand<NotificationItemViewModel, Unit> NavigateFromNotificationCommand { get; }

        public ReactiveCommand<NotificationItemViewModel, Unit> ShowDeleterCommand { get; }

        public ReactiveCommand<NotificationItemViewModel, Unit> HideDeleterCommand { get; }

        public ReactiveCommand<NotificationItemViewModel, Unit> DeleteNotificationCommand { get; }

        public NotificationsPageViewModel()
        {
            notificationApi = Locator.Current.GetService<INotificationApi>();

            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                await Reload();
                IsRefreshing = false;
            });
            LoadNextNotificationsListCommand = ReactiveCommand.CreateFromTask(LoadNext);
            NavigateFromNotificationCommand = ReactiveCommand.CreateFromTask<NotificationItemViewModel>(NavigateFromNotification);
            ShowDeleterCommand = ReactiveCommand.Create<NotificationItemViewModel>(item => item.HasDeleter = true);
            HideDeleterCommand = ReactiveCommand.Create<NotificationItemViewModel>(item => item.HasDeleter = false);
            DeleteNotificationCommand = ReactiveCommand.CreateFromTask<NotificationItemViewModel>(DeleteNotification);

            // Reloaded each time the tab appears, so new notifications show.
            IsAppearingObservable
                .Where(appearing => appearing)
                .SelectMany(_ => Observable.FromAsync(Reload))
                .Subscribe()
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task Reload()
        {
            var page = await LoadPage(0);
            if (page == null)
            {
                return;
            }

            NotificationsCollection.Clear();
            Append(page);
        }

        private async Task LoadNext()
        {
            if (NotificationsItemsTreshold < 0 || IsBusy)
            {
                return;
            }

            var page = await LoadPage(NotificationsCollection.Count);
            if (page != null)
            {
                Append(page);
            }
        }

        /// <summary>
        /// The notifications from offset on, or null when the call failed.
        /// </summary>
        private async Task<List<NotificationIQ>> LoadPage(int offset)
        {
            IsBusy = true;
            var response = await RequestApi<List<NotificationIQ>>(() => notificationApi.ListOfNotifications(PageSize.ToString(), offset.ToString()));
            IsBusy = false;
            return response.IsSuccess ? response.Result ?? new List<NotificationIQ>() : null;
        }

        private void Append(List<NotificationIQ> page)
        {
            foreach (var notification in page)
            {
                NotificationsCollection.Add(new NotificationItemViewModel(notification));
            }

            // A short page is the last one.
            NotificationsItemsTreshold = page.Count < PageSize ? -1 : Threshold;
            UpdateViewState();
        }

        private void UpdateViewState()
        {
            IsView = NotificationsCollection.Count > 0;
            IsEmptyView = !IsView;
        }

        /// <summary>
        /// A purchase opens the course's finances, a new student the course's people, a mailing
        /// the messenger.
        /// </summary>
        private async Task NavigateFromNotification(NotificationItemViewModel item)
        {
            string route = null;
            if (item.IsBuyCourse || item.IsBuyLesson)
            {
                var page = Device.Idiom == TargetIdiom.Tablet ? Routes.FINANCIAL_INFO_PAGE_TABLET : Routes.FINANCIAL_INFO_PAGE_PHONE;
                route = $"{page}?course_id={item.CourseId}";
            }
            else if (item.IsNewStudent)
            {
                // Opened on the requests, as the same push opens it.
                route = $"{Routes.COURSES_PAGE}?course_id={item.CourseId}&ispush=1";
            }
            else if (item.IsMailing)
            {
                route = Routes.GetAbsoluteRoute(Routes.MESSENGER_PAGE);
            }

            if (route != null)
            {
                await Interactions.Navigate.Handle(route);
            }
        }

        private async Task DeleteNotification(NotificationItemViewModel item)
        {
            var response = await RequestApi<object>(() => notificationApi.DeleteNotification(item.NotificationId.ToString()));
            if (response.IsSuccess)
            {
                NotificationsCollection.Remove(item);
                UpdateViewState();
            }
        }
    }
}
