// Stand-in for the app's REST server: /courses/certificate, the link to a course's certificate
// for a user who has completed every lesson of it.
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;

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
            var lessons = call.State.Lessons.Where(l => l.CourseId == course.Id).ToList();
            if (lessons.Count == 0 || lessons.Any(l => !l.CompletedBy.Contains(call.User.Id)))
            {
                throw new ApiException(CourseNotCompleted);
            }
            return $"{baseAddress()}/certificates/{course.Id}-{call.User.Id}.pdf";
        }
    }
}
