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
    }
}
