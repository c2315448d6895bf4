// Stand-in for what the Android screen draws of a native view (a renderer's row): the text of a
// TextView, the image of an ImageView, and a "(tap)" mark on what has a Click handler; a swipe
// layout shows its bottom view (under the row) only while it is swiped open.
using System;
using Android.Graphics.Drawables;
using AndroidSwipeLayout;
using Android.Widget;
using AView = Android.Views.View;

namespace Xamarin.Forms.Platform.Android
{
    internal static class NativeViews
    {
        public static string Describe(AView view)
        {
            var tap = view.HasOnClickListeners ? " (tap)" : string.Empty;
            switch (view)
            {
                case TextView text:
                    return string.IsNullOrEmpty(text.Text) ? null : $"\"{text.Text}\"{tap}";
                case SwipeLayout swipe:
                    return $"[swipe layout] (swipe: {(swipe.GetOpenStatus() == SwipeLayout.Status.Open ? "right" : "left")})";
                case ImageView image:
                    var source = TextOf(image);
                    return source == null && tap.Length == 0 ? null : $"[image{(source == null ? string.Empty : " " + source)}]{tap}";
                default:
                    return tap.Length == 0 ? null : $"[{view.GetType().Name}]{tap}";
            }
        }

        /// <summary>
        /// A closed swipe layout hides its bottom view (its first child) under the surface.
        /// </summary>
        public static int FirstShownChild(global::Android.Views.ViewGroup group)
        {
            return group is SwipeLayout swipe && swipe.GetOpenStatus() != SwipeLayout.Status.Open ? 1 : 0;
        }

        /// <summary>
        /// A swipe to the left opens a swipe layout (its bottom view comes out on the right), a
        /// swipe to the right closes it.
        /// </summary>
        public static Action SwipeAction(AView view, SwipeDirection direction)
        {
            if (!(view is SwipeLayout swipe))
            {
                return null;
            }

            switch (direction)
            {
                case SwipeDirection.Left:
                    return () => swipe.Open();
                case SwipeDirection.Right:
                    return () => swipe.Close();
                default:
                    return null;
            }
        }

        public static string TextOf(AView view)
        {
            switch (view)
            {
                case TextView text:
                    return text.Text;
                case ImageView image:
                    return (image.Drawable as BitmapDrawable)?.Source;
                default:
                    return null;
            }
        }
    }
}
