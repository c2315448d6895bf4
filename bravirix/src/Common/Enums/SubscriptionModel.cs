namespace bravirix.Common.Enums
{
    /// <summary>
    /// The state of a course's auto-renewal: charged each period, or switched off.
    /// </summary>
    public enum SubscriptionModel
    {
        Charged = 0,
        Discharged = 1
    }
}
