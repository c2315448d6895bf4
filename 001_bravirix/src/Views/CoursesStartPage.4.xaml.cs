using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursesStartPage : BaseContentPage<CoursesStartPageViewModel>
    {
        public CoursesStartPage()
        {
            InitializeComponent();

            this.WhenActivated(d =>
            {
                // Null models are skipped, so selection runs only once data has arrived.
                d(ViewModel.WhenAnyValue(vm => vm.Model).SubscribeOn(RxApp.MainThreadScheduler)
                       .Where(x => x != null)
                       .Subscribe(_ =>
                       {
                           // Courses[0] throws if the loaded model has no courses.
                           ViewModel.SelectCourseCommand.Execute(ViewModel.Model.Courses[0]);
                           ViewModel.ShowAll.Execute(null);
                       }));
            });
        }

        private void Info_Scrolled(object sender, ScrolledEventArgs e)
        {

            // Past half the header video's requested height the video is pinned to the details
            // view's top edge and paused; above that it returns to y 0 and plays. With
            // HeightRequest 200, the switch happens at ScrollY 100.
            if (e.ScrollY >= hdrVideo.HeightRequest / 2)
            {
                viddd.Layout(new Xamarin.Forms.Rectangle(viddd.Bounds.X, info.Bounds.Y, viddd.Width, viddd.Height));
                viddd.IsPlaying = false;
            }
            else
            {
                viddd.Layout(new Xamarin.Forms.Rectangle(viddd.Bounds.X, 0, viddd.Width, viddd.Height));
                viddd.IsPlaying = true;
            }
        }
    }
}
