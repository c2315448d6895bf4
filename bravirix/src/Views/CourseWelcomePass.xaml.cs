/*
 * Code-behind for a course welcome page that takes a course id from the navigation query and, on
 * each resize, adjusts iOS top padding and sets the course frame height from the page width,
 * storing both in the view model.
 */
using System;
using bravirix.ViewModels.PagesViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace bravirix.Views
{
    [QueryProperty(nameof(CurrentCourseId), "course_id")]
    public partial class CourseWelcomePassPage : BaseContentPage<CourseWelcomePassPageViewModel>
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            if (Device.RuntimePlatform == Device.iOS)
            {
                // A top safe-area inset under 50 gets 30 of top padding; larger insets get none.
                if(Xamarin.Forms.PlatformConfiguration.iOSSpecific.Page.SafeAreaInsets(On<Xamarin.Forms.PlatformConfiguration.iOS>()).Top < 50)
                {
                    MainGrid.Padding = new Thickness(20, 30, 20, 20);
                }
                else
                {
                    MainGrid.Padding = new Thickness(20, 0, 20, 20); 
                }
               
            }
            // Skips non-positive sizes. A width of 400 gives (400 - 50) / 2.2887 ≈ 152.9.
            if (width > 0 && height > 0)
            {
                ViewModel.CourseFrameHeight = (width - 50) / 2.2887;
            }
        }

        public string CurrentCourseId { 
            get => ViewModel.CurrentCourseId;
            set 
            {
                // The query value arrives URL-encoded, so it is decoded before being stored.
                ViewModel.CurrentCourseId = Uri.UnescapeDataString(value);
            }
        }
    }
}
