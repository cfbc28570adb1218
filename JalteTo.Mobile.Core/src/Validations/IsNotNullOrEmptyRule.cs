namespace JalteTo.Mobile.Core.Validations
{
    /// <summary>
    /// Fails for null, and for a string that is empty or only whitespace.
    /// </summary>
    public class IsNotNullOrEmptyRule<T> : IValidationRule<T>
    {
        public string ValidationMessage { get; set; }

        public bool Check(T value)
        {
            if (value == null)
                return false;

            return !string.IsNullOrWhiteSpace(value as string ?? value.ToString());
        }
    }
}
