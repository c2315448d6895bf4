// Stand-in for the app's REST server: the records it keeps in memory (read from the seed file).
using System.Text.Json.Nodes;

namespace Server
{
    public class UserRecord
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        /// <summary>Unix seconds, or null when unknown.</summary>
        public long? BirthDate { get; set; }
        public int Sex { get; set; }
        public string Photo { get; set; }
        /// <summary>"ru" or "en".</summary>
        public string Language { get; set; }
        /// <summary>Whatever JSON object the app saved as its design, or null.</summary>
        public JsonObject Design { get; set; }
        /// <summary>The last push token sent, e.g. "Android:abc".</summary>
        public string PushToken { get; set; }
    }
}
