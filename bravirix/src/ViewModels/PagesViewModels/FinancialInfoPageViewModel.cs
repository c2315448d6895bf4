/*
 * Shows a course's payment list, balance and payout card, and sends payout and top-up requests for
 * the entered sum. Loading runs through ReloadContentCommand each time the page appears once
 * CourseId has a value, and fills the balance, card and payments. Payout reloads after success,
 * while TopUp hands the server's payment link to the payment web page. Card edits are watched
 * separately: savedCard holds what the server last accepted, so Load writing CardNumber does not
 * send the same card back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using bravirix.Models.RestResponse.FinancialInfo;
using bravirix.Rest.Api;
using bravirix.ViewModels.ItemsViewModels.FinancialInfo;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Splat;

namespace bravirix.ViewModels.PagesViewModels
{
    /// <summary>
    /// A course's finances: the payment history, the balance, the payout card, payout and top-up.
    /// </summary>
    public class FinancialInfoPageViewModel : BasePageViewModel
    {
        private readonly ICoursesApi coursesApi;

        /// <summary>
        /// The payout card as last confirmed by the server; empty when the course has none.
        /// </summary>
        private string savedCard;

        [Reactive] public string CourseId { get; set; }

        [Reactive] public bool IsPush { get; set; }

        /// <summary>
        /// Also copied to App.CourseBalance by each load.
        /// </summary>
        [Reactive] public int Balance { get; set; }

        [Reactive] public string CardNumber { get; set; }

        /// <summary>
        /// Free text; it is read only through TryGetSum.
        /// </summary>
        [Reactive] public string Sum { get; set; }

        /// <summary>
        /// True after a load that returned no payments.
        /// </summary>
        [Reactive] public bool IsEmptyView { get; set; }

        public ObservableCollection<PaymentItemViewModel> PaymentsCollection { get; } = new ObservableCollection<PaymentItemViewModel>();

        public ReactiveCommand<Unit, Unit> PayoutCommand { get; }

        public ReactiveCommand<Unit, Unit> TopUpCommand { get; }

        public FinancialInfoPageViewModel()
        {
            coursesApi = Locator.Current.GetService<ICoursesApi>();

            // The bool argument is ignored; every execution reloads.
            ReloadContentCommand = ReactiveCommand.CreateFromTask<bool>(_ => Load());
            PayoutCommand = ReactiveCommand.CreateFromTask(Payout);
            TopUpCommand = ReactiveCommand.CreateFromTask(TopUp);

            // Loads each time the page shows (back from the payment page too), once the course is known.
            IsAppearingObservable
                .Where(appearing => appearing)
                .Select(_ => this.WhenAnyValue(vm => vm.CourseId).Where(id => !string.IsNullOrEmpty(id)).Take(1))
                .Switch()
                .Select(_ => true)
                .InvokeCommand(this, vm => vm.ReloadContentCommand)
                .DisposeWith(SubscriptionDisposables);

            // A full card number entered by the user becomes the course's payout card.
            this.WhenAnyValue(vm => vm.CardNumber)
                .Where(card => card != null && card.Length == 16 && card != savedCard)
                .Select(card => Observable.FromAsync(() => ChangeCard(card)))
                .Concat()
                .Subscribe()
                .DisposeWith(SubscriptionDisposables);

            SetupErrors();
        }

        private async Task Load()
        {
            // int.Parse throws FormatException for a non-numeric CourseId. The appearing pipeline
            // only runs this once the id is non-empty.
            var response = await RequestApi<CourseFinances>(() => coursesApi.Payments(int.Parse(CourseId)));
            if (!response.IsSuccess)
            {
                return;
            }

            Balance = response.Result.Balance;
            App.CourseBalance = Balance;
            // savedCard is set before CardNumber, so the card watcher sees a match and sends
            // nothing.
            savedCard = response.Result.Card ?? string.Empty;
            CardNumber = savedCard;
            PaymentsCollection.Clear();
            // Null payments are handled the same as an empty list.
            foreach (var payment in response.Result.Payments ?? new List<Payment>())
            {
                PaymentsCollection.Add(new PaymentItemViewModel(payment));
            }
            IsEmptyView = PaymentsCollection.Count == 0;
        }

        private async Task ChangeCard(string card)
        {
            // savedCard changes only on success, so after a failure the old card stays the one
            // compared against.
            var response = await RequestApi<Course>(() => coursesApi.ChangeCardNumber(CourseId, card));
            if (response.IsSuccess)
            {
                savedCard = card;
            }
        }

        private bool TryGetSum(out double sum)
        {
            // A comma is made a dot, then the text is parsed with the invariant culture. "12,5"
            // gives 12.5, while "1,000.5" becomes "1.000.5" and fails. Empty text, zero and
            // negative sums give false.
            return double.TryParse((Sum ?? string.Empty).Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out sum) && sum > 0;
        }

        private async Task Payout()
        {
            if (!TryGetSum(out var sum))
            {
                return;
            }

            var response = await RequestApi<Course>(() => coursesApi.Payout(int.Parse(CourseId), sum));
            if (response.IsSuccess)
            {
                // The sum is cleared only after a successful payout, so a failed one can be
                // retried as typed.
                Sum = string.Empty;
                await Load();
            }
        }

        private async Task TopUp()
        {
            if (!TryGetSum(out var sum))
            {
                return;
            }

            var response = await RequestApi<RedirectUrl>(() => coursesApi.TopUpBalance(int.Parse(CourseId), sum));
            // Nothing happens when the server gives no link.
            if (response.IsSuccess && !string.IsNullOrEmpty(response.Result.Link))
            {
                Sum = string.Empty;
                // Source is set only when navigation returns the payment page's view model.
                if (await Interactions.Navigate.Handle(Routes.WEBPAYMENT) is WebViewForPaymentPageViewModel vm)
                {
                    vm.Source = response.Result.Link;
                }
            }
        }
    }
}
