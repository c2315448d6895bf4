// Stand-in for the app's REST server: the /courses/ lists (my courses, recommended, catalog) and
// one course's view.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace Server
{
    public static class CoursesEndpoints
    {
        public static void Map(WebApplication app)
        {
            Api.Post(app, "/courses/list", true, MyCourses);
            Api.Post(app, "/courses/courses", true, Recommended);
            Api.Post(app, "/courses/catalog", true, Catalog);
            Api.Post(app, "/courses/view", true, View);
        }

        /// <summary>
        /// The user's role in the course, or null when they are not in it.
        /// </summary>
        public static MemberRecord MemberOf(ServerState state, int courseId, int userId)
        {
            return state.Members.FirstOrDefault(m => m.CourseId == courseId && m.UserId == userId);
        }

        /// <summary>
        /// The course as the app's Course model reads it, seen by the given user (Role 0 and no
        /// payment when they are not in it). The join password is shown to the course's teachers
        /// only. Its lessons are counted apart: those with a test widget and the others.
        /// </summary>
        public static object CourseJson(ServerState state, CourseRecord course, UserRecord user)
        {
            var member = MemberOf(state, course.Id, user.Id);
            var role = member?.Role ?? 0;
            var teacher = state.Users.FirstOrDefault(u => u.Id == course.TeacherId);
            var withTests = state.Lessons.Where(l => l.CourseId == course.Id).Select(l => state.Widgets.Any(w => w.LessonId == l.Id && w.Type == "test")).ToList();
            return new
            {
                id = course.Id,
                title = course.Title,
                image = course.Image,
                description = course.Description,
                role = role,
                teacherId = course.TeacherId,
                teacherName = teacher?.Name,
                teacherPhoto = teacher?.Photo,
                teacherDescription = course.TeacherDescription,
                password = role >= 1 && role <= 3 ? course.Password : null,
                access = course.Access,
                disignOfCourse = course.Design,
                fullPrice = course.FullPrice,
                frequencyOfPayment = course.FrequencyOfPayment,
                balance = role >= 1 && role <= 3 ? course.Balance : 0,
                paidUntil = member?.PaidUntil ?? 0,
                subscriptionState = member?.SubscriptionState ?? 0,
                isConfirmed = course.IsConfirmed,
                unseenMessages = state.UnseenMessages(course.Id, user.Id),
                notTestLessons = withTests.Count(test => !test),
                testLessons = withTests.Count(test => test)
            };
        }

        public static CourseRecord FindCourse(ServerState state, string id)
        {
            int courseId;
            var course = int.TryParse((id ?? "").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out courseId)
                ? state.Courses.FirstOrDefault(c => c.Id == courseId)
                : null;
            if (course == null)
            {
                throw new ApiException(Messages.CourseNotFound);
            }
            return course;
        }

        private static List<object> Answer(Call call, IEnumerable<CourseRecord> courses)
        {
            return courses.OrderBy(c => c.Id).Select(c => CourseJson(call.State, c, call.User)).ToList();
        }

        /// <summary>
        /// Every course the user is in (a request included), with their role.
        /// </summary>
        private static object MyCourses(Call call)
        {
            var ids = call.State.Members.Where(m => m.UserId == call.User.Id).Select(m => m.CourseId).ToHashSet();
            return Answer(call, call.State.Courses.Where(c => ids.Contains(c.Id)));
        }

        /// <summary>
        /// Confirmed courses the user is not in.
        /// </summary>
        private static object Recommended(Call call)
        {
            return Answer(call, call.State.Courses.Where(c => c.IsConfirmed == 1 && MemberOf(call.State, c.Id, call.User.Id) == null));
        }

        /// <summary>
        /// Courses whose title holds name (any case; empty name: all), of one teacher when
        /// teacher_id is given.
        /// </summary>
        private static object Catalog(Call call)
        {
            var name = (call.Param("name") ?? "").Trim();
            var courses = call.State.Courses.Where(c => (c.Title ?? "").Contains(name, StringComparison.OrdinalIgnoreCase));
            if (call.Has("teacher_id"))
            {
                int teacherId;
                if (!int.TryParse(call.Param("teacher_id").Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out teacherId))
                {
                    throw new ApiException(Messages.BadTeacher);
                }
                courses = courses.Where(c => c.TeacherId == teacherId);
            }
            return Answer(call, courses);
        }

        private static object View(Call call)
        {
            return CourseJson(call.State, FindCourse(call.State, call.Param("id")), call.User);
        }
    }
}
