namespace bravirix
{
    /// <summary>
    /// The names of the MessagingCenter events the pages send to the app's Shell.
    /// </summary>
    public static class Strings
    {
        public const string ToMyCourseEvent = "ToMyCourseEvent";
        public const string CourseCompleteEvent = "CourseCompleteEvent";
        public const string EnableSideMenu = "EnableSideMenu";
    }
}
