/*
 * Xamarin.Forms content view whose visual layout is defined entirely by its paired XAML markup.
 */
namespace bravirix.Views.Cells.LessonWidget.UserView
{
    using global::Xamarin.Forms;
    using global::Xamarin.Forms.Xaml;
    
    
    public partial class HeaderLessonUser : global::Xamarin.Forms.ContentView
    {
        
        public HeaderLessonUser()
        {
            // Builds the XAML-declared child elements; without this call the view shows no
            // content.
            this.InitializeComponent();
        }
    }
}
