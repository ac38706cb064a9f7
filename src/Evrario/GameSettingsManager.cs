using Core.Utils;

namespace EvrarioObjects
{
    [System.Serializable]
    public class GameSettings
    {
        [System.Serializable]
        public class Links
        {
            public string shareLink = EmbededCoreConfig.NATIVE_SHARE_LINK;
        }

        public Links links = new Links();
    }
}

namespace Evrario
{
    /// <summary>
    /// Holds the game settings; a game's subclass makes its own settings type in Initialize.
    /// </summary>
    public class GameSettingsManager : MonoSingleton<GameSettingsManager>
    {
        protected EvrarioObjects.GameSettings m_gameSettings;

        protected override void Awake()
        {
            base.Awake();
            Initialize();
        }

        protected virtual void Initialize()
        {
            m_gameSettings = new EvrarioObjects.GameSettings();
        }

        public EvrarioObjects.GameSettings GetGameSettings()
        {
            return m_gameSettings;
        }
    }

    namespace Utils
    {
        public static class Date
        {
            public static long GetEpochTimeMills()
            {
                return System.DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            }
        }
    }
}

public class GameSettingsUtils : MonoSingleton<GameSettingsUtils>
{
    /// <summary>
    /// Interstitials show anywhere while ads are enabled.
    /// </summary>
    public bool CanShowInterstitialAtLocation(string location)
    {
        return Core.Ads.AdsManager.Instance.GetAdsEnabled();
    }
}

namespace TensSystems
{
    /// <summary>
    /// The game's own log features, numbered after the framework's.
    /// </summary>
    public enum Systems
    {
        GAMEPLAY = 100,
        GRID,
        TRAY,
        TUTORIAL,
        SCREENS,
    }
}
