using System.Collections.Generic;

namespace bravirix.Models.RestResponse.Courses
{
    /// <summary>
    /// The user's progress in a course: one point value per step.
    /// </summary>
    public class CourseStatistics
    {
        public List<StatisticsList> Statistics { get; set; }
    }

    public class StatisticsList
    {
        public float Points { get; set; }
    }
}
