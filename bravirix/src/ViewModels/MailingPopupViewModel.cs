/*
 * Runs the three actions of a mailing's action sheet against CurrentMailing, each through
 * RequestApi so that failures are shown in Errors. A status change is sent as a full edit that
 * carries the mailing's current fields with only the status replaced, and the card is updated only
 * after the server succeeds. Opening the settings closes the sheet first, then hands the mailing
 * to the settings page it navigates to. Deleting asks for confirmation, then removes the mailing
 * from MailingsCollection and closes the sheet.
 */
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Mailing;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels
{
    /// <summary>
    /// The actions of one mailing: switch it on or off, open its settings, delete it.
    /// </summary>
    public class MailingPopupViewModel : BasePopupViewModel
    {
        private readonly INotificationApi notificationApi;

        /// <summary>
        /// The rows of the sheet: 54 + 40 + 40 + 15 + 40 + 40 + 15 + 60.
        /// </summary>
        [Reactive] public double Height { get; set; } = 304;

        [Reactive] public MailingObjectItemViewModel CurrentMailing { get; set; }

        [Reactive] public bool HasFullAccess { get; set; }

        /// <summary>
        /// Parsed as an int for the edit call, so it must hold a number before a status change is
        /// sent.
        /// </summary>
        public string CourseId { get; set; }

        /// <summary>
        /// The list the mailing is shown in; a deleted mailing leaves it.
        /// </summary>
        public ObservableCollection<MailingObjectItemViewModel> MailingsCollection { get; set; }

        public ReactiveCommand<string, Unit> ChangeMailingStatusCommand { get; }

        public ReactiveCommand<Unit, Unit> NavigateToSettingsMailingPageCommand { get; }

        public ReactiveCommand<Unit, Unit> DeleteMailingCommand { get; }

        public MailingPopupViewModel()
        {
            notificationApi = Locator.Current.GetService<INotificationApi>();

            ChangeMailingStatusCommand = ReactiveCommand.CreateFromTask<string>(ChangeMailingStatus);
            NavigateToSettingsMailingPageCommand = ReactiveCommand.CreateFromTask(NavigateToSettingsMailingPage);
            DeleteMailingCommand = ReactiveCommand.CreateFromTask(DeleteMailing);

            SetupErrors();
        }

        /// <summary>
        /// Sends the mailing with the new status and its other fields unchanged; the card follows
        /// once the server has it.
        /// </summary>
        private async Task ChangeMailingStatus(string status)
        {
            // CurrentMailing is read once, so the request and the card update act on the same
            // mailing.
            var mailing = CurrentMailing;
            // The status arrives as the command's string parameter, for example 1, and must parse
            // as an int. If the status is unchanged, nothing is sent.
            var newStatus = int.Parse(status);
            if (mailing.Status == newStatus)
            {
                return;
            }

            var response = await RequestApi<object>(() => notificationApi.EditMailing(mailing.Id, int.Parse(CourseId), mailing.Title, mailing.Topic, mailing.Text, mailing.Trigger, mailing.Delay.ToString(), newStatus));
            if (response.IsSuccess)
            {
                mailing.SetStatus(newStatus);
            }
        }

        private async Task NavigateToSettingsMailingPage()
        {
            // The mailing is captured before the sheet closes, then handed to the settings page
            // after navigation.
            var mailing = CurrentMailing;
            await CloseCommand.Execute(null);
            var settings = await Interactions.Navigate.Handle(Routes.SETTING_MAILING_PAGE) as MailingSettingsPageViewModel;
            // If navigation returns another view model or none, nothing is set.
            if (settings != null)
            {
                settings.CourseId = CourseId;
                settings.Edit(mailing);
            }
        }

        private async Task DeleteMailing()
        {
            var confirmed = await Interactions.Confirms.Handle(new ConfirmArgs(
                "CourseDetails_Attention".TryTranslate(),
                "Mailing_DeleteQuestion".TryTranslate(),
                "Mailing_DeleteMailing".TryTranslate(),
                "CourseDetails_Cancel".TryTranslate()));
            // Cancel in the confirm popup ends the action here, with no server call.
            if (!confirmed)
            {
                return;
            }

            var response = await RequestApi<object>(() => notificationApi.MailingDelete(CurrentMailing.Id.ToString()));
            if (response.IsSuccess)
            {
                // If MailingsCollection is null, only the sheet closes.
                MailingsCollection?.Remove(CurrentMailing);
                await CloseCommand.Execute(null);
            }
        }
    }
}
