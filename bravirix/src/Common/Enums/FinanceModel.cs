namespace bravirix.Common.Enums
{
    /// <summary>
    /// The kind of a row of a course's payment history.
    /// </summary>
    public enum FinanceModel
    {
        BuyCourse = 0,
        BuyLesson = 1,
        AddSum = 2,
        CostDebiting = 3,
        SubtractSum = 4,
        SubtractSumRequest = 5,
        SubtractSumRequestCanceled = 6
    }
}
