/*
 * Drives the app's confirm and alert interactions end to end. Each test starts the host, raises an
 * interaction and turns its reply into a task, then checks the popup on screen and taps a button.
 * The task completes only after that tap and a pump, so its result shows which button was
 * reported.
 */
using System;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Views;
using Xamarin.Forms.Platform.Android;
using Xunit;

namespace bravirix.Tests
{
    public class DialogTests
    {
        [Fact]
        public void ConfirmShowsPopupAndReturnsTheButtonPressed()
        {
            AppHost.Start();

            // ToTask is taken before pumping so the pending answer can be checked for completion
            // once the button is tapped.
            var answer = Interactions.Confirms.Handle(new ConfirmArgs("Delete", "Delete the course?", "Yes", "No")).ToTask();
            AppHost.Pump();
            Assert.IsType<ConfirmPopup>(Host.TopPopup);
            Assert.True(Screen.Contains("Delete the course?"), Screen.Print());

            Screen.Tap("Yes");
            AppHost.Pump();
            Assert.True(answer.IsCompleted);
            Assert.True(answer.Result);
            Assert.Null(Host.TopPopup);

            // A second request on the same interaction, after the first popup closed, must give
            // false when No is tapped.
            var refusal = Interactions.Confirms.Handle(new ConfirmArgs("Delete", "Delete the course?", "Yes", "No")).ToTask();
            AppHost.Pump();
            Screen.Tap("No");
            AppHost.Pump();
            Assert.False(refusal.Result);
        }

        [Fact]
        public void AlertIsShownAndAnswered()
        {
            AppHost.Start();

            var closed = Interactions.Alerts.Handle(new AlertArgs("Payment", "Course is paid")).ToTask();
            AppHost.Pump();
            Assert.Equal("Course is paid", Host.Dialog?.Message);

            Screen.Tap("OK");
            AppHost.Pump();
            Assert.True(closed.Result);
        }
    }
}
