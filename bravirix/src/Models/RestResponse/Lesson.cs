using System.Collections.Generic;

namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// A lesson as /content/viewpage returns it, with its widgets.
    /// </summary>
    public class Lesson
    {
        public string Title { get; set; }

        public string Image { get; set; }

        public int Points { get; set; }

        public bool Completed { get; set; }

        public int Role { get; set; }

        public List<Widget> Widgets { get; set; } = new List<Widget>();
    }
}
