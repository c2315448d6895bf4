namespace bravirix.Models.RestResponse.Notifications
{
    /// <summary>
    /// One automated mailing of a course; Status 1 is on, Send and Read count the messages sent
    /// and read.
    /// </summary>
    public class MailingObject
    {
        public int MailingId { get; set; }

        public string MailingTitle { get; set; }

        public string TopicMailing { get; set; }

        public string MailingText { get; set; }

        public int MailingTrigger { get; set; }

        public int Delay { get; set; }

        public int Status { get; set; }

        public int Send { get; set; }

        public int Read { get; set; }
    }
}
