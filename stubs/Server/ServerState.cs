// Stand-in for the app's REST server: the in-memory data, shared by every request.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;

namespace Server
{
    /// <summary>
    /// A singleton (registered in the host's services). Every handler runs under Sync, so the
    /// lists need no further locking there; a test touching them from outside takes Sync too.
    /// </summary>
    public class ServerState
    {
        public object Sync { get; } = new object();
        public List<UserRecord> Users { get; }
        public List<CourseRecord> Courses { get; }
        /// <summary>Who is in which course, with which role.</summary>
        public List<MemberRecord> Members { get; }
        /// <summary>The messenger's messages, of every course chat.</summary>
        public List<MessageRecord> ChatMessages { get; }
        public List<NotificationRecord> Notifications { get; }
        public List<MailingRecord> Mailings { get; }
        public List<SectionRecord> Sections { get; }
        public List<LessonRecord> Lessons { get; }
        /// <summary>The courses' payment histories.</summary>
        public List<PaymentRecord> Payments { get; }
        /// <summary>The pay links handed out, none of them paid.</summary>
        public List<InvoiceRecord> Invoices { get; } = new List<InvoiceRecord>();
        public List<WidgetRecord> Widgets { get; }
        /// <summary>Bearer token → user id.</summary>
        public Dictionary<string, int> Tokens { get; } = new Dictionary<string, int>(StringComparer.Ordinal);
        /// <summary>Uploaded or seed file name → the file, served at /files/{name}.</summary>
        public Dictionary<string, StoredFile> Files { get; } = new Dictionary<string, StoredFile>(StringComparer.Ordinal);
        /// <summary>User id → the phone or e-mail change waiting for its code.</summary>
        public Dictionary<int, LoginChange> LoginChanges { get; } = new Dictionary<int, LoginChange>();

        public ServerState(Seed seed)
        {
            Users = seed.Users ?? new List<UserRecord>();
            Courses = seed.Courses ?? new List<CourseRecord>();
            Members = seed.Members ?? new List<MemberRecord>();
            ChatMessages = seed.Messages ?? new List<MessageRecord>();
            Notifications = seed.Notifications ?? new List<NotificationRecord>();
            Mailings = seed.Mailings ?? new List<MailingRecord>();
            Sections = seed.Sections ?? new List<SectionRecord>();
            Lessons = seed.Lessons ?? new List<LessonRecord>();
            Payments = seed.Payments ?? new List<PaymentRecord>();
            Widgets = seed.Widgets ?? new List<WidgetRecord>();
            foreach (var file in seed.Files)
            {
                Files[file.Key] = file.Value;
            }
        }

        /// <summary>
        /// One more than the largest id, for new records of any list.
        /// </summary>
        public static int NextId<T>(IEnumerable<T> items, Func<T, int> id)
        {
            return items.Select(id).DefaultIfEmpty(0).Max() + 1;
        }

        /// <summary>
        /// Digits only, with a leading 8 of an 11-digit number read as 7: "+7(916)123-45-67",
        /// "89161234567" and "79161234567" all become "79161234567".
        /// </summary>
        public static string NormalizePhone(string phone)
        {
            var digits = new string((phone ?? "").Where(char.IsDigit).ToArray());
            if (digits.Length == 11 && digits[0] == '8')
            {
                digits = "7" + digits.Substring(1);
            }
            return digits;
        }

        /// <summary>
        /// The user whose e-mail (when login holds "@") or phone matches login, or null.
        /// </summary>
        public UserRecord FindByLogin(string login)
        {
            login = (login ?? "").Trim();
            if (login.Length == 0)
            {
                return null;
            }
            if (login.Contains('@'))
            {
                return Users.FirstOrDefault(u => string.Equals(u.Email?.Trim(), login, StringComparison.OrdinalIgnoreCase));
            }
            var phone = NormalizePhone(login);
            return phone.Length == 0 ? null : Users.FirstOrDefault(u => NormalizePhone(u.Phone) == phone);
        }

        public string IssueToken(UserRecord user)
        {
            var token = Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();
            Tokens[token] = user.Id;
            return token;
        }

        /// <summary>
        /// The user's unread messenger messages in a course: the students' ones for a teacher
        /// (roles 1–3), the teachers' ones in their own chat for a student; 0 outside the course.
        /// </summary>
        public int UnseenMessages(int courseId, int userId)
        {
            var role = Members.FirstOrDefault(m => m.CourseId == courseId && m.UserId == userId)?.Role ?? 0;
            var chat = ChatMessages.Where(m => m.CourseId == courseId && !m.IsViewed && !m.HiddenFor.Contains(userId));
            if (role >= 1 && role <= 3)
            {
                return chat.Count(m => m.FromStudent);
            }
            if (role == 4 || role == 5)
            {
                return chat.Count(m => !m.FromStudent && m.StudentId == userId);
            }
            return 0;
        }

        public UserRecord UserByToken(string token)
        {
            int id;
            if (token != null && Tokens.TryGetValue(token, out id))
            {
                return Users.FirstOrDefault(u => u.Id == id);
            }
            return null;
        }

        public void RevokeToken(string token)
        {
            if (token != null)
            {
                Tokens.Remove(token);
            }
        }
    }
}
