using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;


namespace bravirix.ViewModels
{
    /// <summary>
    /// Popup that lets the user pay for a course, with a period multiple chosen from a list, or for
    /// a single lesson, and toggle a course subscription; payment ends by closing the popup and
    /// opening a web page at the link the server returns.
    /// </summary>
    public class CoursePaymentPopupViewModel : BasePopupViewModel, IPageVisibilityListener
    {
        private readonly Rest.Api.ICoursesApi CoursesApi;

        [Reactive]
        public string CourseId { get; set; }

        [Reactive]
        public string PageId { get; set; }

        [Reactive]
        public string Title { get; set; }

        [Reactive]
        public int Price { get; set; }

        /// <summary>
        /// Base price for one period, copied from Price in OnAppearing so that Price can be
        /// recomputed from it for each option and put back in OnDisappearing.
        /// </summary>
        [Reactive]
        public int price { get; set; }

        [Reactive]
        public int Period { get; set; }

        [Reactive]
        public bool SubscriptionState { get; set; }

        [Reactive]
        public string Design { get; set; }

        [Reactive]
        public bool IsCoursePayment { get; set; }

        [Reactive]
        public bool IsLessonPayment { get; set; }

        [Reactive]
        public Views.Controls.Option SelectionOption { get; set; }

        [Reactive]
        public ObservableCollection<Views.Controls.Option> OptionsCollection { get; set; }

        [Reactive]
        public bool Autosubscription { get; set; }


        public ReactiveCommand<Unit, Unit> ClosePaymentPopupCommand { get; }

        public ReactiveCommand<Unit, Unit> SubscriptionCommand { get; }

        public ReactiveCommand<Unit, Unit> PaymentCommand { get; }
        public Interaction<string, Unit> SuccessInteraction { get; }

        public CoursePaymentPopupViewModel()
        {
            CoursesApi = Locator.Current.GetService<Rest.Api.ICoursesApi>();


            OptionsCollection = new ObservableCollection<Views.Controls.Option>();

            SuccessInteraction = new Interaction<string, Unit>();

            ClosePaymentPopupCommand = ReactiveCommand.CreateFromTask(ClosePaymentPopup);

            SubscriptionCommand = ReactiveCommand.CreateFromTask(Subscription);

            PaymentCommand = ReactiveCommand.CreateFromTask(Payment);

            // Recomputes Price from the base price each time an option is picked. For example,
            // with a base of 10 and the option whose Number is 6, Price becomes 60; null
            // selections are skipped.
            this.WhenAnyValue(vm => vm.SelectionOption).Where(x => x != null).Subscribe(x =>
            {
                Price = price * x.Number;
            });

            // Applies the colour scheme whenever Design is set to a non-empty value.
            this.WhenAnyValue(vm => vm.Design).Where(x => !string.IsNullOrEmpty(Design)).Subscribe(x =>
            {
                Common.Helpers.Extensions.SetCustomColor(Design);
            });

            SetupErrors();
        }

        /// <summary>
        /// Flips SubscriptionState before the request, so the UI changes at once, and sends "1" for
        /// on or "0" for off.
        /// </summary>
        private async Task Subscription()
        {
            SubscriptionState = !SubscriptionState;

            var response = await RequestApi<Models.RestResponse.Course>(() => CoursesApi.SubscriptionPayment(CourseId, (SubscriptionState) ? "1" : "0"));

            if (response.IsSuccess)
            {
                // On success a confirmation is shown through SuccessInteraction, and the
                // subscription is kept in SubscriptionDisposables.
                SubscriptionDisposables.Add(SuccessInteraction.Handle("Profile_SavedSuccessfully".TryTranslate()).Subscribe());
                return;
            }

            // The request failed, so the earlier toggle is undone and the state again matches the
            // server.
            SubscriptionState = !SubscriptionState;
        }

        private void SetColor()
        {
            if (!string.IsNullOrEmpty(Design))
                Common.Helpers.Extensions.SetCustomColor(Design);
        }


        #region MÉTODOS PRIVADOS

        /// <summary>
        /// CourseId takes precedence: PageId is used only when CourseId is null or empty, and
        /// neither branch runs if both are. Both ids go through int.Parse, which throws on a
        /// non-numeric id.
        /// </summary>
        private async Task Payment()
        {
            if (!string.IsNullOrEmpty(CourseId))
            {
                // The course payment sends the selected option's Number, the period multiple shown
                // in the list.
                var result = await RequestApi<Models.RestResponse.FinancialInfo.RedirectUrl>(() => CoursesApi.PayCourse(int.Parse(CourseId), SelectionOption.Number));

                if (result.IsSuccess && !string.IsNullOrEmpty(result.Result.Link))
                {
                    // The popup is closed before navigating, and navigation only happens when the
                    // server returned a non-empty link.
                    await CloseCommand.Execute(true).GetAwaiter();
                    if (await Interactions.Navigate.Handle("WebViewForPayment").GetAwaiter() is PagesViewModels.WebViewForPaymentPageViewModel viewModel)
                    {
                        viewModel.Source = result.Result.Link;
                    }
                }
            }
            else if (!string.IsNullOrEmpty(PageId))
            {
                var result = await RequestApi<Models.RestResponse.FinancialInfo.RedirectUrl>(() => CoursesApi.PayLesson(int.Parse(PageId)));

                if (result.IsSuccess && !string.IsNullOrEmpty(result.Result.Link))
                {
                    await CloseCommand.Execute(true).GetAwaiter();
                    if (await Interactions.Navigate.Handle("WebViewForPayment").GetAwaiter() is PagesViewModels.WebViewForPaymentPageViewModel viewModel)
                    {
                        viewModel.Source = result.Result.Link;
                        // A lesson payment also passes the page id on to the payment page as
                        // LessonId.
                        viewModel.LessonId = PageId;
                    }
                }
            }
        }

        private async Task ClosePaymentPopup()
        {
            CloseCommand.Execute(false).Subscribe();
        }

        #endregion

        public void OnAppearing()
        {
            // The course colours are set first; SetColor at the end then reapplies Design over
            // them when one is set.
            App.SetColorCourse();


            // Saves the incoming Price as the per-period base before the options start changing
            // it.
            price = Price;

            OptionsCollection.Clear();
            // Offers 1, 2, 3 and 6 periods; with a Period of 30, the labels read 30, 60, 90 and
            // 180.
            OptionsCollection.Add(new Views.Controls.Option()
            {
                OptionName = Period.ToString(),
                Number = 1
            });
            OptionsCollection.Add(new Views.Controls.Option()
            {
                OptionName = $"{Period * 2}",
                Number = 2
            });
            OptionsCollection.Add(new Views.Controls.Option()
            {
                OptionName = $"{Period * 3}",
                Number = 3
            });
            OptionsCollection.Add(new Views.Controls.Option()
            {
                OptionName = $"{Period * 6}",
                Number = 6
            });
            // The new default selection of one period fires the selection handler, so Price is
            // reset to the base price.
            SelectionOption = new Views.Controls.Option()
            {
                OptionName = Period.ToString(),
                Number = 1
            };

            SetColor();
        }

        public void OnDisappearing()
        {
            // Restores the base price so the next OnAppearing does not save an already multiplied
            // value as its base.
            Price = price;
        }
    }

}
