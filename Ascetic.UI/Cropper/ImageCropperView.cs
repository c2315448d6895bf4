// Part of the app's own photo cropper (Ascetic.Plugins.Cropper): shows a photo with a crop mask and crops it.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Shapes;
using Path = Xamarin.Forms.Shapes.Path;
using Rectangle = Xamarin.Forms.Rectangle;

namespace Ascetic.UI
{
    /// <summary>
    /// Shows PhotoSource fitted in the view with the outline of MaskPainter's mask over the part
    /// that will be kept: the largest rectangle of the mask's ratio in the centre of the photo,
    /// stroked BorderWidth wide in BorderColor. GetImageAsJpegAsync returns that part as JPEG.
    /// PhotoSource takes any ImageSource; a string binds as a file path or, when it is an absolute
    /// non-file URI, as a URI.
    /// </summary>
    public class ImageCropperView : ContentView
    {
        public static readonly BindableProperty PhotoSourceProperty = BindableProperty.Create(
            propertyName: nameof(PhotoSource),
            returnType: typeof(ImageSource),
            declaringType: typeof(ImageCropperView),
            defaultValue: null,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageCropperView)bindable).OnPhotoSourceChanged());

        public static readonly BindableProperty BorderWidthProperty = BindableProperty.Create(
            propertyName: nameof(BorderWidth),
            returnType: typeof(double),
            declaringType: typeof(ImageCropperView),
            defaultValue: 1d,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageCropperView)bindable).UpdateMask());

        public static readonly BindableProperty BorderColorProperty = BindableProperty.Create(
            propertyName: nameof(BorderColor),
            returnType: typeof(Color),
            declaringType: typeof(ImageCropperView),
            defaultValue: Color.White,
            propertyChanged: (bindable, oldValue, newValue) => ((ImageCropperView)bindable).UpdateMask());

        private static readonly HttpClient Http = new HttpClient();

        private readonly Image photo;
        private readonly Path mask;
        private MaskPainter maskPainter;
        private Task<byte[]> photoData;
        private Size? photoSize;

        public ImageCropperView()
        {
            photo = new Image { Aspect = Aspect.AspectFit };
            mask = new Path { InputTransparent = true };
            Content = new Grid
            {
                Padding = 0,
                RowSpacing = 0,
                ColumnSpacing = 0,
                Children = { photo, mask }
            };
            SizeChanged += (sender, e) => UpdateMask();
        }

        public ImageSource PhotoSource
        {
            get => (ImageSource)GetValue(PhotoSourceProperty);
            set => SetValue(PhotoSourceProperty, value);
        }

        public double BorderWidth
        {
            get => (double)GetValue(BorderWidthProperty);
            set => SetValue(BorderWidthProperty, value);
        }

        public Color BorderColor
        {
            get => (Color)GetValue(BorderColorProperty);
            set => SetValue(BorderColorProperty, value);
        }

        /// <summary>
        /// The mask, with this view's BindingContext, so its bindings may name the view model's
        /// properties. Without one the whole photo is kept.
        /// </summary>
        public MaskPainter MaskPainter
        {
            get => maskPainter;
            set
            {
                if (maskPainter != null)
                {
                    maskPainter.PropertyChanged -= OnMaskPainterPropertyChanged;
                }
                maskPainter = value;
                if (maskPainter != null)
                {
                    SetInheritedBindingContext(maskPainter, BindingContext);
                    maskPainter.PropertyChanged += OnMaskPainterPropertyChanged;
                }
                UpdateMask();
            }
        }

        /// <summary>
        /// The part of the photo inside the mask as JPEG of the given quality (0 to 100), scaled
        /// down to at most maxWidth by maxHeight pixels; a limit of zero or less sets none.
        /// </summary>
        public async Task<byte[]> GetImageAsJpegAsync(int quality, int maxWidth, int maxHeight)
        {
            if (PhotoSource == null)
            {
                throw new InvalidOperationException("ImageCropperView has no PhotoSource to crop.");
            }

            var ratioWidth = maskPainter?.MaskWidth ?? 0;
            var ratioHeight = maskPainter?.MaskHeight ?? 0;
            var data = await LoadPhotoAsync();
            return await Task.Run(() => PhotoCropper.CropToJpeg(data, ratioWidth, ratioHeight, quality, maxWidth, maxHeight));
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            if (maskPainter != null)
            {
                SetInheritedBindingContext(maskPainter, BindingContext);
            }
        }

        private void OnMaskPainterPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            UpdateMask();
        }

        private async void OnPhotoSourceChanged()
        {
            var source = PhotoSource;
            photo.Source = source;
            photoData = null;
            photoSize = null;
            UpdateMask();
            if (source == null)
            {
                return;
            }

            // The photo's size places the mask on the photo as shown; until it is known, or if the
            // photo cannot be read, the mask is placed in the whole view.
            try
            {
                var data = await LoadPhotoAsync();
                var size = await Task.Run(() => PhotoCropper.GetUprightSize(data));
                if (source == PhotoSource)
                {
                    photoSize = size;
                    UpdateMask();
                }
            }
            catch (Exception)
            {
            }
        }

        private Task<byte[]> LoadPhotoAsync()
        {
            return photoData ?? (photoData = ReadPhotoAsync(PhotoSource));
        }

        private static async Task<byte[]> ReadPhotoAsync(ImageSource source)
        {
            switch (source)
            {
                case FileImageSource file:
                    return await Task.Run(() => File.ReadAllBytes(file.File));
                case StreamImageSource streamSource:
                    using (var stream = await streamSource.Stream(CancellationToken.None))
                    using (var memory = new MemoryStream())
                    {
                        await stream.CopyToAsync(memory);
                        return memory.ToArray();
                    }
                case UriImageSource uriSource:
                    return await Http.GetByteArrayAsync(uriSource.Uri);
                default:
                    throw new NotSupportedException($"ImageCropperView cannot read a {source?.GetType().Name ?? "null"} photo source.");
            }
        }

        private void UpdateMask()
        {
            mask.Stroke = BorderWidth > 0 ? new SolidColorBrush(BorderColor) : null;
            mask.StrokeThickness = Math.Max(0, BorderWidth);
            if (Width <= 0 || Height <= 0 || PhotoSource == null)
            {
                mask.Data = null;
                return;
            }

            // The photo is shown fitted and centred (AspectFit); the mask sits on that area.
            var area = new Rectangle(0, 0, Width, Height);
            if (photoSize is Size size && size.Width > 0 && size.Height > 0)
            {
                area = MaskPainter.Fit(area, size.Width, size.Height);
            }
            mask.Data = maskPainter != null
                ? maskPainter.CreateMaskGeometry(maskPainter.GetMaskBounds(area))
                : new RectangleGeometry(area);
        }
    }
}
