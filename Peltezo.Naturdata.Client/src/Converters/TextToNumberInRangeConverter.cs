/*
 * Parses the first bound value as a number and optionally clamps it to a minimum and maximum. It
 * then formats the result with up to the given number of decimals.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Peltezo.Naturdata.Client.Converters
{
	public class TextToNumberInRangeConverter : IMultiValueConverter
	{
		#region IMultiValueConverter implementation

		/// <summary>
		/// values must hold the text, then a boxed double minimum, a boxed double maximum, and an
		/// int or null for the decimal count. Other types make the casts throw.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values == null)
			{
				return string.Empty;
			}
			var o = values[0];
			if (o == null)
			{
				return string.Empty;
			}
			// The binding's culture is replaced by CurrentUICulture, so parsing and formatting
			// follow the UI culture.
			culture = CultureInfo.CurrentUICulture;
			var text = o.ToString();
			if (string.IsNullOrWhiteSpace(text))
			{
				return string.Empty;
			}
			var decimalPlace = (int?)values[3];
			if (!decimalPlace.HasValue)
			{
				decimalPlace = 10;
			}
			var newFormattingInfo = (CultureInfo)culture.Clone();
			newFormattingInfo.NumberFormat.NumberDecimalDigits = decimalPlace.Value;
			double result;
			try
			{
				result = System.Convert.ToDouble(values[0], newFormattingInfo);
			}
			catch (Exception)
			{
				// return the text if value cannot be converted
				return text;
			}
			var min = (double)values[1];
			var max = (double)values[2];
			// When both min and max are 0, no range applies and the value is not clamped. For
			// example, with min 0 and max 10, an input of 12.5 becomes 10.
			if (min.Equals(0) && max.Equals(0))
			{
				return DoubleToStringConverter.ToString(result, decimalPlace.Value, culture);
			}
			if (result > max)
			{
				result = max;
			}
			if (result < min)
			{
				result = min;
			}
			return DoubleToStringConverter.ToString(result, decimalPlace.Value, culture);
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			// Only the text flows back to the source. The range and decimal bindings are left
			// untouched.
			return new[] {value, Binding.DoNothing, Binding.DoNothing, Binding.DoNothing};
		}
		#endregion IMultiValueConverter implementation
	}

	public static class DoubleToStringConverter
	{
		/// <summary>
		/// The decimal count shown is the smaller of decimalPlace and the digits the value already
		/// has. Take 3.14159 with decimalPlace 2 in a culture that uses ".": the split gives "3"
		/// and "14159", so min(2, 5) = 2 and the format "N2" gives "3.14".
		/// </summary>
		public static string ToString(double? value, int decimalPlace, CultureInfo culture)
		{
			if (!value.HasValue)
			{
				return string.Empty;
			}
			var separator = culture.NumberFormat.NumberDecimalSeparator;
			var input = value.Value.ToString(culture);
			var parts = input.Split(new[] {separator}, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 1)
			{
				// whole number
				return value.Value.ToString(culture);
			}
			var decimalDigits = Math.Min(decimalPlace, parts[1].Length);
			return value.Value.ToString("N" + decimalDigits, culture);
		}
	}
}
