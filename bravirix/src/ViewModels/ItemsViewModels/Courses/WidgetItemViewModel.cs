/*
 * Turns one course widget from the server into bindable state for a page. The constructor branches
 * on the widget's type string, deserializes its JSON content into the properties that type needs,
 * and sets `WidgetType` so a view can pick a template. For tests it also works out whether the
 * stored answer is correct, wrong or missing. The two commands then let the user change choice
 * answers, and they reset that result when nothing is left selected. Media widgets get sizes from
 * the device display: image dimensions are filled in later, once the image has loaded, while audio
 * embed markup is fetched with a blocking download inside the constructor.
 */
using FFImageLoading;
using bravirix.Models.RestResponse;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using SkiaSharp;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Text.Json;
using System.Threading.Tasks;
using System.Web;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace bravirix.ViewModels.ItemsViewModels.Courses
{
    public class WidgetItemViewModel: ReactiveObject
    {
        public WidgetItemViewModel(Widget model, bool isEditPage)
        {
            // With a null model only these defaults are set, so the widget keeps one point, an
            // empty answer list, working commands and the default `WidgetType`.
            Points = 1;
            OtherTestAnswer = new ObservableCollection<AnswerItem>();
            PressCheckBoxCommand = ReactiveCommand.Create<AnswerItem>(PressCheckBox);
            PressRadioBoxCommand = ReactiveCommand.Create<AnswerItem>(PressRadioBox);
            // The model is kept so later code can reach `WidgetContent` and `WidgetPoints`.
            _model = model;

            if (model != null)
            {
                WidgetId = _model.WidgetId;
                Sort = _model.WidgetSort;
                Points = _model.WidgetPoints;
                if (_model.WidgetType == "table")
                {
                    try
                    {

                        // The content is a JSON array of string arrays, kept jagged; for example
                        // `[["a","b"],["c"]]` gives two rows of two and one cells. If parsing
                        // fails, `TableArray` stays null but the widget is still typed as a table.
                        var rows = JsonSerializer.Deserialize<string[][]>(_model.WidgetContent.ToString());
                        TableArray = new TableItem[rows.Length][];
                        for (int i = 0; i < rows.Length; i++)
                        {
                            TableArray[i] = new TableItem[rows[i].Length];
                            for (int k = 0; k < rows[i].Length; k++)
                            {
                                TableArray[i][k] = new TableItem()
                                {
                                    Cell = rows[i][k]
                                };
                            }
                        }

                    }
                    catch(Exception ex)
                    {

                    }



                    WidgetType = TypeOfWidget.WidgetTable;
                    // Table and test widgets return early because their content does not share the
                    // `WidgetParse` shape that the remaining types deserialize.
                    return;
                }
                else if (_model.WidgetType == "test")
                {
                    // The content is read twice: first only for its `Type` discriminator, then as
                    // the full shape that type needs.
                    var testType = JsonSerializer.Deserialize<TypeTest>(_model.WidgetContent.ToString());
                    if (testType.Type == "open")
                    {
                        WidgetType = TypeOfWidget.WidgetOpen;
                        var openTest = JsonSerializer.Deserialize<OpenTestWidget>(_model.WidgetContent.ToString());
                        Question = openTest.Question;
                        OpenTestAnswer = openTest.Answers;
                        UserOpenTestAnswer = openTest.UserAnswer;
                        UserPoints = _model.WidgetPoints;
                        // Matching ignores case, so a stored answer "Paris" and a user answer
                        // "paris" count as correct; an empty user answer that does not match is
                        // shown as no answer.
                        if (openTest.Answers?.ToLower() == openTest.UserAnswer.ToLower())
                        {
                            CorrectAnswer = true;
                        }
                        else
                        {
                            if (openTest.UserAnswer == string.Empty)
                            {
                                NoAnswer = true;
                            }
                            else
                            {
                                UncorrectAnswer = true;
                            }
                        }
                    }
                    else
                    {
                        // Any test type other than "open" or "checkbox" is treated as a
                        // single-choice radio test.
                        if (testType.Type == "checkbox")
                        {
                            WidgetType = TypeOfWidget.WidgetCheckbox;
                        }
                        else
                        {
                            WidgetType = TypeOfWidget.WidgetRadiobox;
                        }

                        var choiceTest = JsonSerializer.Deserialize<OtherTestWidget>(_model.WidgetContent.ToString());
                        // The user's selected ids and the right ids are compared as whole ids,
                        // so with ten or more answers a selected "10" does not mark "1".
                        var userAnswers = choiceTest.UserAnswer ?? new string[0];
                        var rightAnswers = (choiceTest.RightAnswers ?? string.Empty).Split(',').Select(x => x.Trim()).ToArray();
                        string checkedIds = string.Empty;

                        // Answers are keyed by one-based string ids "1" to "n", while `Sort` keeps
                        // the zero-based position.
                        for (int i = 0; i < choiceTest.Answers.Count; i++)
                        {
                            // On the edit page the checks show the answer key. Elsewhere the
                            // checks show the user's own picks, and `IsRightAnswer` carries the
                            // key separately.
                            if (isEditPage)
                            {
                                OtherTestAnswer.Add(new AnswerItem() {
                                    Id = $"{i + 1}",
                                    Answer = choiceTest.Answers?[$"{i + 1}"],
                                    IsChecked = rightAnswers.Contains($"{i + 1}"),
                                    Sort = i
                                });

                                // Indexing by `i` works because the collection was created empty
                                // in this constructor and gains exactly one item per loop pass.
                                if(OtherTestAnswer[i].IsChecked)
                                {
                                    checkedIds += (checkedIds == string.Empty ? string.Empty : ",") + OtherTestAnswer[i].Id;
                                }
                            }
                            else
                            {
                                OtherTestAnswer.Add(new AnswerItem()
                                {
                                    Id = $"{i + 1}",
                                    Answer = choiceTest.Answers?[$"{i + 1}"],
                                    IsRightAnswer = rightAnswers.Contains($"{i + 1}"),
                                    IsChecked = userAnswers.Contains($"{i + 1}"),
                                    Sort = i
                                });

                                if (OtherTestAnswer[i].IsChecked)
                                {
                                    checkedIds += (checkedIds == string.Empty ? string.Empty : ",") + OtherTestAnswer[i].Id;
                                }
                            }
                        }

                        // The result is decided by text: for example, right answers "1, 3" become
                        // "1,3", and a user who checked 1 and 3 builds "1,3", which counts as
                        // correct.
                        if(checkedIds == string.Empty)
                        {
                            NoAnswer = true;                            
                        }
                        else if(string.Join(",", rightAnswers) == checkedIds)
                        {
                            CorrectAnswer = true;
                        }
                        else
                        {                                                       
                            UncorrectAnswer = true;
                        }

                       

                        Question = choiceTest.Question;
                        UserPoints = _model.WidgetPoints;
                       
                    }
                    return;
                }

                
                // Text, image, video and audio widgets share this parsed content. The file branch
                // parses the content again as its own type.
                var content = JsonSerializer.Deserialize<WidgetParse>(_model.WidgetContent.ToString());
                if (_model.WidgetType == "text")
                {
                    if (content.Align == "left")
                    {
                        Align = TextAlignment.Start;
                    }
                    else if (content.Align == "center")
                    {
                        Align = TextAlignment.Center;
                    }
                    else if (content.Align == "right")
                    {
                        Align = TextAlignment.End;
                    }
                    else
                    {
                        // Any alignment other than left, center or right becomes start-aligned
                        // with `IsJustify` set.
                        Align = TextAlignment.Start;
                        IsJustify = true;
                    }

                    if (content.Style == "header")
                    {
                        WidgetType = TypeOfWidget.WidgetHeader;
                    }
                    else if (content.Style == "text")
                    {
                        WidgetType = TypeOfWidget.WidgetText;
                    }
                    else
                    {
                        // Any style other than "header" or "text" is shown as a quote.
                        WidgetType = TypeOfWidget.WidgetQoute;
                    }

                    Text = content.Text;
                }
                else if (_model.WidgetType == "image")
                {
                    // `SetHeightImage` is not awaited, so `Height` and `Width` are filled in
                    // later, once the image has downloaded.
                    SetHeightImage(content.Link);
                    Image = content.Link;
                    WidgetType = TypeOfWidget.WidgetImage;
                }
                else if (_model.WidgetType == "onlinevideo")
                {
                    try
                    {
                        // A null link becomes "", which `Uri` rejects; the catch then leaves
                        // `YoutubeLink` null.
                        var uri = new Uri(content.Link ?? "");
                        var query = HttpUtility.ParseQueryString(uri.Query);

                        var videoId = string.Empty;
                        if (query.AllKeys.Contains("v"))
                        {
                            videoId = query["v"];
                        }
                        else
                        {
                            videoId = uri.Segments.Last();
                        }
                        YoutubeLink = new HtmlWebViewSource();
                        YoutubeLink.BaseUrl = content.Link;
                        YoutubeLink.Html = @"<html><body>  " +
                $"<iframe style='position: absolute; top: 0; left: 0; width: 100%; height: 100%;'  src='{string.Format("https://www.youtube.com/embed/{0}", Uri.EscapeDataString(videoId ?? string.Empty))}?autoplay=0&mute=0&controls=1&playsinline=1&showinfo=0&rel=0&iv_load_policy=3&modestbranding=1' frameborder='0' allow='accelerometer; autoplay; clipboard - write; encrypted - media; gyroscope; picture -in-picture' allowfullscreen='0'></iframe></div> " +
                        @"</body></html>";
                    }
                    catch (Exception ex)
                    {

                    }

                    // The height keeps a 16:9 box across the display width in device-independent
                    // units, less 40. For example, 1080 px at density 3 gives 360, then 320, then
                    // 9·320/16 = 180. This line runs even if building the embed failed.
                    Height = 9 * ((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 40) / 16;
                    WidgetType = TypeOfWidget.WidgetVideo;
                }
                else if (_model.WidgetType == "onlinemusic")
                {
                    try
                    {
                        string embedHtml = GetSoundCloudEmbedHtml(content.Link);
                        // Every "400" in the embed becomes "100%". The style is inserted after the
                        // first eight characters, which is just after "<iframe " when the markup
                        // begins with that tag.
                        var html = embedHtml.Replace("400", "100%").Insert(8, "style='position: absolute; top: 0; left: 0; width: 100%; height: 100%;' ");
                        SoundCloudLink = new HtmlWebViewSource();
                        SoundCloudLink.BaseUrl = content.Link;
                        SoundCloudLink.Html = @"<html><body> " + html + @"</div></body></html>";

                    }
                    catch (Exception ex)
                    {

                    }


                    Height = 9 * ((DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density) - 40) / 16;
                    WidgetType = TypeOfWidget.WidgetAudio;
                }
                else if (_model.WidgetType == "file")
                {
                    // A file widget's name goes into the shared `Text` property.
                    var fileWidget = JsonSerializer.Deserialize<FileWidget>(_model.WidgetContent.ToString());
                    Text = fileWidget.Name;
                    FileLink = fileWidget.Link;
                    FileSize = fileWidget.FileSize;
                    WidgetType = TypeOfWidget.WidgetFile;
                }
                else
                {
                    WidgetType = TypeOfWidget.UnknownWidget;
                }
            }
        }

        /// <summary>
        /// Fody's `[Reactive]` weaves property-change notification into each auto-property below,
        /// so bound views update when the constructor or the commands set them.
        /// </summary>
        [Reactive]
        public int WidgetId { get; set; }

        [Reactive]
        public TypeOfWidget WidgetType { get; set; }

        [Reactive]
        public TextAlignment Align { get; set; }
        
        [Reactive]
        public string Text { get; set; }

        [Reactive]
        public int Sort { get; set; }

        [Reactive]
        public int Points { get; set; }

        [Reactive]
        public string Image { get; set; }

        [Reactive]
        public HtmlWebViewSource YoutubeLink { get; set; }


        [Reactive]
        public HtmlWebViewSource SoundCloudLink { get; set; }

        [Reactive]
        public string FileLink { get; set; }

        [Reactive]
        public int FileSize { get; set; }

        [Reactive]
        public string Question { get; set; }

        [Reactive]
        public string OpenTestAnswer { get; set; }


        /// <summary>
        /// Holds one item per choice answer. The two commands change items in this collection in
        /// place.
        /// </summary>
        [Reactive]
        public ObservableCollection<AnswerItem> OtherTestAnswer { get; set; }

        [Reactive]
        public string  UserOpenTestAnswer { get; set; }

        [Reactive]
        public int UserPoints { get; set; }

        [Reactive]
        public string LessonImage { get; set; }

        [Reactive]
        public string LessonTitle { get; set; }

        [Reactive]
        public bool CorrectAnswer { get; set; }

        [Reactive]
        public bool UncorrectAnswer { get; set; }

        [Reactive]
        public bool NoAnswer { get; set; }

        /// <summary>
        /// Null unless the widget is a table whose content parsed.
        /// </summary>
        [Reactive]
        public TableItem[][] TableArray { get; set; }

        [Reactive]
        public bool Completed { get; set; }

        [Reactive]
        public bool IsJustify { get; set; }

        /// <summary>
        /// Set synchronously for video and audio, and asynchronously for images.
        /// </summary>
        [Reactive]
        public double Height { get; set; }

        [Reactive]
        public double Width { get; set; }

        /// <summary>
        /// Receives the tapped answer item, which is expected to belong to `OtherTestAnswer`.
        /// </summary>
        public ReactiveCommand<AnswerItem, Unit> PressCheckBoxCommand { get; }

        public ReactiveCommand<AnswerItem, Unit> PressRadioBoxCommand { get; }

        private void PressRadioBox(AnswerItem answer)
        {
            // Tapping the answer that is already selected changes nothing, so a radio choice
            // cannot be cleared by tapping it again.
            if (answer.IsChecked)
            {
                return;
            }

            
            // Clears every item before selecting the tapped one, which keeps at most one item
            // checked.
            OtherTestAnswer.Select(x => x).ForEach(x => x.IsChecked = false);
            answer.IsChecked = true;

            if (OtherTestAnswer.Where(x => !x.IsChecked).Count() == OtherTestAnswer.Count)
            {
                CorrectAnswer = false;
                UncorrectAnswer = false;
                NoAnswer = true;
                UserPoints = 0;
            }


        }
        /// <summary>
        /// Toggles the tapped item. When the last checked item is cleared, the result falls back to
        /// no answer with zero points; in every other case the result flags are left unchanged.
        /// </summary>
        private void PressCheckBox(AnswerItem answer)
        {
            answer.IsChecked = !answer.IsChecked;

            if (OtherTestAnswer.Where(x => !x.IsChecked).Count() == OtherTestAnswer.Count)
            {
                CorrectAnswer = false;
                UncorrectAnswer = false;
                NoAnswer = true;
                UserPoints = 0;
            }
        }


        /// <summary>
        /// Asks the oEmbed endpoint at the configured base address for the JSON description of the
        /// track and returns its HTML field. The download blocks the calling thread, and any
        /// network or parse error reaches the caller, which here is the constructor's catch.
        /// </summary>
        private string GetSoundCloudEmbedHtml(string url)
        {

            using (var client = new System.Net.WebClient())
            {
                // The track URL is escaped so it travels as one query value, and a null URL is
                // sent as empty.
                var json = 
                    client.DownloadString($"{bravirix.Common.Helpers.Settings.OEmbedBaseAddress}/oembed?format=json&url={Uri.EscapeDataString(url ?? string.Empty)}");

                var soundCloud = JsonSerializer.Deserialize<SoundCloudJson>(json);

                return soundCloud.HtmlCode;
            }

        }

        

        /// <summary>
        /// Downloads the image through FFImageLoading as a JPEG stream at quality 80, decodes it
        /// with SkiaSharp, and scales it to fit the display width less a margin. The margin is 85
        /// on iOS and 40 elsewhere, multiplied by density to get pixels.
        /// </summary>
        private async Task SetHeightImage(string link)
        {
            using (var stream = await ImageService.Instance.LoadUrl(link).AsJPGStreamAsync(80))
            {
                using var bitmap = SKBitmap.Decode(stream);

                
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // Scale is the available pixel width over the bitmap's width, and the result
                    // is divided by density to get device-independent units. For example, on
                    // Android at 1080 px and density 3, 960 available pixels fit a 480×320 image
                    // at scale 2, giving Width 320 and Height about 213.3.
                    var scale = (DeviceDisplay.MainDisplayInfo.Width - 85 * DeviceDisplay.MainDisplayInfo.Density) / bitmap.Width;
                    Height = bitmap.Height * scale / DeviceDisplay.MainDisplayInfo.Density;
                    Width = bitmap.Width * scale / DeviceDisplay.MainDisplayInfo.Density;

                }
                else
                {
                    var scale = (DeviceDisplay.MainDisplayInfo.Width - 40 * DeviceDisplay.MainDisplayInfo.Density) / bitmap.Width;
                    Height = bitmap.Height * scale / DeviceDisplay.MainDisplayInfo.Density;
                    Width = bitmap.Width * scale / DeviceDisplay.MainDisplayInfo.Density;
                }
                
            }

        }

        /// <summary>
        /// The server model this view model was built from; it may be null.
        /// </summary>
        private Widget _model;
    }
}
