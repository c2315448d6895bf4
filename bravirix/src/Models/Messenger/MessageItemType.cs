namespace bravirix.Models.Messenger
{
    /// <summary>
    /// Teacher and student message kinds are separate values, so each role needs its own case.
    /// </summary>
    public enum MessageItemType
    {
        Header,
        MyMessages, //только для учителя
        InterlocutorMessages, //только для учителя
        MyMessagesStudent, //для ученика
        InterlocutorMessagesStudent, //для ученика
    }
}
