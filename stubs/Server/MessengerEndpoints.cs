// Stand-in for the app's REST server: the /messenger/ methods (a course's dialogs, one chat, send
// with files, delete a message or a dialog) and the files sent in messages.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    /// <summary>
    /// A chat belongs to a course and one of its students: the student writes to the course, the
    /// course's teachers (roles 1–3) answer. A message's courseId is negative when the student
    /// sent it and positive when a teacher did, whoever reads it.
    /// </summary>
    public static class MessengerEndpoints
    {
        public const string NotInCourse = "Вы не участник этого курса";
        public const string NotTeacher = "Диалоги курса доступны только его преподавателям";
        public const string NotStudent = "Пользователь не учится на этом курсе";
        public const string EmptyMessage = "Пустое сообщение";
        public const string MessageNotFound = "Сообщение не найдено";
        public const string NotOwnMessage = "Можно удалить только своё сообщение";
        public const string BadNumber = "Неверное число";

        private static Func<string> baseAddress = () => "";

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/messenger/newDialogs", true, Dialogs);
            Api.Post(app, "/messenger/newDialog", true, Dialog);
            Api.Post(app, "/messenger/newSend", true, Send);
            Api.Post(app, "/messenger/newDelete", true, Delete);
            Api.Post(app, "/messenger/newDeleteDialog", true, DeleteDialog);
            app.MapGet("/messenger/files/{messageId:int}/{index:int}/{name}", (int messageId, int index, string name, HttpContext context) => GetFile(messageId, index, context));
        }

        private static bool IsStudent(MemberRecord member) => member != null && (member.Role == 4 || member.Role == 5);

        private static int Number(Call call, string name, int fallback)
        {
            var text = (call.Param(name) ?? "").Trim();
            if (text.Length == 0)
            {
                return fallback;
            }
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value) || value < 0)
            {
                throw new ApiException(BadNumber);
            }
            return value;
        }

        /// <summary>
        /// The chat the caller may see: their own one as a student, or the given student's as a
        /// teacher of the course.
        /// </summary>
        private static (CourseRecord Course, UserRecord Student, bool ByStudent) Chat(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            var member = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id);
            if (IsStudent(member))
            {
                return (course, call.User, true);
            }
            if (!ContentEndpoints.IsTeacher(member))
            {
                throw new ApiException(NotInCourse);
            }
            var studentId = Number(call, "user_id", 0);
            var student = call.State.Users.FirstOrDefault(u => u.Id == studentId);
            if (student == null || !IsStudent(CoursesEndpoints.MemberOf(call.State, course.Id, studentId)))
            {
                throw new ApiException(NotStudent);
            }
            return (course, student, false);
        }

        private static IEnumerable<MessageRecord> ChatOf(ServerState state, int courseId, int studentId, int readerId)
        {
            return state.ChatMessages.Where(m => m.CourseId == courseId && m.StudentId == studentId && !m.HiddenFor.Contains(readerId));
        }

        /// <summary>
        /// The message as the app's Messages model reads it; a teacher's message carries the
        /// course's title and cover, a student's their name and photo.
        /// </summary>
        private static object MessageJson(ServerState state, MessageRecord message)
        {
            var course = state.Courses.First(c => c.Id == message.CourseId);
            var student = state.Users.FirstOrDefault(u => u.Id == message.StudentId);
            return new
            {
                messageId = message.Id,
                textOfMessage = message.Text,
                nameOfSender = message.FromStudent ? student?.Name : course.Title,
                photo = message.FromStudent ? student?.Photo : course.Image,
                dateMessage = message.Date,
                isViewed = message.IsViewed ? 1 : 0,
                courseId = message.FromStudent ? -course.Id : course.Id,
                attachments = message.Files.Select((f, i) => new
                {
                    name = f.Name,
                    link = $"{baseAddress()}/messenger/files/{message.Id}/{i}/{Uri.EscapeDataString(f.Name)}"
                }).ToList()
            };
        }

        /// <summary>
        /// The course's chats, the latest first, of the students whose name holds search.
        /// </summary>
        private static object Dialogs(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            if (!ContentEndpoints.IsTeacher(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)))
            {
                throw new ApiException(NotTeacher);
            }
            var offset = Number(call, "offset", 0);
            var limit = Number(call, "limit", 20);
            var search = (call.Param("search") ?? "").Trim();

            return call.State.ChatMessages
                .Where(m => m.CourseId == course.Id && !m.HiddenFor.Contains(call.User.Id))
                .GroupBy(m => m.StudentId)
                .Select(g => new { Student = call.State.Users.FirstOrDefault(u => u.Id == g.Key), Last = g.OrderBy(m => m.Date).ThenBy(m => m.Id).Last(), Unviewed = g.Count(m => m.FromStudent && !m.IsViewed) })
                .Where(d => d.Student != null && (d.Student.Name ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(d => d.Last.Date).ThenByDescending(d => d.Last.Id)
                .Skip(offset)
                .Take(limit)
                .Select(d => new
                {
                    messegeId = d.Last.Id,
                    userId = d.Student.Id,
                    textOfMessage = d.Last.Text,
                    nameOfSender = d.Student.Name,
                    unviewed = d.Unviewed,
                    photo = d.Student.Photo,
                    dateLastMessage = d.Last.Date
                })
                .ToList();
        }

        /// <summary>
        /// One chat, the newest first, offset/limit counted from the newest; the messages of the
        /// other side become read.
        /// </summary>
        private static object Dialog(Call call)
        {
            var chat = Chat(call);
            var offset = Number(call, "offset", 0);
            var limit = Number(call, "limit", 20);
            var search = (call.Param("search") ?? "").Trim();

            var messages = ChatOf(call.State, chat.Course.Id, chat.Student.Id, call.User.Id).ToList();
            var answer = messages
                .Where(m => (m.Text ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(m => m.Date).ThenByDescending(m => m.Id)
                .Skip(offset)
                .Take(limit)
                .Select(m => MessageJson(call.State, m))
                .ToList();
            foreach (var message in messages.Where(m => m.FromStudent != chat.ByStudent))
            {
                message.IsViewed = true;
            }
            return answer;
        }

        private static object Send(Call call)
        {
            var chat = Chat(call);
            var text = (call.Param("text") ?? "").Trim();
            var files = call.Form.Files.Where(f => f.Name == "attachments[]" && f.Length > 0).ToList();
            if (text.Length == 0 && files.Count == 0)
            {
                throw new ApiException(EmptyMessage);
            }

            var message = new MessageRecord
            {
                Id = ServerState.NextId(call.State.ChatMessages, m => m.Id),
                CourseId = chat.Course.Id,
                StudentId = chat.Student.Id,
                SenderId = call.User.Id,
                FromStudent = chat.ByStudent,
                Text = text,
                Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
            };
            foreach (var file in files)
            {
                var content = new MemoryStream();
                using (var stream = file.OpenReadStream())
                {
                    stream.CopyTo(content);
                }
                message.Files.Add(new MessageFile
                {
                    Name = Path.GetFileName(file.FileName ?? "file"),
                    ContentType = string.IsNullOrEmpty(file.ContentType) ? "application/octet-stream" : file.ContentType,
                    Content = content.ToArray()
                });
            }
            call.State.ChatMessages.Add(message);
            return MessageJson(call.State, message);
        }

        /// <summary>
        /// Only the sender deletes a message: for both sides (for_all=1) or for themselves.
        /// </summary>
        private static object Delete(Call call)
        {
            var id = Number(call, "id", -1);
            var message = call.State.ChatMessages.FirstOrDefault(m => m.Id == id && !m.HiddenFor.Contains(call.User.Id));
            if (message == null)
            {
                throw new ApiException(MessageNotFound);
            }
            if (message.SenderId != call.User.Id)
            {
                throw new ApiException(NotOwnMessage);
            }
            if ((call.Param("for_all") ?? "").Trim() == "1")
            {
                call.State.ChatMessages.Remove(message);
            }
            else
            {
                message.HiddenFor.Add(call.User.Id);
            }
            return new { };
        }

        /// <summary>
        /// A teacher removes a student's whole chat in the course (id = the course).
        /// </summary>
        private static object DeleteDialog(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("id"));
            if (!ContentEndpoints.IsTeacher(CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)))
            {
                throw new ApiException(NotTeacher);
            }
            var studentId = Number(call, "user_id", 0);
            call.State.ChatMessages.RemoveAll(m => m.CourseId == course.Id && m.StudentId == studentId);
            return new { };
        }

        private static async Task GetFile(int messageId, int index, HttpContext context)
        {
            var state = context.RequestServices.GetRequiredService<ServerState>();
            MessageFile file;
            lock (state.Sync)
            {
                file = state.ChatMessages.FirstOrDefault(m => m.Id == messageId)?.Files.ElementAtOrDefault(index);
            }
            if (file == null)
            {
                await Api.Write(context, StatusCodes.Status404NotFound, Api.Serialize(Api.Failure(MessageNotFound)));
                return;
            }
            context.Response.ContentType = file.ContentType;
            await context.Response.Body.WriteAsync(file.Content);
        }
    }
}
