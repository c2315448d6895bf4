/*
 * Builds one lesson row's display state from a NavigationLesson once, in the constructor, by
 * copying its values. The flags that depend on the lesson's place in its section stay at their
 * defaults here: first, last and whether the next lesson is completed.
 * SectionItemViewModel.UpdateLessons sets those flags and sets SectionId and HasSection again.
 */
using bravirix.Models.RestResponse;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.Cells.Courses
{
    /// <summary>
    /// One lesson row of the course contents and of the course structure.
    /// </summary>
    public class LessonItemViewModel : ReactiveObject
    {
        public LessonItemViewModel(NavigationLesson lesson)
        {
            Lesson = lesson;
            LessonId = lesson.Id;
            SectionId = lesson.CategoryId;
            // Category 0 means the lesson has no section, which matches the section whose Id is 0.
            HasSection = lesson.CategoryId != 0;
            Title = lesson.Title;
            IsCompletedLesson = lesson.Completed;
            // FirstViewStatus is on for a viewed or completed lesson and SecondViewStatus only for
            // a completed one. For example, Viewed true with Completed false gives true and false.
            FirstViewStatus = lesson.Viewed || lesson.Completed;
            SecondViewStatus = lesson.Completed;
            IsNotAvailableLesson = !lesson.Available;
            // Any nonzero Stop value marks a stop lesson.
            IsStopLesson = lesson.Stop != 0;
        }

        public NavigationLesson Lesson { get; }

        public int LessonId { get; }

        [Reactive] public int SectionId { get; set; }

        [Reactive] public bool HasSection { get; set; }

        [Reactive] public string Title { get; set; }

        [Reactive] public int LessonSerialNumber { get; set; }

        [Reactive] public bool IsFirstLesson { get; set; }

        [Reactive] public bool IsLastLesson { get; set; }

        [Reactive] public bool IsCompletedLesson { get; set; }

        [Reactive] public bool NextLessonIsCompleted { get; set; }

        [Reactive] public bool FirstViewStatus { get; set; }

        [Reactive] public bool SecondViewStatus { get; set; }

        [Reactive] public bool IsNotAvailableLesson { get; set; }

        [Reactive] public bool IsStopLesson { get; set; }

        [Reactive] public bool ControlIsVisible { get; set; }

        [Reactive] public bool IsBeingDraggedOver { get; set; }

        [Reactive] public bool IsBeingDraggedDown { get; set; }
    }
}
