/*
 * A free-text reg control that holds a value cut to 2000 characters and checks it against the base
 * class's regex when editable.
 */
using System.Text.RegularExpressions;

namespace Peltezo.Naturdata.Client.ViewModels
{
    public class OneTxtControlViewModel : RegControlViewModelBase
    {
        private string _value;
        public string Value
        {
            get { return _value; }
            set
            {
                if (value == _value)
                    return;
                // The equality check runs before truncation. Whitespace-only strings are never
                // truncated.
                if (!string.IsNullOrWhiteSpace(value) && value.Length > 2000)
                    value = value.Substring(0, 2000);
                _value = value;
                RaisePropertyChanged("Value");
            }
        }

        public override RegControlViewModelBase CreateCopyWithoutValue()
        {
            // A copy starts with empty text rather than null.
            var result = new OneTxtControlViewModel
            {
                Value = string.Empty
            };

            ApplyCommonValues(result);
            return result;
        }

        public override void ResetValues()
        {
            Value = string.Empty;
        }

        public string Hint { get { return string.Empty; } }

        public override bool Validate(out string errorMessage)
        {
            errorMessage = string.Empty;
            if (!IsEditable || string.IsNullOrEmpty(RegexExpression))
                return true;

            // A null value is tested as empty text.
            if (!Regex.IsMatch(_value ?? string.Empty, RegexExpression, RegexOptions.Compiled))
            {
                errorMessage = ErrorText;
                return false;
            }

            return true;
        }
    }
}
