/*
 * A WPF validation rule for a text field that takes a list of numbers: null, empty and
 * whitespace-only input pass, and other text passes only if every character is a digit, comma or
 * semicolon; anything else, spaces included, fails with a fixed message.
 */
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Peltezo.Naturdata.Client.ValidationRules
{
    public class MultipleNumberRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value == null)
                return new ValidationResult(true, null);

            // A non-string value throws here, because this is a direct cast and not an "as"
            // conversion.
            var input = (string) value;

            if (string.IsNullOrWhiteSpace(input))
                return new ValidationResult(true, null);

            if (_exp.IsMatch(input))
                return new ValidationResult(true, null);

            return new ValidationResult(false, "Der er ulovlige tegn i {¤1¤}. Du må kun bruge tal, komma og semicolon. Undgå også mellemrum");
        }

        /// <summary>
        /// The pattern is anchored at both ends and allows zero or more characters, so "12,5;3"
        /// passes and "12 5" fails.
        /// </summary>
        private readonly Regex _exp = new Regex("^[0-9,;]*$", RegexOptions.Compiled);
    }
}
