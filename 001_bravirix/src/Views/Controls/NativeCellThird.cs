using System.Collections.Generic;
using System.Windows.Input;
using bravirix.Models.Messenger;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// My message as a student, shown on Android by a native row with my photo; swiping shows a deleter.
    /// </summary>
    public class NativeCellThird : ViewCell
    {
        public static readonly BindableProperty MessageTextProperty = BindableProperty.Create(
            nameof(MessageText), typeof(string), typeof(NativeCellThird), null);

        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(string), typeof(NativeCellThird), null);

        public static readonly BindableProperty AttachmentProperty = BindableProperty.Create(
            nameof(Attachment), typeof(List<Attach>), typeof(NativeCellThird), null);

        public static readonly BindableProperty PhotoProperty = BindableProperty.Create(
            nameof(Photo), typeof(string), typeof(NativeCellThird), null);

        public static readonly BindableProperty FullCellProperty = BindableProperty.Create(
            nameof(FullCell), typeof(MessageItemViewModel), typeof(NativeCellThird), null);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(
            nameof(Command), typeof(ICommand), typeof(NativeCellThird), null);

        public string MessageText
        {
            get => (string)GetValue(MessageTextProperty);
            set => SetValue(MessageTextProperty, value);
        }

        public string Time
        {
            get => (string)GetValue(TimeProperty);
            set => SetValue(TimeProperty, value);
        }

        public List<Attach> Attachment
        {
            get => (List<Attach>)GetValue(AttachmentProperty);
            set => SetValue(AttachmentProperty, value);
        }

        public string Photo
        {
            get => (string)GetValue(PhotoProperty);
            set => SetValue(PhotoProperty, value);
        }

        public MessageItemViewModel FullCell
        {
            get => (MessageItemViewModel)GetValue(FullCellProperty);
            set => SetValue(FullCellProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
    }
}
