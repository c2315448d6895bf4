/*
 * Chooses the cell template for each chat row. The item's MessageItemType picks one of four
 * message kinds, and the runtime platform picks the Android or the other variant of that kind. The
 * templates come from outside through the properties, so a template left unset makes the selector
 * return null for its kind.
 */
using bravirix.Models.Messenger;
using bravirix.ViewModels.ItemsViewModels.Messenger;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// Picks a chat row's cell from the item's kind (day header, own or other party's message, as
    /// teacher or as student) and the platform.
    /// </summary>
    public class MessengerDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate GroupeHeaderType { get; set; }
        public DataTemplate InterlocutorMessagesType { get; set; }
        public DataTemplate InterlocutorMessagesType_android { get; set; }
        public DataTemplate MyMessagesType_ios { get; set; }
        public DataTemplate MyMessagesType_android { get; set; }
        public DataTemplate InterlocutorMessagesTypeStudent { get; set; }
        public DataTemplate InterlocutorMessagesTypeStudent_android { get; set; }
        public DataTemplate MyMessagesTypeStudent_ios { get; set; }
        public DataTemplate MyMessagesTypeStudent_android { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Every platform other than Android, not only iOS, takes the second template of each
            // pair.
            var android = Device.RuntimePlatform == Device.Android;
            // An item that is not a MessageItemViewModel gives null here, so it falls to the
            // default branch together with every non-message type and gets the day-header
            // template.
            switch ((item as MessageItemViewModel)?.MessagesItemType)
            {
                case MessageItemType.MyMessages:
                    return android ? MyMessagesType_android : MyMessagesType_ios;
                case MessageItemType.InterlocutorMessages:
                    return android ? InterlocutorMessagesType_android : InterlocutorMessagesType;
                case MessageItemType.MyMessagesStudent:
                    return android ? MyMessagesTypeStudent_android : MyMessagesTypeStudent_ios;
                case MessageItemType.InterlocutorMessagesStudent:
                    return android ? InterlocutorMessagesTypeStudent_android : InterlocutorMessagesTypeStudent;
                default:
                    return GroupeHeaderType;
            }
        }
    }
}
