/*
 * Two possible alert outcomes: Ok or Cancel.
 */
namespace bravirix.Common.Helpers
{
    public enum AlertActionOptions
    {
        Ok,
        Cancel
    }
}
