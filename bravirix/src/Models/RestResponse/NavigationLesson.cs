/*
 * A lesson as listed in a course's sections: its id, category id, title, points, stop value, price
 * and its viewed, completed and available flags.
 */
namespace bravirix.Models.RestResponse
{
    public class NavigationLesson
    {
        public int Id { get; set; }

        public int CategoryId { get; set; }

        public string Title { get; set; }

        public int Points { get; set; }

        public int Stop { get; set; }

        public int Price { get; set; }

        public bool Viewed { get; set; }

        public bool Completed { get; set; }

        public bool Available { get; set; }
    }
}
