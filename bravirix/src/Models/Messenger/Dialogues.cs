namespace bravirix.Models.Messenger
{
    /// <summary>
    /// One conversation of a course: the student, the last message and the unread count.
    /// </summary>
    public class Dialogues
    {
        public int MessegeId { get; set; }

        public int UserId { get; set; }

        public string TextOfMessage { get; set; }

        public string NameOfSender { get; set; }

        public int Unviewed { get; set; }

        public string Photo { get; set; }

        public long DateLastMessage { get; set; }
    }
}
