// Stand-in for the app's REST server: the /content/ methods of a lesson as a user reads it
// (the lesson with its widgets, answering a test widget, completing the lesson).
using System;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

namespace Server
{
    public static class LessonEndpoints
    {
        public const string WidgetNotFound = "Виджет не найден";
        public const string NotTestWidget = "Виджет не является тестом";
        public const string BadAnswer = "Неверный вариант ответа";
        public const string NoLessonAccess = "Нет доступа к уроку";

        private static Func<string> baseAddress = () => "";

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/content/viewpage", true, ViewLesson);
            Api.Post(app, "/content/answertestwidget", true, AnswerTest);
            Api.Post(app, "/content/completepage", true, call => SetCompleted(call, true));
            Api.Post(app, "/content/uncompletepage", true, call => SetCompleted(call, false));
            app.MapGet("/oembed", (HttpContext context) => OEmbed(context));
        }

        /// <summary>
        /// The SoundCloud oEmbed stand-in: the player snippet of the track address given in "url";
        /// 404 when there is no SoundCloud track address.
        /// </summary>
        private static IResult OEmbed(HttpContext context)
        {
            var url = context.Request.Query["url"].ToString();
            Uri track;
            if (!Uri.TryCreate(url, UriKind.Absolute, out track) || !track.Host.EndsWith("soundcloud.com", StringComparison.OrdinalIgnoreCase) || track.AbsolutePath.Trim('/').Length == 0)
            {
                return Results.NotFound();
            }
            var html = $"<iframe width=\"100%\" height=\"400\" scrolling=\"no\" frameborder=\"no\" src=\"https://w.soundcloud.com/player/?visual=true&url={Uri.EscapeDataString(url)}\"></iframe>";
            return Results.Json(new { version = 1.0, type = "rich", provider_name = "SoundCloud", html = html });
        }

        /// <summary>
        /// The lesson, when the user is in its course and may open it.
        /// </summary>
        private static LessonRecord OpenLesson(Call call, string id, out MemberRecord member)
        {
            int lessonId;
            var lesson = int.TryParse((id ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out lessonId)
                ? call.State.Lessons.FirstOrDefault(l => l.Id == lessonId)
                : null;
            if (lesson == null)
            {
                throw new ApiException(Messages.LessonNotFound);
            }
            var course = call.State.Courses.First(c => c.Id == lesson.CourseId);
            member = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id);
            if (member == null)
            {
                throw new ApiException(Messages.NoCourseAccess);
            }
            if (!ContentEndpoints.IsAvailable(call.State, course, member, lesson))
            {
                throw new ApiException(NoLessonAccess);
            }
            return lesson;
        }

        private static object ViewLesson(Call call)
        {
            MemberRecord member;
            var lesson = OpenLesson(call, call.Param("id"), out member);
            if (!lesson.ViewedBy.Contains(call.User.Id))
            {
                lesson.ViewedBy.Add(call.User.Id);
            }
            return new
            {
                id = lesson.Id,
                title = lesson.Title,
                image = OnThisServer(lesson.Image),
                points = lesson.Points,
                completed = lesson.CompletedBy.Contains(call.User.Id),
                role = member.Role,
                widgets = call.State.Widgets.Where(w => w.LessonId == lesson.Id).OrderBy(w => w.Sort).Select(w => WidgetJson(w, call.User.Id)).ToList()
            };
        }

        /// <summary>
        /// The widget as the app's Widget model reads it. A test carries the user's answer
        /// (UserAnswer: the checked ids, or the open text) and, as its points, the widget's
        /// points unless that answer is wrong (0): the points at stake before an answer. A file link on this server is made
        /// absolute.
        /// </summary>
        public static object WidgetJson(WidgetRecord widget, int userId)
        {
            var content = widget.Content?.DeepClone();
            var points = widget.Points;
            if (widget.Type == "test" && content is JsonObject test)
            {
                string answer;
                widget.Answers.TryGetValue(userId, out answer);
                if ((string)test["Type"] == "open")
                {
                    test["UserAnswer"] = answer ?? "";
                }
                else
                {
                    test["UserAnswer"] = new JsonArray(Ids(answer).Select(x => (JsonNode)x).ToArray());
                }
                points = answer == null || IsRight(widget, answer) ? widget.Points : 0;
            }
            if (widget.Type == "file" && content is JsonObject file && ((string)file["Link"] ?? "").StartsWith("/"))
            {
                file["Link"] = baseAddress() + (string)file["Link"];
            }
            return new
            {
                widgetId = widget.Id,
                widgetSort = widget.Sort,
                widgetPoints = points,
                widgetType = widget.Type,
                widgetContent = content
            };
        }

        /// <summary>
        /// A link of this server ("/files/…") made absolute; another link, or none, as it is.
        /// </summary>
        private static string OnThisServer(string link)
        {
            return link != null && link.StartsWith("/") ? baseAddress() + link : link;
        }

        /// <summary>
        /// The ids of "3,1" as whole ids in order: "1", "3".
        /// </summary>
        public static string[] Ids(string answer)
        {
            return (answer ?? "").Split(',').Select(x => x.Trim()).Where(x => x.Length > 0)
                .Distinct().OrderBy(x => int.TryParse(x, out var n) ? n : int.MaxValue).ToArray();
        }

        /// <summary>
        /// An open answer is right when it equals the expected text, case and outer spaces aside;
        /// a choice is right when its set of ids is the set of right ids.
        /// </summary>
        public static bool IsRight(WidgetRecord widget, string answer)
        {
            var test = widget.Content as JsonObject;
            if (test == null || string.IsNullOrWhiteSpace(answer))
            {
                return false;
            }
            if ((string)test["Type"] == "open")
            {
                return string.Equals(((string)test["Answers"] ?? "").Trim(), answer.Trim(), StringComparison.OrdinalIgnoreCase);
            }
            return Ids((string)test["RightAnswers"]).SequenceEqual(Ids(answer));
        }

        private static object AnswerTest(Call call)
        {
            int widgetId;
            var widget = int.TryParse((call.Param("id") ?? "").Trim(), out widgetId)
                ? call.State.Widgets.FirstOrDefault(w => w.Id == widgetId)
                : null;
            if (widget == null)
            {
                throw new ApiException(WidgetNotFound);
            }
            MemberRecord member;
            OpenLesson(call, widget.LessonId.ToString(CultureInfo.InvariantCulture), out member);
            var test = widget.Content as JsonObject;
            if (widget.Type != "test" || test == null)
            {
                throw new ApiException(NotTestWidget);
            }

            var answer = call.Param("answer") ?? "";
            if ((string)test["Type"] != "open")
            {
                var count = (test["Answers"] as JsonObject)?.Count ?? 0;
                var ids = Ids(answer);
                if (ids.Any(x => !int.TryParse(x, out var n) || n < 1 || n > count) || ((string)test["Type"] == "radio" && ids.Length > 1))
                {
                    throw new ApiException(BadAnswer);
                }
                answer = string.Join(",", ids);
            }
            widget.Answers[call.User.Id] = answer.Trim();
            return WidgetJson(widget, call.User.Id);
        }

        private static object SetCompleted(Call call, bool completed)
        {
            MemberRecord member;
            var lesson = OpenLesson(call, call.Param("id"), out member);
            lesson.CompletedBy.Remove(call.User.Id);
            if (completed)
            {
                lesson.CompletedBy.Add(call.User.Id);
            }
            return completed;
        }
    }
}
