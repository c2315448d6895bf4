/*
 * Turns a mailing record into bindable display state: the constructor copies the record's fields,
 * substituting an empty MailingObject when given null, and then hands the status to SetStatus.
 * SetStatus is the single place that keeps Status, IsChecked, IconColor and the translated State
 * label in step, so the same method can be called again later when the mailing is switched on or
 * off.
 */
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse.Notifications;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.ViewModels.ItemsViewModels.Mailing
{
    public class MailingObjectItemViewModel : ReactiveUI.ReactiveObject
    {
        private MailingObject _model;
        public MailingObjectItemViewModel(MailingObject model)
        {
            // The resource lookups here and in SetStatus expect Application.Current to exist and
            // its resources to hold the FirstColor and ThirdColor keys when this object is built.
            IconColor =(Color)Application.Current.Resources["FirstColor"];
            if (model == null)
            {
                _model = new MailingObject();
            }
            else
            {
                _model = model;
            }

            Id = _model.MailingId;
            Title = _model.MailingTitle;
            Send = _model.Send;
            Read = _model.Read;
            // Calling SetStatus instead of assigning Status directly is what fills in IconColor,
            // IsChecked and State; a plain assignment would leave them at their defaults.
            SetStatus(_model.Status);
            Delay = _model.Delay;
            Topic = _model.TopicMailing;
            Text = _model.MailingText;
            Trigger = _model.MailingTrigger;
        }

        /// <summary>
        /// Only Status 1 means on, and any other value is off. IconColor, IsChecked and State
        /// change together with it to stay consistent.
        /// </summary>
        public void SetStatus(int status)
        {
            Status = status;
            if (Status == 1)
            {
                IconColor = (Color)Application.Current.Resources["ThirdColor"];
                IsChecked = true;
                State = "Mailing_TurnedOnTab".TryTranslate();
            }
            else
            {
                IconColor = (Color)Application.Current.Resources["FirstColor"];
                IsChecked = false;
                State = "Mailing_TurnedOffTab".TryTranslate();
            }
        }
        [Reactive]
        public int Id { get; set; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public string Topic { get; set; }

        [Reactive]
        public string Text { get; set; }

        /// <summary>
        /// Not filled by the constructor, so it stays null until something outside sets it.
        /// </summary>
        [Reactive]
        public string TriggerName { get; set; }

        /// <summary>
        /// Holds the raw integer trigger from the record, with no lookup or translation applied.
        /// </summary>
        [Reactive]
        public int Trigger { get; set; }
        
        [Reactive]
        public int Status { get; set; }
        
        [Reactive]
        public string State { get; set; }
        
        [Reactive]
        public int Send { get; set; }
        
        [Reactive]
        public int Read { get; set; }
        
        [Reactive]
        public int Delay { get; set; }
        
        [Reactive]
        public bool IsChecked { get; set; }
        
        [Reactive]
        public Color IconColor { get; set; }
    }
}
