/*
 * Popup built in code that asks for one text value. Title, the entry text and the button captions
 * bind to the view model's Title, Value, Cancel and Ok, and both buttons run CloseCommand. The
 * static internal Dialog builds the framed card, so other popups in the assembly can use the same
 * layout.
 */
using bravirix.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The plainest popup with one entry: a title, the entry, Cancel and Ok.
    /// </summary>
    public class EntryPopup : BasePopupPage<EntryPopupViewModel>
    {
        public EntryPopup()
        {
            // With Center for both PositionIn and PositionOut, the popup enters and leaves at the
            // middle rather than sliding from an edge.
            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Center, PositionOut = MoveAnimationOptions.Center };

            var title = new Label
            {
                HorizontalTextAlignment = TextAlignment.Center
            };
            title.SetBinding(Label.TextProperty, "Title");

            // The popupentry, popupcancel and popupok AutomationIds let UI tests find these
            // controls.
            var entry = new Entry { AutomationId = "popupentry" };
            entry.SetBinding(Entry.TextProperty, "Value");

            var cancel = new Button
            {
                AutomationId = "popupcancel",
                Style = (Style)Application.Current.Resources["AltButton"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cancel.SetBinding(Button.TextProperty, "Cancel");
            cancel.SetBinding(Button.CommandProperty, "CloseCommand");

            var ok = new Button
            {
                AutomationId = "popupok",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            ok.SetBinding(Button.TextProperty, "Ok");
            ok.SetBinding(Button.CommandProperty, "CloseCommand");
            // Only Ok sets a parameter, so CloseCommand receives the typed Value on Ok and null on
            // Cancel.
            ok.SetBinding(Button.CommandParameterProperty, "Value");

            Content = Dialog(title, entry, cancel, ok);
        }

        /// <summary>
        /// The small centred dialog of the popups built in code: two views over a row of cancel
        /// and confirm buttons.
        /// </summary>
        internal static Frame Dialog(View top, View middle, View cancel, View confirm)
        {
            // The card has a fixed 300-unit width and is centred; CenterAndExpand takes the
            // vertical slack, so it sits mid-screen.
            var frame = new Frame
            {
                CornerRadius = 10,
                HasShadow = false,
                WidthRequest = 300,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Content = new StackLayout
                {
                    Spacing = 20,
                    Padding = new Thickness(20, 25, 20, 30),
                    Children =
                    {
                        top,
                        middle,
                        new StackLayout
                        {
                            Orientation = StackOrientation.Horizontal,
                            Spacing = 15,
                            Children = { cancel, confirm }
                        }
                    }
                }
            };
            // As a dynamic resource, the card's colour follows theme changes while it is open.
            frame.SetDynamicResource(BackgroundColorProperty, "BackgroundColor");
            return frame;
        }
    }
}
