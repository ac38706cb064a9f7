using Core.Utils;
using UnityEngine;

namespace UI
{
    /// <summary>
    /// The root of one screen's objects.
    /// </summary>
    public class Screen : BaseBehaviour
    {
    }

    /// <summary>
    /// Shows one screen at a time, made from its prefab.
    /// </summary>
    public class ScreenManager : MonoSingleton<ScreenManager>
    {
        private Screen m_currentScreen;

        public Screen GetCurrentScreen()
        {
            return m_currentScreen;
        }

        /// <summary>
        /// Closes the current screen and opens one made from the prefab. Nothing animates here, so
        /// animate only goes to the log.
        /// </summary>
        public void ReplaceScreen(Screen screenPrefab, bool animate)
        {
            if (m_currentScreen != null)
            {
                Destroy(m_currentScreen.gameObject);
            }
            m_currentScreen = Instantiate(screenPrefab);
            Core.Debugging.Debugger.Log("Screen " + screenPrefab.name + (animate ? " (animated)" : string.Empty), Core.Debugging.Debugger.Severity.MESSAGE, (int)Core.Debugging.Debugger.Feature.UI);
        }
    }
}

/// <summary>
/// The game in play. With no moves left it offers a bomb to continue; declined, the game is over
/// and the game-over popup restarts it.
/// </summary>
public class GameplayScreen : UI.Screen
{
    private const string CONTINUE_POPUP = "Prefabs/PopUps/PopUpContinue";
    private const string GAME_OVER_POPUP = "Prefabs/PopUps/PopUpGameOver";

    [SerializeField]
    private GameObject m_menuPopup;
    [SerializeField]
    private FTUE m_ftue;
    [SerializeField]
    private DiceGroupTray m_tray;

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.NoMovesLeft += HandleNoMovesLeft;
        GameplayEvents.GameOver += HandleGameOver;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
        GameplayEvents.GameOver -= HandleGameOver;
    }

    private void HandleNoMovesLeft()
    {
        PopupBase.ShowPopup<PopupBase>(CONTINUE_POPUP, HandleContinueChoice);
    }

    /// <summary>
    /// Button 1 takes the bomb, through a rewarded ad unless the settings block bomb ads.
    /// </summary>
    private void HandleContinueChoice(int button)
    {
        if (button != 1)
        {
            GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.CONTINUE_DECLINED);
        }
        else if (TensGameSettingsManager.Instance.ShouldBlockBombAds())
        {
            GameplayEvents.SendActivateBombEvent();
        }
        else
        {
            Core.Ads.AdsManager.Instance.ShowUserRequestedAd(HandleBombAd, "reward_ad_bomb");
        }
    }

    private void HandleBombAd(Core.Ads.AdsManager.VideoResult result)
    {
        if (result == Core.Ads.AdsManager.VideoResult.Finished)
        {
            GameplayEvents.SendActivateBombEvent();
        }
        else
        {
            HandleNoMovesLeft();
        }
    }

    private void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        if (triggerUI)
        {
            PopupBase.ShowPopup<PopupBase>(GAME_OVER_POPUP, delegate (int button) { GameplayEvents.SendRestartEvent(); });
        }
    }

    public bool IsMenuPopupActive()
    {
        return m_menuPopup.activeSelf;
    }

    protected override void Update()
    {
        base.Update();
        // The tutorial needs the three pieces of the seeded tray in place; it begins only once.
        if (m_tray.GetDiceGroups().Length == 3)
        {
            m_ftue.TryBeginFTUE();
        }
    }
}

public class StartScreen : UI.Screen
{
    public void OnPlayPressed(int level)
    {
        LevelManager.Instance.SetCurrentLevel(level);
        TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN, true);
    }
}
