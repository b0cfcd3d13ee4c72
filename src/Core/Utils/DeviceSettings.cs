/*
 * Passes a received country code to listeners through a static event; the Android subclass adds
 * nothing.
 */
using System;
namespace Core.Utils
{
    public class DeviceSettings
    {
        public static event Action<string> RecievedCountryCode;
        public static void SendRecievedCountryCodeEvent(string countryCode) => RecievedCountryCode?.Invoke(countryCode);
    }

    public class AndroidDeviceSettings : DeviceSettings
    {
    }
}
