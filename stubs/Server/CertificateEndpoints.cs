// Stand-in for the app's REST server: /courses/certificate, the link to a course's certificate
// for a user who has completed every lesson of it, and the certificate that link names.
using System;
using System.Globalization;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Server
{
    public static class CertificateEndpoints
    {
        public const string CourseNotCompleted = "Курс ещё не пройден";

        private static Func<string> baseAddress = () => "";

        public static void Map(WebApplication app)
        {
            baseAddress = () => app.BaseAddress();
            Api.Post(app, "/courses/certificate", true, Certificate);
            app.MapGet("/certificates/{courseId:int}-{userId:int}.pdf", (int courseId, int userId, HttpContext context) => Document(courseId, userId, context));
        }

        /// <summary>
        /// The certificate's address, when the user is in the course and every lesson of the
        /// course is completed by the user; otherwise the server's error.
        /// </summary>
        private static object Certificate(Call call)
        {
            var course = CoursesEndpoints.FindCourse(call.State, call.Param("course_id"));
            if (CoursesEndpoints.MemberOf(call.State, course.Id, call.User.Id) == null)
            {
                throw new ApiException(Messages.NoCourseAccess);
            }
            if (!Completed(call.State, course.Id, call.User.Id))
            {
                throw new ApiException(CourseNotCompleted);
            }
            return $"{baseAddress()}/certificates/{course.Id}-{call.User.Id}.pdf";
        }

        private static bool Completed(ServerState state, int courseId, int userId)
        {
            var lessons = state.Lessons.Where(l => l.CourseId == courseId).ToList();
            return lessons.Count > 0 && lessons.All(l => l.CompletedBy.Contains(userId));
        }

        /// <summary>
        /// The certificate itself, a plain text naming the user, the course and the day it is
        /// given (UTC); 404 while the user has not completed the course.
        /// </summary>
        private static IResult Document(int courseId, int userId, HttpContext context)
        {
            var state = context.RequestServices.GetRequiredService<ServerState>();
            lock (state.Sync)
            {
                var course = state.Courses.FirstOrDefault(c => c.Id == courseId);
                var user = state.Users.FirstOrDefault(u => u.Id == userId);
                if (course == null || user == null || CoursesEndpoints.MemberOf(state, courseId, userId) == null || !Completed(state, courseId, userId))
                {
                    return Results.NotFound();
                }
                var date = DateTimeOffset.UtcNow.ToString("dd.MM.yyyy", CultureInfo.InvariantCulture);
                return Results.Text($"Сертификат о прохождении курса\n\nКурс: {course.Title}\nУченик: {user.Name}\nДата: {date}\n", "text/plain; charset=utf-8");
            }
        }
    }
}
