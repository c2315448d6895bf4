// Stand-in for the ContextMenu package: only the members this app calls.
using Xamarin.Forms;

namespace ContextMenu.Views
{
    /// <summary>
    /// The context view sits to the right of the main view, where a swipe to the left shows it.
    /// </summary>
    public class SideContextMenuView : BaseContextMenuView
    {
        private readonly Grid row = new Grid
        {
            ColumnSpacing = 0,
            RowSpacing = 0,
            Padding = 0,
            ColumnDefinitions =
            {
                new ColumnDefinition { Width = GridLength.Star },
                new ColumnDefinition { Width = GridLength.Auto }
            }
        };

        public SideContextMenuView()
        {
            Content = row;
        }

        protected override void Arrange(View view, View contextView)
        {
            row.Children.Clear();
            if (view != null)
            {
                Grid.SetColumn(view, 0);
                row.Children.Add(view);
            }

            if (contextView != null)
            {
                Grid.SetColumn(contextView, 1);
                row.Children.Add(contextView);
            }
        }
    }
}
