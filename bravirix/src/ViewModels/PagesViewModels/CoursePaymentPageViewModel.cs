/*
 * View model for a payment page where the user picks a billing period, toggles a course
 * subscription and starts a payment for either a course or a single lesson. OnAppearing applies
 * the Design colour and pushes true into _isAppearing, and the constructor wires true values of
 * IsAppearingObservable to ReloadContentCommand, which rebuilds the period list. PaymentCommand
 * requests a redirect link from ICoursesApi and, when one arrives, navigates to the payment web
 * view and hands it the link. SubscriptionCommand flips SubscriptionState before its request and
 * flips it back if the request fails.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Models.RestResponse.FinancialInfo;
using bravirix.Rest;
using bravirix.Rest.Api;
using bravirix.Views.Controls;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    public class CoursePaymentPageViewModel : BasePageViewModel, IPageVisibilityListener
    {
        private readonly ICoursesApi CoursesApi;
        public string CurrentCourseId { get; set; }
        
        [Reactive] public string CourseId { get; set; }
        [Reactive] public string PageId { get; set; }
        [Reactive] public bool IsCoursePayment { get; set; }
        [Reactive] public int Period { get; set; }
        [Reactive] public string Title { get; set; }
        [Reactive] public int Price { get; set; }
        [Reactive] public bool SubscriptionState { get; set; }
        [Reactive] public string Design { get; set; }
        [Reactive] public Option SelectionOption { get; set; }
        [Reactive] public ObservableCollection<Option> OptionsCollection { get; set; }
        [Reactive] public bool Autosubscription { get; set; }
        
        public ReactiveCommand<Unit, Unit> ClosePaymentPopupCommand { get; }
        public ReactiveCommand<Unit, Unit> SubscriptionCommand { get; }
        public ReactiveCommand<Unit, Unit> PaymentCommand { get; }
        public Interaction<string, Unit> SuccessInteraction { get; }

        public CoursePaymentPageViewModel()
        {
            CoursesApi = Locator.Current.GetService<ICoursesApi>();
            
            // Placeholder selection so bindings have a value before the first reload replaces it.
            SelectionOption = new Option()
            {
                OptionName = "CreateCourse_Payment_Weekly".TryTranslate()
            };
            OptionsCollection = new ObservableCollection<Option>();
            
            SuccessInteraction = new Interaction<string, Unit>();
            
            ReloadContentCommand = ReactiveCommand.Create<bool>(ReloadContent);
            ClosePaymentPopupCommand = ReactiveCommand.CreateFromTask(ClosePaymentPopup);
            SubscriptionCommand = ReactiveCommand.CreateFromTask(Subscription);
            PaymentCommand = ReactiveCommand.CreateFromTask(Payment);
            
            // Re-applies the custom colour on every non-empty change of Design, not only when the
            // page appears.
            this.WhenAnyValue(vm => vm.Design)
                .Where(x => !string.IsNullOrEmpty(Design))
                .Subscribe(x =>
                {
                    Design.SetCustomColor();
                });
            
            // Only appearance events (true) reach the reload command, each one passing false as
            // forceUpdate.
            IsAppearingObservable.Where(x => x).Select(_ => false).InvokeCommand(ReloadContentCommand);
            
            SetupErrors();
        }

        private void ReloadContent(bool forceUpdate)
        {
            // Clearing first keeps repeated appearances from stacking duplicate options.
            OptionsCollection.Clear();
            
            OptionsCollection.Add(new Option()
            {
                OptionName = "CreateCourse_Payment_Weekly".TryTranslate(),
                Number = 0
            });
            OptionsCollection.Add(new Option()
            {
                OptionName = "CreateCourse_Payment_Monthly".TryTranslate(),
                Number = 1
            });
            OptionsCollection.Add(new Option()
            {
                OptionName = "CreateCourse_Payment_Once_a_year".TryTranslate(),
                Number = 2
            });
            
            // The Number values 0, 1 and 2 map onto Period, so Period 1 selects the Monthly entry;
            // a Period outside 0–2 leaves SelectionOption null.
            SelectionOption = OptionsCollection.Where(x => x.Number == Period).FirstOrDefault();
        }

        private async Task Subscription()
        {
            // The flag is flipped before the call so the request sends the new state: false
            // becomes true and "1" is sent.
            SubscriptionState = !SubscriptionState;
            var result = await RequestApi<Course>(() => CoursesApi.SubscriptionPayment(CourseId,
                SubscriptionState ? "1" : "0"));
            
            if(result.IsSuccess)
                SubscriptionDisposables.Add(SuccessInteraction.Handle("Profile_SavedSuccessfully".TryTranslate())
                    .Subscribe());
            else SubscriptionState = !SubscriptionState;
        }

        private void SetColor()
        {
            if(!string.IsNullOrEmpty(Design))
                Extensions.SetCustomColor(Design);
        }
        private async Task Payment()
        {
            // A course payment takes priority; PageId is used as a lesson payment only when
            // CourseId is empty, and int.Parse requires each id to be numeric text.
            if(!string.IsNullOrEmpty(CourseId))
            {
                // The selected option's Number is sent as the billing period.
                var response = await RequestApi<RedirectUrl>(() => CoursesApi.PayCourse(int.Parse(CourseId), SelectionOption.Number));
                if (response.IsSuccess)
                {
                    if (!string.IsNullOrEmpty(response.Result.Link) )
                    {
                        // The navigation interaction yields the new page's view model, and the
                        // link is set only if it is a WebViewForPaymentPageViewModel.
                        if ((await Interactions.Navigate.Handle("WebViewForPayment")) is WebViewForPaymentPageViewModel vm)
                            vm.Source = response.Result.Link;
                    }
                }
            }
            else
            {
                if(!string.IsNullOrEmpty(PageId))
                {
                    var response = await RequestApi<RedirectUrl>(() => CoursesApi.PayLesson(int.Parse(PageId)));
                    if (response.IsSuccess)
                    {
                        if (!string.IsNullOrEmpty(response.Result.Link))
                        {
                            if ((await Interactions.Navigate.Handle("WebViewForPayment")) is WebViewForPaymentPageViewModel vm)
                            {
                                vm.Source = response.Result.Link;
                                // The lesson path also passes the page id, which the course path
                                // does not set.
                                vm.LessonId = PageId;
                            }
                        }
                    }
                }
            }
        }
        
        private async Task ClosePaymentPopup()
        {
            // Navigating to ".." leaves this page.
            await Interactions.Navigate.Handle("..");
        }

        public override void OnAppearing()
        {
            // The colour is applied before the appearance signal that triggers the reload.
            SetColor();
            
            _isAppearing.OnNext(true);
        }

        public override void OnDisappearing()
        {
            _isAppearing.OnNext(false);
        }
    }
}
