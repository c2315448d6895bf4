// Stand-in for what the Android host shows around the app: the record of what the user saw
// (Shell navigations, popups, dialogs, date and time prompts, toasts, list scrolls), the live page
// and the open dialogs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Events;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The host's side of the running app. LoadApplication starts it: from then on every Shell
    /// navigation ("nav: //LoginPage"), popup ("popup: ConfirmPopup", "popup closed: ConfirmPopup"),
    /// alert ("alert: Title | Message"), action sheet ("sheet: Title | A | B"), date or time prompt
    /// ("date: Title | 01.04.1986", "time: Title | 14:30"), dialog answer ("answer: OK"), toast
    /// ("toast: text") and scroll of a list by the app ("scroll: item 1 "text"") is added to Log
    /// and raised through Output. Call it on the main thread.
    /// </summary>
    public static class Host
    {
        private static readonly List<string> log = new List<string>();
        private static readonly List<HostDialog> dialogs = new List<HostDialog>();
        private static readonly object dialogSubscriber = new object();
        private static PageTracker tracker;
        private static IPopupNavigation popups;
        private static HostUserDialogs toasts;
        private static bool dialogsHooked;
        private static Application scrolled;
        private static ConditionalWeakTable<Element, Application> scrollers = new ConditionalWeakTable<Element, Application>();

        /// <summary>
        /// Every line written since the app was last loaded, oldest first. Lock on it to read it
        /// from another thread.
        /// </summary>
        public static List<string> Log
        {
            get { return log; }
        }

        /// <summary>
        /// Raised with each line as it is written (on the thread that wrote it).
        /// </summary>
        public static event Action<string> Output;

        /// <summary>
        /// Exceptions the host caught while it played the renderers' part (a page that failed to
        /// build or to appear); each is also written to standard error.
        /// </summary>
        public static List<Exception> Errors { get; } = new List<Exception>();

        /// <summary>
        /// The running application, once LoadApplication has run.
        /// </summary>
        public static Application Application
        {
            get { return tracker?.Application; }
        }

        /// <summary>
        /// The page on screen under any popup: the Shell's current page (its content created), the
        /// top of a navigation stack, or the main page itself.
        /// </summary>
        public static Page CurrentPage
        {
            get
            {
                if (tracker != null)
                {
                    tracker.Update();
                    return tracker.Current;
                }

                return PageTracker.Leaf(Xamarin.Forms.Application.Current?.MainPage);
            }
        }

        /// <summary>
        /// The topmost popup, or null.
        /// </summary>
        public static PopupPage TopPopup
        {
            get
            {
                var stack = PopupNavigation.Instance.PopupStack;
                return stack.Count > 0 ? stack[stack.Count - 1] : null;
            }
        }

        /// <summary>
        /// What is on top of the screen: the top popup, else the current page.
        /// </summary>
        public static Page TopPage
        {
            get { return (Page)TopPopup ?? CurrentPage; }
        }

        /// <summary>
        /// The open alerts, action sheets and date and time prompts, the last one on top.
        /// </summary>
        public static IReadOnlyList<HostDialog> Dialogs
        {
            get { return dialogs.ToList(); }
        }

        /// <summary>
        /// The dialog on top of the screen, or null.
        /// </summary>
        public static HostDialog Dialog
        {
            get { return dialogs.Count > 0 ? dialogs[dialogs.Count - 1] : null; }
        }

        /// <summary>
        /// Adds a line to Log and raises Output.
        /// </summary>
        public static void Write(string line)
        {
            lock (log)
            {
                log.Add(line);
            }

            Output?.Invoke(line);
        }

        internal static void Fail(string what, Exception e)
        {
            lock (Errors)
            {
                Errors.Add(e);
            }

            Console.Error.WriteLine($"host: {what}: {e}");
        }

        /// <summary>
        /// Called by LoadApplication: a fresh screen for a freshly started app.
        /// </summary>
        internal static void Start(Application application)
        {
            tracker?.Detach();
            tracker = null;
            lock (log)
            {
                log.Clear();
            }

            lock (Errors)
            {
                Errors.Clear();
            }

            dialogs.Clear();
            Plugin.FirebasePushNotification.CrossFirebasePushNotification.Reset();
            Screen.Reset();
            HookDialogs();
            HookPopups(application);
            HookUserDialogs();
            HookScrolls(application);

            tracker = new PageTracker(application);
        }

        /// <summary>
        /// Called by LoadApplication after the app has started: the first page appears.
        /// </summary>
        internal static void Show()
        {
            tracker?.Show();
        }

        internal static void Update()
        {
            tracker?.Update();
        }

        internal static void Close(HostDialog dialog)
        {
            dialogs.Remove(dialog);
        }

        private static void HookDialogs()
        {
            if (dialogsHooked)
            {
                return;
            }

            dialogsHooked = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(dialogSubscriber, Page.AlertSignalName, (page, arguments) =>
            {
                var dialog = new HostDialog(arguments);
                dialogs.Add(dialog);
                Write($"alert: {dialog.Title} | {dialog.Message}");
            });
            MessagingCenter.Subscribe<Page, ActionSheetArguments>(dialogSubscriber, Page.ActionSheetSignalName, (page, arguments) =>
            {
                var dialog = new HostDialog(arguments);
                dialogs.Add(dialog);
                Write($"sheet: {dialog.Title} | {string.Join(" | ", dialog.Buttons)}");
            });
        }

        private static void HookPopups(Application application)
        {
            var current = PopupNavigation.Instance;
            if (current != popups)
            {
                if (popups != null)
                {
                    popups.Pushed -= OnPopupPushed;
                    popups.Popped -= OnPopupPopped;
                }

                popups = current;
                popups.Pushed += OnPopupPushed;
                popups.Popped += OnPopupPopped;
            }

            // A new activity starts with no popup of an earlier run on screen.
            foreach (var popup in popups.PopupStack.Reverse().ToList())
            {
                if (popup.Parent != null && (popup.Parent == application || popup.Parent == application.MainPage))
                {
                    continue;
                }

                try
                {
                    popups.RemovePageAsync(popup, false);
                }
                catch (Exception e)
                {
                    Fail("closing a popup of an earlier run", e);
                }
            }
        }

        private static void HookUserDialogs()
        {
            var current = UserDialogs.Instance as HostUserDialogs;
            if (current != toasts)
            {
                if (toasts != null)
                {
                    toasts.ToastShown -= OnToastShown;
                    toasts.DatePrompt = null;
                    toasts.TimePrompt = null;
                }

                toasts = current;
                if (toasts != null)
                {
                    toasts.ToastShown += OnToastShown;
                }
            }

            if (toasts != null)
            {
                toasts.DatePrompt = OnDatePrompt;
                toasts.TimePrompt = OnTimePrompt;
            }
        }

        /// <summary>
        /// Every list of the app (CollectionView, CarouselView, ListView), now and later, tells the
        /// host when the app scrolls it.
        /// </summary>
        private static void HookScrolls(Application application)
        {
            if (scrolled != null)
            {
                scrolled.DescendantAdded -= OnDescendantAdded;
            }

            scrolled = application;
            scrollers = new ConditionalWeakTable<Element, Application>();
            application.DescendantAdded += OnDescendantAdded;
            HookScrolls(application, (Element)application);
        }

        private static void HookScrolls(Application application, Element element)
        {
            if (element is ItemsView items && !scrollers.TryGetValue(items, out _))
            {
                scrollers.Add(items, application);
                items.ScrollToRequested += OnScrollToRequested;
            }

            if (element is ListView list && !scrollers.TryGetValue(list, out _))
            {
                scrollers.Add(list, application);
                list.ScrollToRequested += OnListScrollToRequested;

                // What a renderer marks on the list it shows: a scroll asked before now goes out.
                list.IsPlatformEnabled = true;
            }

            foreach (var child in ((IElementController)element).LogicalChildren)
            {
                HookScrolls(application, child);
            }
        }

        private static void OnDescendantAdded(object sender, ElementEventArgs e)
        {
            if (sender is Application application && application == scrolled)
            {
                HookScrolls(application, e.Element);
            }
        }

        private static void OnScrollToRequested(object sender, ScrollToRequestEventArgs e)
        {
            var byItem = e.Mode == ScrollToMode.Element;
            Scrolled((Element)sender, byItem, e.Item, e.Index, e.GroupIndex, e.ScrollToPosition);
        }

        private static void OnListScrollToRequested(object sender, ScrollToRequestedEventArgs e)
        {
            Scrolled((Element)sender, true, ((ITemplatedItemsListScrollToRequestedEventArgs)e).Item, -1, -1, e.Position);
        }

        private static void Scrolled(Element list, bool byItem, object item, int index, int groupIndex, ScrollToPosition position)
        {
            if (!MainLooper.IsMainThread)
            {
                MainLooper.Post(() => Scrolled(list, byItem, item, index, groupIndex, position));
                return;
            }

            if (tracker == null || !scrollers.TryGetValue(list, out var owner) || owner != tracker.Application)
            {
                return;
            }

            Write($"scroll: {Screen.ScrollTarget(list, byItem, item, index, groupIndex, position)}");
        }

        private static Task<DatePromptResult> OnDatePrompt(DatePromptConfig config)
        {
            var answer = new TaskCompletionSource<DatePromptResult>();
            OnMainThread(() => Open(new HostDialog(config, answer)));
            return answer.Task;
        }

        private static Task<TimePromptResult> OnTimePrompt(TimePromptConfig config)
        {
            var answer = new TaskCompletionSource<TimePromptResult>();
            OnMainThread(() => Open(new HostDialog(config, answer)));
            return answer.Task;
        }

        private static void Open(HostDialog dialog)
        {
            dialogs.Add(dialog);
            Write($"{dialog.Kind}: {dialog.Title} | {dialog.Message}");
        }

        private static void OnMainThread(Action action)
        {
            if (MainLooper.IsMainThread)
            {
                action();
            }
            else
            {
                MainLooper.Post(action);
            }
        }

        private static void OnPopupPushed(object sender, PopupNavigationEventArgs e)
        {
            if (tracker == null)
            {
                return;
            }

            PageTracker.EnablePlatform(e.Page);
            Write($"popup: {e.Page.GetType().Name}");
        }

        private static void OnPopupPopped(object sender, PopupNavigationEventArgs e)
        {
            if (tracker == null)
            {
                return;
            }

            Write($"popup closed: {e.Page.GetType().Name}");
        }

        private static void OnToastShown(object sender, ToastShownEventArgs e)
        {
            Write($"toast: {e.Message}");
        }
    }

    /// <summary>
    /// An alert (Page.DisplayAlert), action sheet (Page.DisplayActionSheet), or date or time prompt
    /// (UserDialogs' DatePromptAsync, TimePromptAsync) waiting for the user.
    /// </summary>
    public sealed class HostDialog
    {
        private readonly AlertArguments alert;
        private readonly ActionSheetArguments sheet;
        private readonly TaskCompletionSource<DatePromptResult> date;
        private readonly TaskCompletionSource<TimePromptResult> time;
        private readonly string ok;
        private DateTime selectedDate;
        private TimeSpan selectedTime;

        internal HostDialog(AlertArguments alert)
        {
            this.alert = alert;
            Kind = "alert";
            Title = alert.Title;
            Message = alert.Message;
            var buttons = new List<string>();
            if (!string.IsNullOrEmpty(alert.Accept))
            {
                buttons.Add(alert.Accept);
            }

            if (!string.IsNullOrEmpty(alert.Cancel))
            {
                buttons.Add(alert.Cancel);
            }

            Buttons = buttons;
        }

        internal HostDialog(ActionSheetArguments sheet)
        {
            this.sheet = sheet;
            Kind = "sheet";
            Title = sheet.Title;
            var buttons = new List<string>();
            if (!string.IsNullOrEmpty(sheet.Destruction))
            {
                buttons.Add(sheet.Destruction);
            }

            buttons.AddRange((sheet.Buttons ?? Enumerable.Empty<string>()).Where(b => b != null));
            if (!string.IsNullOrEmpty(sheet.Cancel))
            {
                buttons.Add(sheet.Cancel);
            }

            Buttons = buttons;
        }

        internal HostDialog(DatePromptConfig config, TaskCompletionSource<DatePromptResult> date)
        {
            this.date = date;
            Kind = "date";
            Title = config.Title;
            selectedDate = (config.SelectedDate ?? DateTime.Today).Date;
            Message = selectedDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
            ok = string.IsNullOrEmpty(config.OkText) ? "Ok" : config.OkText;
            Buttons = new List<string> { ok, string.IsNullOrEmpty(config.CancelText) ? "Cancel" : config.CancelText };
        }

        internal HostDialog(TimePromptConfig config, TaskCompletionSource<TimePromptResult> time)
        {
            this.time = time;
            Kind = "time";
            Title = config.Title;
            selectedTime = config.SelectedTime ?? DateTime.Now.TimeOfDay;
            selectedTime = new TimeSpan(selectedTime.Hours, selectedTime.Minutes, 0);
            Message = selectedTime.ToString("hh\\:mm", CultureInfo.InvariantCulture);
            ok = string.IsNullOrEmpty(config.OkText) ? "Ok" : config.OkText;
            Buttons = new List<string> { ok, string.IsNullOrEmpty(config.CancelText) ? "Cancel" : config.CancelText };
        }

        /// <summary>
        /// "alert", "sheet", "date" or "time".
        /// </summary>
        public string Kind { get; }

        public string Title { get; }

        /// <summary>
        /// An alert's message; a prompt's value as shown (a date as 17.05.1990, a time as 14:30).
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// The buttons as shown: an alert's accept then cancel; a sheet's destruction, options, cancel.
        /// </summary>
        public IReadOnlyList<string> Buttons { get; }

        public bool IsOpen { get; private set; } = true;

        /// <summary>
        /// Presses the button with exactly this text.
        /// </summary>
        public void Answer(string button)
        {
            if (!IsOpen)
            {
                throw new InvalidOperationException("The dialog is closed.");
            }

            if (!Buttons.Contains(button))
            {
                throw new ArgumentException($"The {Kind} has no button \"{button}\" (buttons: {string.Join(", ", Buttons)}).");
            }

            Close();
            Host.Write($"answer: {button}");
            if (alert != null)
            {
                alert.SetResult(button == alert.Accept && !string.IsNullOrEmpty(alert.Accept));
            }
            else if (sheet != null)
            {
                sheet.SetResult(button);
            }
            else
            {
                Finish(button == ok);
            }
        }

        /// <summary>
        /// Picks this date in a date prompt and confirms it.
        /// </summary>
        public void Pick(DateTime value)
        {
            if (date == null)
            {
                throw new InvalidOperationException($"The {Kind} takes no date.");
            }

            if (!IsOpen)
            {
                throw new InvalidOperationException("The dialog is closed.");
            }

            selectedDate = value.Date;
            Pick(selectedDate.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Picks this time (hours and minutes) in a time prompt and confirms it.
        /// </summary>
        public void Pick(TimeSpan value)
        {
            if (time == null)
            {
                throw new InvalidOperationException($"The {Kind} takes no time.");
            }

            if (value < TimeSpan.Zero || value >= TimeSpan.FromDays(1))
            {
                throw new ArgumentException($"No time of day {value}.");
            }

            if (!IsOpen)
            {
                throw new InvalidOperationException("The dialog is closed.");
            }

            selectedTime = new TimeSpan(value.Hours, value.Minutes, 0);
            Pick(selectedTime.ToString("hh\\:mm", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Dismisses the dialog as the back key does: an alert answers false, a sheet null.
        /// </summary>
        public void Cancel()
        {
            if (!IsOpen)
            {
                return;
            }

            Close();
            Host.Write("answer: (dismissed)");
            if (alert != null)
            {
                alert.SetResult(false);
            }
            else if (sheet != null)
            {
                sheet.SetResult(null);
            }
            else
            {
                Finish(false);
            }
        }

        internal string Print()
        {
            var lines = new List<string> { $"== {Kind} ==" };
            if (!string.IsNullOrEmpty(Title))
            {
                lines.Add(Title);
            }

            if (!string.IsNullOrEmpty(Message))
            {
                lines.Add(Message);
            }

            lines.Add(string.Join(" ", Buttons.Select(b => $"[{b}]")));
            return string.Join(Environment.NewLine, lines);
        }

        private void Close()
        {
            IsOpen = false;
            Host.Close(this);
        }

        private void Pick(string shown)
        {
            Close();
            Host.Write($"answer: {shown}");
            Finish(true);
        }

        /// <summary>
        /// A prompt's result: confirmed or not, with the value it holds.
        /// </summary>
        private void Finish(bool confirmed)
        {
            if (date != null)
            {
                date.SetResult(new DatePromptResult(confirmed, selectedDate));
            }
            else
            {
                time.SetResult(new TimePromptResult(confirmed, selectedTime));
            }
        }
    }
}
