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

    /// <summary>
    /// A file the app uploaded (a profile photo), or one of the seed's files.
    /// </summary>
    public class StoredFile
    {
        public byte[] Content { get; set; }
        public string ContentType { get; set; }
    }

    /// <summary>
    /// Step 1 of a phone or e-mail change: the new login and the code sent for it.
    /// </summary>
    public class LoginChange
    {
        public string Login { get; set; }
        public string Code { get; set; }
    }

    /// <summary>
    /// A course. TeacherId is the author shown on the course (0: none of the users).
    /// Design is the course's colours as the app reads them (a JSON text of 8 colours), or null.
    /// </summary>
    public class CourseRecord
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string Description { get; set; }
        public int TeacherId { get; set; }
        public string TeacherDescription { get; set; }
        public string Design { get; set; }
        /// <summary>1 = checked and confirmed (shown to others as recommended).</summary>
        public int IsConfirmed { get; set; }
        public int Access { get; set; }
        public string Password { get; set; }
        /// <summary>The price of one period; 0 = free.</summary>
        public int FullPrice { get; set; }
        /// <summary>0 weekly, 1 monthly, 2 yearly.</summary>
        public int FrequencyOfPayment { get; set; }
        public int Balance { get; set; }
        /// <summary>The payout card, 16 digits, or null.</summary>
        public string Card { get; set; }
    }

    /// <summary>
    /// A user's place in a course: Role 1 owner, 2 admin, 3 partner, 4 student, 5 request.
    /// </summary>
    public class MemberRecord
    {
        public int CourseId { get; set; }
        public int UserId { get; set; }
        public int Role { get; set; }
        /// <summary>Unix seconds the student has paid until (0: never paid).</summary>
        public long PaidUntil { get; set; }
        public int SubscriptionState { get; set; }
    }

    /// <summary>
    /// A section of a course; Sort is its place among the course's sections.
    /// </summary>
    public class SectionRecord
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public string Title { get; set; }
        public int Sort { get; set; }
    }

    /// <summary>
    /// A widget of a lesson: Content as the app reads it; Answers: the users' test answers.
    /// </summary>
    public class WidgetRecord
    {
        public int Id { get; set; }
        public int LessonId { get; set; }
        public int Sort { get; set; }
        public int Points { get; set; }
        /// <summary>"text", "image", "onlinevideo", "onlinemusic", "table", "test" or "file".</summary>
        public string Type { get; set; }
        /// <summary>The content JSON, keyed by the app's content class property names.</summary>
        public JsonNode Content { get; set; }
        /// <summary>A test's answers: user id → the checked ids ("1,3") or the open text.</summary>
        public System.Collections.Generic.Dictionary<int, string> Answers { get; set; } = new System.Collections.Generic.Dictionary<int, string>();
    }

    /// <summary>
    /// A lesson of a course; SectionId 0 = in no section; Sort is its place in the section.
    /// Price &gt; 0: a lesson bought on its own (PaidBy: who bought it). Image: the header
    /// image's address ("/files/…" on this server), or null.
    /// </summary>
    public class LessonRecord
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public int SectionId { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public int Sort { get; set; }
        public int Points { get; set; }
        public int Stop { get; set; }
        public int Price { get; set; }
        public System.Collections.Generic.List<int> ViewedBy { get; set; } = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> CompletedBy { get; set; } = new System.Collections.Generic.List<int>();
        public System.Collections.Generic.List<int> PaidBy { get; set; } = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// A notification of a user: Type "buy", "buy_page", "mailing" or "new_student"; Date unix seconds.
    /// </summary>
    public class NotificationRecord
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int CourseId { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
        public long Date { get; set; }
    }

    /// <summary>
    /// An automated mailing of a course: Status 1 on, 0 off; Send and Read count the messages.
    /// </summary>
    public class MailingRecord
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public string Title { get; set; }
        public string Topic { get; set; }
        public string Text { get; set; }
        public int Trigger { get; set; }
        public int Delay { get; set; }
        public int Status { get; set; }
        public int Send { get; set; }
        public int Read { get; set; }
    }
    /// <summary>
    /// A chat message of a course's chat with one student. FromStudent: the student wrote it
    /// (else a teacher of the course did). HiddenFor: users who deleted it for themselves only.
    /// </summary>
    public class MessageRecord
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public int StudentId { get; set; }
        public int SenderId { get; set; }
        public bool FromStudent { get; set; }
        public string Text { get; set; }
        /// <summary>Unix seconds.</summary>
        public long Date { get; set; }
        /// <summary>Read by the other side.</summary>
        public bool IsViewed { get; set; }
        public System.Collections.Generic.List<MessageFile> Files { get; set; } = new System.Collections.Generic.List<MessageFile>();
        public System.Collections.Generic.List<int> HiddenFor { get; set; } = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// A file sent with a message.
    /// </summary>
    public class MessageFile
    {
        public string Name { get; set; }
        public string ContentType { get; set; }
        public byte[] Content { get; set; }
    }

    /// <summary>
    /// A row of a course's payment history: Type as the app's FinanceModel (0 course bought,
    /// 1 lesson bought, 2 top-up, 3 debit, 4 withdrawal, 5 withdrawal request, 6 request
    /// rejected); Price negative for money leaving the course; Date unix seconds.
    /// </summary>
    public class PaymentRecord
    {
        public int Id { get; set; }
        public int CourseId { get; set; }
        public string Name { get; set; }
        public int Type { get; set; }
        public int Price { get; set; }
        public long Date { get; set; }
    }

    /// <summary>
    /// A pay link handed out by /courses/pay: what it is for (a course with a period, a lesson,
    /// or a top-up sum) and who asked.
    /// </summary>
    public class InvoiceRecord
    {
        public string Id { get; set; }
        public int UserId { get; set; }
        public int CourseId { get; set; }
        public int LessonId { get; set; }
        public int Period { get; set; }
        public double Sum { get; set; }
    }
}
