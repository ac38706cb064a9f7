/*
 * Runs the scripted tutorial on level -1 and shows a one-time popup for each new block type. An
 * integer step counter advances only when a matching input arrives: clicks in Update, or
 * grid-change, turn-complete, turn-start and undo events, so each step waits for the one before
 * it. Each step unlocks just the tray group and grid cells the player may use, raises highlighted
 * dice above the overlay with a sorting Canvas, and plays the next overlay clip. Awake seeds the
 * tray and subscribes, Start fetches the tray, and TryBeginFTUE opens step 0, while the static
 * freeze flag tells other code when to hold gameplay.
 */
using System.Collections;
using UnityEngine;

public class FTUE : Core.Utils.BaseBehaviour
{
    /// <summary>
    /// Matches the three seeded tray strings in Awake and the three group parents taken in
    /// TryBeginFTUE.
    /// </summary>
    private const int NUM_TRAY_GROUPS = 3;

    /// <summary>
    /// Prefix for the per-effect flag, e.g. "seen_blocker"; 0 or a missing value means that popup
    /// has not been shown yet.
    /// </summary>
    private const string SEEN_KEY = "seen_";

    private const string ANIM_EMPTY = "Empty";

    private const string ANIM_STEP1_1 = "Step1-1";

    private const string ANIM_STEP2_1 = "Step2-1";

    private const string ANIM_STEP3_1 = "Step3-1";

    private const string ANIM_STEP4_1 = "Step4-1";

    private const string ANIM_STEP5_1 = "Step5-1";

    private const string ANIM_STEP6_1 = "Step6-1";

    private const string ANIM_STEP7_1 = "Step7-1";

    [SerializeField]
    private UI.Screen m_challengeScreenPrefab;

    [SerializeField]
    private GameObject m_upgradePopup;

    [SerializeField]
    private GridCreator m_grid;
    [SerializeField]
    private UndoButton m_undo;
    [SerializeField]
    private GameObject m_newGridEffectPopUp;
    private Transform m_firstTrayGroup;
    private Transform m_secondTrayGroup;
    private Transform m_thirdTrayGroup;
    private DiceGroupTray m_tray;
    /// <summary>
    /// Defaults to true so Update ignores clicks until Awake reads the saved flag; after the last
    /// step the counter passes every case, so later clicks do nothing.
    /// </summary>
    private bool m_completed = true;
    /// <summary>
    /// Static so FreezeGameplay can be read without an instance. It stays set until a tutorial step
    /// clears it or the tutorial is destroyed.
    /// </summary>
    private static bool s_freezeGameplay = false;
    private Canvas m_highlightCanvas;
    private UI.UIAnimator m_animator;
    [SerializeField]
    private GameObject m_numberBlocker;
    [SerializeField]
    private GameObject m_blocker;
    [SerializeField]
    private GameObject m_burner;
    [SerializeField]
    private GameObject m_pusher;
    [SerializeField]
    private GameObject m_reRoll;
    [SerializeField]
    private GameObject m_warp;
    /// <summary>
    /// Tutorial step counter starting at 0; steps 1, 3 and 7 advance on a click, the rest on
    /// gameplay events, running from 0 up to 8.
    /// </summary>
    private int m_currentTutorial;
    /// <summary>
    /// Guards TryBeginFTUE so the groups are highlighted and locked only once.
    /// </summary>
    private bool m_started;

    public static bool FreezeGameplay()
    {
        return s_freezeGameplay;
    }

    protected override void Awake()
    {
        base.Awake();

        // Read before the level check so Update and TryBeginFTUE know whether to run at all.
        m_completed = Core.Utils.MonoSingleton<LevelManager>.Instance.GetFTUECompeleted();
        m_animator = GetComponent<UI.UIAnimator>();
        if (!m_completed && Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber() == -1)
        {
            // Seeds the saved tray so the tutorial always deals the same three groups. The key is
            // the group index, then the level, then "0". For example, group 1 on level -1 gives
            // "1-10". An unfinished tutorial starts again from undo level 0, where the tray loads it.
            Core.Utils.SaveDataManager.SetInt("current_undo", Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber().ToString(), 0);
            string[] trays = { "{\"shape\":0,\"diceNumbers\":[3],\"rotation\":0}", "{\"shape\":2,\"diceNumbers\":[4,3,4],\"rotation\":3}", "{\"shape\":1,\"diceNumbers\":[2,6],\"rotation\":1}", };
            for (int i = 0; i < NUM_TRAY_GROUPS; i++)
            {
                Core.Utils.SaveDataManager.SetString(
                    "tray_state_", 
                    i.ToString() + Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber() + "0", 
                    trays[i]);
            }

            // Held until the click in step 3; other code can poll FreezeGameplay meanwhile.
            s_freezeGameplay = true;

            // Step handlers are attached only for an unfinished tutorial on level -1; OnDestroy
            // removes them in every case, which C# allows for handlers never added.
            GameplayEvents.GridHasChanged += HandleGridHasChanged;
            GameplayEvents.TurnComplete += HandleTurnComplete;
            GameplayEvents.TurnStarted += HandleTurnStart;
            GameplayEvents.Undo += HandleUndo;            
        }

        // Pressing an effect shows its popup on every level, tutorial or not.
        GameplayEvents.EffectPressed += HandleEffectPressed;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.TurnComplete -= HandleTurnComplete;
        GameplayEvents.TurnStarted -= HandleTurnStart;
        GameplayEvents.Undo -= HandleUndo;            

        GameplayEvents.EffectPressed -= HandleEffectPressed;
        s_freezeGameplay = false;
    }

    protected override void Start()
    {
        base.Start();
        // The tray is fetched only here, so TryBeginFTUE and the popup handlers need Start to have
        // run first.
        m_tray = m_grid.GetTray();
    }

    /// <summary>
    /// Shows the popup for a block's effect the first time its name is met; e.g. a blocker whose
    /// value is positive reports "number_blocker", which has its own seen flag apart from
    /// "blocker".
    /// </summary>
    public void CheckSeenBlockType(GridPiece gridPiece)
    {
        Effect effect = gridPiece.GetEffect();
        string effectName = effect.GetEffectName();
        if (Core.Utils.SaveDataManager.GetInt(SEEN_KEY + effectName, 0) == 0 && !m_newGridEffectPopUp.activeSelf)
        {
            StartCoroutine(ShowEffectPopup(effectName));

            // The block is marked seen at once; its popup opens 0.2 s later, once no other is
            // open. If a popup is already open, the block is not marked, so it is offered again
            // next time.
            Core.Utils.SaveDataManager.SetInt(SEEN_KEY + effectName, 1);
        }
    }

    private IEnumerator ShowEffectPopup(string effectName)
    {
        yield return new WaitForSeconds(0.2f);
        // Two unseen blocks on one level show one after the other.
        yield return new WaitUntil(() => !m_newGridEffectPopUp.activeSelf);

        HandleEffectPressed(effectName);
    }

    /// <summary>
    /// Opens the shared popup with one illustration chosen by effect name. All six are hidden first
    /// so only the match shows; an unknown name leaves the popup open and empty. Tray groups stay
    /// disabled until OnButtonPress closes it.
    /// </summary>
    private void HandleEffectPressed(string effect)
    {
        // A second request while the popup is open is dropped; ShowEffectPopup waits for it to
        // close before calling here.
        if (m_newGridEffectPopUp.activeSelf)
        {
            return;
        }

        m_newGridEffectPopUp.SetActive(true);
        m_tray.DisableAllGroups(true);

        m_numberBlocker.SetActive(false);
        m_blocker.SetActive(false);
        m_reRoll.SetActive(false);
        m_pusher.SetActive(false);
        m_burner.SetActive(false);
        m_warp.SetActive(false);
        switch (effect)
        {
            case "number_blocker":
            {
                m_numberBlocker.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("number_blocker_tutorial_played");
                break;
            }

            case "blocker":
            {
                m_blocker.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("blocker_tutorial_played");
                break;
            }

            case "re_roll":
            {
                m_reRoll.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("reroll_tutorial_played");
                break;
            }

            case "shifter":
            {
                m_pusher.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("shifter_tutorial_played");
                break;
            }

            case "death":
            {
                m_burner.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("burn_tutorial_played");
                break;
            }

            case "warp":
            {
                m_warp.SetActive(true);
                Core.Analytics.Dispatcher.SendEvent("warp_tutorial_played");
                break;
            }

            default:
            {
                break;
            }
        }
    }

    public void ShowUpgradeMessage()
    {
        m_upgradePopup.SetActive(true);
    }

    /// <summary>
    /// Opens the share link from the game settings, then swaps the current screen for the challenge
    /// screen.
    /// </summary>
    public void UpgradeOkay()
    {
        EvrarioObjects.GameSettings gameSettings = Core.Utils.MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings();
        Application.OpenURL(gameSettings.links.shareLink);
        Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.ReplaceScreen(m_challengeScreenPrefab, false);
    }

    /// <summary>
    /// Runs once, and only on level -1 before the tutorial is completed.
    /// </summary>
    public void TryBeginFTUE()
    {
        if (m_started || m_completed || Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber() != -1)
        {
            return;
        }

        m_started = true;
        DiceGroup[] diceGroups = m_tray.GetDiceGroups();
        // Later steps find each group again as child 0 of these parents.
        m_firstTrayGroup = diceGroups[0].transform.parent;
        m_secondTrayGroup = diceGroups[1].transform.parent;
        m_thirdTrayGroup = diceGroups[2].transform.parent;
        gameObject.SetActive(true);

        m_animator.PlayAnimation(ANIM_STEP1_1);

        // Every dice in the middle group gets its own sorting Canvas so it draws above the
        // overlay; only the first is kept and destroyed at step 2, the rest keep theirs.
        Transform secondGroup = m_secondTrayGroup.GetChild(0);
        Dice[] dices = secondGroup.gameObject.GetComponentsInChildren<Dice>();
        for (int i = 0; i < dices.Length; i++)
        {
            Canvas canvas = dices[i].gameObject.AddComponent<Canvas>();
            canvas.overrideSorting = true;
            canvas.sortingOrder = 1;
            if (i == 0)
            {
                m_highlightCanvas = canvas;
            }
        }

        // Only the middle group, index 1, stays usable.
        m_tray.SetGroupDisabled(true, 0);
        m_tray.SetGroupDisabled(true, 2);

        // The whole grid is locked, then the busy flag is cleared on cells (2,1), (2,2) and (3,2),
        // the spots the first placement is limited to.
        m_grid.DisableGrid(true);
        m_grid.SetGridPieceBusy(false, 2, 1);
        m_grid.SetGridPieceBusy(false, 2, 2);
        m_grid.SetGridPieceBusy(false, 3, 2);
        
        // Banner ads stay off until the click that ends step 7.
        Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.EnableBannerAds(false);
    }

    protected override void Update()
    {
        base.Update();

        // Only a fresh left click or touch press during an unfinished tutorial advances the
        // click-driven steps.
        if (m_completed || !Input.GetMouseButtonDown(0))
        {
            return;
        }

        switch (m_currentTutorial)
        {
            // Step 1 click: highlight the first group's dice, open only cell (4,2) and enable
            // group 0, then show the step 3 overlay.
            case 1:
            {
                m_currentTutorial++;
                Transform firstGroup = m_firstTrayGroup.GetChild(0);
                Dice dice = firstGroup.gameObject.GetComponentInChildren<Dice>();
                Canvas canvas = dice.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 1;

                m_grid.DisableGrid(true);
                m_grid.SetGridPieceBusy(false, 4, 2);
                m_tray.SetGroupDisabled(false, 0);

                m_animator.PlayAnimation(ANIM_STEP3_1);
                break;
            }

            // Step 3 click lifts the freeze. The grid-change event fires with the counter already
            // at 4, so HandleGridHasChanged ignores it and only other listeners react.
            case 3:
            {
                m_currentTutorial++;
                s_freezeGameplay = false;
                m_animator.PlayAnimation(ANIM_EMPTY);
                GameplayEvents.SendGridHasChangedEvent();
                break;
            }
            // Final click saves completion and turns banner ads back on; the counter moves to 8,
            // which no handler uses.
            case 7:
            {
                m_currentTutorial++;
                m_animator.PlayAnimation(ANIM_EMPTY);
                Core.Utils.MonoSingleton<LevelManager>.Instance.SetFTUECompeleted();
                Core.Utils.MonoSingleton<Core.Ads.AdsManager>.Instance.EnableBannerAds(true);
                break;
            }
        }
    }

    /// <summary>
    /// Grid changes drive steps 0 and 2: the first placement shows step 2, and the next one unlocks
    /// the grid and drops the highlight Canvas of the middle group's first dice.
    /// </summary>
    private void HandleGridHasChanged()
    {
        switch (m_currentTutorial)
        {
            case 0:
            {
                m_currentTutorial++;
                m_animator.PlayAnimation(ANIM_STEP2_1);
                break;
            }

            case 2:
            {
                m_currentTutorial++;
                m_grid.DisableGrid(false);
                Destroy(m_highlightCanvas);
                m_animator.PlayAnimation(ANIM_STEP4_1);
                break;
            }
        }
    }

    /// <summary>
    /// After the first free turn in step 4 the freeze returns, group 2 is enabled and highlighted,
    /// only cells (4,3) and (4,4) open, and undo level 0 is saved so the later undo has a state to
    /// go back to.
    /// </summary>
    private void HandleTurnComplete()
    {
        switch (m_currentTutorial)
        {
            case 4:
            {
                m_currentTutorial++;
                s_freezeGameplay = true;
                m_tray.SetGroupDisabled(false, 2);

                Transform thirdGroup = m_thirdTrayGroup.GetChild(0);
                Canvas canvas = thirdGroup.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 1;

                m_grid.DisableGrid(true);
                m_grid.SetGridPieceBusy(false, 4, 3);
                m_grid.SetGridPieceBusy(false, 4, 4);
                GameplayEvents.SendSaveEvent(0);

                m_animator.PlayAnimation(ANIM_STEP5_1);
                break;
            }
            // During step 7 each completed turn turns the undo button off again without moving the
            // counter.
            case 7:
            {
                m_undo.Disable();
                break;
            }
        }
    }

    /// <summary>
    /// Starting a turn in step 5 frees the grid and shows the undo button for step 6.
    /// </summary>
    private void HandleTurnStart()
    {
        switch (m_currentTutorial)
        {
            case 5:
            {
                m_currentTutorial++;
                m_grid.DisableGrid(false);
                m_undo.Enable();
                m_animator.PlayAnimation(ANIM_STEP6_1);
                break;
            }
        }
    }

    /// <summary>
    /// The undo in step 6 lifts the freeze, puts the third group at a fixed local position and
    /// sends it back to the tray, then shows step 7. Its grid-change event arrives at step 7 and is
    /// ignored here.
    /// </summary>
    private void HandleUndo(int undo)
    {
        switch (m_currentTutorial)
        {
            case 6:
            {
                m_currentTutorial++;
                s_freezeGameplay = false;

                Transform thirdGroup = m_thirdTrayGroup.GetChild(0);
                DiceGroup diceGroup = thirdGroup.gameObject.GetComponent<DiceGroup>();
                diceGroup.transform.localPosition = new Vector3(-102, 554, 0);
                diceGroup.MoveBackToTray();
                m_animator.PlayAnimation(ANIM_STEP7_1);
                GameplayEvents.SendGridHasChangedEvent();
                break;
            }
        }
    }

    /// <summary>
    /// Closes the effect popup opened by HandleEffectPressed and re-enables the tray groups it
    /// disabled.
    /// </summary>
    public void OnButtonPress()
    {
        m_newGridEffectPopUp.SetActive(false);
        m_tray.DisableAllGroups(false);
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.ButtonPositive);
    }
}
