// Part of the app's own control library (UILibrary): the "IsNot" converter of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// bool to its negation; null counts as false. It works both ways.
    /// </summary>
    internal sealed class IsNotConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is bool flag && flag);
        }
    }
}
