using System.Collections.Generic;
using bravirix.Models.Messenger;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// A message from the other party, shown on Android by a native row with the sender's photo or initials.
    /// </summary>
    public class NativeCellFirst : ViewCell
    {
        public static readonly BindableProperty MessageTextProperty = BindableProperty.Create(
            nameof(MessageText), typeof(string), typeof(NativeCellFirst), null);

        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(string), typeof(NativeCellFirst), null);

        public static readonly BindableProperty AttachmentProperty = BindableProperty.Create(
            nameof(Attachment), typeof(List<Attach>), typeof(NativeCellFirst), null);

        public static readonly BindableProperty PhotoProperty = BindableProperty.Create(
            nameof(Photo), typeof(string), typeof(NativeCellFirst), null);

        public static readonly BindableProperty FullCellProperty = BindableProperty.Create(
            nameof(FullCell), typeof(MessageItemViewModel), typeof(NativeCellFirst), null);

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
    }
}
