/*
 * A file offered by a lesson: its name, its link and an integer size.
 */
namespace bravirix.Models.RestResponse
{
    public class FileWidget
    {
        public string Name { get; set; }

        public string Link { get; set; }

        public int FileSize { get; set; }
    }
}
