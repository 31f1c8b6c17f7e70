// Stand-in for Expression Encoder's device list (Microsoft.Expression.Encoder.Devices); there is no capture engine, so no device is ever found.
using System.Collections.ObjectModel;

namespace Microsoft.Expression.Encoder.Devices
{
    public enum EncoderDeviceType { Video }

    public class EncoderDevice
    {
        public string Name { get; private set; }
        public string DevicePath { get; private set; }
    }

    public static class EncoderDevices
    {
        public static Collection<EncoderDevice> FindDevices(EncoderDeviceType type)
        {
            return new Collection<EncoderDevice>();
        }
    }
}
