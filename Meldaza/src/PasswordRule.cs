/*
 * Each rule pairs a display description with a string predicate. Evaluate runs the predicate and
 * stores the result in IsValid, whose setter raises a property-change notification.
 * CreateDefaultRules builds six such rules, and every one of them fails on a null value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Prism.Mvvm;
using Meldaza.Resx;

namespace Meldaza
{
    public class PasswordRule : BindableBase
    {
        private readonly Func<string, bool> _validator;
        private bool _isValid;

        public PasswordRule(string description, Func<string,bool> validator)
        {
            Description = description;
            _validator = validator;
        }

        public string Description { get; }
        public bool IsValid { get => _isValid; set => SetProperty(ref _isValid, value); }
    
        public void Evaluate(string value)
        {
            // The result replaces any earlier outcome, so call this again each time the checked
            // text changes.
            IsValid = _validator(value);
        }

        public static List<PasswordRule> CreateDefaultRules()
        {
            // Each rule tests null first, so a null value makes every rule invalid. The
            // special-character rule passes only when none of the listed characters occurs in the
            // value.
            return new List<PasswordRule>()
          {
            new PasswordRule(AppResources.PasswordRuleLettersMinimum, v => v != null && v.Length >= 8),
            new PasswordRule(AppResources.PasswordRuleCapitalLetter,  v => v != null && v.Any(char.IsUpper)),
            new PasswordRule(AppResources.PasswordRuleNumberRequired, v => v != null && v.Any(char.IsDigit)), 
            new PasswordRule(AppResources.PasswordRuleNoSpecialCharacters,    v => v != null && !HasSpecialChar(v)),
            new PasswordRule(AppResources.PasswordRuleLowerLetter, v => v != null && v.Any(char.IsLower)),
            new PasswordRule(AppResources.PasswordRuleNoWhiteSpace, v => v != null && !v.Any(char.IsWhiteSpace))
          };
        }

    static bool HasSpecialChar(string input)
    {            
        string specialChar = @"\|!#$%&/()=?»«@£§€{}.-;'<>_,*{}\.,'[]{}^+=_|~<>$£¥•.,?!‰≈≠`’¿…₩₽";
        foreach (var item in specialChar)
        {
            // Returns true at the first listed character found anywhere in the input; repeated
            // characters in the list only repeat a check.
            if (input.Contains(item)) return true;
        }

        return false;
    }
    }
}
