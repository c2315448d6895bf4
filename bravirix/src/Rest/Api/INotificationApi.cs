/*
 * Refit client for notification routes: listing and deleting notifications, and creating, editing,
 * deleting, testing and listing mailings for a course. Each is a multipart POST that returns the
 * raw response body as a string.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;

namespace bravirix.Rest.Api
{
    [Headers("Accept: application/json")]
    public interface INotificationApi
    {
        /// <summary>
        /// limit and offset are strings here, while UserMailingList takes ints; both end up as text
        /// in the form.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/notifications/list")]
        [Headers("Authorization: Bearer")]
        Task<string> ListOfNotifications(string limit, string offset);
        
        [Multipart("BraviRixBoundary")]
        [Post("/notifications/delete")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteNotification(string id);

        [Multipart("BraviRixBoundary")]
        [Post("/notifications/editmailing")]
        [Headers("Authorization: Bearer")]
        Task<string> EditMailing(int id, int course_id, string title, string topic, string text, int trigger, string delay, int status);

        /// <summary>
        /// Posts to the same /notifications/editmailing route as EditMailing with the same fields,
        /// except that it does not send id.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/notifications/editmailing")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateMailing(int course_id, string title, string topic, string text, int trigger, string delay, int status);

        [Multipart("BraviRixBoundary")]
        [Post("/notifications/mailingDelete")]
        [Headers("Authorization: Bearer")]
        Task<string> MailingDelete(string id);

        [Multipart("BraviRixBoundary")]
        [Post("/notifications/mailingTest")]
        [Headers("Authorization: Bearer")]
        Task<string> MailingTest(string id);

        [Multipart("BraviRixBoundary")]
        [Post("/notifications/mailinglist")]
        [Headers("Authorization: Bearer")]
        Task<string> MailingList(string course_id);
        
        [Multipart("BraviRixBoundary")]
        [Post("/notifications/usermailinglist")]
        [Headers("Authorization: Bearer")]
        Task<string> UserMailingList(int limit, int offset);
    }
}
