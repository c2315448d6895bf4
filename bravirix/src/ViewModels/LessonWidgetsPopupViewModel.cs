/*
 * Drives the editor for one lesson widget. Picking a kind, or prefilling from an edited widget,
 * sets Kind, and Kind together with TestTypeIndex decides which editor flags are on. Content
 * builds the JSON for the text, link, test and table kinds; the file and image kinds instead
 * upload the picked file as a stream part. Save picks the Create or Edit call by whether Widget is
 * null, and Delete removes an existing widget. Both close the popup with true only when the server
 * reports success. The answers of a test can be added, removed, checked and reordered by drag and
 * drop.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.Courses;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Refit;
using Splat;
using Xamarin.Essentials;

namespace bravirix.ViewModels
{
    /// <summary>
    /// A widget of a lesson as the teacher writes it, in the phone and the tablet popup: the kind
    /// picked from the list (a new widget) or given by the widget (an edited one), its content,
    /// then Create…Widget at Sort, Edit…Widget or DeleteWidget. CloseCommand carries true once
    /// the server has the change and false on Cancel.
    /// </summary>
    public class LessonWidgetsPopupViewModel : BasePopupViewModel
    {
        /// <summary>
        /// The kinds of the list, as the server names them, in the order of their names.
        /// </summary>
        private static readonly string[] KindAliases = { "text", "onlinevideo", "onlinemusic", "test", "table", "file", "image" };
        /// <summary>
        /// Each alias array lines up by index with its translated list below, so the index chosen
        /// in a picker maps directly to the server's name.
        /// </summary>
        private static readonly string[] StyleAliases = { "header", "text", "quote" };
        private static readonly string[] AlignAliases = { "left", "center", "right", "justify" };
        private static readonly string[] TestTypeAliases = { "radio", "checkbox", "open" };

        private readonly IContentApi contentApi;
        /// <summary>
        /// dragged and draggedOver hold the drag in progress, and Dropped clears both.
        /// </summary>
        private AnswerItem dragged;
        private AnswerItem draggedOver;
        /// <summary>
        /// The file chosen by PickFile. While it is null, Save refuses a file or image widget, even
        /// one being edited.
        /// </summary>
        private FileResult picked;

        public string LessonId { get; set; }

        /// <summary>
        /// The 0-based place of a new widget.
        /// </summary>
        public int Sort { get; set; }

        /// <summary>
        /// The widget being edited; null for a new one.
        /// </summary>
        [Reactive] public Widget Widget { get; set; }

        [Reactive] public string Kind { get; set; }

        public List<string> Kinds { get; } = new List<string> { "Lesson_TextWidget".TryTranslate(), "Lesson_VideoWidget".TryTranslate(), "Lesson_AudioWidget".TryTranslate(), "Lesson_TestWidget".TryTranslate(), "Lesson_TableWidget".TryTranslate(), "Lesson_FileWidget".TryTranslate(), "Lesson_ImageWidget".TryTranslate() };

        public List<string> Styles { get; } = new List<string> { "Lesson_StyleHeader".TryTranslate(), "Lesson_StyleText".TryTranslate(), "Lesson_StyleQuote".TryTranslate() };

        public List<string> Aligns { get; } = new List<string> { "Lesson_AlignLeft".TryTranslate(), "Lesson_AlignCenter".TryTranslate(), "Lesson_AlignRight".TryTranslate(), "Lesson_AlignJustify".TryTranslate() };

        public List<string> TestTypes { get; } = new List<string> { "Lesson_TestRadio".TryTranslate(), "Lesson_TestCheckbox".TryTranslate(), "Lesson_TestOpen".TryTranslate() };

        [Reactive] public string Text { get; set; }

        /// <summary>
        /// Starts at 1, the plain text style, rather than the header style.
        /// </summary>
        [Reactive] public int StyleIndex { get; set; } = 1;

        [Reactive] public int AlignIndex { get; set; }

        [Reactive] public string Link { get; set; }

        [Reactive] public int TestTypeIndex { get; set; }

        [Reactive] public string Question { get; set; }

        /// <summary>
        /// The right answer of an open question.
        /// </summary>
        [Reactive] public string OpenAnswer { get; set; }

        public ObservableCollection<AnswerItem> Answers { get; } = new ObservableCollection<AnswerItem>();

        /// <summary>
        /// A table as text: a row a line, the cells parted by ";".
        /// </summary>
        [Reactive] public string Table { get; set; }

        [Reactive] public string FileName { get; set; }

        [Reactive] public bool IsKindList { get; set; } = true;

        [Reactive] public bool IsEdited { get; set; }

        [Reactive] public bool IsText { get; set; }

        [Reactive] public bool IsLink { get; set; }

        [Reactive] public bool IsTest { get; set; }

        [Reactive] public bool IsRadio { get; set; }

        [Reactive] public bool IsCheckbox { get; set; }

        [Reactive] public bool IsOpen { get; set; }

        [Reactive] public bool IsTable { get; set; }

        [Reactive] public bool IsFile { get; set; }

        public ReactiveCommand<string, Unit> SelectedRowItemCommand { get; }

        public ReactiveCommand<Unit, Unit> PickFileCommand { get; }

        public ReactiveCommand<Unit, Unit> SaveCommand { get; }

        public ReactiveCommand<Unit, Unit> DeleteCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> AddAnswerCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> DeleteAnswerCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> PressRadioBoxCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> PressCheckBoxCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> ItemDraggedCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> ItemDraggedOverCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> ItemDroppedCommand { get; }

        public LessonWidgetsPopupViewModel()
        {
            contentApi = Locator.Current.GetService<IContentApi>();

            // The tapped row's translated name is found in Kinds, and the same index picks the
            // alias. A name not in Kinds would give index -1 and throw, and SetupErrors shows that
            // error in Errors.
            SelectedRowItemCommand = ReactiveCommand.Create<string>(name => Kind = KindAliases[Kinds.IndexOf(name)]);
            PickFileCommand = ReactiveCommand.CreateFromTask(PickFile);
            SaveCommand = ReactiveCommand.CreateFromTask(Save);
            DeleteCommand = ReactiveCommand.CreateFromTask(Delete);
            // A null item adds the new answer at the end; otherwise the new answer goes directly
            // after the given one.
            AddAnswerCommand = ReactiveCommand.Create<AnswerItem>(item => Answers.Insert(item == null ? Answers.Count : Answers.IndexOf(item) + 1, NewAnswer()));
            DeleteAnswerCommand = ReactiveCommand.Create<AnswerItem>(item => Answers.Remove(item));
            // Works like a radio group: the pressed answer is checked and every other answer is
            // unchecked.
            PressRadioBoxCommand = ReactiveCommand.Create<AnswerItem>(item => Answers.ToList().ForEach(answer => answer.IsChecked = answer == item));
            PressCheckBoxCommand = ReactiveCommand.Create<AnswerItem>(item => item.IsChecked = !item.IsChecked);
            ItemDraggedCommand = ReactiveCommand.Create<AnswerItem>(item => dragged = item);
            ItemDraggedOverCommand = ReactiveCommand.Create<AnswerItem>(DraggedOver);
            ItemDroppedCommand = ReactiveCommand.Create<AnswerItem>(Dropped);

            this.WhenAnyValue(vm => vm.Widget).Where(widget => widget != null).Subscribe(Prefill);
            // WhenAnyValue also fires once when subscribed, so ShowEditor runs at the start with
            // Kind null and the kind list shows.
            this.WhenAnyValue(vm => vm.Kind, vm => vm.TestTypeIndex).Subscribe(_ => ShowEditor());

            SetupErrors();
        }

        private void ShowEditor()
        {
            IsKindList = Kind == null;
            IsText = Kind == "text";
            IsLink = Kind == "onlinevideo" || Kind == "onlinemusic";
            IsTest = Kind == "test";
            IsRadio = IsTest && TestTypeIndex == 0;
            IsCheckbox = IsTest && TestTypeIndex == 1;
            IsOpen = IsTest && TestTypeIndex == 2;
            IsTable = Kind == "table";
            IsFile = Kind == "file" || Kind == "image";
            // Only an empty list gets two blank answers, so a switch of test type keeps the
            // answers already there.
            if (IsTest && Answers.Count == 0)
            {
                Answers.Add(NewAnswer());
                Answers.Add(NewAnswer());
            }
        }

        /// <summary>
        /// An empty answer; its Id only tells the rows apart here, the saved answers are numbered
        /// in their order.
        /// </summary>
        private AnswerItem NewAnswer()
        {
            // Uses the highest numeric Id plus one. For example, Ids 1, 2 and 5 give 6, and an
            // empty list gives 1. Every Id must parse as an int.
            return new AnswerItem { Id = (Answers.Select(answer => int.Parse(answer.Id)).DefaultIfEmpty(0).Max() + 1).ToString() };
        }

        /// <summary>
        /// The editor of the widget's kind, filled from its content as WidgetItemViewModel reads it.
        /// </summary>
        private void Prefill(Widget widget)
        {
            // Missing content is parsed as an empty object.
            var json = widget.WidgetContent?.ToString() ?? "{}";
            if (widget.WidgetType == "test")
            {
                var type = JsonSerializer.Deserialize<TypeTest>(json).Type;
                // Any type other than open or checkbox, including no type, is treated as radio.
                TestTypeIndex = type == "open" ? 2 : type == "checkbox" ? 1 : 0;
                if (type == "open")
                {
                    var open = JsonSerializer.Deserialize<OpenTestWidget>(json);
                    Question = open.Question;
                    OpenAnswer = open.Answers;
                }
                else
                {
                    var test = JsonSerializer.Deserialize<OtherTestWidget>(json);
                    // RightAnswers is a comma-separated list of answer keys, and each key found in
                    // it checks that answer.
                    var right = (test.RightAnswers ?? string.Empty).Split(',');
                    Question = test.Question;
                    Answers.Clear();
                    // Answers are sorted by their numeric keys, so key 10 comes after 9, not after
                    // 1.
                    foreach (var answer in test.Answers.OrderBy(a => int.Parse(a.Key)))
                    {
                        Answers.Add(new AnswerItem { Id = answer.Key, Answer = answer.Value, IsChecked = right.Contains(answer.Key) });
                    }
                }
            }
            else if (widget.WidgetType == "table")
            {
                // Cells are joined by ; and rows by newlines, the same form that Content splits
                // apart again.
                Table = string.Join("\n", JsonSerializer.Deserialize<string[][]>(json).Select(row => string.Join(";", row)));
            }
            else if (widget.WidgetType == "file")
            {
                FileName = JsonSerializer.Deserialize<Models.RestResponse.FileWidget>(json).Name;
            }
            else
            {
                var content = JsonSerializer.Deserialize<WidgetParse>(json);
                Text = content.Text;
                Link = content.Link;
                // A missing or unknown style or align gives IndexOf -1, which falls back to index
                // 0.
                StyleIndex = Math.Max(Array.IndexOf(StyleAliases, content.Style), 0);
                AlignIndex = Math.Max(Array.IndexOf(AlignAliases, content.Align), 0);
            }

            // Kind is set after the fields are filled, so ShowEditor sees the loaded answers and
            // does not add blank ones.
            Kind = widget.WidgetType;
            IsEdited = true;
        }

        /// <summary>
        /// Opens a gap above the answer when the dragged one comes from below, and under it when
        /// the dragged one comes from above.
        /// </summary>
        private void DraggedOver(AnswerItem item)
        {
            draggedOver = item;
            // down is true when the dragged answer sits above the hovered one, for example when
            // index 0 is dragged over index 2.
            var down = Answers.IndexOf(dragged) < Answers.IndexOf(item);
            foreach (var answer in Answers)
            {
                // Only the hovered answer opens a gap, and it opens none when it is the dragged
                // answer itself.
                answer.IsBeingDraggedOver = answer == item && item != dragged && !down;
                answer.IsBeingDraggedDown = answer == item && item != dragged && down;
            }
        }

        /// <summary>
        /// The dragged answer takes the place of the one it is dropped on (the last one dragged
        /// over when the drop names none).
        /// </summary>
        private void Dropped(AnswerItem item)
        {
            var target = item ?? draggedOver;
            // The Contains check skips a drop when the dragged answer was deleted during the drag.
            if (dragged != null && target != null && Answers.Contains(dragged))
            {
                // Move takes the dragged answer out and inserts it at the target's index. For
                // example, dropping A onto C in A, B, C gives B, C, A.
                Answers.Move(Answers.IndexOf(dragged), Answers.IndexOf(target));
            }

            // The gap flags are cleared on every drop, whether or not anything moved.
            Answers.ToList().ForEach(answer => answer.IsBeingDraggedOver = answer.IsBeingDraggedDown = false);
            dragged = draggedOver = null;
        }

        private async Task PickFile()
        {
            // Images come from the photo picker and other files from the file picker, filtered by
            // Extensions.CustomFileTypes. A cancelled pick returns null and keeps the earlier
            // file.
            var file = Kind == "image" ? await MediaPicker.PickPhotoAsync() : await FilePicker.PickAsync(new PickOptions { FileTypes = Extensions.CustomFileTypes });
            if (file != null)
            {
                picked = file;
                FileName = file.FileName;
            }
        }

        /// <summary>
        /// The content JSON of the text, link, test and table kinds, keyed as the content classes
        /// read it.
        /// </summary>
        private string Content()
        {
            switch (Kind)
            {
                case "text":
                    // Style and Align are sent as aliases. For example, StyleIndex 1 with
                    // AlignIndex 0 gives text and left.
                    return JsonSerializer.Serialize(new { Text, Style = StyleAliases[StyleIndex], Align = AlignAliases[AlignIndex] });
                case "test" when TestTypeIndex == 2:
                    // An open test sends its single right answer text under Answers.
                    return JsonSerializer.Serialize(new { Type = TestTypeAliases[TestTypeIndex], Question, Answers = OpenAnswer });
                case "test":
                    // Answers are renumbered 1, 2, 3 in their current order, so a drag reorder
                    // changes the saved keys. For example, checking the second and third answers
                    // gives RightAnswers 2,3.
                    var answers = Answers.Select((answer, i) => new { Id = (i + 1).ToString(), answer.Answer, answer.IsChecked }).ToList();
                    return JsonSerializer.Serialize(new
                    {
                        Type = TestTypeAliases[TestTypeIndex],
                        Question,
                        Answers = answers.ToDictionary(answer => answer.Id, answer => answer.Answer ?? string.Empty),
                        RightAnswers = string.Join(",", answers.Where(answer => answer.IsChecked).Select(answer => answer.Id))
                    });
                case "table":
                    // Rows are split on newlines and cells on ; with surrounding spaces trimmed.
                    // For example, a; b, a newline, then c gives rows [a, b] and [c].
                    return JsonSerializer.Serialize((Table ?? string.Empty).Split('\n').Select(row => row.Split(';').Select(cell => cell.Trim()).ToArray()).ToArray());
                default:
                    // The onlinevideo and onlinemusic kinds reach this branch and send only Link.
                    return JsonSerializer.Serialize(new { Link });
            }
        }

        private async Task Save()
        {
            // id is null for a new widget. Only the Edit calls use it, and they run only when
            // Widget is set.
            var id = Widget?.WidgetId.ToString();
            Func<Task<string>> request;
            if (Kind == "file" || Kind == "image")
            {
                if (picked == null)
                {
                    Errors.Clear();
                    Errors.Add("Lesson_NoFile".TryTranslate());
                    return;
                }

                // An image goes through Extensions.ImageTransform and is sent as JPEG with a .jpg
                // name. Any other file is sent as it is, as octet-stream.
                var path = Kind == "image" ? await Extensions.ImageTransform(picked) : picked.FullPath;
                var name = Kind == "image" ? Path.GetFileNameWithoutExtension(picked.FileName) + ".jpg" : picked.FileName;
                // part is a factory, so each time the request runs it opens a fresh stream of the
                // file.
                Func<StreamPart> part = () => new StreamPart(File.OpenRead(path), name, Kind == "image" ? "image/jpeg" : "application/octet-stream");
                // A null Widget means create at LessonId and Sort; otherwise the widget is edited
                // by id.
                request = Kind == "image"
                    ? (Widget == null ? (Func<Task<string>>)(() => contentApi.CreateImageWidget(LessonId, Sort, part())) : () => contentApi.EditImageWidget(id, part()))
                    : (Widget == null ? (Func<Task<string>>)(() => contentApi.CreateFileWidget(LessonId, Sort, part())) : () => contentApi.EditFileWidget(id, part()));
            }
            else
            {
                var content = Content();
                switch (Kind)
                {
                    case "text":
                        request = Widget == null ? (Func<Task<string>>)(() => contentApi.CreateTextWidget(LessonId, Sort, content)) : () => contentApi.EditTextWidget(id, content);
                        break;
                    case "onlinevideo":
                        request = Widget == null ? (Func<Task<string>>)(() => contentApi.CreateVideoWidget(LessonId, Sort, content)) : () => contentApi.EditVideoWidget(id, content);
                        break;
                    case "onlinemusic":
                        request = Widget == null ? (Func<Task<string>>)(() => contentApi.CreateAudioWidget(LessonId, Sort, content)) : () => contentApi.EditAudioWidget(id, content);
                        break;
                    case "test":
                        request = Widget == null ? (Func<Task<string>>)(() => contentApi.CreateTestWidget(LessonId, Sort, content)) : () => contentApi.EditTestWidget(id, content);
                        break;
                    default:
                        // Table, and any kind not named above, is sent as a table widget.
                        request = Widget == null ? (Func<Task<string>>)(() => contentApi.CreateTableWidget(LessonId, Sort, content)) : () => contentApi.EditTableWidget(id, content);
                        break;
                }
            }

            // RequestApi turns a failing call into a failed response instead of throwing, so
            // IsBusy is set back to false after every call.
            IsBusy = true;
            var response = await RequestApi<object>(request);
            IsBusy = false;
            if (response.IsSuccess)
            {
                // The popup closes with true only on success. On failure it stays open and the
                // error is shown in Errors.
                await CloseCommand.Execute(true);
            }
        }

        private async Task Delete()
        {
            // Deletes by the edited widget's Id and, like Save, closes with true only on success.
            var response = await RequestApi<object>(() => contentApi.DeleteWidget(Widget.WidgetId.ToString()));
            if (response.IsSuccess)
            {
                await CloseCommand.Execute(true);
            }
        }
    }
}
