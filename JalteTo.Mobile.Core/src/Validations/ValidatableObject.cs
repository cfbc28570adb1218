using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace JalteTo.Mobile.Core.Validations
{
    /// <summary>
    /// A value with the rules it must pass. Validate() runs them all and keeps the messages of
    /// the failing ones in Errors.
    /// </summary>
    public class ValidatableObject<T> : IValidity, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        List<string> _errors = new List<string>();
        public List<string> Errors
        {
            get => _errors;
            set { _errors = value; OnPropertyChanged(); }
        }

        T _value;
        public T Value
        {
            get => _value;
            set { _value = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// Starts true, so a value that has not been validated yet shows no error.
        /// </summary>
        bool _isValid = true;
        public bool IsValid
        {
            get => _isValid;
            set { _isValid = value; OnPropertyChanged(); }
        }

        public bool Validate()
        {
            // Errors is replaced by a new list, not changed in place, so bindings get
            // PropertyChanged. A failing rule with no message adds null.
            Errors = Validations.Where(rule => !rule.Check(Value)).Select(rule => rule.ValidationMessage).ToList();
            // With no rules in Validations, the value is always valid.
            IsValid = !Errors.Any();
            return IsValid;
        }

        void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
