// Stand-in for the app's REST server: creating and joining a course, and a course's people
// (/courses/create, /courses/join, /students/list, /students/setrole).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class CourseAdminEndpoints
    {
        private const int Owner = 1;
        private const int Admin = 2;
        private const int Partner = 3;
        private const int Student = 4;
        private const int Request = 5;

        private static Func<string> baseAddress;

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/courses/create", true, Create);
            Api.Post(app, "/courses/join", true, Join);
            Api.Post(app, "/students/list", true, StudentsList);
            Api.Post(app, "/students/setrole", true, SetRole);
        }

        /// <summary>
        /// A new course of the user, who becomes its owner and author; the image part (when not
        /// empty) becomes its cover.
        /// </summary>
        private static object Create(Call call)
        {
            var title = (call.Param("title") ?? "").Trim();
            if (title.Length == 0)
            {
                throw new ApiException(Messages.EmptyCourseTitle);
            }

            var course = new CourseRecord
            {
                Id = ServerState.NextId(call.State.Courses, c => c.Id),
                Title = title,
                TeacherId = call.User.Id
            };
            var image = call.Form.Files.GetFile("image");
            if (image != null && image.Length > 0)
            {
                var content = new MemoryStream();
                using (var stream = image.OpenReadStream())
                {
                    stream.CopyTo(content);
                }
                var bytes = content.ToArray();
                var jpeg = bytes.Length > 2 && bytes[0] == 0xFF && bytes[1] == 0xD8;
                var name = $"cover-{course.Id}-{Convert.ToHexString(RandomNumberGenerator.GetBytes(6)).ToLowerInvariant()}{(jpeg ? ".jpg" : ".png")}";
                call.State.Files[name] = new StoredFile { Content = bytes, ContentType = jpeg ? "image/jpeg" : "image/png" };
                course.Image = $"{baseAddress()}/files/{name}";
            }

            call.State.Courses.Add(course);
            call.State.Members.Add(new MemberRecord { CourseId = course.Id, UserId = call.User.Id, Role = Owner });
            return CoursesEndpoints.CourseJson(call.State, course, call.User);
        }

        /// <summary>
        /// Joins the user to the course: a course with a password needs the right one; a course
        /// with access 1 takes a request (role 5) for its teachers to accept, and its owner gets a
        /// "new_student" notification of it; another lets the user in as a student. A member stays
        /// as they are.
        /// </summary>
        private static object Join(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("id"));
            if (CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id) == null)
            {
                if (!string.IsNullOrEmpty(course.Password) && course.Password != (call.Param("password") ?? ""))
                {
                    throw new ApiException(Messages.WrongCoursePassword);
                }
                call.State.Members.Add(new MemberRecord { CourseId = course.Id, UserId = call.User.Id, Role = course.Access == 1 ? Request : Student });
                if (course.Access == 1)
                {
                    NotifyOwner(call.State, course, call.User);
                }
            }
            return CoursesEndpoints.CourseJson(call.State, course, call.User);
        }

        private static void NotifyOwner(ServerState state, CourseRecord course, UserRecord user)
        {
            foreach (var owner in state.Members.Where(m => m.CourseId == course.Id && m.Role == Owner))
            {
                state.Notifications.Add(new NotificationRecord
                {
                    Id = ServerState.NextId(state.Notifications, n => n.Id),
                    UserId = owner.UserId,
                    CourseId = course.Id,
                    Type = "new_student",
                    Title = Messages.NewStudentTitle,
                    Text = string.Format(Messages.NewStudentText, user.Name, course.Title),
                    Date = DateTimeOffset.UtcNow.ToUnixTimeSeconds()
                });
            }
        }

        /// <summary>
        /// The course's people for its teachers: admin 1 the organizers (roles 1–3), admin 0 the
        /// students and requests; individual (a user id, "0" or empty: all) and paid 1 (paid up
        /// to now) narrow them, search matches the name; then offset and limit.
        /// </summary>
        private static object StudentsList(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("id"));
            var role = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)?.Role ?? 0;
            if (role < Owner || role > Partner)
            {
                throw new ApiException(Messages.NoRights);
            }

            var organizers = Number(call, "admin", 0) == 1;
            var individual = Number(call, "individual", 0);
            var paidOnly = Number(call, "paid", 0) == 1;
            var search = (call.Param("search") ?? "").Trim();
            var now = DateTimeOffset.UtcNow.ToUnixTimeSeconds();

            var people = call.State.Members
                .Where(m => m.CourseId == course.Id && (organizers ? m.Role <= Partner : m.Role >= Student))
                .Where(m => individual == 0 || m.UserId == individual)
                .Where(m => !paidOnly || m.PaidUntil > now)
                .Select(m => new { Member = m, User = call.State.Users.FirstOrDefault(u => u.Id == m.UserId) })
                .Where(p => p.User != null && (p.User.Name ?? "").Contains(search, StringComparison.OrdinalIgnoreCase))
                .OrderBy(p => p.Member.Role)
                .ThenBy(p => p.User.Name, StringComparer.OrdinalIgnoreCase)
                .Skip(Number(call, "offset", 0));
            var limit = Number(call, "limit", 0);
            if (limit > 0)
            {
                people = people.Take(limit);
            }
            return people.Select(p => new { id = p.User.Id, name = p.User.Name, photo = p.User.Photo, role = p.Member.Role }).ToList();
        }

        /// <summary>
        /// The course's owner or an admin changes a member's role: 2 admin, 3 partner, 4 student
        /// (a request accepted), 0 out of the course. The owner's role stays.
        /// </summary>
        private static object SetRole(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            var role = CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id)?.Role ?? 0;
            if (role != Owner && role != Admin)
            {
                throw new ApiException(Messages.NoRights);
            }

            var target = CoursesEndpoints.MemberOf(call.State, course.Id, Number(call, "user_id", -1));
            if (target == null)
            {
                throw new ApiException(Messages.UserNotInCourse);
            }
            if (target.Role == Owner)
            {
                throw new ApiException(Messages.OwnerRoleStays);
            }

            var newRole = Number(call, "role", -1);
            if (newRole == 0)
            {
                call.State.Members.Remove(target);
            }
            else if (newRole == Admin || newRole == Partner || newRole == Student)
            {
                target.Role = newRole;
            }
            else
            {
                throw new ApiException(Messages.BadRole);
            }
            return new { };
        }

        private static int Number(Call call, string name, int absent)
        {
            var text = (call.Param(name) ?? "").Trim();
            if (text.Length == 0)
            {
                return absent;
            }
            int value;
            if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                throw new ApiException(string.Format(Messages.BadNumber, name));
            }
            return value;
        }
    }
}
