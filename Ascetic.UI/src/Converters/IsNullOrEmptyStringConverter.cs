// Part of the app's own control library (UILibrary): the "IsNullOrEmptyString" and "IsNotNullOrEmptyString" converters of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A string (a text, a photo link) to whether it is null or empty, or, with Invert, whether
    /// it has text. Any other value is taken by its text.
    /// </summary>
    internal sealed class IsNullOrEmptyStringConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return string.IsNullOrEmpty(value?.ToString()) != Invert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
