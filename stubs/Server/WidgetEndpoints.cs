// Stand-in for the app's REST server: a lesson's widgets as its course's teachers edit them
// (/content/createtextwidget, /content/createonlinevideowidget, /content/createonlinemusicwidget,
// /content/createtestwidget, /content/createtablewidget, /content/createFileWidget,
// /content/createimagewidget, the same seven as /content/edit…, /content/deletewidget,
// /content/sortwidget).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class WidgetEndpoints
    {
        public const string NoEditRights = "Нет прав на редактирование урока";
        public const string BadSort = "Неверная позиция виджета";
        public const string BadContent = "Неверное содержимое виджета";

        private static Func<string> baseAddress = () => "";

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            var kinds = new (string Path, string Type, Func<Call, JsonNode> Read)[]
            {
                ("textwidget", "text", call => Text(Parsed(call))),
                ("onlinevideowidget", "onlinevideo", call => Link(Parsed(call))),
                ("onlinemusicwidget", "onlinemusic", call => Link(Parsed(call))),
                ("testwidget", "test", call => Test(Parsed(call))),
                ("tablewidget", "table", call => Table(Parsed(call))),
                ("FileWidget", "file", FileContent),
                ("imagewidget", "image", ImageContent)
            };
            foreach (var kind in kinds)
            {
                Api.Post(app, "/content/create" + kind.Path, true, call => Create(call, kind.Type, kind.Read));
                Api.Post(app, "/content/edit" + kind.Path, true, call => Edit(call, kind.Type, kind.Read));
            }
            Api.Post(app, "/content/deletewidget", true, Delete);
            Api.Post(app, "/content/sortwidget", true, Sort);
        }

        /// <summary>
        /// The widget, when the user is an owner, admin or partner of its lesson's course.
        /// </summary>
        private static WidgetRecord EditableWidget(Call call)
        {
            int id;
            var widget = int.TryParse((call.Param("id") ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out id)
                ? call.State.Widgets.FirstOrDefault(w => w.Id == id)
                : null;
            if (widget == null)
            {
                throw new ApiException(LessonEndpoints.WidgetNotFound);
            }
            CheckRights(call, call.State.Lessons.First(l => l.Id == widget.LessonId).CourseId);
            return widget;
        }

        /// <summary>
        /// Only an owner, admin or partner of the course edits its lessons.
        /// </summary>
        private static void CheckRights(Call call, int courseId)
        {
            if (!ContentEndpoints.IsTeacher(CoursesEndpoints.MemberOf(call.State, courseId, call.User.Id)))
            {
                throw new ApiException(NoEditRights);
            }
        }

        /// <summary>
        /// A new widget of the type in the lesson "id" at the 0-based place "sort" (the end when
        /// past it), with the content read from the call; a test is worth 1 point.
        /// </summary>
        private static object Create(Call call, string type, Func<Call, JsonNode> read)
        {
            int lessonId;
            var lesson = int.TryParse((call.Param("id") ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lessonId)
                ? call.State.Lessons.FirstOrDefault(l => l.Id == lessonId)
                : null;
            if (lesson == null)
            {
                throw new ApiException(Messages.LessonNotFound);
            }
            CheckRights(call, lesson.CourseId);
            var content = read(call);
            int sort;
            if (!int.TryParse((call.Param("sort") ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out sort) || sort < 0)
            {
                throw new ApiException(BadSort);
            }
            var widget = new WidgetRecord
            {
                Id = ServerState.NextId(call.State.Widgets, w => w.Id),
                LessonId = lesson.Id,
                Points = type == "test" ? 1 : 0,
                Type = type,
                Content = content
            };
            call.State.Widgets.Add(widget);
            Renumber(call, lesson.Id, widget, Math.Min(sort, call.State.Widgets.Count(w => w.LessonId == lesson.Id) - 1));
            return LessonEndpoints.WidgetJson(widget, call.User.Id);
        }

        /// <summary>
        /// The widget "id" of the type gets the content read from the call; the users' answers to
        /// a test go, as its question changed.
        /// </summary>
        private static object Edit(Call call, string type, Func<Call, JsonNode> read)
        {
            var widget = EditableWidget(call);
            if (widget.Type != type)
            {
                throw new ApiException(BadContent);
            }
            widget.Content = read(call);
            widget.Answers.Clear();
            return LessonEndpoints.WidgetJson(widget, call.User.Id);
        }

        /// <summary>
        /// The "content" part as JSON, or null when it is none.
        /// </summary>
        private static JsonNode Parsed(Call call)
        {
            try
            {
                return JsonNode.Parse(call.Param("content") ?? "");
            }
            catch (JsonException)
            {
                return null;
            }
        }

        /// <summary>
        /// The text of a JSON string, or null for anything else.
        /// </summary>
        private static string Str(JsonNode node)
        {
            string text;
            return node is JsonValue value && value.TryGetValue(out text) ? text : null;
        }

        private static string Field(JsonNode content, string name)
        {
            return Str((content as JsonObject)?[name]);
        }

        /// <summary>
        /// {"Text", "Style" ("text" when absent), "Align" ("left" when absent)}; Text not empty.
        /// </summary>
        private static JsonNode Text(JsonNode content)
        {
            var text = Field(content, "Text")?.Trim();
            if (string.IsNullOrEmpty(text))
            {
                throw new ApiException(BadContent);
            }
            return new JsonObject { ["Text"] = text, ["Style"] = Field(content, "Style") ?? "text", ["Align"] = Field(content, "Align") ?? "left" };
        }

        /// <summary>
        /// {"Link"}: an absolute http(s) address.
        /// </summary>
        private static JsonNode Link(JsonNode content)
        {
            var link = Field(content, "Link")?.Trim();
            Uri uri;
            if (!Uri.TryCreate(link, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
            {
                throw new ApiException(BadContent);
            }
            return new JsonObject { ["Link"] = link };
        }

        /// <summary>
        /// {"Type", "Question", "Answers", "RightAnswers"}: an "open" test has the expected text as
        /// Answers and no RightAnswers; a "radio" or "checkbox" one has 2 or more answers by id,
        /// none empty, and as RightAnswers ids of them: one for radio, one or more for checkbox.
        /// </summary>
        private static JsonNode Test(JsonNode content)
        {
            var type = Field(content, "Type");
            var question = Field(content, "Question")?.Trim();
            var answers = (content as JsonObject)?["Answers"];
            var choices = answers as JsonObject;
            var right = LessonEndpoints.Ids(Field(content, "RightAnswers"));
            var open = type == "open" && !string.IsNullOrWhiteSpace(Str(answers));
            var choice = (type == "radio" ? right.Length == 1 : type == "checkbox" && right.Length > 0) && choices != null && choices.Count >= 2
                && choices.All(a => !string.IsNullOrWhiteSpace(Str(a.Value))) && right.All(choices.ContainsKey);
            if (string.IsNullOrEmpty(question) || !(open || choice))
            {
                throw new ApiException(BadContent);
            }
            return open
                ? new JsonObject { ["Type"] = type, ["Question"] = question, ["Answers"] = Str(answers).Trim() }
                : new JsonObject
                {
                    ["Type"] = type,
                    ["Question"] = question,
                    ["Answers"] = new JsonObject(choices.Select(a => KeyValuePair.Create(a.Key, (JsonNode)Str(a.Value).Trim()))),
                    ["RightAnswers"] = string.Join(",", right)
                };
        }

        /// <summary>
        /// Rows of cells, each a string: one row or more, each with one cell or more.
        /// </summary>
        private static JsonNode Table(JsonNode content)
        {
            var rows = content as JsonArray;
            if (rows == null || rows.Count == 0 || rows.Any(r => !(r is JsonArray cells) || cells.Count == 0 || cells.Any(c => Str(c) == null)))
            {
                throw new ApiException(BadContent);
            }
            return rows.DeepClone();
        }

        /// <summary>
        /// The uploaded "file", kept under a new name: {"Name": its own name, "Link": "/files/…",
        /// "FileSize": in kb, rounded up}.
        /// </summary>
        private static JsonNode FileContent(Call call)
        {
            var upload = call.Form.Files.GetFile("file");
            var bytes = Read(upload);
            var name = Store(call, bytes, Path.GetExtension(upload.FileName ?? ""), upload.ContentType ?? "application/octet-stream");
            return new JsonObject { ["Name"] = Path.GetFileName(upload.FileName ?? name), ["Link"] = "/files/" + name, ["FileSize"] = (bytes.Length + 1023) / 1024 };
        }

        /// <summary>
        /// The uploaded "image", kept under a new name: {"Link": its absolute address}.
        /// </summary>
        private static JsonNode ImageContent(Call call)
        {
            var bytes = Read(call.Form.Files.GetFile("image"));
            var jpeg = bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8;
            var name = Store(call, bytes, jpeg ? ".jpg" : ".png", jpeg ? "image/jpeg" : "image/png");
            return new JsonObject { ["Link"] = $"{baseAddress()}/files/{name}" };
        }

        /// <summary>
        /// The bytes of a non-empty upload; BadContent without one.
        /// </summary>
        private static byte[] Read(IFormFile upload)
        {
            if (upload == null || upload.Length == 0)
            {
                throw new ApiException(BadContent);
            }
            var content = new MemoryStream();
            using (var stream = upload.OpenReadStream())
            {
                stream.CopyTo(content);
            }
            return content.ToArray();
        }

        /// <summary>
        /// Keeps the bytes under a new name, served at /files/{name}.
        /// </summary>
        private static string Store(Call call, byte[] bytes, string extension, string contentType)
        {
            var name = $"widget-{Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant()}{extension}";
            call.State.Files[name] = new StoredFile { Content = bytes, ContentType = contentType };
            return name;
        }

        /// <summary>
        /// Removes the widget; the lesson's other widgets are numbered 0.. again in their order.
        /// </summary>
        private static object Delete(Call call)
        {
            var widget = EditableWidget(call);
            call.State.Widgets.Remove(widget);
            Renumber(call, widget.LessonId, null, 0);
            return new { id = widget.Id };
        }

        /// <summary>
        /// Moves the widget to the 0-based place "sort" among its lesson's widgets.
        /// </summary>
        private static object Sort(Call call)
        {
            var widget = EditableWidget(call);
            int sort;
            var count = call.State.Widgets.Count(w => w.LessonId == widget.LessonId);
            if (!int.TryParse((call.Param("sort") ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out sort) || sort < 0 || sort >= count)
            {
                throw new ApiException(BadSort);
            }
            Renumber(call, widget.LessonId, widget, sort);
            return new { id = widget.Id, sort = widget.Sort };
        }

        private static void Renumber(Call call, int lessonId, WidgetRecord moved, int place)
        {
            var ordered = call.State.Widgets.Where(w => w.LessonId == lessonId && w != moved).OrderBy(w => w.Sort).ThenBy(w => w.Id).ToList();
            if (moved != null)
            {
                ordered.Insert(place, moved);
            }
            for (var i = 0; i < ordered.Count; i++)
            {
                ordered[i].Sort = i;
            }
        }
    }
}
