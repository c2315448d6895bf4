// Part of the app's own control library (UILibrary): a required value.
namespace Ascetic.Validations
{
    /// <summary>
    /// Passes when the value is set and, for text, is not blank.
    /// </summary>
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public bool Check(T value)
        {
            return value is string text ? !string.IsNullOrWhiteSpace(text) : value != null;
        }
    }
}
