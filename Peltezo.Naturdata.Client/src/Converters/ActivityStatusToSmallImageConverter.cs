/*
 * Maps a LocalActivityStatus to a relative URI for a small status icon, using the same cases as
 * the full-size image converter but different file names, for one-way WPF bindings.
 */
using Peltezo.Naturdata.Domain;
using System;
using System.Globalization;
using System.Windows.Data;

namespace Peltezo.Naturdata.Client.Converters
{
    [ValueConversion(typeof(LocalActivityStatus), typeof(Uri))]
    public class ActivityStatusToSmallImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed LocalActivityStatus; null or another type throws on this
            // cast.
            switch ((LocalActivityStatus)value)
            {
                // The icon names do not all follow the status names: Opened uses Open16, Closed
                // uses Close16 and Committed uses Submit16.
                case LocalActivityStatus.Opened:
                    return new Uri("/Images/Open16.png", UriKind.RelativeOrAbsolute);

                case LocalActivityStatus.Closed:
                    return new Uri("/Images/Close16.png", UriKind.RelativeOrAbsolute);

                case LocalActivityStatus.Committed:
                    return new Uri("/Images/Submit16.png", UriKind.RelativeOrAbsolute);

                case LocalActivityStatus.CommittedButChangedLocally:
                    return new Uri("/Images/CommittedButChangedLocally16.png", UriKind.RelativeOrAbsolute);
                // Statuses with no case throw instead of falling back to a default icon.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Always yields null, so nothing is written back through a two-way binding.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
