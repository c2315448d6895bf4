// Stand-in for the app's REST server: the seed file the in-memory state starts from.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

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
            return JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), options) ?? new Seed();
        }
    }
}
