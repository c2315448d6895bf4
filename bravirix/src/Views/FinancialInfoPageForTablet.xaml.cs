/*
 * Takes the course_id and ispush values from Shell navigation queries and passes them, decoded, to
 * the page's view model.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using bravirix.ViewModels.PagesViewModels;

namespace bravirix.Views
{
    [QueryProperty("CourseId", "course_id")]
    [QueryProperty("IsPush", "ispush")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FinancialInfoPageForTablet 
    {
        public FinancialInfoPageForTablet() => InitializeComponent();       

        public string CourseId
        {
            // A missing value becomes an empty string rather than null.
            set => ViewModel.CourseId = System.Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string IsPush
        {
            // Only the exact string "1" gives true; "true", null or any other value gives false.
            set => ViewModel.IsPush = value == "1";
        }
    }
}
