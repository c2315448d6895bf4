/*
 * Adapts a caller's Stream for multipart course uploads: each method copies it into a new
 * MemoryStream, rewinds both streams, and passes the copy as a Refit StreamPart to Create, Edit or
 * UpdateImageRaw on ICoursesApi.
 */
using System.Threading.Tasks;
using System.IO;
using Refit;

namespace bravirix.Rest.Api
{
    public static class CourseApiExtensions
    {
        public static Task<string> UpdatePhoto(this ICoursesApi api, Stream stream, string title)
        {
            MemoryStream ms = new MemoryStream();
            // A null stream gives an empty part; otherwise the source must be seekable, since its
            // Position is reset to 0 after the copy.
            if (stream != null)
            {
                stream.CopyTo(ms);
                stream.Flush();
                stream.Position = 0;
            }

            // CopyTo leaves the copy positioned at its end; without this rewind the part would
            // read no bytes.
            ms.Position = 0;

            return api.Create(title, new StreamPart(ms, "cover.png"));
        }

        public static Task<string> UpdatePhoto(this ICoursesApi api, string id, string title, string description, string status,  Stream stream, string period, string price, string access, string password)
        {
            MemoryStream ms = new MemoryStream();
            if (stream != null)
            {
                stream.CopyTo(ms);
                stream.Flush();
                stream.Position = 0;
            }

            ms.Position = 0;

            return api.Edit(id, title, description, status, new StreamPart(ms, "cover.png"), period, price, access, password);
        }


        public static Task<string> UpdateImage(this ICoursesApi api, string id, Stream stream)
        {
            MemoryStream ms = new MemoryStream();
            if (stream != null)
            {
                stream.CopyTo(ms);
                stream.Flush();
                stream.Position = 0;
            }

            ms.Position = 0;

            return api.UpdateImageRaw(id, new StreamPart(ms, "course_image"));
        }

    }
}
