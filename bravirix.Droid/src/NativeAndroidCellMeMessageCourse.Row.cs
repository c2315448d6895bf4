/*
 * Builds the row for a message of mine sent as the course. The layout
 * native_cell_me_message_course is inflated through the context, which must be an Activity. Its
 * swipe layout, deleter button, text, time and attachment container are found, and the Regular
 * typeface is set. Unlike the other party's row, no photo, letters view or Medium typeface is set
 * up here.
 */
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Widget;
using AndroidSwipeLayout;
using bravirix.Models.Messenger;
using bravirix.Views.Controls;

namespace bravirix.Droid.Renderers
{
    public partial class NativeAndroidCellMeMessageCourse
    {
        /// <summary>
        /// Inflates the row of a message of mine as the course (no photo), with the deleter under its swipe
        /// layout, and finds its views.
        /// </summary>
        public NativeAndroidCellMeMessageCourse(Context context, NativeCellSecond cell) : base(context)
        {
            activity = context;
            NativeCell = cell;
            density = (int)Resources.DisplayMetrics.Density;
            Attaches = new List<Attach>();
            Regular = Typeface.Create("sans-serif", TypefaceStyle.Normal);

            // The inflated view holds the swipe layout, with the deleter among its children.
            var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_cell_me_message_course, null);
            SwipeLayout = view.FindViewById<SwipeLayout>(Resource.Id.swipe_layout);
            Deleter = view.FindViewById<ImageButton>(Resource.Id.deleter);
            MainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);
            MessageTextView = view.FindViewById<TextView>(Resource.Id.message_text);
            TimeView = view.FindViewById<TextView>(Resource.Id.time);
            Attachment = view.FindViewById<LinearLayout>(Resource.Id.attachment);
            MessageTextView.Typeface = Regular;
            TimeView.Typeface = Regular;
            AddView(view);
        }
    }
}
