using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Prism.Mvvm;

namespace Meldaza
{
    /// <summary>
    /// What a check marks on a field: the valid flag, the error flag, or both.
    /// </summary>
    public enum CheckType
    {
        Both,
        Valid,
        Error
    }
}

namespace Meldaza.Helpers
{
    /// <summary>
    /// One rule of a field: the test and the message shown when it fails.
    /// </summary>
    public class Validator<T>
    {
        public Validator(Func<T, bool> isValid, string errorMessage = null)
        {
            IsValid = isValid;
            ErrorMessage = errorMessage;
        }

        public Func<T, bool> IsValid { get; }

        public string ErrorMessage { get; }
    }

    public static class Validators
    {
        /// <summary>
        /// A null value fails. With a length of 3, "abc" passes and "ab" fails.
        /// </summary>
        public static Func<string, bool> StringLengthGraterOrEqual(int length) => value => value != null && value.Length >= length;
    }

    public static class EmailHelper
    {
        public static bool IsValid(string email) =>
            !string.IsNullOrWhiteSpace(email) && System.Text.RegularExpressions.Regex.IsMatch(email.Trim(), @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
    }

    /// <summary>
    /// A bindable form value with its rules. Errors are shown only once the user has left the
    /// field (its first meaningful interaction), so an empty form does not open in red.
    /// </summary>
    public class FormField<T> : BindableBase, IFormElement
    {
        private readonly Action<FormField<T>> _onChanged;
        private readonly Validator<T>[] _validators;
        private T _value;
        private bool _hasError;
        private bool _valid;
        private bool _interacted;
        private string[] _errorMessages = new string[0];

        public FormField(Action<FormField<T>> onChanged, params Validator<T>[] validators)
        {
            _onChanged = onChanged;
            // A null rule array becomes empty, and a field with no rules is always valid.
            _validators = validators ?? new Validator<T>[0];
            FirstMeaningfulInteractionCommand = new XCommand(() =>
            {
                _interacted = true;
                CheckIsValid();
            });
        }

        public T Value
        {
            get => _value;
            set
            {
                // Only a real change notifies and revalidates. Before the first interaction the
                // value changes without any error being shown.
                if (SetProperty(ref _value, value))
                {
                    _onChanged?.Invoke(this);
                    if (_interacted)
                    {
                        CheckIsValid();
                    }
                }
            }
        }

        public bool HasError
        {
            get => _hasError;
            private set => SetProperty(ref _hasError, value);
        }

        public bool Valid
        {
            get => _valid;
            private set => SetProperty(ref _valid, value);
        }

        public string ErrorMessage => HasError ? _errorMessages.FirstOrDefault() : null;

        public string[] ErrorMessages => _errorMessages;

        public ICommand FirstMeaningfulInteractionCommand { get; }

        public bool CheckIsValid(bool validate = true, CheckType checkType = CheckType.Both)
        {
            // The messages of the failing rules, in rule order. A rule with no message still makes
            // the field invalid but adds no text.
            _errorMessages = _validators.Where(v => !v.IsValid(_value)).Select(v => v.ErrorMessage).Where(m => m != null).ToArray();
            var isValid = _validators.All(v => v.IsValid(_value));
            // With validate false only the result and messages are computed, and both flags keep
            // their old values.
            if (validate)
            {
                if (checkType != CheckType.Error)
                {
                    Valid = isValid;
                }
                if (checkType != CheckType.Valid)
                {
                    // Stays false until the first interaction, even for an invalid value, so a
                    // fresh form does not open in red.
                    HasError = _interacted && !isValid;
                }
                RaisePropertyChanged(nameof(ErrorMessage));
            }
            return isValid;
        }
    }

    /// <summary>
    /// The fields of one form, valid when every one is.
    /// </summary>
    public class FormGroup : IFormElement
    {
        private readonly IFormElement[] _elements;

        public FormGroup(params IFormElement[] elements)
        {
            _elements = elements ?? new IFormElement[0];
        }

        public string[] ErrorMessages => _elements.SelectMany(e => e.ErrorMessages ?? new string[0]).ToArray();

        public bool CheckIsValid(bool validate = true, CheckType checkType = CheckType.Both)
        {
            var valid = true;
            foreach (var element in _elements)
            {
                // Uses &= rather than &&, so every element is checked and shows its own state, not
                // only those up to the first invalid one.
                valid &= element.CheckIsValid(validate, checkType);
            }
            return valid;
        }
    }
}
