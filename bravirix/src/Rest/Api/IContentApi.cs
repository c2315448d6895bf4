/*
 * Declares the Refit client for the /content routes. Method names call categories sections and
 * pages lessons. Refit generates the implementation: each call POSTs to its route and sends every
 * parameter as a multipart/form-data part named after the parameter, separated by the
 * BraviRixBoundary string. Each method returns the raw response body as a string and leaves JSON
 * parsing to callers. With this plain Task<string> return type, Refit throws ApiException when the
 * status is not a success. Two routes, editpage and sortpage, each back two overloads that differ
 * only in the fields they send.
 */
using System.Net.Http;
using System.Threading.Tasks;
using Refit;
using System.Net;

namespace bravirix.Rest.Api
{
    /// <summary>
    /// Refit applies this Accept header to every method below and merges it with each method's own
    /// Headers attribute. The Authorization header on each method holds only the Bearer scheme as
    /// written, so the token value must come from how the client is built.
    /// </summary>
    [Headers("Accept: application/json")]
    public interface IContentApi
    {
        //==========contentController==========
        [Multipart("BraviRixBoundary")]
        [Post("/content/createcategory")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateSection(string id, string title);

        /// <summary>
        /// Parameter names are the field names sent over the wire, so renaming course_id or
        /// category_id changes the request. stop is an int and the rest are strings, and Refit
        /// writes each one as text in its own form part.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/createpage")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateLesson(string course_id, string category_id, string title, string points, int stop, string price, string sort);
        [Multipart("BraviRixBoundary")]
        [Post("/content/navigation")]
        [Headers("Authorization: Bearer")]
        Task<string> Navigation(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/editcategory")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateSection(int id, string title);
        /// <summary>
        /// Shares /content/editpage with the image overload below. This one sends only id, title,
        /// view_points, stop and price, so no image part is in the request.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/editpage")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateLesson(string id, string title, string view_points, string stop, string price);
        /// <summary>
        /// Same route as the text overload above; it sends the id plus a single file part named
        /// image, built from the StreamPart's stream, file name and content type.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/editpage")]
        [Headers("Authorization: Bearer")]
        Task<string> UpdateLesson(string id, StreamPart image);
        [Multipart("BraviRixBoundary")]
        [Post("/content/deletecategory")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteSection(int id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/deletepage")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteLesson(int id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/deletepageimage")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteImageLesson(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/viewpage")]
        [Headers("Authorization: Bearer")]
        Task<string> Lesson(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/answertestwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> SendTestWidgetAnswer(string id, string answer);
        [Multipart("BraviRixBoundary")]
        [Post("/content/completepage")]
        [Headers("Authorization: Bearer")]
        Task<string> CompleteLesson(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/uncompletepage")]
        [Headers("Authorization: Bearer")]
        Task<string> UncompleteLesson(string id);
        /// <summary>
        /// Each edit-widget call from here down takes the widget id and one content string, sent as
        /// a single form field; only the route differs. The file and image variants are the
        /// exception and send a StreamPart instead.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/edittextwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditTextWidget(string id, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/editonlinevideowidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditVideoWidget(string id, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/editonlinemusicwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditAudioWidget(string id, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/edittestwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditTestWidget(string id, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/edittablewidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditTableWidget(string id, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/deletewidget")]
        [Headers("Authorization: Bearer")]
        Task<string> DeleteWidget(string id);
        [Multipart("BraviRixBoundary")]
        [Post("/content/sortwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> SortWidget(string id, string sort);
        /// <summary>
        /// The route keeps its mixed-case segment exactly as written, as does createFileWidget
        /// further down.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/editFileWidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditFileWidget(string id, StreamPart file);
        [Multipart("BraviRixBoundary")]
        [Post("/content/editimagewidget")]
        [Headers("Authorization: Bearer")]
        Task<string> EditImageWidget(string id, StreamPart image);

        //add content

        [Multipart("BraviRixBoundary")]
        [Post("/content/createtextwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateTextWidget(string id, int sort, string content);
        /// <summary>
        /// Each create-widget call sends id, an int sort and the widget body; sort goes out as its
        /// decimal text.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/createonlinevideowidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateVideoWidget(string id, int sort, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/createonlinemusicwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateAudioWidget(string id, int sort, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/createtestwidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateTestWidget(string id, int sort, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/createtablewidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateTableWidget(string id, int sort, string content);
        [Multipart("BraviRixBoundary")]
        [Post("/content/createFileWidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateFileWidget(string id, int sort, StreamPart file);
        [Multipart("BraviRixBoundary")]
        [Post("/content/createimagewidget")]
        [Headers("Authorization: Bearer")]
        Task<string> CreateImageWidget(string id, int sort, StreamPart image);

        //sort lesson
        [Multipart("BraviRixBoundary")]
        [Post("/content/sortpage")]
        [Headers("Authorization: Bearer")]
        Task<string> SortLesson(int id, int sort);
        /// <summary>
        /// Overload on the same /content/sortpage route that adds a category_id field; the
        /// two-argument version above sends only id and sort.
        /// </summary>
        [Multipart("BraviRixBoundary")]
        [Post("/content/sortpage")]
        [Headers("Authorization: Bearer")]
        Task<string> SortLesson(int category_id, int id, int sort);

         //sort section
        [Multipart("BraviRixBoundary")]
        [Post("/content/sortcategory")]
        [Headers("Authorization: Bearer")]
        Task<string> SortSection(int id, int sort);
    }
}
