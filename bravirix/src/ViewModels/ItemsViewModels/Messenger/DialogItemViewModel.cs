/*
 * Turns a dialogue summary into a row for the conversation list. It copies the sender, unread
 * count and photo, and it also keeps the last message text when that text is present. A positive
 * last-message timestamp is converted to local time twice: once as an HH:mm label and once as a
 * DateTime that other code can sort or group by.
 */
using System;
using bravirix.Common.Helpers;
using bravirix.Models.Messenger;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.ItemsViewModels.Messenger
{
    public class DialogItemViewModel : ReactiveUI.ReactiveObject
    {
        private Dialogues _model;

        public DialogItemViewModel(Dialogues model)
        {
            if (model == null)
            {
                _model = new Dialogues();
            }else
            {
                _model = model;
            }
            
            UserId = _model.UserId;
            // Empty or null text leaves Message null rather than an empty string.
            if (!string.IsNullOrEmpty(_model.TextOfMessage))
            {
                Message = _model.TextOfMessage;
            }
            
            Name = _model.NameOfSender;
            NumberOfUnseenMessages = _model.Unviewed;
            Photo = _model.Photo;

            // A timestamp of 0 or below skips both assignments, leaving TimeMessage null and
            // DateMessage at default(DateTime).
            if (_model.DateLastMessage > 0)
            {
                TimeMessage = _model.DateLastMessage.UnixTimestampToDateTime().ToLocalTime().ToString("HH:mm");
                DateMessage = _model.DateLastMessage.UnixTimestampToDateTime().ToLocalTime();
            }
        }
        /// <summary>
        /// Read live from the wrapped model on each access rather than copied in the constructor.
        /// </summary>
        public int Id => _model.MessegeId;

        /// <summary>
        /// Not filled by the constructor, so it stays 0 until set from outside.
        /// </summary>
        [Reactive]
        public int CourseId { get; set; }

        [Reactive]
        public int UserId { get; set; }

        [Reactive] 
        public string Message { get; set; }

        [Reactive]
        public string Name { get; set; }

        [Reactive] 
        public int NumberOfUnseenMessages { get; set; }

        [Reactive] 
        public string Photo { get; set; }

        [Reactive] 
        public string TimeMessage { get; set; }

        [Reactive] 
        public DateTime DateMessage { get; set; }
        
        [Reactive]
        public bool ShowDeleter { get; set; }
    }
}
