/*
 * Holds the text, style, alignment and link read from widget content JSON.
 */
namespace bravirix.Models.RestResponse
{
    public class WidgetParse
    {
        public string Text { get; set; }

        public string Style { get; set; }

        public string Align { get; set; }

        public string Link { get; set; }
    }
}
