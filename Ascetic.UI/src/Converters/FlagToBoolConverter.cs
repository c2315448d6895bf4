// Part of the app's own control library (UILibrary): the "FlagToBool" converter of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A set of flags to whether every bit of the flag given as ConverterParameter is set, e.g.
    /// EntryDataFeatures Password|Capitalize with the parameter Password gives true. The value
    /// and the parameter are enums or integers; a string parameter is read as the value's enum
    /// member name or as a number.
    /// </summary>
    internal sealed class FlagToBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || parameter == null)
            {
                return false;
            }

            if (parameter is string name)
            {
                parameter = value is Enum
                    ? Enum.Parse(value.GetType(), name, true)
                    : long.Parse(name, CultureInfo.InvariantCulture);
            }

            var flags = System.Convert.ToInt64(value, CultureInfo.InvariantCulture);
            var flag = System.Convert.ToInt64(parameter, CultureInfo.InvariantCulture);
            return (flags & flag) == flag;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
