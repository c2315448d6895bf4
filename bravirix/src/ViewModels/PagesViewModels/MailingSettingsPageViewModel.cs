/*
 * Holds the fields of one course mailing and saves them through the notification API, then
 * navigates back on success. Edit copies an existing item into the bindable properties, turning
 * its numbers into text. Save parses the numbers back, checks them, and picks the create or the
 * edit call by Id. The caller supplies CourseId.
 */
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Mailing;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The fields of a course mailing: a new one (Id 0) is created, an existing one edited.
    /// </summary>
    public class MailingSettingsPageViewModel : BasePageViewModel
    {
        private readonly INotificationApi notificationApi;

        public string CourseId { get; set; }

        public int Id { get; set; }

        [Reactive] public string Title { get; set; }

        [Reactive] public string Topic { get; set; }

        [Reactive] public string Text { get; set; }

        /// <summary>
        /// Held as text; Save rejects any value that does not parse as an int.
        /// </summary>
        [Reactive] public string Trigger { get; set; } = "0";

        [Reactive] public string Delay { get; set; } = "0";

        [Reactive] public bool Status { get; set; } = true;

        public ReactiveCommand<Unit, Unit> SaveCommand { get; }

        public MailingSettingsPageViewModel()
        {
            notificationApi = Locator.Current.GetService<INotificationApi>();

            SaveCommand = ReactiveCommand.CreateFromTask(Save);

            SetupErrors();
        }

        public void Edit(MailingObjectItemViewModel mailing)
        {
            Id = mailing.Id;
            Title = mailing.Title;
            Topic = mailing.Topic;
            Text = mailing.Text;
            Trigger = mailing.Trigger.ToString();
            Delay = mailing.Delay.ToString();
            // IsChecked maps to Status, which Save sends as 1 or 0.
            Status = mailing.IsChecked;
        }

        private async Task Save()
        {
            int trigger;
            int delay;
            // Both values are parsed before any request. A Delay of "2h" fails, so only the
            // translated error is shown and nothing is saved.
            if (!int.TryParse(Trigger, out trigger) || !int.TryParse(Delay, out delay))
            {
                Errors.Clear();
                Errors.Add("MailingSettings_WrongNumber".TryTranslate());
                return;
            }

            var courseId = int.Parse(CourseId);
            var status = Status ? 1 : 0;
            // IsBusy is set by hand because SaveCommand's IsExecuting is not bound to it.
            IsBusy = true;
            // The trigger is sent as a number and the delay as text, in both calls.
            var response = Id == 0
                ? await RequestApi<object>(() => notificationApi.CreateMailing(courseId, Title, Topic, Text, trigger, delay.ToString(), status))
                : await RequestApi<object>(() => notificationApi.EditMailing(Id, courseId, Title, Topic, Text, trigger, delay.ToString(), status));
            IsBusy = false;
            if (response.IsSuccess)
            {
                // Navigates back only after success; on failure the page keeps its fields.
                await Interactions.Navigate.Handle(Routes.BACK);
            }
        }
    }
}
