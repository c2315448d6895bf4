namespace bravirix.Models.Messenger
{
    /// <summary>
    /// A file picked for the next message and not sent yet: its name, and the local path it is
    /// read from (also the preview of a picture).
    /// </summary>
    public class PendingAttachment
    {
        public string FileName { get; set; }

        public string FileCache { get; set; }
    }
}
