namespace bravirix.Common.Managers
{
    /// <summary>
    /// An app link opened while signed in.
    /// </summary>
    public class DeeplinkData
    {
        public string Link { get; private set; }

        public string Platform { get; private set; }

        public void Update(string absoluteUri, string platform)
        {
            Link = absoluteUri;
            Platform = platform;
        }
    }
}
