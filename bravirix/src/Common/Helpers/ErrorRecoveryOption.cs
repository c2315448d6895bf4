/*
 * Answer from an Errors handler: Retry when the user agreed to repeat, otherwise Abort.
 */
namespace bravirix.Common.Helpers
{
    public enum ErrorRecoveryOption
    {
        Retry,
        Abort
    }
}
