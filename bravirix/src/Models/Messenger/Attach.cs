namespace bravirix.Models.Messenger
{
    /// <summary>
    /// A file attached to a message: its name with the extension and the address it opens from.
    /// </summary>
    public class Attach
    {
        public string Name { get; set; }

        public string Link { get; set; }
    }
}
