namespace bravirix.Models.RestResponse.FinancialInfo
{
    /// <summary>
    /// The payment page a pay call leads to.
    /// </summary>
    public class RedirectUrl
    {
        public string Link { get; set; }
    }
}
