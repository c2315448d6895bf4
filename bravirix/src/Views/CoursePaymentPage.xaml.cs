/*
 * Page bound to CoursePaymentPageViewModel: Shell supplies course_id and page_id, which are
 * unescaped and passed to the view model. While the page is active, it answers the view model's
 * SuccessInteraction by passing the message on to the shared Interactions.Messages handler.
 */
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using bravirix.Common.Helpers;
using bravirix.ViewModels.PagesViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace bravirix.Views
{
    [QueryProperty(nameof(CourseId), "course_id")]
    [QueryProperty(nameof(PageId), "page_id")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CoursePaymentPage : BaseContentPage<CoursePaymentPageViewModel>
    {
        /// <summary>
        /// The payment of a course or a lesson on a tablet; a saved auto-renewal shows as a toast.
        /// </summary>
        public CoursePaymentPage()
        {
            InitializeComponent();

            // The handler is registered on activation and disposed through d on deactivation, so a
            // page that is no longer shown does not keep answering the view model.
            this.WhenActivated(d =>
            {
                ViewModel.SuccessInteraction.RegisterHandler(async interaction =>
                {
                    await Interactions.Messages.Handle(interaction.Input);
                    // Setting the output marks the interaction as handled; without it, ReactiveUI
                    // would look for another handler and fail if none sets one.
                    interaction.SetOutput(Unit.Default);
                }).DisposeWith(d);
            });
        }

        public string CourseId
        {
            // A missing value becomes an empty string because UnescapeDataString rejects null; for
            // example, "a%20b" reaches the view model as "a b".
            set => ViewModel.CourseId = Uri.UnescapeDataString(value ?? string.Empty);
        }

        public string PageId
        {
            set => ViewModel.PageId = Uri.UnescapeDataString(value ?? string.Empty);
        }
    }
}
