/*
 * A course as the REST API returns it: lesson counts, teacher, password and access, unseen
 * messages, points, pricing and billing state, plus progress statistics.
 */
using System.Collections.Generic;
using bravirix.Models.RestResponse.Courses;

namespace bravirix.Models.RestResponse
{
    public class Course
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public string Image { get; set; }

        public string Description { get; set; }

        public int Role { get; set; }

        public int NotTestLessons { get; set; }

        public int TestLessons { get; set; }

        public int LastLesson { get; set; }

        public int TeacherId { get; set; }

        public string TeacherName { get; set; }

        public string TeacherPhoto { get; set; }

        public string TeacherDescription { get; set; }

        public string Password { get; set; }

        public int Access { get; set; }

        public int UnseenMessages { get; set; }

        public string DisignOfCourse { get; set; }

        public int Points { get; set; }

        public int UserPoints { get; set; }

        public int FullPrice { get; set; }

        public int Balance { get; set; }

        public int FrequencyOfPayment { get; set; }

        public long PaidUntil { get; set; }

        public int IsConfirmed { get; set; }

        public int SubscriptionState { get; set; }

        /// <summary>
        /// Nested two lists deep: each CourseStatistics entry holds its own list of per-step
        /// StatisticsList points.
        /// </summary>
        public List<CourseStatistics> Statistics { get; set; }
    }
}
