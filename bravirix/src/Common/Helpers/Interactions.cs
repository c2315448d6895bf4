/*
 * Holds app-wide ReactiveUI interactions through which view models ask the UI for dialogs, pickers
 * and navigation. Pages register handlers, as the helper classes here do, and callers await Handle
 * to get the typed answer. Because the fields are static, every page shares them, and the most
 * recently registered handler is asked first.
 */
using bravirix.ViewModels;
using ReactiveUI;
using System;

namespace bravirix.Common.Helpers
{
    public static class Interactions
    {
        public static readonly Interaction<Exception, ErrorRecoveryOption> Errors = new Interaction<Exception, ErrorRecoveryOption>();
        public static readonly Interaction<AlertArgs, bool> Alerts = new Interaction<AlertArgs, bool>();
        public static readonly Interaction<ConfirmArgs, bool> Confirms = new Interaction<ConfirmArgs, bool>();
        public static readonly Interaction<string, System.Reactive.Unit> Messages = new Interaction<string, System.Reactive.Unit>();
        public static readonly Interaction<ActionSheetArgs, string> Actions = new Interaction<ActionSheetArgs, string>();
        public static readonly Interaction<string, BaseViewModel> Navigate = new Interaction<string, BaseViewModel>();
        public static readonly Interaction<DatePickerArgs, Acr.UserDialogs.DatePromptResult> DatePicker = new Interaction<DatePickerArgs, Acr.UserDialogs.DatePromptResult>();

        public static readonly Interaction<TimePickerArgs, Acr.UserDialogs.TimePromptResult> TimePicker = new Interaction<TimePickerArgs, Acr.UserDialogs.TimePromptResult>();

        /// <summary>
        /// Each closed generic type gets its own static field, so Popup&lt;A&gt;.Interaction and
        /// Popup&lt;B&gt;.Interaction are separate instances. This lets a popup for one view-model
        /// type be handled apart from the others; the input is an action to run on that view model.
        /// </summary>
        public static class Popup<VM>
        {
            public static readonly Interaction<Action<VM>, System.Reactive.Unit> Interaction = new Interaction<Action<VM>, System.Reactive.Unit>();
        }

    }

    public class TimePickerArgs
    {
        public TimePickerArgs(string title, TimeSpan time, string okText = "Ok", string cancelText = "Cancel")
        {
            Title = title;
            Time = time;
            Ok = okText;
            Cancel = cancelText;
        }

        public string Title { get; set; }
        public TimeSpan Time { get; set; }
        public string Ok { get; set; }
        public string Cancel { get; set; }
    }

}
