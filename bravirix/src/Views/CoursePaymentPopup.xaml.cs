using System.Reactive;
using System.Reactive.Linq;
using bravirix.Common.Helpers;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursePaymentPopup : BasePopupPage<ViewModels.CoursePaymentPopupViewModel>
    {
        /// <summary>
        /// The payment of a course or a lesson on a phone; a saved auto-renewal shows as a toast.
        /// </summary>
        public CoursePaymentPopup()
        {
            InitializeComponent();

            ViewModel.SuccessInteraction.RegisterHandler(async interaction =>
            {
                await Interactions.Messages.Handle(interaction.Input);
                interaction.SetOutput(Unit.Default);
            });
        }
    }
}
