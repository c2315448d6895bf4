// Part of the app's own control library (UILibrary): the Russian phone number rule and pattern.
using System.Text.RegularExpressions;

namespace Ascetic.Validations
{
    /// <summary>
    /// Passes a Russian phone number: the prefix +7, 7 or 8, then ten digits, with optional
    /// spaces, hyphens and brackets around the area code, e.g. "89161234567",
    /// "+7 916 123-45-67" or "+7(916)123-45-67".
    /// </summary>
    public class PhoneRuRule<T> : IValidationRule<T>
    {
        /// <summary>
        /// Group 1 is the prefix; groups 2 to 11 are the ten digits after it, so the replacement
        /// "+7($2$3$4)$5$6$7-$8$9-$10$11" writes the number in the app's layout. The pattern has no
        /// anchors: callers add ^ and $ to match a whole value.
        /// </summary>
        public static string PhonePattern { get; } =
            @"(\+7|7|8)[\s-]*\(?\s*(\d)(\d)(\d)\s*\)?[\s-]*(\d)(\d)(\d)[\s-]*(\d)(\d)[\s-]*(\d)(\d)";

        private static readonly Regex WholeValue = new Regex($"^{PhonePattern}$", RegexOptions.CultureInvariant);

        public bool Check(T value)
        {
            var text = value?.ToString()?.Trim();
            return !string.IsNullOrEmpty(text) && WholeValue.IsMatch(text);
        }
    }
}
