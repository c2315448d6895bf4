using System;
using System.Globalization;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Border and text colour of a BorderedEntry from (IsValid, is empty, is focused): invalid is
    /// red, focused is the accent, empty is the secondary text colour, else the primary text.
    /// </summary>
    public class BorderedEntryColorConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var isValid = values.Length > 0 ? values[0] as bool? : null;
            var isEmpty = values.Length > 1 && values[1] is bool empty && empty;
            var isFocused = values.Length > 2 && values[2] is bool focused && focused;

            string key;
            if (isValid == false)
            {
                key = "SeventhColor";
            }
            else if (isFocused)
            {
                key = "ThirdColor";
            }
            else if (isEmpty)
            {
                key = "SecondaryTextColor";
            }
            else
            {
                key = "PrimaryTextColor";
            }
            return Application.Current.Resources.TryGetValue(key, out var color) ? color : Color.Default;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
