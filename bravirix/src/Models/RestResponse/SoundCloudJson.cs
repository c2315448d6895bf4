/*
 * Maps the JSON "html" field to HtmlCode; any other fields are ignored.
 */
using System.Text.Json.Serialization;

namespace bravirix.Models.RestResponse
{
    public class SoundCloudJson
    {
        [JsonPropertyName("html")]
        public string HtmlCode { get; set; }
    }
}
