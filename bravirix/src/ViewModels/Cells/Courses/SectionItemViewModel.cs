/*
 * Wraps a NavigationSection as a section row that holds one LessonItemViewModel for each lesson,
 * in the server's order. UpdateLessons writes this section's Id and the flags that depend on each
 * lesson's place into every lesson, then derives the section's own completion flags. The
 * constructor runs it once. Nothing in this class runs it again when LessonCollection changes, so
 * it must be called after lessons are added, removed or moved.
 */
using System.Collections.ObjectModel;
using System.Linq;
using bravirix.Models.RestResponse;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.Cells.Courses
{
    /// <summary>
    /// One section of the course with its lessons; SectionId 0 holds the lessons of no section.
    /// </summary>
    public class SectionItemViewModel : ReactiveObject
    {
        public SectionItemViewModel(NavigationSection section)
        {
            SectionId = section.Id;
            Title = section.Title;
            LessonCollection = new ObservableCollection<LessonItemViewModel>(section.Lessons.Select(l => new LessonItemViewModel(l)));
            UpdateLessons();
        }

        public int SectionId { get; }

        [Reactive] public string Title { get; set; }

        [Reactive] public bool IsFirstSection { get; set; }

        [Reactive] public bool IsCompletedSection { get; set; }

        [Reactive] public bool ExpandedViewStatus { get; set; }

        [Reactive] public bool FirstLessonIsCompleted { get; set; }

        [Reactive] public bool ControlIsVisible { get; set; }

        [Reactive] public bool IsBeingDraggedOver { get; set; }

        [Reactive] public bool IsBeingDraggedDown { get; set; }

        [Reactive] public bool IsLessonBeingDraggedDown { get; set; }

        public ObservableCollection<LessonItemViewModel> LessonCollection { get; }

        /// <summary>
        /// The same collection under a second name, not a copy.
        /// </summary>
        public ObservableCollection<LessonItemViewModel> NavigationLessonCollection => LessonCollection;

        /// <summary>
        /// Sets the flags that depend on a lesson's place among the others of the section.
        /// </summary>
        public void UpdateLessons()
        {
            for (var i = 0; i < LessonCollection.Count; i++)
            {
                var lesson = LessonCollection[i];
                lesson.SectionId = SectionId;
                // A lesson moved into this section takes this section's SectionId and HasSection.
                lesson.HasSection = SectionId != 0;
                lesson.IsFirstLesson = i == 0;
                lesson.IsLastLesson = i == LessonCollection.Count - 1;
                // The last lesson has no next lesson and gets false. For example, completed flags
                // true, false, true give NextLessonIsCompleted false, true, false.
                lesson.NextLessonIsCompleted = i < LessonCollection.Count - 1 && LessonCollection[i + 1].IsCompletedLesson;
            }
            FirstLessonIsCompleted = LessonCollection.Count > 0 && LessonCollection[0].IsCompletedLesson;
            // The Count check keeps an empty section from showing as completed, although All is
            // true on an empty list.
            IsCompletedSection = LessonCollection.Count > 0 && LessonCollection.All(l => l.IsCompletedLesson);
        }
    }
}
