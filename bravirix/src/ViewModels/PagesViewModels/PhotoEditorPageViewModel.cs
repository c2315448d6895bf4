/*
 * Shows the image at Path, and on crop passes the bytes from the view's crop to whoever listens
 * for the Target message, then goes back. Target must match the name the listener subscribed with,
 * as ProfilePageViewModel does with Routes.PROFILE_PAGE.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// Crops the photo at Path to RatioX:RatioY; Save sends the JPEG to the page named by Target
    /// (MessagingCenter message Target, sender this view model) and goes back.
    /// </summary>
    public class PhotoEditorPageViewModel : BasePageViewModel
    {
        [Reactive] public string Path { get; set; }

        [Reactive] public string Target { get; set; }

        [Reactive] public double RatioX { get; set; }

        [Reactive] public double RatioY { get; set; }

        [Reactive] public ImageSource PhotoSource { get; set; }

        public Interaction<Unit, byte[]> CropPhotoInteraction { get; } = new Interaction<Unit, byte[]>();

        public ReactiveCommand<Unit, Unit> CancelCommand { get; }

        public ReactiveCommand<Unit, Unit> CropPhotoCommand { get; }

        public PhotoEditorPageViewModel()
        {
            // Empty paths are skipped, so the initial null value loads no image.
            this.WhenAnyValue(vm => vm.Path)
                .Where(path => !string.IsNullOrEmpty(path))
                .Subscribe(path => PhotoSource = ImageSource.FromFile(path));

            CancelCommand = ReactiveCommand.Create(GoBack);
            CropPhotoCommand = ReactiveCommand.CreateFromTask(CropPhoto);
            // IsBusy stays true from the view's crop until navigating back is handled.
            CropPhotoCommand.IsExecuting.BindTo(this, vm => vm.IsBusy);

            SetupErrors();
        }

        private async Task CropPhoto()
        {
            // The view's handler does the cropping and returns the JPEG bytes.
            var image = await CropPhotoInteraction.Handle(Unit.Default);
            // Sent before going back; ProfilePageViewModel starts its upload from this message.
            MessagingCenter.Send(this, Target, image);
            await Interactions.Navigate.Handle(Routes.BACK);
        }
    }
}
