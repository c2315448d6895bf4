// Part of the app's own control library (UILibrary): the "IsNotNull" converter of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// Any value to whether it is set.
    /// </summary>
    internal sealed class IsNotNullConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
