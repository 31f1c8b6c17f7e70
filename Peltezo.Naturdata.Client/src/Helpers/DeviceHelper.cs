/*
 * Lists video capture devices through Expression Encoder, leaving out any whose device path starts
 * with "Unknown"; HasWebcam caches its first answer for the process, while FindIntegratedCameras
 * queries afresh on each call.
 */
using System.Collections.Generic;
using System.Linq;

using Microsoft.Expression.Encoder.Devices;

namespace Peltezo.Naturdata.Client.Helpers
{
	public static class DeviceHelper
	{
		private static bool? _hasWebcam;

		public static bool HasWebcam()
		{
			if (!_hasWebcam.HasValue)
			{
				_hasWebcam = EncoderDevices.FindDevices(EncoderDeviceType.Video).Any(x => !x.DevicePath.StartsWith("Unknown"));
			}

			return _hasWebcam.Value;
		}

		public static List<EncoderDevice> FindIntegratedCameras()
		{
			return EncoderDevices.FindDevices(EncoderDeviceType.Video).Where(x => !x.DevicePath.StartsWith("Unknown")).ToList();
		}
	}
}
