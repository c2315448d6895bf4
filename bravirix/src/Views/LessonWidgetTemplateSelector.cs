/*
 * OnSelectTemplate picks a cell for each lesson item by its WidgetType, from templates created
 * once with the selector. Unlike the edit selector, lesson header and footer items have cells here
 * and widget headers get their own cell apart from text. Anything else shows as an empty
 * ContentView.
 */
using bravirix.ViewModels.ItemsViewModels.Courses;
using bravirix.Views.Cells.LessonWidget.UserView;
using Xamarin.Forms;

namespace bravirix.Views
{
    /// <summary>
    /// The user cell of each widget kind on LessonPage.
    /// </summary>
    public class LessonWidgetTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// A type-based template creates a new instance of that cell type for every realised item,
        /// so each type needs a public parameterless constructor.
        /// </summary>
        private readonly DataTemplate header = new DataTemplate(typeof(HeaderLessonUser));
        private readonly DataTemplate textHeader = new DataTemplate(typeof(HeaderTextWidgetUser));
        private readonly DataTemplate text = new DataTemplate(typeof(TextWidgetUser));
        private readonly DataTemplate quote = new DataTemplate(typeof(QuoteWidgetUser));
        private readonly DataTemplate image = new DataTemplate(typeof(ImageWidgetUser));
        private readonly DataTemplate video = new DataTemplate(typeof(VideoWidgetUser));
        private readonly DataTemplate audio = new DataTemplate(typeof(SoundCloudWidgetUser));
        private readonly DataTemplate radio = new DataTemplate(typeof(RadioWidgetUser));
        private readonly DataTemplate check = new DataTemplate(typeof(CheckWidgetUser));
        private readonly DataTemplate open = new DataTemplate(typeof(OpenWidgetUser));
        private readonly DataTemplate file = new DataTemplate(typeof(FileWidgetUser));
        private readonly DataTemplate footer = new DataTemplate(typeof(FooterLessonUser));
        /// <summary>
        /// An unrecognised kind gets an empty view, so it shows nothing.
        /// </summary>
        private readonly DataTemplate unknown = new DataTemplate(() => new ContentView());
        /// <summary>
        /// A factory builds the table cell so its TableSource can be bound to the item's TableArray
        /// as each cell is created.
        /// </summary>
        private readonly DataTemplate table = new DataTemplate(() =>
        {
            var cell = new TableWidgetUser();
            cell.SetBinding(TableWidgetUser.TableSourceProperty, nameof(WidgetItemViewModel.TableArray));
            return cell;
        });

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // A null or non-widget item yields a null WidgetType and falls to default.
            switch ((item as WidgetItemViewModel)?.WidgetType)
            {
                case TypeOfWidget.LessonHeader: return header;
                case TypeOfWidget.WidgetHeader: return textHeader;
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
                case TypeOfWidget.LessonFooter: return footer;
                default: return unknown;
            }
        }
    }
}
