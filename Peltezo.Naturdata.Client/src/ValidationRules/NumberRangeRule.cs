/*
 * Checks that bound text parses as a number within Range and, when used as a binding converter,
 * replaces any value that fails that check with Range.Max. ConvertBack passes values through
 * unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Data;


namespace Peltezo.Naturdata.Client.ValidationRules
{
    public class NumberRangeRule : ValidationRule, IValueConverter
    {
        public DoubleRange Range { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Null and blank input both count as valid, so an empty field never reports an error.
            if (value == null)
            {
                return new ValidationResult(true, null);
            }

            string inputString = value.ToString();

            if (string.IsNullOrWhiteSpace(inputString))
            {
                return new ValidationResult(true, null);
            }

            double number;

            // Parsing follows the given culture's separators, so "1,5" reads as 1.5 under a
            // culture that uses a comma as its decimal mark.
            if (!double.TryParse(inputString, NumberStyles.Number, cultureInfo, out number))
            {
                return new ValidationResult(false, "Value is not a valid number ");
            }

            //do not validate if Range is 0
            if (Range.Min.Equals(0) && Range.Max.Equals(0))
                return new ValidationResult(true, null);

            // Both bounds are inclusive: with Min 1 and Max 10, 10 passes and 10.5 fails.
            if (number > Range.Max || number < Range.Min)
            {
                return new ValidationResult(false,
                    string.Format("Det indtastede nummer er ikke lovligt. Nummeret skal være mellem {0} og {1}.", Range.Min, Range.Max));
            }

            return new ValidationResult(true, null);
        }

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unparseable text also fails validation, so it too is shown as Range.Max.
            if (!Validate(value, culture).IsValid)
                return Range.Max;

            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        #endregion
    }
}
