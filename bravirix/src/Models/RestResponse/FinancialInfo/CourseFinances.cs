using System.Collections.Generic;

namespace bravirix.Models.RestResponse.FinancialInfo
{
    /// <summary>
    /// A course's finances: the balance, the payout card and the payment history.
    /// </summary>
    public class CourseFinances
    {
        public int Balance { get; set; }

        public string Card { get; set; }

        public List<Payment> Payments { get; set; }
    }
}
