using System;
using System.Globalization;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Length of the connector under a section title (Height of the title): it runs from the end
    /// of the title's first 18-high row through the 20-high row and the 10-high spacer below.
    /// </summary>
    public class MainNavigationSectionLineLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double height && height > 0 ? height - 18 + 20 + 10 : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Length of the connector under a lesson title (Height of the title): the rest of the
    /// title's rows and the 18-high row below.
    /// </summary>
    public class MainNavigationLessonLineLengthConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double height && height > 0 ? height - 18 + 18 : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Half of a length, e.g. each half of the timeline beside a title.
    /// </summary>
    public class HalfDoubleValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double length && length > 0 ? length / 2 : 0d;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
