/*
 * Loads a teacher's conversations for one course from the messenger API in pages of PageSize and
 * fills DialoguesCollection. Each row can open its chat or be deleted on the server.
 * ReloadContentCommand restarts from offset 0 each time the page appears, after applying the
 * course design, and when the search text settles. LoadNextDialoguesListCommand appends the next
 * page, using the number of rows shown as the offset. Both paths share the allLoaded flag, which
 * is set from the size of the last page received. An empty CourseId turns every load into a no-op.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.Messenger;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;
using static bravirix.Common.Helpers.Interactions;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// A teacher's conversations in one course, a page at a time, with search; a row opens the
    /// chat with that student or is deleted.
    /// </summary>
    public class ListOfDialogsPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Rows asked for per request, and also the threshold for the last page: if 20 are
        /// requested and 13 come back, the list is complete.
        /// </summary>
        public const int PageSize = 20;

        private readonly IMessengerApi messengerApi;
        /// <summary>
        /// True once a page shorter than PageSize has arrived. It blocks next-page loads until a
        /// reload from the start computes it again.
        /// </summary>
        private bool allLoaded;

        public ObservableCollection<DialogItemViewModel> DialoguesCollection { get; } = new ObservableCollection<DialogItemViewModel>();

        [Reactive] public string SearchString { get; set; }

        [Reactive] public bool IsRefreshing { get; set; }

        public string CourseId { get; set; }

        public bool IsStudent { get; set; }

        public string Design { get; set; }

        public ReactiveCommand<Unit, Unit> LoadNextDialoguesListCommand { get; }

        public ReactiveCommand<DialogItemViewModel, Unit> DeleteDialogCommand { get; }

        public ReactiveCommand<DialogItemViewModel, Unit> NavigateToListOfMessagesCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToCourseNavigationPageCommand { get; }

        public ListOfDialogsPageViewModel()
        {
            messengerApi = Locator.Current.GetService<IMessengerApi>();

            // The bool argument is ignored. Every reload starts at offset 0 and then clears
            // IsRefreshing so the pull-to-refresh indicator stops.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(async _ =>
            {
                await LoadDialogues(true);
                IsRefreshing = false;
            });
            // IsBusy follows only full reloads; next-page loads run without the busy indicator.
            ReloadContentCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            LoadNextDialoguesListCommand = ReactiveCommand.CreateFromTask(() => LoadDialogues(false));
            DeleteDialogCommand = ReactiveCommand.CreateFromTask<DialogItemViewModel>(DeleteDialog);
            NavigateToListOfMessagesCommand = ReactiveCommand.CreateFromTask<DialogItemViewModel>(async item =>
            {
                // Opens the chat as the teacher (isstudent=0). Design and name are free text
                // inside a query string, so they are escaped, and null becomes empty so the
                // parameter is still present.
                await Navigate.Handle($"{Routes.MESSAGES_PAGE}?course_id={CourseId}&user_id={item.UserId}&isstudent=0&design={Uri.EscapeDataString(Design ?? string.Empty)}&name={Uri.EscapeDataString(item.Name ?? string.Empty)}");
            });

            NavigateToCourseNavigationPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigate.Handle($"{Routes.COURSE_DETAILS_PAGE}?course_id={CourseId}");
            });

            // Each appearing shows the course's design and the fresh list (counts change as chats
            // are read).
            IsAppearingObservable
                .Where(appearing => appearing)
                .Do(_ => ApplyDesign())
                .Select(_ => true)
                .InvokeCommand(this, vm => vm.ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            // Skip(1) drops the value WhenAnyValue emits on subscription, so only edits reload.
            // Throttle waits for a 500 ms pause in typing, and the reload is then moved back to
            // the UI thread because it changes a bound collection.
            this.WhenAnyValue(vm => vm.SearchString)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(500), RxApp.TaskpoolScheduler)
                .Select(_ => true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, vm => vm.ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private void ApplyDesign()
        {
            // With no design set, the messenger keeps whatever colours App currently holds.
            if (!string.IsNullOrEmpty(Design))
            {
                App.CurrentMessengerDesign = Design;
                App.SetColorMessenger();
            }
        }

        /// <summary>
        /// From the start, or the next page after the rows shown; a page shorter than PageSize is
        /// the last.
        /// </summary>
        private async Task LoadDialogues(bool fromStart)
        {
            // Without a course nothing is requested. A next-page call after the last page is
            // ignored, but a reload from the start always proceeds.
            if (string.IsNullOrEmpty(CourseId) || (!fromStart && allLoaded))
            {
                return;
            }

            // The offset counts the rows already shown: after two full pages of 20, the next
            // request asks for offset 40. Deleted rows lower this count, so the offset follows
            // what is displayed.
            var offset = fromStart ? 0 : DialoguesCollection.Count;
            // A null search is sent as empty text.
            var response = await RequestApi<List<Dialogues>>(() => messengerApi.ListOfDialogues(CourseId, offset.ToString(), PageSize.ToString(), SearchString ?? string.Empty));
            if (!response.IsSuccess)
            {
                // On failure, the rows shown and allLoaded stay as they were.
                return;
            }

            var page = response.Result ?? new List<Dialogues>();
            if (fromStart)
            {
                // The list is cleared only after a successful response, so a failed reload keeps
                // the old list on screen.
                DialoguesCollection.Clear();
            }
            foreach (var dialog in page)
            {
                // CourseId is parsed for each row; a non-numeric id gives 0.
                DialoguesCollection.Add(new DialogItemViewModel(dialog) { CourseId = int.TryParse(CourseId, out var id) ? id : 0 });
            }
            // A null result counts as an empty page, so it also ends paging.
            allLoaded = page.Count < PageSize;
        }

        private async Task DeleteDialog(DialogItemViewModel item)
        {
            // The dialog is identified by the course and the other user's id.
            var response = await RequestApi<object>(() => messengerApi.DeleteDialog(CourseId, item.UserId.ToString()));
            if (response.IsSuccess)
            {
                // The row is removed only after the server confirms; on failure it stays.
                DialoguesCollection.Remove(item);
            }
        }
    }
}
