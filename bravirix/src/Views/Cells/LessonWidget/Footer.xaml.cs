/*
 * Code-behind for a compiled XAML view that only loads its markup.
 */
using Xamarin.Forms.Xaml;

namespace bravirix.Views.Cells.LessonWidget
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Footer
    {
        public Footer()
        {
            // Builds the elements declared in the paired XAML file.
            InitializeComponent();
        }
    }
}
