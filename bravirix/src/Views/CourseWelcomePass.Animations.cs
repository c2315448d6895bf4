/*
 * Plays a course-pass animation and sends the follow-up messages. On appearing, the main grid
 * fades in beside the course frame, and two timers later grow the success frame, then widen it to
 * full size. The finish step sends the course-complete message when a course id is set, and
 * re-enables the side menu. Tapping the course frame spins it and sends the to-my-course message.
 */
using bravirix.Animations;
using bravirix.ViewModels;
using bravirix.ViewModels.PagesViewModels;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	[QueryProperty(nameof(CurrentCourseId), "course_id")]
	public partial class CourseWelcomePassPage : BaseContentPage<CourseWelcomePassPageViewModel>
    {
		// Gesture instances
		readonly TapGestureRecognizer tap;

		public CourseWelcomePassPage():base()
		{
			this.InitializeComponent();
			// Starts transparent so the fade in OnAppearing reveals it.
			MainGrid.Opacity = 0;
			CourseFrame.OnPress(1.2f);
			tap = new TapGestureRecognizer();
			tap.Tapped += TapOnTapped;
			tap.NumberOfTapsRequired = 1;
			CourseFrame.GestureRecognizers.Add(tap);
		}

		private async void TapOnTapped(object sender, EventArgs args)
		{
			await CourseFrame.Rotate(360);
			await Task.Delay(700);
			MessagingCenter.Unsubscribe<BaseViewModel>(Container.AppShell, Strings.ToMyCourseEvent);
			MessagingCenter.Send(ViewModel, Strings.ToMyCourseEvent);
		}

		/// <summary>
		/// Shows Content Page and Start Animation for Pass Frame
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			MainGrid.LayOut(input: new Rectangle(0, 0, .5, 1), flags: AbsoluteLayoutFlags.All);
			MainGrid.FadeTo(1, 700);
			CourseFrame.Pulsate();
			// Zero-duration calls collapse and hide the success frame at once, so
			// StartSuccessAnimation grows it from nothing.
			successFrame.ScaleYTo(0, 0);
			successFrame.FadeTo(0, 0);
			successFrame.LayOut(input: new Rectangle(.5, 0, .5, 1), flags: AbsoluteLayoutFlags.All);
			// ContinueWith runs off the UI thread, so the work is sent back to the main thread.
			// Both delays count from appearing: growth starts at 800 ms and lasts 2200 ms, so
			// FinishAnimation at 1300 ms runs while the scale is still going.
			Task.Delay(800).ContinueWith(t => Device.BeginInvokeOnMainThread(StartSuccessAnimation));
			Task.Delay(1300).ContinueWith(t => Device.BeginInvokeOnMainThread(FinishAnimation));
		}

		void StartSuccessAnimation()
		{
			successFrame.FadeTo(1, 600);
			successFrame.ScaleYTo(1, 2200, Easing.CubicOut);
		}

		/// <summary>
		/// Shows Success frame with message
		/// </summary>
		void FinishAnimation()
		{
			successFrame.LayOut(input: new Rectangle(0.0, 0.0, 1, 1), flags: AbsoluteLayoutFlags.All);
			// A null or empty id skips the completion message.
			if (CurrentCourseId != null && CurrentCourseId.Any())
				MessagingCenter.Send<CourseWelcomePassPageViewModel, string>(ViewModel, Strings.CourseCompleteEvent, CurrentCourseId);
			MessagingCenter.Unsubscribe<BaseViewModel>(Container.AppShell, Strings.EnableSideMenu);
			MessagingCenter.Send(ViewModel, Strings.EnableSideMenu);
		}
	}
}
