/*
 * Lays out a course list and keeps it scrolled to the top on request. On tablets the list becomes
 * a two-column grid. While the page is active, it watches the view model's ScrollToStart flag.
 * When the flag turns true, it scrolls to the first item of the first non-empty group among the
 * first two groups, then clears the flag. Each time the page is sized, it sets iOS safe-area
 * margins and works out a course frame height from the page width.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using FFImageLoading.Transformations;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
    {
        public CoursesStartPage ()
        {
            InitializeComponent ();
            // The 25 units of column spacing set here are also subtracted in the tablet
            // frame-height formula below.
            if (DeviceInfo.Idiom == DeviceIdiom.Tablet) {
                CoursesCollection.ItemsLayout = new GridItemsLayout (2, ItemsLayoutOrientation.Vertical) {
                HorizontalItemSpacing = 25,
            };
            }

            this.WhenActivated (d => {
                // Skip(1) drops the value emitted on subscribing. Throttle passes only the last
                // change after 500 ms of quiet.
                ViewModel.WhenAnyValue (vm => vm.ScrollToStart)
                    .Skip (1) //skip start value
                    .Throttle (TimeSpan.FromMilliseconds (500))
                    .Where (x => x == true)
                    .Subscribe (state => {
                        // With no groups at all, no scroll happens and the flag is left true.
                        if (ViewModel.CoursesCollection.Count > 0) {
                            // If there is no course to scroll to, the flag is still reset, so a
                            // later request produces a new true value.
                            if (ViewModel.CoursesCollection [0].Count == 0 && (ViewModel.CoursesCollection.Count < 2 || ViewModel.CoursesCollection [1].Count == 0)) {
                                ViewModel.ScrollToStart = false;
                                return;
                            }
                            // Reaching the else branch means the check above failed with group 0
                            // empty, so group 1 exists and has items.
                            if (ViewModel.CoursesCollection [0].Count != 0) {
                                var group = ViewModel.CoursesCollection [0];
                                // Throttle emits off the UI thread, so the scroll is posted to the
                                // main thread.
                                Device.BeginInvokeOnMainThread (() => {
                                    CoursesCollection.ScrollTo (group [0], null, ScrollToPosition.Start, false);
                                });
                            } else if (ViewModel.CoursesCollection [1].Count != 0) {
                                var group = ViewModel.CoursesCollection [1];
                                Device.BeginInvokeOnMainThread (() => {
                                    CoursesCollection.ScrollTo (group [0], null, ScrollToPosition.Start, false);
                                });
                            }
                            // Clearing the flag lets a later true register as a new change.
                            ViewModel.ScrollToStart = false;
                        }
                    })
                    .DisposeWith (d);
            });
        }

        protected override void OnSizeAllocated (double width, double height)
        {
            base.OnSizeAllocated (width, height);
            if (Device.RuntimePlatform == "iOS") {
                if (DeviceDisplay.MainDisplayInfo.Orientation == DisplayOrientation.Landscape) {
                    // The top margin stays zero, while the sides and bottom follow the safe-area
                    // insets.
                    MainGrid.Margin = new Thickness (this.On<iOS> ().SafeAreaInsets ().Left, 0, this.On<iOS> ().SafeAreaInsets ().Right, this.On<iOS> ().SafeAreaInsets ().Bottom);
                } else {
                    MainGrid.Margin = new Thickness (this.On<iOS> ().SafeAreaInsets ().Left, 0, this.On<iOS> ().SafeAreaInsets ().Right, this.On<iOS> ().SafeAreaInsets ().Bottom);
                }
            }

            // Zero or negative sizes are skipped, so the height never comes from an unmeasured
            // page.
            if (width > 0 && height > 0) {
                if (DeviceInfo.Idiom == DeviceIdiom.Tablet) {
                    // This equals (width - 50 - 25) / 2 per column; for width 800, (400 - 37.5) =
                    // 362.5 is divided by CoverRatio.
                    ViewModel.CourseFrameHeight = ((width / 2) - 37.5) / CreateCoursePageViewModel.CoverRatio;
                } else {
                    ViewModel.CourseFrameHeight = ((width) - 50) / CreateCoursePageViewModel.CoverRatio;
                }
            }
        }
    }
}
