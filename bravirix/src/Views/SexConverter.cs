/*
 * Turns the profile's integer sex code into translated display text.
 */
using System;
using System.Globalization;
using bravirix.Common.Helpers;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The profile's sex code as text: 1 male, 2 female, anything else empty.
    /// </summary>
    public class SexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a boxed int, such as null or a long, counts as 0 and gives an
            // empty string. Only 1 and 2 get translated words.
            switch (value is int sex ? sex : 0)
            {
                case 1:
                    return "Profile_Male".TryTranslate();
                case 2:
                    return "Profile_Female".TryTranslate();
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
