/*
 * OnSelectTemplate maps each widget item's WidgetType to one template, and every template is
 * wrapped by Draggable. Draggable adds drag and drop gestures whose commands come from the
 * enclosing EditLessonPage's binding context. The templates are created once per selector and
 * returned for every item of that kind, while the factory inside each runs once per cell, so every
 * cell gets its own recognizers.
 */
using System;
using bravirix.ViewModels.ItemsViewModels.Courses;
using bravirix.Views.Cells.LessonWidget;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The admin cell of each widget kind on EditLessonPage; the header and footer are the list's
    /// own templates (HeaderAdmin, Footer).
    /// </summary>
    public class EditLessonWidgetTemplateSelector : DataTemplateSelector
    {
        private readonly DataTemplate text = Draggable(() => new TextWidget());
        private readonly DataTemplate quote = Draggable(() => new TextWidgetQuote());
        private readonly DataTemplate image = Draggable(() => new ImageWidget());
        private readonly DataTemplate video = Draggable(() => new VideoWidget());
        private readonly DataTemplate audio = Draggable(() => new AudioWidget());
        private readonly DataTemplate radio = Draggable(() => new RadioBoxWidget());
        private readonly DataTemplate check = Draggable(() => new CheckBoxWidget());
        private readonly DataTemplate open = Draggable(() => new OpenWidget());
        private readonly DataTemplate file = Draggable(() => new FileWidget());
        private readonly DataTemplate unknown = Draggable(() => new UnknownWidget());
        /// <summary>
        /// The table factory also binds the cell's TableSource to the item's TableArray before
        /// Draggable adds the gestures.
        /// </summary>
        private readonly DataTemplate table = Draggable(() =>
        {
            var cell = new TableWidgetAdmin();
            cell.SetBinding(TableWidgetAdmin.TableSourceProperty, nameof(WidgetItemViewModel.TableArray));
            return cell;
        });

        /// <summary>
        /// The cell is dragged by its move handle (which lets the touch through to the cell) and
        /// takes the drop of another: the page's ItemDraggedCommand and ItemDroppedCommand with
        /// the cell's widget.
        /// </summary>
        private static DataTemplate Draggable(Func<View> create)
        {
            return new DataTemplate(() =>
            {
                var cell = create();
                // The commands are resolved by walking up the visual tree to an EditLessonPage, so
                // they take effect only once the cell sits under that page; elsewhere they have no
                // source.
                var page = new RelativeBindingSource(RelativeBindingSourceMode.FindAncestor, typeof(EditLessonPage));
                var drag = new DragGestureRecognizer();
                drag.SetBinding(DragGestureRecognizer.DragStartingCommandProperty, new Binding("BindingContext.ItemDraggedCommand", source: page));
                // The "." path passes the cell's binding context, the widget item, as the
                // parameter of both the drag and the drop command.
                drag.SetBinding(DragGestureRecognizer.DragStartingCommandParameterProperty, ".");
                var drop = new DropGestureRecognizer();
                drop.SetBinding(DropGestureRecognizer.DropCommandProperty, new Binding("BindingContext.ItemDroppedCommand", source: page));
                drop.SetBinding(DropGestureRecognizer.DropCommandParameterProperty, ".");
                cell.GestureRecognizers.Add(drag);
                cell.GestureRecognizers.Add(drop);
                return cell;
            });
        }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null or non-widget item yields a null WidgetType, matches no case and gets
            // unknown; so do kinds without a case here, for example LessonHeader.
            switch ((item as WidgetItemViewModel)?.WidgetType)
            {
                case TypeOfWidget.WidgetHeader:
                // Header widgets fall through to the text template and are shown as text cells on
                // this page.
                case TypeOfWidget.WidgetText: return text;
                case TypeOfWidget.WidgetQoute: return quote;
                case TypeOfWidget.WidgetImage: return image;
                case TypeOfWidget.WidgetVideo: return video;
                case TypeOfWidget.WidgetAudio: return audio;
                case TypeOfWidget.WidgetTable: return table;
                case TypeOfWidget.WidgetRadiobox: return radio;
                case TypeOfWidget.WidgetCheckbox: return check;
                case TypeOfWidget.WidgetOpen: return open;
                case TypeOfWidget.WidgetFile: return file;
                default: return unknown;
            }
        }
    }
}
