using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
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
    /// page, under the lesson's header and over the end of editing; a widget is added, edited or
    /// deleted in the widgets popup and moved by dragging it by its move handle, then the lesson is loaded again.
    /// </summary>
    public class EditLessonPageViewModel : BasePageViewModel
    {
        private readonly IContentApi contentApi;
        private List<Widget> models = new List<Widget>();
        private WidgetItemViewModel dragged;

        [Reactive] public string CourseId { get; set; }

        [Reactive] public string LessonId { get; set; }

        [Reactive] public WidgetItemViewModel HeaderItem { get; set; }

        public WidgetItemViewModel FooterItem { get; } = new WidgetItemViewModel(null, true) { WidgetType = TypeOfWidget.LessonFooter };

        public bool EditLessonPage => true;

        public ObservableCollection<WidgetItemViewModel> Widgets { get; } = new ObservableCollection<WidgetItemViewModel>();

        public ReactiveCommand<WidgetItemViewModel, Unit> AddWidgetCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> EditWidgetCommand { get; }

        public ReactiveCommand<Unit, Unit> CompleteEditCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> ItemDraggedCommand { get; }

        public ReactiveCommand<WidgetItemViewModel, Unit> ItemDroppedCommand { get; }

        public EditLessonPageViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();

            AddWidgetCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item => OpenWidgetsPopup(vm =>
            {
                vm.LessonId = LessonId;
                vm.Sort = item == null || item.WidgetType == TypeOfWidget.LessonHeader ? 0 : Widgets.IndexOf(item) + 1;
            }));
            EditWidgetCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(item => OpenWidgetsPopup(vm =>
            {
                vm.LessonId = LessonId;
                vm.Widget = models.First(model => model.WidgetId == item.WidgetId);
            }));
            CompleteEditCommand = ReactiveCommand.Create(() => GoBack());
            ItemDraggedCommand = ReactiveCommand.Create<WidgetItemViewModel>(item => dragged = item);
            ItemDroppedCommand = ReactiveCommand.CreateFromTask<WidgetItemViewModel>(Dropped);

            LoadOnAppearing(this.WhenAnyValue(vm => vm.LessonId), Load);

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

            HeaderItem = new WidgetItemViewModel(null, true) { LessonTitle = response.Result.Title, LessonImage = response.Result.Image };
            models = response.Result.Widgets.OrderBy(w => w.WidgetSort).ToList();
            Widgets.Clear();
            foreach (var widget in models)
            {
                Widgets.Add(new WidgetItemViewModel(widget, true));
            }
        }

        /// <summary>
        /// The widgets popup (the tablet's on a tablet); the lesson is loaded again once the
        /// popup closes with the server's change.
        /// </summary>
        private async Task OpenWidgetsPopup(Action<LessonWidgetsPopupViewModel> configure)
        {
            await Interactions.Popup<LessonWidgetsPopupViewModel>.Interaction.Handle(vm =>
            {
                configure(vm);
                vm.CloseCommand
                    .Take(1)
                    .Where(result => result is bool changed && changed)
                    .SelectMany(_ => Observable.FromAsync(Load))
                    .Subscribe();
            });
        }

        /// <summary>
        /// The dragged widget takes the place of the one it is dropped on.
        /// </summary>
        private async Task Dropped(WidgetItemViewModel item)
        {
            var place = Widgets.IndexOf(item);
            if (dragged == null || dragged == item || place < 0)
            {
                return;
            }

            var response = await RequestApi<object>(() => contentApi.SortWidget(dragged.WidgetId.ToString(), place.ToString()));
            dragged = null;
            if (response.IsSuccess)
            {
                await Load();
            }
        }
    }
}
