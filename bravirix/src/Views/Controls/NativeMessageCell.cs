/*
 * Declares the bindable properties that the native message rows share; each subclass adds its own
 * photo or command properties. The cell sets no view of its own, so its values are meant to be
 * bound and then read by the platform rows. FullCell carries the whole message view model next to
 * its separate text, time and attachment values.
 */
using System.Collections.Generic;
using bravirix.Models.Messenger;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// What the native message rows show: the text, time and attachments of a message, and the
    /// message itself.
    /// </summary>
    public abstract class NativeMessageCell : ViewCell
    {
        public static readonly BindableProperty MessageTextProperty = BindableProperty.Create(
            nameof(MessageText), typeof(string), typeof(NativeMessageCell), null);

        public static readonly BindableProperty TimeProperty = BindableProperty.Create(
            nameof(Time), typeof(string), typeof(NativeMessageCell), null);

        /// <summary>
        /// Defaults to null, so a row with no attachments bound holds null rather than an empty
        /// list.
        /// </summary>
        public static readonly BindableProperty AttachmentProperty = BindableProperty.Create(
            nameof(Attachment), typeof(List<Attach>), typeof(NativeMessageCell), null);

        /// <summary>
        /// Gives the platform row the full message for anything the separate text, time and
        /// attachment properties do not carry.
        /// </summary>
        public static readonly BindableProperty FullCellProperty = BindableProperty.Create(
            nameof(FullCell), typeof(MessageItemViewModel), typeof(NativeMessageCell), null);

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

        public MessageItemViewModel FullCell
        {
            get => (MessageItemViewModel)GetValue(FullCellProperty);
            set => SetValue(FullCellProperty, value);
        }
    }
}
