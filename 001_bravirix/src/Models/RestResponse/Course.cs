namespace bravirix.Models.RestResponse
{
    public class Course
    {
    }
}
