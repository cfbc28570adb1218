/*
 * Checks a T value; ValidationMessage holds the rule's settable message text.
 */
namespace JalteTo.Mobile.Core.Validations
{
    public interface IValidationRule<T>
    {
        string ValidationMessage { get; set; }

        bool Check(T value);
    }
}
