namespace bravirix.Common.Enums
{
    /// <summary>
    /// Whether a course is confirmed (admitted to the catalog).
    /// </summary>
    public enum AdmissionModel
    {
        NotAllowed = 0,
        Allowed = 1
    }
}
