// Part of the app's own control library (UILibrary): a value with a validation state for entries.
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ascetic.Validations
{
    /// <summary>
    /// A value that an entry edits, with the result of its last validation. IsValid is null until
    /// Validate runs and again after Reset; changing Value does not change IsValid, so a value
    /// reformatted after a passed validation stays valid.
    /// </summary>
    public class ValidatableObject<T> : INotifyPropertyChanged
    {
        private T value;
        private bool? isValid;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The rules Validate checks; an object with no rules is valid.
        /// </summary>
        public List<IValidationRule<T>> Validations { get; } = new List<IValidationRule<T>>();

        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    OnPropertyChanged();
                }
            }
        }

        public bool? IsValid
        {
            get => isValid;
            private set
            {
                if (isValid != value)
                {
                    isValid = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Checks Value against every rule and stores the result in IsValid.
        /// </summary>
        public bool Validate()
        {
            var result = true;
            foreach (var rule in Validations)
            {
                if (!rule.Check(Value))
                {
                    result = false;
                    break;
                }
            }
            IsValid = result;
            return result;
        }

        /// <summary>
        /// Forgets the last validation: IsValid becomes null.
        /// </summary>
        public void Reset()
        {
            IsValid = null;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
