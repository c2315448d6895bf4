/*
 * Code-behind for a Xamarin.Forms content view whose content comes from its paired XAML.
 */
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace bravirix.Views.Cells.LessonWidget.UserView {
    
    
    public partial class FooterLessonUser : global::Xamarin.Forms.ContentView {
        
        public FooterLessonUser() {
            // Loads the XAML-defined children; skipping it leaves the view empty.
            this.InitializeComponent();
        }
    }
}
