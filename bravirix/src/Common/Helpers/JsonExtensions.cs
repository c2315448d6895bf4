/*
 * Converts a JsonElement, or a JsonDocument's root element, to T by deserializing its raw JSON
 * text again with default JsonSerializer options.
 */
using System.Text.Json;

namespace bravirix.Common.Helpers
{
    public static class JsonExtensions
    {
        public static T ToObject<T>(this JsonElement element)
        {
            string json = element.GetRawText();
            return JsonSerializer.Deserialize<T>(json);
        }
        public static T ToObject<T>(this JsonDocument document)
        {
            string json = document.RootElement.GetRawText();
            return JsonSerializer.Deserialize<T>(json);
        }
    }
}
