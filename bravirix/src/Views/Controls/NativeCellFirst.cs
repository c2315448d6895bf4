using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// A message from the other party, shown on Android by a native row with the sender's photo or initials.
    /// </summary>
    public class NativeCellFirst : NativeMessageCell
    {
        public static readonly BindableProperty PhotoProperty = BindableProperty.Create(
            nameof(Photo), typeof(string), typeof(NativeCellFirst), null);

        public string Photo
        {
            get => (string)GetValue(PhotoProperty);
            set => SetValue(PhotoProperty, value);
        }
    }
}
