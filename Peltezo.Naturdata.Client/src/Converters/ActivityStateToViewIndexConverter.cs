/*
 * Binding converter from an ActivityState to its int index. A null source returns the int index
 * of IsWorking, and ConvertBack casts the incoming value straight to
 * ActivityState.
 */
namespace Peltezo.Naturdata.Client.Converters
{
    using System;
    using System.Globalization;
    using System.Windows.Data;
    using Peltezo.Naturdata.Domain;

    [ValueConversion(typeof(ActivityState), typeof(int))]
    public class ActivityStateToViewIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return (int)ActivityState.IsWorking;
            }

            // Unboxes to the enum first, then takes its underlying number.
            return (int)(ActivityState)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (ActivityState)value;
        }
    }
}
