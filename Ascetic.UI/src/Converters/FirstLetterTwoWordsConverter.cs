// Part of the app's own control library (UILibrary): the "FirstLetterTwoWords" converter of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A name to the upper-case first letters of its first two words, e.g. "Ivan Petrov" gives
    /// "IP" and "anna" gives "A"; null or blank gives null.
    /// </summary>
    internal sealed class FirstLetterTwoWordsConverter : IValueConverter
    {
        private static readonly char[] Separators = { ' ', ',', '.', ':', ';', '\t', '\r', '\n' };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var words = (value?.ToString() ?? string.Empty).Split(Separators, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return null;
            }

            var initials = words[0].Substring(0, 1);
            if (words.Length > 1)
            {
                initials += words[1].Substring(0, 1);
            }
            return initials.ToUpper(culture ?? CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
