/*
 * Starts the app with AppHost.Start and checks what it sets up without a server: the first route,
 * the empty token, the font resource, the colours written by the design helpers and translation
 * that follows the culture. Tests that change static App settings set them back before returning.
 */
using System.Globalization;
using bravirix.Common.Helpers;
using Xamarin.CommunityToolkit.Helpers;
using Xamarin.Forms;
using Xunit;

namespace bravirix.Tests
{
    public class StartTests
    {
        [Fact]
        public void FreshDeviceLandsOnLoginPage()
        {
            AppHost.Start();

            Assert.Equal("//LoginPage", Shell.Current.CurrentState.Location.OriginalString);
            Assert.Equal("", Settings.AccessToken);
            Assert.Equal("Inter-Regular.ttf#Inter-Regular", (string)Application.Current.Resources["Regular"]);
        }

        [Fact]
        public void CustomDesignRecoloursAppAndDefaultRestoresIt()
        {
            AppHost.Start();
            var resources = Application.Current.Resources;
            // The keys color1 to color8 map to FirstColor through EighthColor, and color2 also
            // sets PrimaryTextColor, as the asserts below check.
            var design = "{\"color1\":\"#101010\",\"color2\":\"#202020\",\"color3\":\"#303030\",\"color4\":\"#404040\",\"color5\":\"#505050\",\"color6\":\"#606060\",\"color7\":\"#707070\",\"color8\":\"#808080\"}";

            design.SetCustomColor();
            Assert.Equal(Color.FromHex("#101010"), resources["FirstColor"]);
            Assert.Equal(Color.FromHex("#808080"), resources["EighthColor"]);
            Assert.Equal(Color.FromHex("#202020"), resources["PrimaryTextColor"]);

            // SetDefaultColor chooses the dark or light default set from
            // App.CurrentUserDesignTheme.
            App.CurrentUserDesignTheme = "dark";
            Extensions.SetDefaultColor();
            Assert.Equal(resources["DefaultDarkFirstColor"], resources["FirstColor"]);

            App.CurrentUserDesignTheme = "light";
            Extensions.SetDefaultColor();
            Assert.Equal(resources["DefaultFirstColor"], resources["FirstColor"]);
            Assert.Equal(resources["DefaultEighthColor"], resources["EighthColor"]);
        }

        [Fact]
        public void CourseDesignIsSkippedWhenCoursePriorityIsOff()
        {
            AppHost.Start();
            // With course priority off, SetCustomColor leaves FirstColor at its light default. The
            // flag is set back to true at the end because it is static state that later tests see.
            App.PriorityCourseDesign = false;

            "{\"color1\":\"#101010\",\"color2\":\"#202020\",\"color3\":\"#303030\",\"color4\":\"#404040\",\"color5\":\"#505050\",\"color6\":\"#606060\",\"color7\":\"#707070\",\"color8\":\"#808080\"}".SetCustomColor();

            Assert.Equal(Application.Current.Resources["DefaultFirstColor"], Application.Current.Resources["FirstColor"]);
            App.PriorityCourseDesign = true;
        }

        [Fact]
        public void StringsFollowTheCulture()
        {
            AppHost.Start();

            // TryTranslate looks up the key in the culture set on
            // LocalizationResourceManager.Current, so changing that culture changes the result
            // straight away.
            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo("ru");
            Assert.Equal("Войти", "Login_SignIn".TryTranslate());

            LocalizationResourceManager.Current.CurrentCulture = CultureInfo.GetCultureInfo("en");
            Assert.Equal("Sign in", "Login_SignIn".TryTranslate());
        }
    }
}
