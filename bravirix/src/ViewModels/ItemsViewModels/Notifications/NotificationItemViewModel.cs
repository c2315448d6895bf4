/*
 * Turns a notification record into a feed row, replacing a null record with an empty
 * NotificationIQ. It maps the type string to one of four flags, and it formats a positive
 * timestamp as a local date and time joined by a translated word. The ids stay on the wrapped
 * model and are read from it on demand.
 */
using bravirix.Common.Helpers;
using bravirix.Models;
using bravirix.Models.RestResponse.Notifications;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.ItemsViewModels.Notifications
{
    public class NotificationItemViewModel : ReactiveUI.ReactiveObject
    {
        private NotificationIQ _model;

        public NotificationItemViewModel(NotificationIQ model)
        {
            if (model == null)
            {
                _model = new NotificationIQ();
            }
            else
            {
                _model = model;
            }

            TitleNotification = _model.TitleNotification;
            TextNotification = _model.TextNotification;

            // Matching is exact and case-sensitive. At most one flag becomes true, and an unknown
            // or null type leaves all four false.
            switch (_model.TypeNotification)
            {
                case "buy":
                    IsBuyCourse = true;
                    break;
                case "buy_page":
                    IsBuyLesson = true;
                    break;
                case "mailing":
                    IsMailing = true;
                    break;
                case "new_student":
                    IsNewStudent = true;
                    break;
            }

            // A timestamp of 0 or below leaves DateNotification null. Otherwise the text reads
            // day.month.year, then the translated Finance_At word, then hours:minutes, all in
            // local time.
            if (_model.DateNotification > 0)
            {
                DateNotification =
                    $"{_model.DateNotification.UnixTimestampToDateTime().ToLocalTime().ToString("dd.MM.yyyy")} {"Finance_At".TryTranslate()} {_model.DateNotification.UnixTimestampToDateTime().ToLocalTime().ToString("HH:mm")}";
            }
        }

        public int NotificationId => _model.NotificationId;
        public int CourseId => _model.CourseId;

        [Reactive] public string TitleNotification { get; set; }

        [Reactive] public string TextNotification { get; set; }

        [Reactive] public string DateNotification { get; set; }

        [Reactive] public bool IsBuyCourse { get; set; }

        [Reactive] public bool IsBuyLesson { get; set; }

        [Reactive] public bool IsMailing { get; set; }

        [Reactive] public bool IsNewStudent { get; set; }

        /// <summary>
        /// Not set by the constructor, so it starts false.
        /// </summary>
        [Reactive] public bool HasDeleter { get; set; }
    }
}
