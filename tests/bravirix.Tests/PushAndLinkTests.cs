/*
 * Checks how the started app reacts to events raised on the push plugin and to app-link requests
 * sent to the Xamarin.Forms application. The link test starts the app twice, first with no access
 * token and then with one, to compare the signed-out and signed-in paths.
 */
using System;
using System.Collections.Generic;
using bravirix.Common.Managers;
using Plugin.Badge;
using Plugin.FirebasePushNotification;
using Splat;
using Xamarin.Forms;
using Xunit;

namespace bravirix.Tests
{
    public class PushAndLinkTests
    {
        [Fact]
        public void ReceivedPushSetsTheBadge()
        {
            AppHost.Start();

            // The badge value arrives as the string "5" and becomes the count 5, while the
            // non-numeric "many" leaves the count at 0.
            CrossFirebasePushNotification.Current.RaiseNotificationReceived(new Dictionary<string, object> { ["badge"] = "5" });
            Assert.Equal(5, CrossBadge.Current.Count);

            CrossFirebasePushNotification.Current.RaiseNotificationReceived(new Dictionary<string, object> { ["badge"] = "many" });
            Assert.Equal(0, CrossBadge.Current.Count);
        }

        [Fact]
        public void AppLinkReachesUserManagerOnlyWhenSignedIn()
        {
            var link = new Uri("https://app.learnhub.example/join/42");

            AppHost.Start();
            DeeplinkData received = null;
            Locator.Current.GetService<UserManager>().DeeplinkDataObservable.Subscribe(d => received = d);
            Application.Current.SendOnAppLinkRequestReceived(link);
            AppHost.Pump();
            Assert.Null(received);

            // The tuple supplies an accessToken value for this start, and the subscription is
            // repeated on the UserManager the locator resolves afterwards.
            AppHost.Start(("accessToken", "token-1"));
            Locator.Current.GetService<UserManager>().DeeplinkDataObservable.Subscribe(d => received = d);
            Application.Current.SendOnAppLinkRequestReceived(link);
            AppHost.Pump();
            // The deep link data must carry the Uri's AbsoluteUri as its Link.
            Assert.Equal(link.AbsoluteUri, received?.Link);
        }
    }
}
