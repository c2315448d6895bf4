/*
 * Shows a NativeCellSecond message as an Android row with no avatar, and a delete button in a
 * swipe layout. The renderer's GetCellCore creates or reuses a NativeAndroidCellMeMessageCourse,
 * moves its event subscriptions from the old model to the new one, then calls UpdateCell, which
 * stores the model and fills in the text, time and attachment strip through SetAttach. The
 * renderer's rows dictionary maps each bound model to its row, so a later PropertyChanged updates
 * only the views it touches instead of rebinding the row. Tapping the delete button runs the
 * model's Command with its FullCell.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidSwipeLayout;
using Bumptech.Glide.Load.Engine;
using Bumptech.Glide.Request;
using bravirix.Common;
using bravirix.Common.Helpers;
using bravirix.Droid.Renderers;
using bravirix.Models.Messenger;
using bravirix.Views.Controls;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using ImageButton = Android.Widget.ImageButton;

[assembly: ExportRenderer(typeof(NativeCellSecond), typeof(NativeAndroidCellMeMessageCourseRenderer))]

namespace bravirix.Droid.Renderers
{
    public partial class NativeAndroidCellMeMessageCourse : LinearLayout, INativeElementView
    {

        /// <summary>
        /// density, the display density scale, multiplies every pixel size below. At 0, every
        /// attachment slot and corner radius would collapse to zero.
        /// </summary>
        int density;
        /// <summary>
        /// Copy of the list last passed to SetAttach, which clears and refills it, so it must exist
        /// before the first bind.
        /// </summary>
        public List<Attach> Attaches { get; set; }
        public LinearLayout MainLayout { get; set; }
        public TextView MessageTextView { get; set; }
        public TextView TimeView { get; set; }
        public LinearLayout Attachment { get; set; }
        /// <summary>
        /// Must be an Android Activity: SetAttach casts it for its LayoutInflater, and Glide uses
        /// it as its load context.
        /// </summary>
        public Context activity { get; set; }

        /// <summary>
        /// Set by UpdateCell; ClickDeleter uses it, and the renderer reads it to detach a reused
        /// row from its previous model.
        /// </summary>
        public NativeCellSecond NativeCell { get; private set; }
        public Element Element => NativeCell;
        public ImageButton Deleter { get; set; }
        /// <summary>
        /// GetCellCore looks up the delete button inside this layout by id to attach and detach
        /// ClickDeleter.
        /// </summary>
        public SwipeLayout SwipeLayout { get; set; }
        public Typeface Regular { get; set; }

        /// <summary>
        /// Tap handler for both tile kinds, which keep their link in Tag: ImageView for images,
        /// LinearLayout for files. A null or empty Tag does nothing.
        /// </summary>
        public async void OpenImage(object sender, EventArgs e)
        {
            string url;
            if (sender is ImageView)
                url = (string)((ImageView)sender).Tag;
            else url = (string)((LinearLayout)sender).Tag;
            if (!string.IsNullOrEmpty(url))
                await Browser.OpenAsync(url);
        }
        public void ClickDeleter(object sender, EventArgs e)
        {
            // Runs the bound model's command with FullCell as its parameter; CanExecute is not
            // checked here.
            NativeCell.Command.Execute(NativeCell.FullCell);
        }

        public void UpdateCell(NativeCellSecond cell)
        {
            // Stored first, because the renderer and ClickDeleter read NativeCell for whichever
            // message the row shows now.
            NativeCell = cell;

            // Gone rather than Invisible, so a message with only attachments takes no space for
            // text.
            if (string.IsNullOrEmpty(cell.MessageText))
                MessageTextView.Visibility = Android.Views.ViewStates.Gone;
            else MessageTextView.Visibility = Android.Views.ViewStates.Visible;
            MessageTextView.Text = cell.MessageText;
            MessageTextView.MovementMethod = new CustomLinkMovementMethod();
            SetAttach(cell.Attachment);
            // The translated label and the time are joined with no separator added here.
            TimeView.Text = "Messenger_SendDate".TryTranslate() + cell.Time;
        }


        /// <summary>
        /// Empties the strip, then adds one 143x95 tile for each image with a link and one 160x40
        /// tile for each other file with a link; with density 3 these are 429x285 and 480x120
        /// pixels.
        /// </summary>
        public void SetAttach(List<Attach> attachments)
        {
            if ((Attachment != null) && Attachment.ChildCount != 0)
            {
                // The tap handler is detached from each old child before the children are removed.
                for (int i = 0; i < Attachment.ChildCount; i++)
                {
                    Attachment.GetChildAt(i).Click -= OpenImage;
                }
                Attachment.RemoveAllViews();
            }

            // Attaches holds the attachments of the message bound now.
            Attaches.Clear();
            if (attachments != null)
            {
                Attaches.AddRange(attachments);
                foreach (var item in attachments)
                {
                    // The attachment name's extension decides between an image tile and a file
                    // tile.
                    if (IsImage(item.Name))
                    {
                        var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_attachment_img, null);
                        var img = view.FindViewById<ImageView>(Resource.Id.attach);
                        // An image attachment with a blank link gets no tile.
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {
                            img.Click += OpenImage;
                            img.SetClipToOutline(true);
                            Bumptech.Glide.Glide
                               .With(activity)
                                .Load(item.Link).Apply(new RequestOptions()
                                .SetDiskCacheStrategy(DiskCacheStrategy.All)
                                .Override(143 * density, 95 * density))

                             .Into(img);
                            // OpenImage reads this Tag when the tile is tapped.
                            img.Tag = item.Link;
                            Attachment.AddView(img, 143 * density, 95 * density);
                        }
                    }
                    else
                    {
                        var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_attachment_file, null);
                        var file = view.FindViewById<LinearLayout>(Resource.Id.attach);

                        // Subscribed and tagged before the link check, but the tile is added only
                        // when the link is not blank.
                        file.Click += OpenImage;
                        file.Tag = item.Link;
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {

                            // The casts rely on the file layout's order: child 0 an ImageView,
                            // child 1 a TextView.
                            ImageView imageFile = (ImageView)file.GetChildAt(0);
                            var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable();
                            gradientDrawable.SetCornerRadius(20 * density);
                            // The resource must hold a Xamarin.Forms.Color; it is turned into a
                            // hex string and parsed into an Android colour.
                            gradientDrawable.SetColor(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["ThirdColor"]).ToRGBHex()));
                            imageFile.SetBackground(gradientDrawable);
                            imageFile.SetImageDrawable(Resources.GetDrawable(Resource.Mipmap.svgocc45cdc253));
                            imageFile.SetColorFilter(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["FourthColor"]).ToRGBHex()));
                            TextView nameFile = (TextView)file.GetChildAt(1);

                            nameFile.SetTextColor(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["SecondColor"]).ToRGBHex()));
                            nameFile.Typeface = Regular;
                            nameFile.Text = item.Name;
                            Attachment.AddView(file, 160 * density, 40 * density);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// True only for png, jpg or jpeg extensions, ignoring case; a name made only of spaces
        /// counts as not an image.
        /// </summary>
        bool IsImage(string value)
        {

            if (!string.IsNullOrEmpty(value.Replace(" ", "")))
            {
                string ext = System.IO.Path.GetExtension(value).ToLower();
                if (ext == ".png" || ext == ".jpg" || ext == ".jpeg")
                {
                    return true;
                }
                else
                {
                    return false;

                }
            }
            return false;
        }

    }

    /// <summary>
    /// Keeps the row bound to each model, so a property change updates the row of the model that
    /// raised it.
    /// </summary>
    public class NativeAndroidCellMeMessageCourseRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Holds the row from the latest GetCellCore call and is overwritten on each call.
        /// </summary>
        NativeAndroidCellMeMessageCourse cell;
        /// <summary>
        /// Maps each bound model to the row showing it; an entry is removed when its row is reused
        /// for another model.
        /// </summary>
        readonly Dictionary<NativeCellSecond, NativeAndroidCellMeMessageCourse> rows = new Dictionary<NativeCellSecond, NativeAndroidCellMeMessageCourse>();


        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {

            // The ExportRenderer attribute ties this renderer to NativeCellSecond, so the item is
            // expected to be one.
            var nativeCell = (NativeCellSecond)item;
            // convertView is a row the list offers for reuse; if it is one of these rows, it is
            // rebound instead of created.
            cell = (convertView as NativeAndroidCellMeMessageCourse);
            if (cell == null)
            {
                cell = new NativeAndroidCellMeMessageCourse(context, nativeCell);
            }
            else
            {
                // Detaching from the old model keeps its later changes from writing into a row
                // that now shows another message.
                cell.NativeCell.PropertyChanged -= OnNativeCellPropertyChanged;
                rows.Remove(cell.NativeCell);
                // Removing the handler before adding it again keeps repeated reuse from stacking
                // handlers, which would run the delete command once per copy.
                cell.SwipeLayout.FindViewById(Resource.Id.deleter).Click -= cell.ClickDeleter;
            }

            // The indexer replaces any earlier entry for the same model.
            rows[nativeCell] = cell;
            nativeCell.PropertyChanged += OnNativeCellPropertyChanged;
            cell.SwipeLayout.FindViewById(Resource.Id.deleter).Click += cell.ClickDeleter;
            // Binding comes last, after the row is mapped and subscribed.
            cell.UpdateCell(nativeCell);
            return cell;
        }

        /// <summary>
        /// Patches the row mapped to the model that raised the event; a model with no row in the
        /// map is ignored, as is any property other than text, time or attachments.
        /// </summary>
        void OnNativeCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cell = (NativeCellSecond)sender;
            if (!rows.TryGetValue(cell, out var row))
                return;

            if (e.PropertyName == NativeCellSecond.MessageTextProperty.PropertyName)
                row.MessageTextView.Text = cell.MessageText;

            if (e.PropertyName == NativeCellSecond.TimeProperty.PropertyName)
                row.TimeView.Text = "Messenger_SendDate".TryTranslate() + cell.Time;

            // A change to the attachments rebuilds the whole strip.
            if (e.PropertyName == NativeCellSecond.AttachmentProperty.PropertyName)
                row.SetAttach(cell.Attachment);
        }

    }
}
