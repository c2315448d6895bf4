namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// The sections and lessons of the open course.
    /// </summary>
    public class CourseNavigation
    {
    }
}
