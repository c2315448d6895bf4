namespace bravirix.Models.RestResponse
{
    /// <summary>
    /// One row of a course's payment history; Date in Unix seconds.
    /// </summary>
    public class Payment
    {
        public string Name { get; set; }

        public int TypeOfPayment { get; set; }

        public int Price { get; set; }

        public long Date { get; set; }
    }
}
