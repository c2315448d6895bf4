/*
 * Shows a photo-cropping page that is opened by Shell navigation: the query values path, target,
 * ratiox and ratioy are URL-unescaped and written into the view model. The crop mask's width and
 * height are bound to the view model's ratios. While the page is active, it answers the view
 * model's crop request with a JPEG taken from the cropper.
 */
using bravirix.ViewModels.PagesViewModels;
using Ascetic.UI;
using ReactiveUI;
using Splat;
using System;
using System.Globalization;
using System.Reactive.Disposables;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [QueryProperty(nameof(Path), "path")]
    [QueryProperty(nameof(RatioX), "ratiox")]
    [QueryProperty(nameof(RatioY), "ratioy")]
    [QueryProperty(nameof(Target), "target")]
    public partial class PhotoEditorCoursesPage : BaseContentPage<PhotoEditorPageViewModel>, IEnableLogger
    {
        public PhotoEditorCoursesPage()
        {
            InitializeComponent();
            this.WhenActivated(d =>
            {
                // The handler is registered on each activation and disposed with d on
                // deactivation, so only one handler is live at a time.
                ViewModel.CropPhotoInteraction.RegisterHandler(async interaction =>
                {
                    var image = await cropper.GetImageAsJpegAsync(90, 600, 0);
                    interaction.SetOutput(image);
                }).DisposeWith(d);
            });

            var painter = new RectangleMaskPainter
            {
            };

            // Because these are bindings rather than copied values, the mask follows RatioX and
            // RatioY when the query setters assign them after construction.
            painter.SetBinding(MaskPainter.MaskWidthProperty, new Binding("RatioX", source: ViewModel));
            painter.SetBinding(MaskPainter.MaskHeightProperty, new Binding("RatioY", source: ViewModel));

            cropper.MaskPainter = painter;
        }

        /// <summary>
        /// This property is write-only and exists only to receive the unescaped query value.
        /// </summary>
        public string Path { set => ViewModel.Path = Uri.UnescapeDataString(value); }

        public string Target { set => ViewModel.Target = Uri.UnescapeDataString(value); }

        public string RatioX
        {
            // A comma is swapped for a dot, so "1,5" parses as 1.5 under the invariant culture.
            // Input that is empty or not a number throws from double.Parse.
            set => ViewModel.RatioX = double.Parse(Uri.UnescapeDataString(value).Replace(',','.'), CultureInfo.InvariantCulture);
        }

        public string RatioY
        {
            set => ViewModel.RatioY = double.Parse(Uri.UnescapeDataString(value).Replace(',','.'), CultureInfo.InvariantCulture);
        }
    }
}
