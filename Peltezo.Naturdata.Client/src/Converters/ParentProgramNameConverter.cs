/*
 * Shows the name of a program's parent program for a bound program identifier, looking both
 * programs up in the full list from the program repository resolved through the IoC container.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Peltezo.Naturdata.Client.Infrastructure;
using Peltezo.Naturdata.Domain;
using Peltezo.Naturdata.Domain.Metadata;

namespace Peltezo.Naturdata.Client.Converters
{
    [ValueConversion(typeof (int), typeof (string))]
    public class ParentProgramNameConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
                return string.Empty;

            var programId = (int) value;
            // The repository is resolved and the full program list fetched on every conversion.
            var programs = IoC.Container.Current.Resolve<IProgramRepository>().GetAll();
            var program = programs.FirstOrDefault(x => x.Identifier == programId);

            // An unknown identifier shows as an empty string.
            if (program == null)
                return string.Empty;

            // The parent is found by matching another program's Identifier to this program's
            // ParentId. For example, program 7 with ParentId 3 shows the Name of program 3.
            var parent = programs.FirstOrDefault(x => x.Identifier == program.ParentId);
            if (parent != null)
                return parent.Name;

            // When no parent is found, the program's own identifier is shown instead. In the
            // example above, if program 3 does not exist, the result is "7".
            return programId.ToString(CultureInfo.InvariantCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Conversion is one way only; writing back through the binding throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
