/*
 * Declares the Refit client for course routes: listing, viewing, creating, editing and deleting
 * courses, plus catalog search, joining, payments, payouts and certificates. Each method POSTs to
 * its route and returns the raw response body as a string. All but the two list calls send
 * multipart/form-data with the BraviRixBoundary string, and each parameter becomes a part named
 * after it. The /courses/edit, /courses/pay, /courses/payments, /courses/catalog and
 * /courses/certificate routes each back more than one method, and those methods differ only in the
 * fields they send.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Caching.Memory;
using Polly.Caching;
using Refit;

namespace bravirix.Rest.Api
{   
    [Headers("Accept: application/json")]
    public interface ICoursesApi
    {
        //==========coursesController==========
        [Post("/courses/list")]
        [Headers("Authorization: Bearer")]
        Task<string> Courses();
        /// <summary>
        /// Like Courses above, this has no Multipart attribute and no parameters, so the POST goes
        /// out with no form body.
        /// </summary>
        [Post("/courses/courses")]
        [Headers("Authorization: Bearer")]
        Task<string> NewCoursesList();
        [Multipart("BraviRixBoundary")]
        [Post("/courses/view")]
        [Headers("Authorization: Bearer")]
        Task<string> View(string id);
        /// <summary>
        /// AliasAs fixes the file part's name as image, so renaming the parameter does not change
        /// the field the server receives. title has no alias and keeps its parameter name.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/create")]
        [Headers("Authorization: Bearer")]
        Task<string> Create(string title, [AliasAs("image")]StreamPart image);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/delete")]
        [Headers("Authorization: Bearer")]
        Task<string> Delete(string id);
        /// <summary>
        /// Declared here, but posts to /content/clear rather than to a /courses route.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/clear")]
        [Headers("Authorization: Bearer")]
        Task<string> Clear(string id);
        
        [Multipart("BraviRixBoundary")]
        [Post("/courses/deleteimage")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteImage(string id);
        /// <summary>
        /// Sends every course field, including an image part, in one request. UpdateImageRaw,
        /// UpdateTeacher, EditDesign and ChangeCardNumber post to this same /courses/edit route
        /// with only id and their own fields.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/edit")]
        [Headers("Authorization: Bearer")]
        Task<string> Edit(string id, string title, string description, string status, StreamPart image, string period, string price, string access, string password);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/edit")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateImageRaw(string id, StreamPart image);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/leave")]
        [Headers("Authorization: Bearer")]
        Task<string> Leave(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/edit")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateTeacher(string id, string teacher_id, string teacher_description);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/edit")]
        [Headers("Authorization: Bearer")]
        Task<string> EditDesign(string id, string design, string no_logo);
        /// <summary>
        /// This SearchCourses overload adds teacher_id; the one below sends only name.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/catalog")]
        [Headers("Authorization: Bearer")]
        Task<string> SearchCourses(string name, int teacher_id);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/catalog")]
        [Headers("Authorization: Bearer")]
        Task<string> SearchCourses(string name);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/join")]
        [Headers("Authorization: Bearer")]
        Task<string> SendRequest(string id, string password);
        /// <summary>
        /// date_from and date_to are longs sent as decimal text; the overload below leaves both
        /// fields out.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/payments")]
        [Headers("Authorization: Bearer")]
        Task<string> Payments(int course_id, long date_from, long date_to);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/payments")]
        [Headers("Authorization: Bearer")]
        Task<string> Payments(int course_id);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/subscription")]
        [Headers("Authorization: Bearer")]
        Task<string> SubscriptionPayment(string course_id, string on);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/payout")]
        [Headers("Authorization: Bearer")]
        Task<string> Payout(int course_id, double sum);
        /// <summary>
        /// PayCourse, PayLesson and TopUpBalance all post to /courses/pay, sending course_id with
        /// period, page_id alone, or course_id with a double sum.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/pay")]
        [Headers("Authorization: Bearer")]
        Task<string> PayCourse(int course_id, int period);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/pay")]
        [Headers("Authorization: Bearer")]
        Task<string> PayLesson(int page_id);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/pay")]
        [Headers("Authorization: Bearer")]
        Task<string> TopUpBalance(int course_id, double sum);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/edit")]
        [Headers("Authorization: Bearer")]
        Task<string> ChangeCardNumber(string id, string card);
        /// <summary>
        /// Certificate sends course_id and CertificateByCode sends code, both to
        /// /courses/certificate.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/courses/certificate")]
        [Headers("Authorization: Bearer")]
        Task<string> Certificate(string course_id);
        [Multipart("BraviRixBoundary")]
        [Post("/courses/certificate")]
        [Headers("Authorization: Bearer")]
        Task<string> CertificateByCode(string code);
    }
}
