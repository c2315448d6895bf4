/*
 * Builds one row of a chat thread, which is either a message or a date header. The first
 * constructor copies a message record and picks a MessageItemType from the role string together
 * with the sign of the record's CourseId. The second constructor makes a Header row that carries
 * only a label and a date. Each of the two paths starts Attachments as an empty list.
 */
using System;
using System.Collections.Generic;
using bravirix.Common.Helpers;
using bravirix.Common.Managers;
using bravirix.Models.Messenger;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.ItemsViewModels.Messenger
{
    public class MessageItemViewModel : ReactiveUI.ReactiveObject
    {
        private readonly UserManager userManager;
        private Messages _model;
        public MessageItemViewModel(Messages model, string role)
        {
            userManager = Locator.Current.GetService<UserManager>();
            Attachments = new List<Attach>();
            if (model == null)
            {
                _model = new Messages();    
            }
            else
            {
                _model = model;
            }
            
            Message = _model.TextOfMessage;
            Name = _model.NameOfSender;
            Photo = _model.Photo;
            if (_model.DateMessage > 0)
            {   
                TimeMessage = _model.DateMessage.UnixTimestampToDateTime().ToLocalTime().ToString("HH:mm");
                DateMessage = _model.DateMessage.UnixTimestampToDateTime().ToLocalTime();
            }

            // Only an IsViewed value of exactly 1 counts as viewed, and any other value gives
            // false.
            ViewedState = _model.IsViewed == 1;

            // The sign rule is reversed between the roles. With role "1", a negative CourseId
            // means the user's own message. With any other role, a positive CourseId means the
            // user's own message. For example, CourseId -5 gives MyMessagesStudent under role "1"
            // but InterlocutorMessages otherwise. CourseId 0 falls to the interlocutor type in
            // both cases.
            if (role == "1")
            {
                if (_model.CourseId < 0)
                {
                    MessagesItemType = MessageItemType.MyMessagesStudent;
                }
                else
                {
                    MessagesItemType = MessageItemType.InterlocutorMessagesStudent;
                }
            }
            else
            {
                if (_model.CourseId > 0)
                {
                    MessagesItemType = MessageItemType.MyMessages;
                }
                else
                {
                    MessagesItemType = MessageItemType.InterlocutorMessages;
                }
            }

            // This replaces the empty list set at the start with the model's own list.
            Attachments = _model.Attachments;
        }

        /// <summary>
        /// Header rows leave _model null, so MessageId must be read only on rows built from a
        /// message record.
        /// </summary>
        public MessageItemViewModel(string label, DateTime date)
        {
            userManager = Locator.Current.GetService<UserManager>();
            Attachments = new List<Attach>();
            DateMessage = date;
            Message = label;
            MessagesItemType = MessageItemType.Header;
        }
        
        public int MessageId => _model.MessageId;

        [Reactive]
        public string Message { get; set; }

        [Reactive]
        public string Name { get; set; }

        [Reactive]
        public string Photo { get; set; }

        [Reactive]
        public string TimeMessage { get; set; }

        [Reactive]
        public DateTime DateMessage { get; set; }

        [Reactive]
        public bool ViewedState { get; set; }

        [Reactive]
        public MessageItemType MessagesItemType { get; set; }

        [Reactive]
        public int PreviousMessage{ get; set; }
        
        [Reactive]
        public List<Attach> Attachments { get; set; }
        
        [Reactive]
        public bool ShowDeleter { get; set; }
    }
}
