using Xamarin.Forms;

namespace bravirix.Views.Controls
{
    /// <summary>
    /// The chat list. OldItemCount and NewItemCount tell its renderers how many rows were just
    /// added at the older and the newer end, and Delete that a row is being removed, so they keep
    /// the scroll position.
    /// </summary>
    public class MessengerListView : ListView
    {
        public static readonly BindableProperty OldItemCountProperty = BindableProperty.Create(
            nameof(OldItemCount), typeof(int), typeof(MessengerListView), 0);

        public static readonly BindableProperty NewItemCountProperty = BindableProperty.Create(
            nameof(NewItemCount), typeof(int), typeof(MessengerListView), 0);

        public static readonly BindableProperty DeleteProperty = BindableProperty.Create(
            nameof(Delete), typeof(bool), typeof(MessengerListView), false);

        public int OldItemCount
        {
            get => (int)GetValue(OldItemCountProperty);
            set => SetValue(OldItemCountProperty, value);
        }

        public int NewItemCount
        {
            get => (int)GetValue(NewItemCountProperty);
            set => SetValue(NewItemCountProperty, value);
        }

        public bool Delete
        {
            get => (bool)GetValue(DeleteProperty);
            set => SetValue(DeleteProperty, value);
        }
    }
}
