/*
 * Shows one conversation in a course. It loads messages from the messenger API in pages, sends
 * text with file attachments, and deletes the user's own messages. LoadMessages replaces the
 * collection with the newest page, LoadOlderMessages appends older pages as the end of the list
 * comes into view, and SendMessage inserts at index 0; all three keep the day headers in place.
 * They share loadedMessages as the server offset. OldItemCount and NewItemCount record how many
 * items each step added. Search edits reload after a 500 ms pause, and appearing applies the
 * course design.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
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
using Refit;
using Splat;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Essentials;
using Xamarin.Forms;
using static bravirix.Common.Helpers.Interactions;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// One chat. MessagesCollection holds the newest message first (the list shows it at the
    /// bottom), each day's messages followed by that day's header; older messages load a page at
    /// a time when the oldest one comes into view.
    /// </summary>
    public class ListOfMessagesPageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Messages per request and the last-page threshold: a page of fewer than 20 sets
        /// allLoaded.
        /// </summary>
        public const int PageSize = 20;

        private readonly IMessengerApi messengerApi;
        /// <summary>
        /// Number of real messages fetched or sent, used as the server offset. Headers are not
        /// counted, so this differs from MessagesCollection.Count. Sending adds one and deleting
        /// removes one, so the next older page starts where the shown messages end.
        /// </summary>
        private int loadedMessages;
        /// <summary>
        /// Set when a short page arrives. It stops older-page requests until LoadMessages computes
        /// it again.
        /// </summary>
        private bool allLoaded;
        /// <summary>
        /// Stops older-page loads from overlapping when the visibility event fires again before the
        /// request returns.
        /// </summary>
        private bool loadingOlder;

        public ObservableCollection<MessageItemViewModel> MessagesCollection { get; } = new ObservableCollection<MessageItemViewModel>();

        public ObservableCollection<PendingAttachment> Attachments { get; } = new ObservableCollection<PendingAttachment>();

        public string CourseId { get; set; }

        public string UserId { get; set; }

        public bool IsStudent { get; set; }

        public string Design { get; set; }

        public bool IsStudentsPage { get; set; }

        [Reactive] public string Name { get; set; }

        [Reactive] public string SearchString { get; set; }

        [Reactive] public string CurrentMessage { get; set; }

        [Reactive] public object SelectedItem { get; set; }

        /// <summary>
        /// Items, messages plus headers, added by the last older-page load.
        /// </summary>
        [Reactive] public int OldItemCount { get; set; }

        /// <summary>
        /// Items added at the newest end: the whole first page on a load, or 1 or 2 after a send.
        /// </summary>
        [Reactive] public int NewItemCount { get; set; }

        /// <summary>
        /// True only while DeleteMessage removes items from the collection.
        /// </summary>
        [Reactive] public bool IsDelete { get; set; }

        /// <summary>
        /// True while a picked photo or file is being turned into a pending attachment.
        /// </summary>
        [Reactive] public bool LoadImage { get; set; }

        [Reactive] public bool FocusState { get; set; }

        [Reactive] public bool ActivateSendButton { get; set; }

        [Reactive] public object ItemVisibilityEventArgs { get; set; }

        public ReactiveCommand<ItemVisibilityEventArgs, Unit> ItemVisibleCommand { get; }

        public ReactiveCommand<Unit, Unit> SendMessageCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToCourseNavigationPageCommand { get; }

        public ReactiveCommand<Unit, Unit> ShowMediaDialogCommand { get; }

        public ReactiveCommand<PendingAttachment, Unit> ClearFileCommand { get; }

        public ReactiveCommand<Attach, Unit> OpenFileCommand { get; }

        public ReactiveCommand<MessageItemViewModel, Unit> SwipeToLeftCommand { get; }

        public ReactiveCommand<MessageItemViewModel, Unit> SwipeToRightCommand { get; }

        public ReactiveCommand<MessageItemViewModel, Unit> DeleteMessageCommand { get; }

        public ListOfMessagesPageViewModel()
        {
            messengerApi = Locator.Current.GetService<IMessengerApi>();

            // Search and reload always fetch the newest page at offset 0, discarding older pages
            // already shown.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(_ => LoadMessages());
            ReloadContentCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);
            ItemVisibleCommand = ReactiveCommand.CreateFromTask<ItemVisibilityEventArgs>(async args =>
            {
                // The last item in the collection is the oldest end. After AppendOlder it is a day
                // header, so that header coming into view is what triggers the older load.
                if (args != null && MessagesCollection.Count > 0 && args.Item == MessagesCollection[MessagesCollection.Count - 1])
                {
                    await LoadOlderMessages();
                }
            });
            SendMessageCommand = ReactiveCommand.CreateFromTask(SendMessage);
            NavigateToCourseNavigationPageCommand = ReactiveCommand.CreateFromTask(async () =>
            {
                await Navigate.Handle($"{Routes.COURSE_DETAILS_PAGE}?course_id={CourseId}");
            });
            ShowMediaDialogCommand = ReactiveCommand.CreateFromTask(ShowMediaDialog);
            // Only drops the pending entry; the file at FileCache is not touched.
            ClearFileCommand = ReactiveCommand.Create<PendingAttachment>(file => { Attachments.Remove(file); });
            OpenFileCommand = ReactiveCommand.CreateFromTask<Attach>(attach => Browser.OpenAsync(attach.Link));
            // Swiping left reveals the message's delete control and swiping right hides it;
            // nothing is sent to the server.
            SwipeToLeftCommand = ReactiveCommand.Create<MessageItemViewModel>(item => { item.ShowDeleter = true; });
            SwipeToRightCommand = ReactiveCommand.Create<MessageItemViewModel>(item => { item.ShowDeleter = false; });
            DeleteMessageCommand = ReactiveCommand.CreateFromTask<MessageItemViewModel>(DeleteMessage);

            // Send is enabled when there is non-whitespace text or at least one attachment, the
            // same test SendMessage repeats before sending.
            this.WhenAnyValue(vm => vm.CurrentMessage, vm => vm.Attachments.Count, (text, count) => !string.IsNullOrWhiteSpace(text) || count > 0)
                .BindTo(this, vm => vm.ActivateSendButton)
                .DisposeWith(SubscriptionDisposables);

            IsAppearingObservable
                .Where(appearing => appearing)
                .Subscribe(_ => ApplyDesign())
                .DisposeWith(SubscriptionDisposables);

            // Edits after the initial value reload the newest page once typing pauses for 500 ms.
            // The reload runs back on the UI thread because the collection is bound.
            this.WhenAnyValue(vm => vm.SearchString)
                .Skip(1)
                .Throttle(TimeSpan.FromMilliseconds(500), RxApp.TaskpoolScheduler)
                .Select(_ => true)
                .ObserveOn(RxApp.MainThreadScheduler)
                .InvokeCommand(this, vm => vm.ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        /// <summary>
        /// The role MessageItemViewModel reads the sender from: "1" for a student.
        /// </summary>
        private string Role => IsStudent ? "1" : "0";

        private void ApplyDesign()
        {
            // With no design set, the colours App currently holds are kept.
            if (!string.IsNullOrEmpty(Design))
            {
                App.CurrentMessengerDesign = Design;
                App.SetColorMessenger();
            }
        }

        private Task<Rest.ApiResponse<List<Messages>>> RequestPage(int offset)
        {
            // Every page request carries the current search text, so older pages use the same
            // filter as the first.
            return RequestApi<List<Messages>>(() => messengerApi.Dialog(CourseId, UserId, offset.ToString(), PageSize.ToString(), SearchString ?? string.Empty));
        }

        /// <summary>
        /// The newest page, replacing what is shown.
        /// </summary>
        private async Task LoadMessages()
        {
            // Without a course nothing is requested and the current messages stay.
            if (string.IsNullOrEmpty(CourseId))
            {
                return;
            }

            var response = await RequestPage(0);
            if (!response.IsSuccess)
            {
                return;
            }

            var page = response.Result ?? new List<Messages>();
            // The collection is cleared only after a successful response, so a failed load keeps
            // what is shown.
            MessagesCollection.Clear();
            AppendOlder(page);
            // The offset restarts from this page's size, without headers. For example, 20 messages
            // across 3 days make 23 items, but loadedMessages is 20.
            loadedMessages = page.Count;
            allLoaded = page.Count < PageSize;
            // Reports all items as new, headers included.
            NewItemCount = MessagesCollection.Count;
        }

        /// <summary>
        /// The next page of older messages, after the ones shown; a page shorter than PageSize is
        /// the last.
        /// </summary>
        private async Task LoadOlderMessages()
        {
            // Either the last-page flag or a load already in flight makes a visibility event a
            // no-op.
            if (allLoaded || loadingOlder)
            {
                return;
            }

            // The flag is set before the await so that a second event arriving during the request
            // is ignored. The finally block clears it on failure or exception as well.
            loadingOlder = true;
            try
            {
                var response = await RequestPage(loadedMessages);
                if (!response.IsSuccess)
                {
                    return;
                }

                var page = response.Result ?? new List<Messages>();
                var before = MessagesCollection.Count;
                AppendOlder(page);
                loadedMessages += page.Count;
                allLoaded = page.Count < PageSize;
                // Counts headers too, minus the header moved from the end. For 20 messages, 10
                // continuing the oldest shown day and 10 from an older day, the net gain is 20 + 2
                // − 1 = 21.
                OldItemCount = MessagesCollection.Count - before;
            }
            finally
            {
                loadingOlder = false;
            }
        }

        /// <summary>
        /// Adds messages (newest first) at the older end. A day's header follows its oldest
        /// message, so the header of the day the page continues is moved to the end.
        /// </summary>
        private void AppendOlder(IEnumerable<Messages> page)
        {
            // Items keep page order, newest first, so each message is older than the one before.
            // While the dates match, the trailing header is removed and added again, which leaves
            // one header after the oldest message of the day. For example, two messages from the
            // same day give message, header; then the header is removed and message, header is
            // added.
            foreach (var message in page)
            {
                var item = new MessageItemViewModel(message, Role);
                var last = MessagesCollection.LastOrDefault();
                // Only a header of the same calendar day is moved. A later day's header stays, and
                // a new header is added for the older day.
                if (last != null && last.MessagesItemType == MessageItemType.Header && last.DateMessage.Date == item.DateMessage.Date)
                {
                    MessagesCollection.Remove(last);
                }
                MessagesCollection.Add(item);
                MessagesCollection.Add(Header(item.DateMessage));
            }
        }

        private static MessageItemViewModel Header(DateTime date)
        {
            // Falls back to the UI culture when the localization manager has no culture set; month
            // names follow that culture.
            var culture = LocalizationResourceManager.Current.CurrentCulture ?? CultureInfo.CurrentUICulture;
            // The header carries the date without the time, which is what the same-day checks
            // compare through .Date.
            return new MessageItemViewModel(date.ToString("d MMMM yyyy", culture), date.Date);
        }

        /// <summary>
        /// Sends the text and the pending files; the new message is shown at the newest end, with
        /// a header when it starts a new day.
        /// </summary>
        private async Task SendMessage()
        {
            // The text is trimmed, so whitespace alone counts as empty.
            var text = (CurrentMessage ?? string.Empty).Trim();
            if ((text.Length == 0 && Attachments.Count == 0) || string.IsNullOrEmpty(CourseId))
            {
                return;
            }

            // Takes a snapshot, so changes to Attachments during the upload do not affect the
            // parts being sent.
            var files = Attachments.ToList();
            // Every opened stream is kept so the finally block can dispose it, whether the request
            // succeeds, fails, or a later file fails to open.
            var streams = new List<Stream>();
            try
            {
                var parts = new List<StreamPart>();
                foreach (var file in files)
                {
                    // FileCache is a local path: the path ImageTransform returned for photos, or
                    // the picked path for other files.
                    var stream = File.OpenRead(file.FileCache);
                    streams.Add(stream);
                    // The content type is chosen from the file extension alone.
                    parts.Add(new StreamPart(stream, file.FileName, MimeType(file.FileName)));
                }

                var response = await RequestApi<Messages>(() => messengerApi.SendMessage(CourseId, UserId, text, parts));
                if (!response.IsSuccess)
                {
                    // On failure, the text and attachments are kept and nothing is inserted.
                    return;
                }

                var item = new MessageItemViewModel(response.Result, Role);
                // The newest real message is the first non-header item, because headers sit after
                // their day's messages.
                var newest = MessagesCollection.FirstOrDefault(m => m.MessagesItemType != MessageItemType.Header);
                MessagesCollection.Insert(0, item);
                var added = 1;
                // A header is inserted only when the list has no messages or the newest one is
                // from another day. For example, if the last message is from yesterday and the new
                // one from today, the new message goes to index 0 and today's header to index 1.
                if (newest == null || newest.DateMessage.Date != item.DateMessage.Date)
                {
                    MessagesCollection.Insert(1, Header(item.DateMessage));
                    added++;
                }
                // Keeps the offset in step with the server, which now holds one more message, so
                // the next older page does not repeat a shown message.
                loadedMessages++;
                // This is 1, or 2 when a new day header was inserted.
                NewItemCount = added;
                CurrentMessage = string.Empty;
                Attachments.Clear();
            }
            finally
            {
                // Disposed only after the request has finished with the streams.
                streams.ForEach(s => s.Dispose());
            }
        }

        private static string MimeType(string fileName)
        {
            // Case is ignored, so ".JPG" matches. Unknown or missing extensions get a generic
            // binary type.
            switch (Path.GetExtension(fileName ?? string.Empty).ToLowerInvariant())
            {
                case ".png":
                    return "image/png";
                case ".jpg":
                case ".jpeg":
                    return "image/jpeg";
                case ".pdf":
                    return "application/pdf";
                default:
                    return "application/octet-stream";
            }
        }

        /// <summary>
        /// A photo (shrunk before it is sent) or a file is added to the pending attachments.
        /// </summary>
        private async Task ShowMediaDialog()
        {
            // The translated labels are also the values the chosen option is compared with.
            var photo = "Messenger_Photo".TryTranslate();
            var file = "Messenger_File".TryTranslate();
            var choice = await Actions.Handle(new ActionSheetArgs(null, new[] { photo, file }, "Messenger_Cancel".TryTranslate()));

            FileResult picked = null;
            // A cancelled sheet matches neither label and leaves picked null.
            if (choice == photo)
            {
                picked = await MediaPicker.PickPhotoAsync();
            }
            else if (choice == file)
            {
                picked = await FilePicker.PickAsync(new PickOptions { FileTypes = Extensions.CustomFileTypes });
            }
            // Handles a cancelled sheet, or a picker that returned no file.
            if (picked == null)
            {
                return;
            }

            LoadImage = true;
            try
            {
                if (Extensions.IsImage(picked.FileName))
                {
                    var path = await Extensions.ImageTransform(picked);
                    // The name gets a .jpg extension, so MimeType sends it as image/jpeg.
                    // FileCache points to the path ImageTransform returned.
                    Attachments.Add(new PendingAttachment { FileName = Path.GetFileNameWithoutExtension(picked.FileName) + ".jpg", FileCache = path });
                }
                else
                {
                    // Other files are sent from the path the picker gave, under their own name.
                    Attachments.Add(new PendingAttachment { FileName = picked.FileName, FileCache = picked.FullPath });
                }
            }
            finally
            {
                LoadImage = false;
            }
        }

        /// <summary>
        /// Removes an own message for both sides; the day's header goes with its last message.
        /// </summary>
        private async Task DeleteMessage(MessageItemViewModel item)
        {
            var response = await RequestApi<object>(() => messengerApi.DeleteMessage(item.MessageId.ToString(), "1"));
            if (!response.IsSuccess)
            {
                return;
            }

            IsDelete = true;
            // The index is looked up after the await. If the item is no longer in the collection,
            // the collection and the offset are left untouched.
            var index = MessagesCollection.IndexOf(item);
            if (index >= 0)
            {
                MessagesCollection.RemoveAt(index);
                var previous = index > 0 ? MessagesCollection[index - 1] : null;
                var next = index < MessagesCollection.Count ? MessagesCollection[index] : null;
                // After the removal, index holds the following, older item. If that item is a
                // header and the one before is a header or the start of the list, its day has no
                // messages left and the header goes too. For example, in [msgA, hdrToday, msgB,
                // hdrYesterday], deleting msgB leaves hdrToday before and hdrYesterday after it,
                // so hdrYesterday is removed.
                if (next?.MessagesItemType == MessageItemType.Header && (previous == null || previous.MessagesItemType == MessageItemType.Header))
                {
                    MessagesCollection.RemoveAt(index);
                }
                // The server now holds one message fewer, so the offset for older pages shrinks by
                // one.
                loadedMessages--;
            }
            IsDelete = false;
        }
    }
}
