/*
 * Turns a course record into a row for the messenger's course list. A null record is replaced by
 * an empty Course, and integer codes are folded into flags: the user's role becomes IsStudent, a
 * positive unread count becomes UnseenMessagesState, and the admission code becomes IsConfirmed.
 */
using bravirix.Common.Enums;
using bravirix.Models.RestResponse;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.ItemsViewModels.Messenger
{
    public class CourseItemViewModelForMessenger : ReactiveUI.ReactiveObject
    {
        private Course _model;

        public CourseItemViewModelForMessenger(Course model)
        {
            if (model == null)
            {
                _model = new Course();
            }
            else
            {
                _model = model;
            }
            
            Title = _model.Title;
            Image = _model.Image;
            CourseId = _model.Id;
            // Only the Student and Request roles mark the user as a student in this course.
            IsStudent = _model.Role == (int)UserInCourseRole.Student || _model.Role == (int)UserInCourseRole.Request;
            UnseenMessages = _model.UnseenMessages;
            // The flag is set only, never cleared, so a count of 0 or below leaves it at false.
            // For example, 3 unread sets it true, while 0 leaves it false.
            if (UnseenMessages > 0)
            {
                UnseenMessagesState = true;
            }

            // Confirmation arrives as an integer, and only Allowed counts as confirmed.
            IsConfirmed = _model.IsConfirmed == (int)AdmissionModel.Allowed;
        }

        [Reactive]
        public int CourseId { get; set; }

        [Reactive]
        public bool IsStudent { get; set; }

        [Reactive]
        public string Image { get; set; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public int UnseenMessages { get; set; }

        [Reactive]
        public bool UnseenMessagesState { get; set; }
        
        [Reactive]
        public bool IsConfirmed { get; set; }
    }
}
