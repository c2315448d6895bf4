// Part of the app's own control library (UILibrary): the base of the app's grid-shaped buttons.
using System.Windows.Input;
using Xamarin.Forms;

namespace Ascetic.UI
{
    /// <summary>
    /// A grid that acts as a button: a tap runs Command with CommandParameter when the control is
    /// enabled and the command can execute.
    /// </summary>
    public class BaseCustomButton : Grid
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            propertyName: nameof(Command),
            returnType: typeof(ICommand),
            declaringType: typeof(BaseCustomButton),
            defaultValue: null);

        public static readonly BindableProperty CommandParameterProperty = BindableProperty.Create(
            propertyName: nameof(CommandParameter),
            returnType: typeof(object),
            declaringType: typeof(BaseCustomButton),
            defaultValue: null);

        public BaseCustomButton()
        {
            var tap = new TapGestureRecognizer();
            tap.Tapped += (sender, e) =>
            {
                var command = Command;
                var parameter = CommandParameter;
                if (IsEnabled && command != null && command.CanExecute(parameter))
                {
                    command.Execute(parameter);
                }
            };
            GestureRecognizers.Add(tap);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        public object CommandParameter
        {
            get => GetValue(CommandParameterProperty);
            set => SetValue(CommandParameterProperty, value);
        }
    }
}
