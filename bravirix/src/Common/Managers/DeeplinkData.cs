using System;
using System.Web;

namespace bravirix.Common.Managers
{
    /// <summary>
    /// An app link opened while signed in; an invitation link carries the course and its password
    /// in its query (…?course_id=3&amp;password=abc).
    /// </summary>
    public class DeeplinkData
    {
        public string Link { get; private set; }

        public string Platform { get; private set; }

        public string CourseId { get; private set; }

        public string Password { get; private set; }

        public void Update(string absoluteUri, string platform)
        {
            Link = absoluteUri;
            Platform = platform;
            var query = HttpUtility.ParseQueryString(new Uri(absoluteUri).Query);
            CourseId = query["course_id"];
            Password = query["password"];
        }
    }
}
