/*
 * Exposes a settable IsValid flag for holding validation state.
 */
namespace JalteTo.Mobile.Core.Validations
{
    public interface IValidity
    {
        bool IsValid { get; set; }
    }
}
