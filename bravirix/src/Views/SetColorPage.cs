/*
 * Builds the colour popup in code: a sample bound to Color, a hex entry bound to ColorHex, and
 * Cancel and Save buttons, all placed by EntryPopup.Dialog. Both buttons run the view model's
 * CloseCommand. Only Save binds a parameter, the current Color, so on Cancel the command gets
 * null.
 */
using bravirix.ViewModels;
using Rg.Plugins.Popup.Animations;
using Rg.Plugins.Popup.Enums;
using Xamarin.CommunityToolkit.Extensions;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The colour popup of the custom design: a sample of the colour, its hex entry, Cancel and
    /// Save.
    /// </summary>
    public class SetColorPage : BasePopupPage<SetColorPageViewModel>
    {
        public SetColorPage()
        {
            // The popup moves in and out from the centre rather than from a screen edge.
            Animation = new MoveAnimation { PositionIn = MoveAnimationOptions.Center, PositionOut = MoveAnimationOptions.Center };

            var sample = new BoxView
            {
                HeightRequest = 80,
                CornerRadius = 7
            };
            sample.SetBinding(BoxView.ColorProperty, "Color");

            var hex = new Entry
            {
                AutomationId = "colorhex",
                Placeholder = "#RRGGBB",
                MaxLength = 7
            };
            hex.SetBinding(Entry.TextProperty, "ColorHex");

            var cancel = new Button
            {
                AutomationId = "colorcancel",
                Style = (Style)Application.Current.Resources["AltButton"],
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            cancel.SetBinding(Button.TextProperty, Translate("Common_Cancel2"));
            cancel.SetBinding(Button.CommandProperty, "CloseCommand");

            var save = new Button
            {
                AutomationId = "colorsave",
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            save.SetBinding(Button.TextProperty, Translate("Common_Save"));
            save.SetBinding(Button.CommandProperty, "CloseCommand");
            save.SetBinding(Button.CommandParameterProperty, "Color");

            Content = EntryPopup.Dialog(sample, hex, cancel, save);
        }

        /// <summary>
        /// This matches the helper in ProfileCustomDesignPage: a translation binding for the key,
        /// built without a service provider.
        /// </summary>
        private static BindingBase Translate(string key)
        {
            return new TranslateExtension { Text = key }.ProvideValue(null);
        }
    }
}
