/*
 * A test question with its answers keyed by string, the right answers as one string and the user's
 * answers as an array.
 */
using System.Collections.Generic;

namespace bravirix.Models.RestResponse
{
    public class OtherTestWidget
    {
        public string Question { get; set; }

        public Dictionary<string, string> Answers { get; set; }

        public string RightAnswers { get; set; }

        public string[] UserAnswer { get; set; }
    }
}
