/*
 * A titled section of course navigation; Lessons starts as an empty list, not null.
 */
using System.Collections.Generic;

namespace bravirix.Models.RestResponse
{
    public class NavigationSection
    {
        public int Id { get; set; }

        public string Title { get; set; }

        public List<NavigationLesson> Lessons { get; set; } = new List<NavigationLesson>();
    }
}
