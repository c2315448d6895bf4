using System.Collections.Generic;

namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// The user's own design as it is saved on the server: the theme ("light", "dark" or
    /// "custom"), the eight custom colours (keys color1…color8) and the two priorities.
    /// </summary>
    public class UserDesignModel
    {
        public string Theme { get; set; }

        public Dictionary<string, string> CustomDesign { get; set; }

        public bool PriorityCourseDesign { get; set; }

        public bool PrioritySystemTheme { get; set; }
    }
}
