/*
 * Lists the widget kinds plus lesson header, lesson footer and UnknownWidget entries. Members take
 * implicit values 0 through 13 in declared order, so reordering them changes their numbers.
 */
using System.Reactive;
using ReactiveUI.Fody.Helpers;
using bravirix.ViewModels.ItemsViewModels.Courses;

namespace bravirix.ViewModels.ItemsViewModels.Courses
{
    public enum TypeOfWidget
    {
        LessonHeader,
        WidgetHeader,
        WidgetText,
        WidgetQoute,
        WidgetImage,
        WidgetVideo,
        WidgetAudio,
        WidgetTable,
        WidgetRadiobox,
        WidgetCheckbox,
        WidgetOpen,
        WidgetFile,
        LessonFooter,
        UnknownWidget
    }
}
