/*
 * Page code-behind that takes course_id, role and ispush from navigation query parameters and
 * passes them, unescaped, to its view model. While the page is active, it shows a timed success
 * banner whenever the view model raises its success interaction. It also animates a picker list
 * open or closed as ShowPickerState changes. Both subscriptions are disposed when the page
 * deactivates, and margins follow iOS safe-area insets on each size change.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.iOSSpecific;

namespace bravirix.Views
{
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(Role), "role")]
    [QueryProperty(nameof(IsPush), "ispush")]
    public partial class CoursesPage : BaseContentPage<CoursesPageViewModel>
    {
        public CoursesPage()
        {
            InitializeComponent();
            BindableLayout.SetItemTemplate(PickerList, new DataTemplate(LoadDataTemplate));

            this.WhenActivated(d =>
            {
                // The handler finishes only after 2.5 s of display plus a 250 ms fade, so the
                // caller awaiting the interaction waits about 2.75 s. Opacity goes back to 1
                // afterwards so the next banner is visible.
                ViewModel.SuccessInteraction.RegisterHandler(async interaction =>
                {
                    successFrame.LabelText = interaction.Input;
                    successFrame.IsVisible = true;
                    await Task.Delay(2500);
                    await successFrame.FadeTo(0, 250);
                    successFrame.IsVisible = false;
                    successFrame.Opacity = 1;
                    interaction.SetOutput(Unit.Default);
                }).DisposeWith(d);
            });

            CollectionOrganizers.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 15
            };

            CollectionStudents.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 15
            };

            CollectionRequest.ItemsLayout = new LinearItemsLayout(ItemsLayoutOrientation.Vertical)
            {
                ItemSpacing = 15
            };

            this.WhenActivated(d =>
            {
                // WhenAnyValue also emits the current value on subscription, so an initial false
                // runs the closing branch once.
                ViewModel.WhenAnyValue(vm => vm.ShowPickerState)
                .Subscribe(async x =>
                {
                    if (x)
                    {
                        PickerGridOne.IsVisible = true;
                        PickerGridTwo.IsVisible = true;
                        PickerGrid.IsVisible = true;
                        PickerList.HeightRequest = 16;
                        PickerList.IsVisible = true;
                        // Opening grows the list in five 16-unit steps about 8 ms apart, from 16
                        // to 96.
                        for (int i = 0; i < 5; i++)
                        {
                            PickerList.HeightRequest += 16;
                            await Task.Delay(8);
                        }
                    }
                    else
                    {
                        // Closing from 96 ends at 16. From an already closed list the height goes
                        // negative, which is why it is reset to 16 before the next opening.
                        for (int i = 0; i < 5; i++)
                        {
                            PickerList.HeightRequest -= 16;
                            await Task.Delay(8);
                        }
                        PickerList.IsVisible = false;
                        PickerList.HeightRequest = 16;
                        PickerGrid.IsVisible = false;
                        PickerGridOne.IsVisible = false;
                        PickerGridTwo.IsVisible = false;
                    }
                }).DisposeWith(d);
            });
        }

        public string CourseId
        {
            set
            {
                // int.Parse throws on a value that is not an integer; "12" becomes 12.
                ViewModel.CourseId = int.Parse(Uri.UnescapeDataString(value));
            }
        }

        public string Role
        {
            set
            {
                ViewModel.Role = Uri.UnescapeDataString(value);
            }
        }

        public string IsPush
        {
            set
            {
                // Only the exact string "1" yields true; any other value, including "true", yields
                // false.
                ViewModel.IsPush = Uri.UnescapeDataString(value) == "1";
            }
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // Other platforms only get a fixed 10-unit title top margin; MainGrid and the banner
            // margins stay as they are.
            if (Device.RuntimePlatform == "iOS")
            {
                MainGrid.Margin = new Thickness(0, 0, 0, On<iOS>().SafeAreaInsets().Bottom);
                Title.Margin = new Thickness(0, On<iOS>().SafeAreaInsets().Top, 0, 0);
                // Insets of 45 or more push both banners down 20 units; smaller insets clear that
                // offset.
                if (On<iOS>().SafeAreaInsets().Top >= 45)
                {
                    successFrame.Margin = new Thickness(0, 20, 0, 0);
                    errorsFrame.Margin = new Thickness(0, 20, 0, 0);
                }
                else
                {
                    successFrame.Margin = new Thickness(0, 0, 0, 0);
                    errorsFrame.Margin = new Thickness(0, 0, 0, 0);
                }
            }
            else Title.Margin = new Thickness(0, 10, 0, 0);
        }
    }
}
