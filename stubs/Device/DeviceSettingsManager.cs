// Stand-in for the device's OS settings (system language, storage permission and its OS dialog):
// language and permission are settings; the permission request logs the dialog's texts.
using System;
using Core.Debugging;

namespace Core.Utils
{
    public class DeviceSettingsManager : MonoSingleton<DeviceSettingsManager>
    {
        /// <summary>
        /// Setting: the device language, from TENS_LANGUAGE, else English.
        /// </summary>
        public static string s_languageCode = string.IsNullOrEmpty(Environment.GetEnvironmentVariable("TENS_LANGUAGE")) ? "en" : Environment.GetEnvironmentVariable("TENS_LANGUAGE");

        /// <summary>
        /// Setting: whether the OS has granted storage access.
        /// </summary>
        public static bool s_hasStoragePermission;

        private readonly DeviceSettings m_settings = new DeviceSettings();

        public DeviceSettings Settings
        {
            get { return m_settings; }
        }

        public class DeviceSettings
        {
            public string GetLanguageCode()
            {
                return s_languageCode;
            }

            public bool HasStoragePermission()
            {
                return s_hasStoragePermission;
            }

            /// <summary>
            /// Shows the OS permission dialog; nobody answers it here, so the permission stays as set.
            /// </summary>
            public void RequestStoragePermision(string title, string body, string ok)
            {
                Debugger.Log("Storage permission dialog: " + title + " | " + body + " | " + ok, Debugger.Severity.MESSAGE, (int)Debugger.Feature.DEVICE);
            }
        }
    }
}
