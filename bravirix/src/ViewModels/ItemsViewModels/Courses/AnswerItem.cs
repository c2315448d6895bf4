using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace bravirix.ViewModels.ItemsViewModels.Courses
{
    public class AnswerItem : ReactiveObject
    {
        [Reactive]
        public string Id { get; set; }

        [Reactive]
        public string Answer { get; set; }

        [Reactive]
        public bool IsChecked { get; set; }

        [Reactive]
        public bool IsRightAnswer { get; set; }

        [Reactive]
        public int Sort { get; set; }

        /// <summary>
        /// A dragged answer hovers this one: the gap opens above it (over) or under it (down).
        /// </summary>
        [Reactive]
        public bool IsBeingDraggedOver { get; set; }

        [Reactive]
        public bool IsBeingDraggedDown { get; set; }
    }
}
