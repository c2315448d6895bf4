/*
 * Shows a course cover image taken from the view model and sizes it to the page width. While the
 * page is active, each non-null Image value is copied into Cover, and each size allocation sets
 * the cover frame and image to the page width minus 40.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateCoursePage : BaseContentPage<CreateCoursePageViewModel>
    {
        public CreateCoursePage()
        {
            InitializeComponent();

            // The subscription is disposed through d when the page deactivates.
            this.WhenActivated(d =>
            {
                ViewModel.WhenAnyValue(x => x.Image)
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    Cover.Source = ViewModel.Image;
                    Cover.Aspect = Aspect.Fill;

                }).DisposeWith(d);
            });
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            CoverFrame.WidthRequest = width - 40;
            // For example, a page width of 400 gives a width of 360 and a height of 360 divided by
            // CoverRatio.
            CoverFrame.HeightRequest = (width - 40) / CreateCoursePageViewModel.CoverRatio;

            Cover.WidthRequest = width - 40;
            // For example, a page width of 400 gives a height of 360 / 2.2887, about 157.3.
            Cover.HeightRequest = (width - 40) / 2.2887;

        }
    }
}
