// Part of the app's own control library (UILibrary): one check that a ValidatableObject runs.
namespace Ascetic.Validations
{
    /// <summary>
    /// A single check of a value; ValidatableObject is valid when all its rules pass.
    /// </summary>
    public interface IValidationRule<T>
    {
        bool Check(T value);
    }
}
