// Part of the app's own control library (UILibrary): the shared resources App.xaml merges as <ui:Resources/>.
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Ascetic.UI
{
    /// <summary>
    /// The library's resource dictionary: the shared converters, the label styles of
    /// TextCheckBox and the icon font families of AwesomeIconLabel. The styles take their colours
    /// from the application's FirstColor and SecondaryTextColor as dynamic resources, so they
    /// follow the app's colour theme.
    /// </summary>
    public class Resources : ResourceDictionary
    {
        public Resources()
        {
            Add("IsNot", new IsNotConverter());
            Add("IsZero", new IsZeroConverter());
            Add("IsNotZero", new IsZeroConverter { Invert = true });
            Add("IsNotNull", new IsNotNullConverter());
            Add("IsNullOrEmptyString", new IsNullOrEmptyStringConverter());
            Add("IsNotNullOrEmptyString", new IsNullOrEmptyStringConverter { Invert = true });
            Add("FlagToBool", new FlagToBoolConverter());
            Add("FirstLetterTwoWords", new FirstLetterTwoWordsConverter());

            var checkedLabelStyle = new Style(typeof(Label));
            checkedLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.Bold });
            checkedLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("FirstColor") });
            Add("CheckedLabelStyle", checkedLabelStyle);

            var uncheckedLabelStyle = new Style(typeof(Label));
            uncheckedLabelStyle.Setters.Add(new Setter { Property = Label.FontAttributesProperty, Value = FontAttributes.None });
            uncheckedLabelStyle.Setters.Add(new Setter { Property = Label.TextColorProperty, Value = new DynamicResource("SecondaryTextColor") });
            Add("UncheckedLabelStyle", uncheckedLabelStyle);

            // AwesomeIconLabel reads these as OnPlatform<string> and casts them to the current
            // platform's family name.
            Add("Fontello", FontFamily("Icon-Font.ttf#Fontello", "Fontello"));
            Add("AwesomeSolidFamily", FontFamily("fa-solid-900.ttf#Font Awesome 5 Free Solid", "FontAwesome5Free-Solid"));
            Add("AwesomeRegularFamily", FontFamily("fa-regular-400.ttf#Font Awesome 5 Free Regular", "FontAwesome5Free-Regular"));
            Add("AwesomeBrandsFamily", FontFamily("fa-brands-400.ttf#Font Awesome 5 Brands Regular", "FontAwesome5Brands-Regular"));
        }

        private static OnPlatform<string> FontFamily(string android, string iOS)
        {
            var family = new OnPlatform<string>();
            family.Platforms.Add(new On { Platform = new[] { Device.Android }, Value = android });
            family.Platforms.Add(new On { Platform = new[] { Device.iOS }, Value = iOS });
            return family;
        }
    }
}
