// Stand-in for Mono.Android's Android.Widget: the layouts, text views and image views the native
// cells build, holding what they show (text, colour, font, the image drawn).
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text.Method;
using Android.Views;

namespace Android.Widget
{
    [Register("android/widget/LinearLayout")]
    public class LinearLayout : ViewGroup
    {
        public LinearLayout(Context context) : base(context)
        {
        }
    }

    [Register("android/widget/FrameLayout")]
    public class FrameLayout : ViewGroup
    {
        public FrameLayout(Context context) : base(context)
        {
        }
    }

    [Register("android/widget/TextView")]
    public class TextView : View
    {
        public TextView(Context context) : base(context)
        {
        }

        /// <summary>
        /// Null until set, and the inflater sets null when the tag has no android:text. Android's
        /// TextView gives empty text instead.
        /// </summary>
        public string Text { get; set; }

        public Typeface Typeface { get; set; }

        public IMovementMethod MovementMethod { get; set; }

        public Color CurrentTextColor { get; private set; }

        public void SetTextColor(Color color)
        {
            CurrentTextColor = color;
        }
    }

    [Register("android/widget/ImageView")]
    public class ImageView : View
    {
        public ImageView(Context context) : base(context)
        {
        }

        /// <summary>
        /// What the view draws, or null.
        /// </summary>
        public Drawable Drawable { get; private set; }

        public Color? ColorFilter { get; private set; }

        public void SetImageDrawable(Drawable drawable)
        {
            Drawable = drawable;
        }

        public void SetImageBitmap(Bitmap bitmap)
        {
            Drawable = bitmap == null ? null : new BitmapDrawable(bitmap.Source);
        }

        public void SetColorFilter(Color color)
        {
            ColorFilter = color;
        }
    }

    [Register("android/widget/ImageButton")]
    public class ImageButton : ImageView
    {
        public ImageButton(Context context) : base(context)
        {
        }
    }
}
