/*
 * Holds an opened push's payload as a string dictionary and extracts its type, course id and user
 * id. Update clears the earlier values first, so fields from a previous push never linger.
 */
using System.Collections.Generic;

namespace bravirix.Common.Managers
{
    /// <summary>
    /// The payload of an opened push: its type ("to_user", "to_course", "new_student", "buy", …)
    /// and the ids the target page needs.
    /// </summary>
    public class PushData
    {
        public string Type { get; private set; }

        public string CourseId { get; private set; }

        public string UserId { get; private set; }

        public string Platform { get; private set; }

        public IDictionary<string, string> Data { get; } = new Dictionary<string, string>();

        /// <summary>
        /// Reset to false by Clear, and therefore by every Update.
        /// </summary>
        public bool IsRouted { get; set; }

        /// <summary>
        /// A push with no "type" entry, or an empty one, has no route.
        /// </summary>
        public bool RouteAvailable => !string.IsNullOrEmpty(Type);

        public void Update(IDictionary<string, object> data, string platform)
        {
            Clear();
            foreach (var item in data)
            {
                // Each value becomes a string, and a null value stays null instead of throwing.
                Data[item.Key] = item.Value?.ToString();
            }
            Platform = platform;
            Type = Get("type");
            CourseId = Get("course_id");
            UserId = Get("user_id");
        }

        public void Clear()
        {
            Data.Clear();
            Type = null;
            CourseId = null;
            UserId = null;
            // Platform is left as it is here; Update overwrites it right after clearing.
            IsRouted = false;
        }

        private string Get(string key)
        {
            return Data.TryGetValue(key, out var value) ? value : null;
        }
    }
}
