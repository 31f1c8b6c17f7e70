/*
 * Formats a Reg16PointSpecies as text for a one-way binding: the species display name, followed by
 * its points in parentheses when there are any.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Peltezo.Naturdata.Client.Helpers;
using Peltezo.Naturdata.Client.ViewModels;

namespace Peltezo.Naturdata.Client.Converters
{
	[ValueConversion(typeof (Reg16PointSpecies), typeof (string))]
	public class Reg16SpeciesNameConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var reg16PointSpecies = value as Reg16PointSpecies;
			if (reg16PointSpecies == null)
			{
				// Null input or any other type shows as empty text, not as an error.
				return string.Empty;
			}

			if (reg16PointSpecies.Points.Count == 0)
			{
				return StringFormatter.ToDisplayName(reg16PointSpecies.SpeciesStructure);
			}

			// The points are joined with commas and no spaces. For example, points 3 and 7 give
			// "Name (3,7)".
			return string.Format("{0} ({1})",
			                     StringFormatter.ToDisplayName(reg16PointSpecies.SpeciesStructure),
			                     string.Join(",", reg16PointSpecies.Points));
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return null;
		}
	}
}
