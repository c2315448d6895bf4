/*
 * Keeps an editable outline of a course's sections and lessons and turns every user gesture into
 * one server call followed by a full reload. Load fetches the course navigation, stores it in
 * App.CourseNavigation and rebuilds SectionsCollection. Every add, rename, delete and reorder goes
 * through Change, which reloads only when the request succeeds, so the lists are never edited in
 * place. Names are asked through AskName, and deletions are confirmed first. Dragging shares the
 * draggedItem field: drag-starting commands store the item, drag-over commands set marker flags on
 * the target, and drop commands read and clear the field before sending the new position.
 */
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
using bravirix.ViewModels.Cells.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// The structure of a course for its teacher: add, rename, delete and reorder (drag and drop)
    /// sections and lessons; every change is sent to the server, then the structure is reloaded.
    /// </summary>
    public class EditCoursePageViewModel : BasePageViewModel
    {
        /// <summary>
        /// Resolved once from the Splat locator; every request of this page goes through it.
        /// </summary>
        private readonly IContentApi contentApi;

        /// <summary>
        /// The section or lesson whose drag started last; drag-over and drop handlers test its type
        /// to choose the kind of move. Drops and Load set it back to null, so a drop with no new
        /// drag start sends nothing.
        /// </summary>
        private object draggedItem;

        /// <summary>
        /// Observed by the WhenAnyValue passed to LoadOnAppearing, and used in the edit-lesson
        /// route and in CreateSection and CreateLesson.
        /// </summary>
        [Reactive] public string CourseId { get; set; }

        /// <summary>
        /// Null when the navigation response has no Course.
        /// </summary>
        [Reactive] public string Title { get; set; }

        /// <summary>
        /// Rebuilt from scratch by each Load. Only the first item gets IsFirstSection, and sections
        /// with SectionId 0 are left out of sort positions (see Sections).
        /// </summary>
        public ObservableCollection<SectionItemViewModel> SectionsCollection { get; } = new ObservableCollection<SectionItemViewModel>();

        public ReactiveCommand<Unit, Unit> AddSectionCommand { get; }

        /// <summary>
        /// Show goes through ShowControl, which also hides the strip on every other item; Hide only
        /// clears the one item it is given.
        /// </summary>
        public ReactiveCommand<SectionItemViewModel, Unit> SectionControlShowCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> SectionControlHideCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> OpenPopupManagementSectionCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> OpenPopupAddLessonToSectionCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> DeleteSectionCommand { get; }
        /// <summary>
        /// Drag commands are expected in order: DragStarting stores the item, DragOver and
        /// DragLeave set or clear marks, and Drop sends the move.
        /// </summary>
        public ReactiveCommand<SectionItemViewModel, Unit> SectionDragStartingCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> SectionDragOverCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> SectionDragLeaveCommand { get; }
        public ReactiveCommand<SectionItemViewModel, Unit> SectionDropCommand { get; }

        public ReactiveCommand<LessonItemViewModel, Unit> LessonControlShowCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> LessonControlHideCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> OpenPageManagementLessonCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> OpenPopupManagementLessonCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> OpenPopupAddLessonByLessonCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> DeleteLessonCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> LessonDragStartingCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> LessonDragOverCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> LessonDragLeaveCommand { get; }
        public ReactiveCommand<LessonItemViewModel, Unit> LessonDropCommand { get; }

        public EditCoursePageViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();

            AddSectionCommand = ReactiveCommand.CreateFromTask(AddSection);

            SectionControlShowCommand = ReactiveCommand.Create<SectionItemViewModel>(section => ShowControl(section));
            SectionControlHideCommand = ReactiveCommand.Create<SectionItemViewModel>(section => section.ControlIsVisible = false);
            OpenPopupManagementSectionCommand = ReactiveCommand.CreateFromTask<SectionItemViewModel>(RenameSection);
            // Adding from a section appends: the sort sent is the section's lesson count, so a
            // section with 3 lessons (indexes 0 to 2) sends sort 3.
            OpenPopupAddLessonToSectionCommand = ReactiveCommand.CreateFromTask<SectionItemViewModel>(section => AddLesson(section, section.LessonCollection.Count));
            DeleteSectionCommand = ReactiveCommand.CreateFromTask<SectionItemViewModel>(DeleteSection);
            SectionDragStartingCommand = ReactiveCommand.Create<SectionItemViewModel>(section => draggedItem = section);
            SectionDragOverCommand = ReactiveCommand.Create<SectionItemViewModel>(SectionDragOver);
            SectionDragLeaveCommand = ReactiveCommand.Create<SectionItemViewModel>(ClearDragMarks);
            SectionDropCommand = ReactiveCommand.CreateFromTask<SectionItemViewModel>(SectionDrop);

            LessonControlShowCommand = ReactiveCommand.Create<LessonItemViewModel>(lesson => ShowControl(lesson));
            LessonControlHideCommand = ReactiveCommand.Create<LessonItemViewModel>(lesson => lesson.ControlIsVisible = false);
            OpenPageManagementLessonCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(async lesson =>
                await Interactions.Navigate.Handle($"{Routes.EDITLESSONPAGE}?course_id={CourseId}&lesson_id={lesson.LessonId}"));
            OpenPopupManagementLessonCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(RenameLesson);
            // Adding from a lesson inserts just after it: a lesson at index 1 sends sort 2.
            // SectionOf is called twice and returns the same section both times.
            OpenPopupAddLessonByLessonCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(lesson =>
                AddLesson(SectionOf(lesson), SectionOf(lesson).LessonCollection.IndexOf(lesson) + 1));
            DeleteLessonCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(DeleteLesson);
            LessonDragStartingCommand = ReactiveCommand.Create<LessonItemViewModel>(lesson => draggedItem = lesson);
            LessonDragOverCommand = ReactiveCommand.Create<LessonItemViewModel>(LessonDragOver);
            LessonDragLeaveCommand = ReactiveCommand.Create<LessonItemViewModel>(ClearDragMarks);
            LessonDropCommand = ReactiveCommand.CreateFromTask<LessonItemViewModel>(LessonDrop);

            // The load is tied to CourseId, so a new course id leads to a new structure.
            LoadOnAppearing(this.WhenAnyValue(vm => vm.CourseId), Load);

            SetupErrors();
        }

        private async Task Load()
        {
            // IsBusy is cleared before the result is checked, so a failed request does not leave
            // the page busy. On failure the lists and App.CourseNavigation keep their old values.
            IsBusy = true;
            var response = await RequestApi<CourseNavigation>(() => contentApi.Navigation(CourseId));
            IsBusy = false;
            if (!response.IsSuccess)
            {
                return;
            }

            // Shared state: LessonPageViewModel builds its lesson strip from this value.
            App.CourseNavigation = response.Result;
            Title = response.Result.Course?.Title;
            // The old item view models are dropped just below, so a drag started on one of them
            // must not survive the reload.
            draggedItem = null;
            SectionsCollection.Clear();
            foreach (var section in response.Result.Sections)
            {
                var item = new SectionItemViewModel(section);
                // Count is read before the Add, so only the first section gets true.
                item.IsFirstSection = SectionsCollection.Count == 0;
                SectionsCollection.Add(item);
            }
        }

        /// <summary>
        /// Runs a change on the server; on success the structure is loaded again.
        /// </summary>
        private async Task Change(Func<Task<string>> operation)
        {
            // The body is read as object and ignored; only IsSuccess decides. Load is awaited, so
            // the caller's task ends after the reload.
            var response = await RequestApi<object>(operation);
            if (response.IsSuccess)
            {
                await Load();
            }
        }

        private SectionItemViewModel SectionOf(LessonItemViewModel lesson)
        {
            // Contains compares by reference. First throws InvalidOperationException when no
            // section holds the lesson, for example when the lesson is an item from before the
            // last reload.
            return SectionsCollection.First(s => s.LessonCollection.Contains(lesson));
        }

        /// <summary>
        /// The control strip shows on one section or lesson at a time.
        /// </summary>
        private void ShowControl(object item)
        {
            // Both levels are walked with one reference test, so the item may be a section or a
            // lesson, and every other item is hidden.
            foreach (var section in SectionsCollection)
            {
                section.ControlIsVisible = section == item;
                foreach (var lesson in section.LessonCollection)
                {
                    lesson.ControlIsVisible = lesson == item;
                }
            }
        }

        /// <summary>
        /// Asks a name in the structure popup; save runs with the name when Save is pressed
        /// (Cancel or the back key close the popup with nothing saved).
        /// </summary>
        private async Task AskName(string title, string name, Func<string, Task> save)
        {
            // The callback subscribes to the popup's CloseCommand. Only the first close is taken,
            // a bool result is dropped, and any other result is cast to string, with null made
            // empty and spaces trimmed. For example, "  Intro " saves as "Intro", and a name of
            // only spaces is saved as an empty string.
            await Interactions.Popup<CourseStructurePopupViewModel>.Interaction.Handle(vm =>
            {
                vm.Title = title;
                vm.Name = name;
                vm.CloseCommand
                    .Take(1)
                    .Where(result => !(result is bool))
                    .SelectMany(result => Observable.FromAsync(() => save(((string)result ?? "").Trim())))
                    .Subscribe();
            });
        }

        private async Task AddSection()
        {
            // A new section starts with no name in the popup.
            await AskName("CourseStructure_SectionName".TryTranslate(), null, title =>
                Change(() => contentApi.CreateSection(CourseId, title)));
        }

        private async Task RenameSection(SectionItemViewModel section)
        {
            await AskName("CourseStructure_SectionName".TryTranslate(), section.Title, title =>
                Change(() => contentApi.UpdateSection(section.SectionId, title)));
        }

        /// <summary>
        /// The delete request is sent only when the confirmation interaction returns true.
        /// </summary>
        private async Task DeleteSection(SectionItemViewModel section)
        {
            if (await Interactions.Confirms.Handle(new ConfirmArgs("CourseStructure_DeleteSection".TryTranslate(), section.Title, "CourseStructure_Delete".TryTranslate(), "Common_Cancel2".TryTranslate())))
            {
                await Change(() => contentApi.DeleteSection(section.SectionId));
            }
        }

        private async Task AddLesson(SectionItemViewModel section, int sort)
        {
            // The section id and sort are sent as strings; sort comes from the command that called
            // this method.
            await AskName("CourseStructure_LessonName".TryTranslate(), null, title =>
                Change(() => contentApi.CreateLesson(CourseId, section.SectionId.ToString(), title, "0", 0, "0", sort.ToString())));
        }

        private async Task RenameLesson(LessonItemViewModel lesson)
        {
            // The current points, stop and price of the lesson are sent back with the new title,
            // each as a string.
            await AskName("CourseStructure_LessonName".TryTranslate(), lesson.Title, title =>
                Change(() => contentApi.UpdateLesson(lesson.LessonId.ToString(), title, lesson.Lesson.Points.ToString(), lesson.Lesson.Stop.ToString(), lesson.Lesson.Price.ToString())));
        }

        private async Task DeleteLesson(LessonItemViewModel lesson)
        {
            if (await Interactions.Confirms.Handle(new ConfirmArgs("CourseStructure_DeleteLesson".TryTranslate(), lesson.Title, "CourseStructure_Delete".TryTranslate(), "Common_Cancel2".TryTranslate())))
            {
                await Change(() => contentApi.DeleteLesson(lesson.LessonId));
            }
        }

        /// <summary>
        /// The parameter is not read. All flags on every section and lesson are cleared, so at most
        /// one target carries marks. This also serves as the drag-leave handler.
        /// </summary>
        private void ClearDragMarks(object item)
        {
            foreach (var section in SectionsCollection)
            {
                section.IsBeingDraggedOver = section.IsBeingDraggedDown = section.IsLessonBeingDraggedDown = false;
                foreach (var lesson in section.LessonCollection)
                {
                    lesson.IsBeingDraggedOver = lesson.IsBeingDraggedDown = false;
                }
            }
        }

        /// <summary>
        /// The sections that can be moved: all but the holder of the lessons of no section.
        /// </summary>
        private List<SectionItemViewModel> Sections()
        {
            // Sort positions are indexes in this list. If SectionsCollection is [id 0, A, B, C],
            // this gives [A, B, C], and C's sort index is 2, not 3.
            return SectionsCollection.Where(s => s.SectionId != 0).ToList();
        }

        /// <summary>
        /// A gap opens where the dragged item will land: above the target when it comes from
        /// below, under it when it comes from above; a lesson over a section lands first in it.
        /// </summary>
        private void SectionDragOver(SectionItemViewModel target)
        {
            // Marks from the previous target are cleared first.
            ClearDragMarks(target);
            if (draggedItem is SectionItemViewModel dragged && dragged != target && target.SectionId != 0)
            {
                var sections = Sections();
                // With sections [A, B, C], dragging A over C gives 0 < 2, so C is marked down.
                // Dragging C over A gives 2 < 0, which is false, so A is marked over.
                var down = sections.IndexOf(dragged) < sections.IndexOf(target);
                target.IsBeingDraggedDown = down;
                target.IsBeingDraggedOver = !down;
            }
            else if (draggedItem is LessonItemViewModel)
            {
                // A lesson marks any section it passes, even the one with id 0. A section dragged
                // over itself or over id 0 falls through both branches and leaves no mark.
                target.IsLessonBeingDraggedDown = true;
            }
        }

        /// <summary>
        /// The dragged section takes the target's place; a dragged lesson becomes the first
        /// lesson of the target section.
        /// </summary>
        private async Task SectionDrop(SectionItemViewModel target)
        {
            ClearDragMarks(target);
            // The field is read and cleared before any await, so a second drop during the request
            // finds null and sends nothing.
            var dragged = draggedItem;
            draggedItem = null;
            if (dragged is SectionItemViewModel section && section != target && target.SectionId != 0 && section.SectionId != 0)
            {
                // With [A, B, C], dropping A on C sends 2, the index C had.
                var sort = Sections().IndexOf(target);
                await Change(() => contentApi.SortSection(section.SectionId, sort));
            }
            else if (dragged is LessonItemViewModel lesson)
            {
                // Unlike section drops, the target's SectionId is not checked here, so a lesson
                // can also be dropped on the section with id 0.
                await Change(() => contentApi.SortLesson(target.SectionId, lesson.LessonId, 0));
            }
        }

        /// <summary>
        /// Only a lesson over another lesson is marked; a section dragged over a lesson leaves no
        /// mark.
        /// </summary>
        private void LessonDragOver(LessonItemViewModel target)
        {
            ClearDragMarks(target);
            if (draggedItem is LessonItemViewModel dragged && dragged != target)
            {
                var section = SectionOf(target);
                // Down only when both lessons are in one section and the dragged one is above. In
                // [L1, L2, L3], L1 over L3 is down and L3 over L1 is over. A lesson from another
                // section is always over, since it will take the target's index.
                var down = SectionOf(dragged) == section && section.LessonCollection.IndexOf(dragged) < section.LessonCollection.IndexOf(target);
                target.IsBeingDraggedDown = down;
                target.IsBeingDraggedOver = !down;
            }
        }

        /// <summary>
        /// The dragged lesson takes the target lesson's place (in the target's section).
        /// </summary>
        private async Task LessonDrop(LessonItemViewModel target)
        {
            ClearDragMarks(target);
            // The as-cast turns a dragged section into null, so it is ignored, but the field is
            // still cleared.
            var dragged = draggedItem as LessonItemViewModel;
            draggedItem = null;
            if (dragged == null || dragged == target)
            {
                return;
            }

            var section = SectionOf(target);
            // The target's index in its own section; in [L1, L2, L3], dropping L1 on L3 sends 2.
            var sort = section.LessonCollection.IndexOf(target);
            // The same-section move uses the two-argument SortLesson. A move from another section
            // uses the three-argument form, which adds the target section's id.
            if (SectionOf(dragged) == section)
            {
                await Change(() => contentApi.SortLesson(dragged.LessonId, sort));
            }
            else
            {
                await Change(() => contentApi.SortLesson(section.SectionId, dragged.LessonId, sort));
            }
        }
    }
}
