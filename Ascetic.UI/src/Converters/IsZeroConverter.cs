// Part of the app's own control library (UILibrary): the "IsZero" and "IsNotZero" converters of Ascetic.UI.Resources.
using System;
using System.Globalization;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A number (a count or an id of any numeric type) to whether it is zero, or, with Invert,
    /// whether it is not. Null counts as zero; a value that is not a number is not zero.
    /// </summary>
    internal sealed class IsZeroConverter : IValueConverter
    {
        public bool Invert { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return IsZero(value) != Invert;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private static bool IsZero(object value)
        {
            switch (value)
            {
                case null:
                    return true;
                case Enum _:
                case string _:
                    return false;
                case IConvertible convertible:
                    try
                    {
                        return convertible.ToDecimal(CultureInfo.InvariantCulture) == 0m;
                    }
                    catch (Exception e) when (e is InvalidCastException || e is OverflowException)
                    {
                        return false;
                    }
                default:
                    return false;
            }
        }
    }
}
