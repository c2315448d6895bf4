using System;
using System.Globalization;
using bravirix.Common.Helpers;
using Xamarin.Forms;

namespace bravirix.Views.Converters
{
    /// <summary>
    /// A file name → true when it is a picture (.png, .jpg, .jpeg), by the rule of
    /// Extensions.IsImage; no name is not a picture.
    /// </summary>
    public class IsImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string name && Extensions.IsImage(name);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
