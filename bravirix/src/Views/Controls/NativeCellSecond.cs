using System.Windows.Input;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// My message as the course, shown on Android by a native row without a photo; swiping shows a deleter.
    /// </summary>
    public class NativeCellSecond : NativeMessageCell
    {
        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(NativeCellSecond), null);

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
