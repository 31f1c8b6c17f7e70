/*
 * Converts a ProcessStatus into a short Danish status text for display, and maps such a text back
 * to a status in a coarse way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Converters
{
    [ValueConversion(typeof (ProcessStatus), typeof (string))]
    public class ProcessStatusConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed ProcessStatus; null or another type throws on this cast.
            switch ((ProcessStatus)value)
            {
                case ProcessStatus.Running:
                    return "I gang";

                case ProcessStatus.Finished:
                    return "Færdig!";

                case ProcessStatus.HasError:
                    return "Fejl opstod!";

                case ProcessStatus.Aborted:
                    return "AFBRUDT!";

                // A process that has not started shows no text.
                case ProcessStatus.NotStarted:
                    return string.Empty;

                // Any other value also gives an empty string rather than throwing.
                default:
                    return "";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only the exact finished text maps back to Finished. Every other string, including
            // the running and aborted texts, becomes HasError, and a null value throws.
            return value.ToString() == "Færdig!" ? ProcessStatus.Finished : ProcessStatus.HasError;
        }
    }
}
