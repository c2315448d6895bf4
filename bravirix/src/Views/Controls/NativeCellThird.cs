using System.Windows.Input;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// My message as a student, shown on Android by a native row with my photo; swiping shows a deleter.
    /// </summary>
    public class NativeCellThird : NativeMessageCell
    {
        public static readonly BindableProperty PhotoProperty = BindableProperty.Create(
            nameof(Photo), typeof(string), typeof(NativeCellThird), null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(NativeCellThird), null);

        public string Photo
        {
            get => (string)GetValue(PhotoProperty);
            set => SetValue(PhotoProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
