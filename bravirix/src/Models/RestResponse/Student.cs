namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// A member of a course as the people page shows it.
    /// </summary>
    public class Student
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Photo { get; set; }

        public int Role { get; set; }
    }
}
