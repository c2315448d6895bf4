// Stand-in for what the Android host shows around the app: the record of what the user saw
// (Shell navigations, popups, dialogs, toasts), the live page and the open dialogs.
using System;
using System.Collections.Generic;
using System.Linq;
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
    /// alert ("alert: Title | Message"), action sheet ("sheet: Title | A | B"), dialog answer
    /// ("answer: OK") and toast ("toast: text") is added to Log and raised through Output.
    /// Call it on the main thread.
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
        /// The open alerts and action sheets, the last one on top.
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
            HookToasts();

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

        private static void HookToasts()
        {
            var current = UserDialogs.Instance as HostUserDialogs;
            if (current == toasts)
            {
                return;
            }

            if (toasts != null)
            {
                toasts.ToastShown -= OnToastShown;
            }

            toasts = current;
            if (toasts != null)
            {
                toasts.ToastShown += OnToastShown;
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
    /// An alert (Page.DisplayAlert) or action sheet (Page.DisplayActionSheet) waiting for the user.
    /// </summary>
    public sealed class HostDialog
    {
        private readonly AlertArguments alert;
        private readonly ActionSheetArguments sheet;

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

        /// <summary>
        /// "alert" or "sheet".
        /// </summary>
        public string Kind { get; }

        public string Title { get; }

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
            else
            {
                sheet.SetResult(button);
            }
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
            else
            {
                sheet.SetResult(null);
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
    }
}
