using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// A lesson as its teacher edits it: the widgets from /content/viewpage built for the edit
    /// page, deleted and moved on the server, then loaded again.
    /// </summary>
    public class EditLessonPageViewModel : BasePageViewModel
    {
        private readonly IContentApi contentApi;

        [Reactive] public string CourseId { get; set; }

        [Reactive] public string LessonId { get; set; }

        [Reactive] public string LessonTitle { get; set; }

        public bool EditLessonPage => true;

        public ObservableCollection<WidgetItemViewModel> Widgets { get; } = new ObservableCollection<WidgetItemViewModel>();

        public ReactiveCommand<WidgetItemViewModel, Unit> AddWidgetCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> DeleteWidgetCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> MoveUpCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> MoveDownCommand { get; }

        public EditLessonPageViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();

            AddWidgetCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(AddWidget);
            DeleteWidgetCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(DeleteWidget);
            MoveUpCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item => MoveWidget(item, -1));
            MoveDownCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item => MoveWidget(item, 1));

            IsAppearingObservable
                .Where(appearing => appearing)
                .Select(_ => this.WhenAnyValue(vm => vm.LessonId).Where(id => !string.IsNullOrEmpty(id)).Take(1))
                .Switch()
                .SelectMany(_ => Observable.FromAsync(Load))
                .Subscribe()
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task Load()
        {
            IsBusy = true;
            var response = await RequestApi<Lesson>(() => contentApi.Lesson(LessonId));
            IsBusy = false;
            if (!response.IsSuccess)
            {
                return;
            }

            LessonTitle = response.Result.Title;
            Widgets.Clear();
            foreach (var widget in response.Result.Widgets.OrderBy(w => w.WidgetSort))
            {
                Widgets.Add(new WidgetItemViewModel(widget, true));
            }
        }

        /// <summary>
        /// Asks the text of a new widget in the widgets popup and puts it on the server just
        /// below the item (at the top with no item); Cancel or the back key add nothing.
        /// </summary>
        private async Task AddWidget(WidgetItemViewModel item)
        {
            var sort = item == null ? 0 : Widgets.IndexOf(item) + 1;
            await Interactions.Popup<LessonWidgetsPopupViewModel>.Interaction.Handle(vm =>
            {
                vm.CloseCommand
                    .Take(1)
                    .Where(result => !(result is bool))
                    .SelectMany(result => Observable.FromAsync(() => CreateTextWidget(sort, (string)result)))
                    .Subscribe();
            });
        }

        private async Task CreateTextWidget(int sort, string text)
        {
            var content = JsonSerializer.Serialize(new WidgetParse { Text = text ?? string.Empty, Style = "text", Align = "left" });
            var response = await RequestApi<object>(() => contentApi.CreateTextWidget(LessonId, sort, content));
            if (response.IsSuccess)
            {
                await Load();
            }
        }

        private async Task DeleteWidget(WidgetItemViewModel item)
        {
            var response = await RequestApi<object>(() => contentApi.DeleteWidget(item.WidgetId.ToString()));
            if (response.IsSuccess)
            {
                await Load();
            }
        }

        /// <summary>
        /// The widget's new place is its neighbour's place in the list (0-based, as the server
        /// numbers the widgets); the first widget goes no higher and the last no lower.
        /// </summary>
        private async Task MoveWidget(WidgetItemViewModel item, int step)
        {
            var place = Widgets.IndexOf(item) + step;
            if (place < 0 || place >= Widgets.Count)
            {
                return;
            }

            var response = await RequestApi<object>(() => contentApi.SortWidget(item.WidgetId.ToString(), place.ToString()));
            if (response.IsSuccess)
            {
                await Load();
            }
        }
    }
}
