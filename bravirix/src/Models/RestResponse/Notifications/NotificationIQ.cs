namespace bravirix.Models.RestResponse.Notifications
{
    /// <summary>
    /// One notification of the signed-in user; TypeNotification is "buy", "buy_page", "mailing"
    /// or "new_student", DateNotification unix seconds.
    /// </summary>
    public class NotificationIQ
    {
        public int NotificationId { get; set; }

        public int CourseId { get; set; }

        public string TitleNotification { get; set; }

        public string TextNotification { get; set; }

        public string TypeNotification { get; set; }

        public long DateNotification { get; set; }
    }
}
