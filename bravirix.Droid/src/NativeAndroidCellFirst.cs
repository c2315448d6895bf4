/*
 * Binds one chat message model (NativeCellFirst) onto an Android row: message text, send time,
 * attachment tiles and the sender's avatar. UpdateCell is the entry point; it shows or hides the
 * text, then calls SetAttach to rebuild the attachment strip and SetImage to show either a photo
 * or the sender's initials. SetAttach empties the strip before inflating new tiles, so a reused
 * row keeps no tiles from the message it showed before. Each tile keeps its link in Tag, and
 * OpenImage reads it on tap to open the link in the browser. Every pixel size is multiplied by the
 * density field.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Graphics;
using Android.Text.Method;
using Android.Widget;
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

namespace bravirix.Droid.Renderers
{
    public partial class NativeAndroidCell : LinearLayout, INativeElementView
    {
        /// <summary>
        /// Whole-number scale factor applied to every size in the row: 143x95 image slots, 160x40
        /// file slots, the 80x80 avatar and the corner radius of 20.
        /// </summary>
        int density;
        /// <summary>
        /// Copy of the list last passed to SetAttach, which clears and refills it, so it must
        /// already exist before the first bind.
        /// </summary>
        public List<Attach> Attaches { get; set; }
        public LinearLayout MainLayout { get; set; }
        public TextView MessageTextView { get; set; }
        public TextView TimeView { get; set; }
        public TextView LettersView { get; set; }
        public ImageView Photo { get; set; }
        /// <summary>
        /// Strip that gets one child per attachment that can be shown; SetAttach empties it at the
        /// start of each bind.
        /// </summary>
        public LinearLayout Attachment { get; set; }
        /// <summary>
        /// Must be an Android Activity: SetAttach casts it to reach a LayoutInflater, and Glide
        /// uses it as the context for its loads.
        /// </summary>
        public Context activity { get; set; }

        public NativeCellFirst NativeCell { get; private set; }
        public Typeface Regular { get; set; }
        public Typeface Medium { get; set; }
        public Element Element => NativeCell;

        public void UpdateCell(NativeCellFirst cell)
        {
            // Gone rather than Invisible, so a message that has only attachments takes no space
            // for the empty text.
            if (string.IsNullOrEmpty(cell.MessageText))
                MessageTextView.Visibility = Android.Views.ViewStates.Gone;
            else MessageTextView.Visibility = Android.Views.ViewStates.Visible;
            MessageTextView.Text = cell.MessageText;
            // A new movement method instance is assigned on every bind, replacing the one a reused
            // row had.
            MessageTextView.MovementMethod = new CustomLinkMovementMethod();
            SetAttach(cell.Attachment);
            // The translated label and the time are joined with no separator added here.
            TimeView.Text = "Messenger_SendDate".TryTranslate() + cell.Time;
            // The name is read from FullCell, so FullCell must be set on the model when the row is
            // bound.
            SetImage(cell.Photo, cell.FullCell.Name);
        }



        /// <summary>
        /// Shared tap handler for both tile kinds: image tiles are ImageViews and file tiles are
        /// LinearLayouts, and each keeps its link string in Tag. Any other sender type fails the
        /// cast, and a null or empty Tag does nothing.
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



        /// <summary>
        /// Rebuilds the strip from the list. For example, photo.jpg with a link, notes.pdf with a
        /// link and scan.png without a link give one 143x95 image tile and one 160x40 file tile,
        /// and nothing for scan.png, while Attaches still holds all three.
        /// </summary>
        public void SetAttach(List<Attach> attachments)
        {
            // The tap handler is detached from each old child before the children are dropped.
            if ((Attachment != null) && Attachment.ChildCount != 0)
            {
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
                    // The name, not the link, decides the tile kind; any extension other than png,
                    // jpg or jpeg gets a file tile.
                    if (IsImage(item.Name))
                    {
                        // Inflated with no parent; the tile's size comes from the AddView call
                        // below, not from the layout.
                        var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_attachment_img, null);
                        var img = view.FindViewById<ImageView>(Resource.Id.attach);
                        // An image attachment with a blank link gets no tile at all.
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {
                            img.Click += OpenImage;
                            // Drawing is clipped to the view's outline, which by default follows
                            // its background shape.
                            img.SetClipToOutline(true);
                            // Glide is asked to decode at the same 143x95 size (times density) as the
                            // slot the view is added with, so the bitmap is not decoded larger
                            // than shown.
                            Bumptech.Glide.Glide
                               .With(activity)
                                .Load(item.Link).Apply(new RequestOptions()
                                .SetDiskCacheStrategy(DiskCacheStrategy.All)
                                .Override(143 * density, 95 * density))

                             .Into(img);
                            // OpenImage reads this Tag back when the tile is tapped.
                            img.Tag = item.Link;
                            // Sizes are in pixels: with density 2 the slot is 286x190.
                            Attachment.AddView(img, 143 * density, 95 * density);
                        }
                    }
                    else
                    {
                        var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_attachment_file, null);
                        var file = view.FindViewById<LinearLayout>(Resource.Id.attach);

                        // The handler and Tag are set before the link check, but the tile is added
                        // to the strip only when the link is not blank.
                        file.Click += OpenImage;
                        file.Tag = item.Link;
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {

                            // The casts rely on the file layout's order: child 0 must be an
                            // ImageView and child 1 a TextView.
                            ImageView imageFile = (ImageView)file.GetChildAt(0);
                            var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable();
                            // With density 2 the corner radius is 40 pixels.
                            gradientDrawable.SetCornerRadius(20 * density);
                            // The theme colour must be stored in the application resources as a
                            // Xamarin.Forms.Color; it is turned into a hex string and parsed into
                            // an Android colour.
                            gradientDrawable.SetColor(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["ThirdColor"]).ToRGBHex()));
                            imageFile.SetBackground(gradientDrawable);
                            imageFile.SetImageDrawable(Resources.GetDrawable(Resource.Mipmap.svgocc45cdc253));
                            imageFile.SetColorFilter(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["FourthColor"]).ToRGBHex()));
                            TextView nameFile = (TextView)file.GetChildAt(1);

                            nameFile.SetTextColor(Android.Graphics.Color.ParseColor(((Xamarin.Forms.Color)Application.Current.Resources["SecondColor"]).ToRGBHex()));
                            nameFile.Typeface = Regular;
                            nameFile.Text = item.Name;
                            // With density 2 the file tile is 320x80 pixels.
                            Attachment.AddView(file, 160 * density, 40 * density);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A photo URL loads an 80x80 (times density) avatar. Otherwise the photo is cleared and initials
        /// are shown on a tinted background.
        /// </summary>
        public void SetImage(string photoUrl, string name)
        {
            // A URL made only of whitespace counts as no photo and takes the initials path.
            if (!string.IsNullOrWhiteSpace(photoUrl))
            {
                Bumptech.Glide.Glide
                    .With(activity)
                    .Load(photoUrl).Apply(new RequestOptions()
                    .SetDiskCacheStrategy(DiskCacheStrategy.All)
                    .Override(80 * density, 80 * density))
                    .Into(Photo);
                // A recycled row drops the initials of the sender it showed before.
                LettersView.Text = null;
            }
            else
            {
                // Clearing the bitmap, and cancelling a load still on its way, stops a recycled
                // row from showing the previous sender's photo.
                Bumptech.Glide.Glide.With(activity).Clear(Photo);
                // After the bitmap is cleared, the background, which must be a GradientDrawable
                // for the cast on the next line, is filled with Wheat behind the letters.
                Photo.SetImageBitmap(null);
                ((Android.Graphics.Drawables.GradientDrawable)this.Photo.Background).SetColor(Android.Graphics.Color.Wheat);
                LettersView.Text = FirstLetterTwoWords(name);
            }
        }

        /// <summary>
        /// Returns the upper-cased first letter of the first word plus that of the second word,
        /// split on space, comma, period, colon and tab. "anna maria smith" gives "AM", "bob" gives
        /// "B", and a null or blank name gives null.
        /// </summary>
        public string FirstLetterTwoWords(string name)
        {
            if (!string.IsNullOrEmpty(name) && !string.IsNullOrWhiteSpace(name))
            {
                char[] delimiterChars = { ' ', ',', '.', ':', '\t' };
                // A name of delimiters alone has no initials.
                if (name.Trim(delimiterChars).Length == 0)
                    return null;
                var initials = name.Trim(delimiterChars).ToUpper()[0].ToString();
                // Runs of delimiters make empty entries: "anna  maria" splits into "anna", "" and
                // "maria", so words[1] is empty and only "A" is returned.
                var words = name.Trim(delimiterChars).Split(delimiterChars);
                if (words.Length > 1
                    && !string.IsNullOrEmpty(words[1])
                    && !string.IsNullOrWhiteSpace(words[1]))
                {
                    initials += words[1].Trim(delimiterChars).ToUpper()[0].ToString();
                }
                return initials;
            }
            return null;
        }

        /// <summary>
        /// Decides by extension alone, ignoring case: "Photo.JPG" is an image, while "doc.pdf" and
        /// "anim.gif" are not.
        /// </summary>
        bool IsImage(string value)
        {

            // A name made only of spaces counts as not an image.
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
}
