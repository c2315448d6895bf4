// Stand-in for the app's REST server: a lesson's widgets as its course's teachers edit them
// (/content/createtextwidget, /content/deletewidget, /content/sortwidget).
using System.Globalization;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class WidgetEndpoints
    {
        public const string NoEditRights = "Нет прав на редактирование урока";
        public const string BadSort = "Неверная позиция виджета";
        public const string BadContent = "Неверное содержимое виджета";

        public static void Map(WebApplication app)
        {
            Api.Post(app, "/content/createtextwidget", true, CreateText);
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
            var member = CoursesEndpoints.MemberOf(call.State, courseId, call.User.Id);
            if (member == null || member.Role < 1 || member.Role > 3)
            {
                throw new ApiException(NoEditRights);
            }
        }

        /// <summary>
        /// A new text widget of the lesson "id" at the 0-based place "sort" (the end when past
        /// it), with the content's Text, Style and Align.
        /// </summary>
        private static object CreateText(Call call)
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
            JsonObject content;
            try
            {
                content = JsonNode.Parse(call.Param("content") ?? "") as JsonObject;
            }
            catch (JsonException)
            {
                content = null;
            }
            var text = content == null ? null : content["Text"] as JsonValue;
            if (text == null || ((string)text).Trim().Length == 0)
            {
                throw new ApiException(BadContent);
            }
            var style = (string)(content["Style"] as JsonValue) ?? "text";
            var align = (string)(content["Align"] as JsonValue) ?? "left";
            int sort;
            if (!int.TryParse((call.Param("sort") ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out sort) || sort < 0)
            {
                throw new ApiException(BadSort);
            }
            var widget = new WidgetRecord
            {
                Id = ServerState.NextId(call.State.Widgets, w => w.Id),
                LessonId = lesson.Id,
                Type = "text",
                Content = new JsonObject { ["Text"] = ((string)text).Trim(), ["Style"] = style, ["Align"] = align }
            };
            call.State.Widgets.Add(widget);
            Renumber(call, lesson.Id, widget, System.Math.Min(sort, call.State.Widgets.Count(w => w.LessonId == lesson.Id) - 1));
            return LessonEndpoints.WidgetJson(widget, call.User.Id);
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
