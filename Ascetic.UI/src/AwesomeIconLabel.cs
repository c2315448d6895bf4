/*
 * Shows an icon glyph in a Label: setting IconCode picks a font family from the code's prefix,
 * looks the glyph up in FontAwesomeCollection.Icons and writes it to Text and FontFamily. Fonts
 * come from Application.Current.Resources, so those resources must be loaded before IconCode is
 * set.
 */
using Xamarin.Forms;

namespace Ascetic.UI
{
    public class AwesomeIconLabel : Label
    {
        public string IconCode
        {
            get => (string)GetValue(IconCodeProperty);
        }

        /// <summary>
        /// All the work happens in the change callback, so a value takes effect only when it
        /// differs from the previous one; null leaves the label as it was.
        /// </summary>
        public static readonly BindableProperty IconCodeProperty =
            BindableProperty.Create("IconCode", typeof(string), typeof(AwesomeIconLabel), default(string), propertyChanged: (bindable, oldValue, newValue)
            =>
            {

                if (newValue != null)
                {
                    AwesomeIconLabel label = (AwesomeIconLabel)bindable;
                    // The text before the first dash is the prefix: "fas-home" gives "fas", while
                    // a bare "arrow-up" gives "arrow" and falls to the default case.
                    string prefix = (newValue as string).Split('-')[0];
                    string family = null;
                    switch (prefix)
                    {
                        case "icon":
                            family = "Fontello";
                            break;
                        case "fas":
                            family = "AwesomeSolidFamily";
                            break;
                        case "far":
                            family = "AwesomeRegularFamily";
                            break;
                        case "fab":
                            family = "AwesomeBrandsFamily";
                            break;
                        default:
                            // A bare name is tried against the solid, regular and brands sets in
                            // that order, so "arrow-up" becomes "fas-arrow-up" if that key exists;
                            // the first match wins.
                            string newValueWithoutFamily = newValue as string;
                            if (FontAwesomeCollection.Icons.ContainsKey($"fas-{newValueWithoutFamily}"))
                            {
                                newValue = $"fas-{newValueWithoutFamily}";
                                family = "AwesomeSolidFamily";
                            } else if (FontAwesomeCollection.Icons.ContainsKey($"far-{newValueWithoutFamily}"))
                            {
                                newValue = $"far-{newValueWithoutFamily}";
                                family = "AwesomeRegularFamily";
                            } else if (FontAwesomeCollection.Icons.ContainsKey($"fab-{newValueWithoutFamily}"))
                            {
                                newValue = $"fab-{newValueWithoutFamily}";
                                family = "AwesomeBrandsFamily";
                            } else
                            {
                                // No set knows the name, so the raw string is shown as plain text
                                // and the font family stays unchanged.
                                label.Text = newValue as string;
                                return;
                            }
                            
                            break;
                    }
                    object fontFamily;
                    // If the family resource is missing, neither Text nor FontFamily changes.
                    if (Application.Current.Resources.TryGetValue(family, out fontFamily))
                    {
                        string code;
                        if (FontAwesomeCollection.Icons.TryGetValue(newValue as string, out code))
                        {
                            label.Text = code;
                        }
                        else
                        {
                            // A known prefix with an unknown name shows the question-circle icon
                            // instead, in the solid font it belongs to.
                            label.Text = FontAwesomeCollection.Icons["fas-question-circle"];
                            Application.Current.Resources.TryGetValue("AwesomeSolidFamily", out fontFamily);
                        }
                        // The resource is expected to be an OnPlatform<string>; the cast yields
                        // the value for the running platform.
                        label.FontFamily = (string)(fontFamily as OnPlatform<string>);
                    }
                }
            }
        );
    }
}
