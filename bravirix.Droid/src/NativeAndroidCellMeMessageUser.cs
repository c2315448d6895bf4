/*
 * Shows a NativeCellThird message as an Android row with the sender's avatar or initials, an
 * attachment strip and a delete button in a swipe layout. The renderer's GetCellCore creates or
 * reuses a NativeAndroidCellMeMessageUser, detaches it from the model it showed before, subscribes
 * to the new one and calls UpdateCell. UpdateCell stores the model, then fills the text and time
 * and calls SetAttach for the tiles and SetImage for the photo or initials. The renderer's rows
 * dictionary ties each model to its row, so PropertyChanged events update the text, time or
 * attachments in place. Every size in pixels is multiplied by density.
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

[assembly: ExportRenderer(typeof(NativeCellThird), typeof(NativeAndroidCellMeMessageUserRenderer))]

namespace bravirix.Droid.Renderers
{
    public partial class NativeAndroidCellMeMessageUser : LinearLayout, INativeElementView
    {
        /// <summary>
        /// density scales all sizes here (143x95 images, 160x40 files, 80x80 photo, radius 20). If it is
        /// 0, everything collapses.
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
        public TextView LettersView { get; set; }
        /// <summary>
        /// Strip that gets one tile per attachment that can be shown; it is emptied at the start of
        /// each SetAttach.
        /// </summary>
        public LinearLayout Attachment { get; set; }
        /// <summary>
        /// Must be an Android Activity: SetAttach casts it for its LayoutInflater, and Glide uses
        /// it as its load context.
        /// </summary>
        public Context activity { get; set; }
        /// <summary>
        /// Avatar view; SetImage needs its background to be a GradientDrawable, which it tints on
        /// the initials path.
        /// </summary>
        public ImageView Photo { get; set; }
        /// <summary>
        /// Set by UpdateCell; ClickDeleter uses it, and the renderer reads it to detach a reused
        /// row from its previous model.
        /// </summary>
        public NativeCellThird NativeCell { get; private set; }
        public ImageButton Deleter { get; set; }

        /// <summary>
        /// GetCellCore finds the delete button in this layout by id.
        /// </summary>
        public SwipeLayout SwipeLayout { get; set; }

        public Typeface Regular { get; set; }
        public Typeface Medium { get; set; }
        public Element Element => NativeCell;


        /// <summary>
        /// Tap handler for both tile kinds: image tiles are ImageViews and file tiles are
        /// LinearLayouts, each keeping its link in Tag. Any other sender type fails the cast, and a
        /// null or empty Tag does nothing.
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
        public void UpdateCell(NativeCellThird cell)
        {
            // Stored first, so ClickDeleter and the renderer refer to the message this row shows
            // now.
            NativeCell = cell;

            // Gone rather than Invisible, so a message with only attachments takes no space for
            // the empty text.
            if (string.IsNullOrEmpty(cell.MessageText))
                MessageTextView.Visibility = Android.Views.ViewStates.Gone;
            else MessageTextView.Visibility = Android.Views.ViewStates.Visible;
            MessageTextView.Text = cell.MessageText;

            // A new movement method instance replaces the one a reused row had.
            MessageTextView.MovementMethod = new CustomLinkMovementMethod();
            SetAttach(cell.Attachment);
            // The translated label and the time are joined with no separator added here.
            TimeView.Text = "Messenger_SendDate".TryTranslate() + cell.Time;
            // The name is read from FullCell, so FullCell must be set when the row is bound.
            SetImage(cell.Photo, cell.FullCell.Name);
        }



        /// <summary>
        /// Empties the strip, then adds tiles in list order. For example, a.png with a link, b.docx
        /// with a link and c.jpg without a link give an image tile and then a file tile; c.jpg is
        /// left out, but Attaches still holds all three.
        /// </summary>
        public void SetAttach(List<Attach> attachments)
        {
            if ((Attachment != null) && Attachment.ChildCount != 0)
            {
                // The tap handler is detached from each old child before RemoveAllViews drops
                // them.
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
                    // The name's extension decides the tile kind; the link is not examined.
                    if (IsImage(item.Name))
                    {
                        // Inflated with no parent; the size is given by AddView below.
                        var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_attachment_img, null);
                        var img = view.FindViewById<ImageView>(Resource.Id.attach);
                        // An image attachment with a blank link gets no tile.
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {
                            img.Click += OpenImage;
                            // Clips drawing to the view's outline, which by default follows its
                            // background shape.
                            img.SetClipToOutline(true);
                            // The decode size matches the view slot, 143x95 times density. For example,
                            // with density = 3 that is 429x285 pixels.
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

                        // The handler and Tag are set before the link check, but only a tile with
                        // a non-blank link is added to the strip.
                        file.Click += OpenImage;
                        file.Tag = item.Link;
                        if (!string.IsNullOrWhiteSpace(item.Link))
                        {

                            // The casts rely on the file layout's order: child 0 must be an
                            // ImageView and child 1 a TextView.
                            ImageView imageFile = (ImageView)file.GetChildAt(0);
                            var gradientDrawable = new Android.Graphics.Drawables.GradientDrawable();
                            // With density 3 the corner radius is 60 pixels.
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
                            // With density 3 the file tile is 480x120 pixels.
                            Attachment.AddView(file, 160 * density, 40 * density);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A non-blank photo URL goes to Glide at 80x80 (times density). Otherwise the initials path
        /// runs.
        /// </summary>
        public void SetImage(string photoUrl, string name)
        {
            // A URL made only of whitespace counts as no photo.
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
                // Clears any bitmap left from a previous sender on a recycled row, and cancels a
                // load of it still on its way.
                Bumptech.Glide.Glide.With(activity).Clear(Photo);
                // After the bitmap is cleared, the next line casts the background to
                // GradientDrawable and fills it with Wheat behind the letters.
                Photo.SetImageBitmap(null);
                ((Android.Graphics.Drawables.GradientDrawable)this.Photo.Background).SetColor(Android.Graphics.Color.Wheat);
                LettersView.Text = FirstLetterTwoWords(name);
            }
        }


        /// <summary>
        /// Returns the upper-cased first letters of the first two words, splitting on space, comma,
        /// period, colon and tab. "maria del mar" gives "MD", ", ben." gives "B", and a null or
        /// blank name gives null.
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
                // Runs of delimiters make empty entries: "maria, del" splits into "maria", "" and
                // "del", so words[1] is empty and only "M" is returned.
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
        /// Decides by extension alone, ignoring case: "IMG.JPEG" is an image, while "clip.mp4" is
        /// shown as a file tile.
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

    /// <summary>
    /// Keeps the row bound to each model, so a property change updates the row of the model that
    /// raised it.
    /// </summary>
    public class NativeAndroidCellMeMessageUserRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Holds the row from the latest GetCellCore call and is overwritten on each call.
        /// </summary>
        NativeAndroidCellMeMessageUser cell;
        /// <summary>
        /// Maps each bound model to its row; the entry is removed when that row is reused for
        /// another model.
        /// </summary>
        readonly Dictionary<NativeCellThird, NativeAndroidCellMeMessageUser> rows = new Dictionary<NativeCellThird, NativeAndroidCellMeMessageUser>();


        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {

            // The ExportRenderer attribute ties this renderer to NativeCellThird, so the item is
            // expected to be one.
            var nativeCell = (NativeCellThird)item;
            // A reused row of this type is rebound instead of being built again.
            cell = (convertView as NativeAndroidCellMeMessageUser);
            if (cell == null)
            {
                cell = new NativeAndroidCellMeMessageUser(context, nativeCell);
            }
            else
            {
                // Detaching first keeps the old model's later changes from writing into a row that
                // now shows another message.
                cell.NativeCell.PropertyChanged -= OnNativeCellPropertyChanged;
                rows.Remove(cell.NativeCell);
                // Removing before adding keeps the button from collecting one extra ClickDeleter
                // per reuse, which would run the command several times per tap.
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
        /// Updates only the views tied to the property that changed, on the row mapped to the
        /// sending model. Models with no row in the map are ignored, and the photo is not refreshed
        /// here.
        /// </summary>
        void OnNativeCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cell = (NativeCellThird)sender;
            if (!rows.TryGetValue(cell, out var row))
                return;

            if (e.PropertyName == NativeCellThird.MessageTextProperty.PropertyName)
                row.MessageTextView.Text = cell.MessageText;

            if (e.PropertyName == NativeCellThird.TimeProperty.PropertyName)
                row.TimeView.Text = "Messenger_SendDate".TryTranslate() + cell.Time;

            // A change to the attachments rebuilds the whole strip.
            if (e.PropertyName == NativeCellThird.AttachmentProperty.PropertyName)
                row.SetAttach(cell.Attachment);
        }
    }
}
