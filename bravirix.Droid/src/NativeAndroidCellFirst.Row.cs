/*
 * Builds the Android row for a message from the other party and keeps that row in step with its
 * cell. The renderer registered for NativeCellFirst reuses a recycled NativeAndroidCell or
 * inflates a new one. It records in rows which cell each row shows, subscribes to that cell's
 * PropertyChanged and binds the row through UpdateCell. A later change of one of the listed
 * properties looks the row up and rebinds it; a cell without a row is ignored.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using bravirix.Droid.Renderers;
using bravirix.Models.Messenger;
using bravirix.Views.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;

[assembly: ExportRenderer(typeof(NativeCellFirst), typeof(NativeAndroidCellRenderer))]

namespace bravirix.Droid.Renderers
{
    public partial class NativeAndroidCell
    {
        /// <summary>
        /// Inflates the row of a message from the other party and finds its views.
        /// </summary>
        public NativeAndroidCell(Context context, NativeCellFirst cell) : base(context)
        {
            activity = context;
            NativeCell = cell;
            // The density is truncated to a whole number, so a density of 2.75 is stored as 2.
            density = (int)Resources.DisplayMetrics.Density;
            Attaches = new List<Attach>();
            Regular = Typeface.Create("sans-serif", TypefaceStyle.Normal);
            Medium = Typeface.Create("sans-serif-medium", TypefaceStyle.Normal);

            // The context must be an Activity, because its LayoutInflater is used; the inflated
            // view is then added to this row by AddView at the end.
            var view = (activity as Android.App.Activity).LayoutInflater.Inflate(Resource.Layout.native_cell_first, null);
            MainLayout = view.FindViewById<LinearLayout>(Resource.Id.main_layout);
            MessageTextView = view.FindViewById<TextView>(Resource.Id.message_text);
            TimeView = view.FindViewById<TextView>(Resource.Id.time);
            LettersView = view.FindViewById<TextView>(Resource.Id.letters);
            Photo = view.FindViewById<ImageView>(Resource.Id.photo);
            Attachment = view.FindViewById<LinearLayout>(Resource.Id.attachment);
            MessageTextView.Typeface = Regular;
            TimeView.Typeface = Regular;
            LettersView.Typeface = Medium;
            AddView(view);
        }
    }

    /// <summary>
    /// Makes and rebinds the rows of messages from the other party; a property change updates the
    /// row bound to the cell that changed.
    /// </summary>
    public class NativeAndroidCellRenderer : ViewCellRenderer
    {
        /// <summary>
        /// Maps each cell to the row that currently shows it. GetCellCore first removes a recycled
        /// row's old entries, so a row is listed under the cell it now shows.
        /// </summary>
        readonly Dictionary<NativeCellFirst, NativeAndroidCell> rows = new Dictionary<NativeCellFirst, NativeAndroidCell>();

        protected override AView GetCellCore(Cell item, AView convertView, ViewGroup parent, Context context)
        {
            var nativeCell = (NativeCellFirst)item;
            // A recycled view that is not a NativeAndroidCell, or no view at all, makes the cast
            // give null and a new row is built.
            var cell = convertView as NativeAndroidCell;
            if (cell == null)
            {
                cell = new NativeAndroidCell(context, nativeCell);
            }
            else
            {
                // The recycled row stops following the cell it showed before.
                foreach (var old in rows.Where(r => r.Value == cell).Select(r => r.Key).ToList())
                {
                    // The handler is removed together with the entry, so a cell that has left the
                    // screen no longer rebinds a row now showing another message.
                    old.PropertyChanged -= OnNativeCellPropertyChanged;
                    rows.Remove(old);
                }
            }

            rows[nativeCell] = cell;
            nativeCell.PropertyChanged += OnNativeCellPropertyChanged;
            // Subscription comes before the first bind, so a change raised from here on reaches
            // this row.
            cell.UpdateCell(nativeCell);
            return cell;
        }

        void OnNativeCellPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var cell = (NativeCellFirst)sender;
            if (!rows.TryGetValue(cell, out var row))
            {
                return;
            }

            // Only these properties rebind the row. A FullCell change counts only when the new
            // value is not null.
            if (e.PropertyName == NativeCellFirst.MessageTextProperty.PropertyName
                || e.PropertyName == NativeCellFirst.TimeProperty.PropertyName
                || e.PropertyName == NativeCellFirst.AttachmentProperty.PropertyName
                || e.PropertyName == NativeCellFirst.PhotoProperty.PropertyName
                || (e.PropertyName == NativeCellFirst.FullCellProperty.PropertyName && cell.FullCell != null))
            {
                row.UpdateCell(cell);
            }
        }
    }
}
