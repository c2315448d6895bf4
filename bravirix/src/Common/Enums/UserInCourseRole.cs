namespace bravirix.Common.Enums
{
    /// <summary>
    /// The user's role in a course, as the server numbers it.
    /// </summary>
    public enum UserInCourseRole
    {
        Owner = 1,
        Admin = 2,
        Partner = 3,
        Student = 4,
        Request = 5
    }
}
