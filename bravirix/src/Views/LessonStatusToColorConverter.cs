using System;
using System.Globalization;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Colour of a lesson's half-dot: SecondColor when the status is reached, else FifthColor.
    /// </summary>
    public class LessonStatusToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var key = value is bool reached && reached ? "SecondColor" : "FifthColor";
            return Application.Current.Resources.TryGetValue(key, out var color) ? color : Color.Default;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
