// Part of the app's own control library (UILibrary): the base of TextCheckBox.
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A content view that keeps a checked state. A tap anywhere on it toggles IsChecked;
    /// subclasses react to the change in OnPropertyChanged("IsChecked").
    /// </summary>
    public class CustomCheckBox : ContentView
    {
        public static readonly BindableProperty IsCheckedProperty = BindableProperty.Create(
            propertyName: nameof(IsChecked),
            returnType: typeof(bool),
            declaringType: typeof(CustomCheckBox),
            defaultValue: false,
            defaultBindingMode: BindingMode.TwoWay);

        public CustomCheckBox()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                if (IsEnabled)
                {
                    IsChecked = !IsChecked;
                }
            };
            GestureRecognizers.Add(tap);
        }

        public bool IsChecked
        {
            get => (bool)GetValue(IsCheckedProperty);
            set => SetValue(IsCheckedProperty, value);
        }
    }
}
