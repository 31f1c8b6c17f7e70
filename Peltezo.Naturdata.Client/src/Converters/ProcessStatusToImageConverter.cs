/*
 * Maps a ProcessStatus value to a relative image URI for a one-way WPF binding. Waiting and
 * Stopped share the same image.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Peltezo.Naturdata.Domain;

namespace Peltezo.Naturdata.Client.Converters
{
	[ValueConversion(typeof (ProcessStatus), typeof (Uri))]
	public class ProcessStatusToImageConverter : IValueConverter
	{
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// The value must be a boxed ProcessStatus, or the unboxing cast throws. Any value
			// without a case throws ArgumentOutOfRangeException.
			switch ((ProcessStatus) value)
			{
				case ProcessStatus.Running:
					return new Uri("/Images/current-work.png", UriKind.RelativeOrAbsolute);
				case ProcessStatus.Waiting:
					return new Uri("/Images/not_started.png", UriKind.RelativeOrAbsolute);
				case ProcessStatus.Done:
					return new Uri("/Images/success.png", UriKind.RelativeOrAbsolute);
				case ProcessStatus.Failed:
					return new Uri("/Images/failed.png", UriKind.RelativeOrAbsolute);
				case ProcessStatus.Stopped:
					return new Uri("/Images/not_started.png", UriKind.RelativeOrAbsolute);
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Converting back is not supported and yields null.
			return null;
		}
	}
}
