using System.Collections.Generic;

namespace bravirix.Models.Messenger
{
    /// <summary>
    /// One chat message. The sign of CourseId tells who sent it (see MessageItemViewModel).
    /// </summary>
    public class Messages
    {
        public int MessageId { get; set; }

        public string TextOfMessage { get; set; }

        public string NameOfSender { get; set; }

        public string Photo { get; set; }

        public long DateMessage { get; set; }

        public int IsViewed { get; set; }

        public int CourseId { get; set; }

        public List<Attach> Attachments { get; set; }
    }
}
