using System.Collections.Generic;

namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// The sections and lessons of the open course; a section with Id 0 holds the lessons that
    /// are in no section.
    /// </summary>
    public class CourseNavigation
    {
        public Course Course { get; set; }

        public List<NavigationSection> Sections { get; set; } = new List<NavigationSection>();
    }
}
