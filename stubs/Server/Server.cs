// Stand-in for the maker's game server client (Kanga): no server is reached. It knows whether this
// run is a new version of the app on this device (the last version run is kept in PlayerPrefs),
// and BootStrap and FlushQueue log.
using Core.Debugging;
using Core.Utils;
using UnityEngine;

namespace Kanga
{
    public class Server : MonoSingleton<Server>
    {
        private const string LAST_VERSION_KEY = "kanga_last_version";

        private bool m_isNewVersion;
        private int m_flushes;

        /// <summary>
        /// Whether the version last run on this device differs from this one. Worked out when the
        /// client starts, which then stores this version, so it stays the same for the session.
        /// </summary>
        public bool IsNewVersion
        {
            get
            {
                return m_isNewVersion;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            string lastVersion = PlayerPrefs.GetString(LAST_VERSION_KEY, "");
            m_isNewVersion = lastVersion != global::Utils.EmbededVersion.Version;
            PlayerPrefs.SetString(LAST_VERSION_KEY, global::Utils.EmbededVersion.Version);
            Log("Version " + global::Utils.EmbededVersion.Version + ", last run " + (lastVersion == "" ? "none" : lastVersion) + ", new: " + m_isNewVersion);
        }

        public void BootStrap()
        {
            Log("Bootstrap, version " + global::Utils.EmbededVersion.Version + " (offline: no server)");
        }

        public void FlushQueue()
        {
            m_flushes++;
            Log("Flush queue #" + m_flushes + " (offline: nothing sent)");
        }

        private static void Log(string text)
        {
            Debugger.Log(text, Debugger.Severity.MESSAGE, (int)Debugger.Feature.SERVER);
        }
    }
}
