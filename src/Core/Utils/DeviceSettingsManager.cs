/*
 * Singleton that creates the Android device settings in Init and passes a received country code on
 * to the DeviceSettings event.
 */
namespace Core.Utils
{
    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        /// <summary>
        /// Null until Init runs.
        /// </summary>
        DeviceSettings m_settings;
        public DeviceSettings Settings
        {
            get { return m_settings; }
        }

        protected override void Init()
        {
            m_settings = new AndroidDeviceSettings();
        }

        public void _OnProductLocaleFetched(string countryCode)
        {
            DeviceSettings.SendRecievedCountryCodeEvent(countryCode);
        }
    }
}
