/*
 * Turns one Payment record into display values for a finance list. The values are its name and
 * price, a type label chosen from the numeric payment type, a date-and-time text with a date-only
 * value for filtering, and a flag for negative prices. Everything is computed once in the
 * constructor. A null record is replaced with an empty Payment, so the properties then take that
 * object's defaults.
 */
using bravirix.Common.Helpers;
using bravirix.Models.RestResponse;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;

namespace bravirix.ViewModels.ItemsViewModels.FinancialInfo
{
    public class PaymentItemViewModel : ReactiveObject
    {
        /// <summary>
        /// Never null after the constructor.
        /// </summary>
        private Payment _model;

        public PaymentItemViewModel(Payment model)
        {
            if (model == null)
            {
                _model = new Payment();
            }
            else
            {
                _model = model;
            }
            Name = _model.Name;

            // Each listed FinanceModel value maps to a key passed to TryTranslate; any other
            // number leaves TypeName null.
            switch (_model.TypeOfPayment)
            {
                case (int)Common.Enums.FinanceModel.BuyCourse:
                    TypeName = "Finance_Buying_the_course".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.BuyLesson:
                    TypeName = "Finance_Buying_a_lesson".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.AddSum:
                    TypeName = "Finance_Top_up_of_the_course_balance".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.CostDebiting:
                    TypeName = "Finance_Debiting_of_funds_from_the_course_for_a_new_a_user".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.SubtractSum:
                    TypeName = "Finance_Withdrawal_of_funds_from_the_course".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.SubtractSumRequest:
                    TypeName = "Finance_Request_to_withdraw_funds_from_the_course".TryTranslate();
                    break;
                case (int)Common.Enums.FinanceModel.SubtractSumRequestCanceled:
                    TypeName = "Finance_Request_rejected".TryTranslate();
                    break;
            }
            Price = _model.Price;

            // Date is a Unix timestamp. A zero or negative value leaves Date null and
            // DateForFilter at DateTime's default.
            if (_model.Date > 0)
            {
                // Local time as day.month.year, then the Finance_At text, then 24-hour
                // hours:minutes.
                Date = $"{_model.Date.UnixTimestampToDateTime().ToLocalTime().ToString("dd.MM.yyyy")} {"Finance_At".TryTranslate()} {_model.Date.UnixTimestampToDateTime().ToLocalTime().ToString("HH:mm")}";
                // Local calendar day with the time set to midnight, so payments from the same
                // local day compare equal when filtering.
                DateForFilter = _model.Date.UnixTimestampToDateTime().ToLocalTime().Date;
            }
            // Only prices below zero count; zero is not negative.
            Negative = _model.Price < 0;
        }

        [Reactive] public string Name { get; set; }

        [Reactive] public string TypeName { get; set; }

        [Reactive] public int Price { get; set; }

        [Reactive] public string Date { get; set; }

        [Reactive] public DateTime DateForFilter { get; set; }

        [Reactive] public bool Negative { get; set; }
    }
}
