// Stand-in for the app's REST server: the seed file the in-memory state starts from.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.StaticFiles;

namespace Server
{
    /// <summary>
    /// The whole seed file. Keys are matched case-insensitively; later parts of the server add
    /// their lists here (courses, sections, lessons, widgets, dialogs, notifications, mailings).
    /// </summary>
    public class Seed
    {
        public List<UserRecord> Users { get; set; } = new List<UserRecord>();

        public List<CourseRecord> Courses { get; set; } = new List<CourseRecord>();

        public List<MemberRecord> Members { get; set; } = new List<MemberRecord>();

        public List<MessageRecord> Messages { get; set; } = new List<MessageRecord>();

        public List<NotificationRecord> Notifications { get; set; } = new List<NotificationRecord>();

        public List<MailingRecord> Mailings { get; set; } = new List<MailingRecord>();

        public List<SectionRecord> Sections { get; set; } = new List<SectionRecord>();

        public List<LessonRecord> Lessons { get; set; } = new List<LessonRecord>();

        public List<PaymentRecord> Payments { get; set; } = new List<PaymentRecord>();

        public List<WidgetRecord> Widgets { get; set; } = new List<WidgetRecord>();

        /// <summary>
        /// Not in the seed file: the files of the folder "files" beside it, by name, served at
        /// /files/{name} as uploaded files are.
        /// </summary>
        [JsonIgnore]
        public Dictionary<string, StoredFile> Files { get; set; } = new Dictionary<string, StoredFile>();

        public static Seed Load(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException($"Seed file not found: {Path.GetFullPath(path)}", path);
            }
            var options = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true,
                ReadCommentHandling = JsonCommentHandling.Skip,
                AllowTrailingCommas = true
            };
            var seed = JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), options) ?? new Seed();
            var folder = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(path)), "files");
            if (Directory.Exists(folder))
            {
                var types = new FileExtensionContentTypeProvider();
                foreach (var file in Directory.GetFiles(folder))
                {
                    string type;
                    if (!types.TryGetContentType(file, out type))
                    {
                        type = "application/octet-stream";
                    }
                    seed.Files[Path.GetFileName(file)] = new StoredFile { Content = File.ReadAllBytes(file), ContentType = type };
                }
            }
            return seed;
        }
    }
}
