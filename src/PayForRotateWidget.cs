/*
 * Holds three tray and turn widgets. PayForRotateWidget is bound to its tray by Init, then
 * Configure points it at a slot's group and shows the button only when that group can rotate;
 * DiceGroupPlaced hides it. A press rotates straight away once rotation is allowed. Otherwise it
 * goes through UnlockRotate, and only a free unlock or a finished rewarded ad reaches Unlock.
 * Unlock counts the use, allows rotation and tells the tray. ShuffleTray exposes its slot
 * transforms. UndoButton is enabled by TurnComplete, disabled by Restart and by its own click, and
 * steps the saved current_undo slot back cyclically.
 */
using Core.Ads;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The rotate button under a tray slot. For a piece that may rotate, a press first unlocks
/// rotation (through a rewarded ad, or free in the tutorial), and each later press rotates it.
/// </summary>
public class PayForRotateWidget : BaseBehaviour
{
    private const string ROTATE_PRESSED_KEY = "rotate_pressed";
    private const string NUM_ROTATES_USED_KEY = "num_rotates_used";

    [SerializeField]
    private Button m_rotateButton;

    private DiceGroupTray m_tray;
    private DiceGroup m_group;

    public void Init(DiceGroupTray tray)
    {
        m_tray = tray;
    }

    public void Configure(DiceGroup group)
    {
        m_group = group;
        m_rotateButton.gameObject.SetActive(group != null && group.CanRotate());
    }

    public void DiceGroupPlaced()
    {
        Configure(null);
    }

    public Button GetRotateButton()
    {
        return m_rotateButton;
    }

    public void OnRotatePressed()
    {
        if (!m_rotateButton.interactable || m_group == null)
        {
            return;
        }
        if (m_group.IsRotateAllowed())
        {
            m_group.TryRotate();
            return;
        }
        // Saved before the ad is requested, so the press is recorded whatever the ad's outcome.
        SaveDataManager.SetBool(ROTATE_PRESSED_KEY, true);
        UnlockRotate("button", false);
    }

    public void UnlockRotate(string reason, bool free)
    {
        if (free)
        {
            Unlock(reason);
            return;
        }
        AdsManager.Instance.ShowUserRequestedAd(delegate (AdsManager.VideoResult result)
        {
            // Only a Finished result unlocks. Any other result leaves rotation locked and counts
            // nothing.
            if (result == AdsManager.VideoResult.Finished)
            {
                Unlock(reason);
            }
        }, "reward_ad_rotate");
    }

    private void Unlock(string reason)
    {
        // Level number and that level's current undo slot joined as text. For example, level 4 at
        // slot 2 gives "42", so the use count is kept per level and per undo step.
        string key = LevelManager.Instance.GetLevelNumber().ToString() + SaveDataManager.GetInt("current_undo", LevelManager.Instance.GetLevelNumber().ToString(), 0);
        GamePlaySaveManager.SetInt(NUM_ROTATES_USED_KEY, key, GamePlaySaveManager.GetInt(NUM_ROTATES_USED_KEY, key, 0) + 1);
        m_group.AllowRotate();
        m_tray.RotationActivated();
        Core.Analytics.Dispatcher.SendEvent("rotate_unlocked", "reason", reason);
    }
}

/// <summary>
/// A tray of three slots, each with its rotate widget container.
/// </summary>
public class ShuffleTray : BaseBehaviour
{
    [SerializeField]
    private RectTransform[] m_spawnPoints;
    [SerializeField]
    private RectTransform[] m_rotationContainers;

    public RectTransform[] GetSpawnPoints()
    {
        return m_spawnPoints;
    }

    public RectTransform[] GetRotationContainers()
    {
        return m_rotationContainers;
    }
}

/// <summary>
/// Returns the game to the previous undo level, once after each completed turn.
/// </summary>
public class UndoButton : BaseBehaviour
{
    [SerializeField]
    private Button m_button;
    [SerializeField]
    private DiceGroupTray m_tray;

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.TurnComplete += Enable;
        GameplayEvents.Restart += Disable;
        // Starts disabled, so no undo is possible before the first completed turn.
        Disable();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.TurnComplete -= Enable;
        GameplayEvents.Restart -= Disable;
    }

    public void Enable()
    {
        m_button.interactable = true;
    }

    public void Disable()
    {
        m_button.interactable = false;
    }

    public void OnClicked()
    {
        string level = LevelManager.Instance.GetLevelNumber().ToString();
        int numLevels = TensGameSettingsManager.Instance.GetGameSettings().numUndos + 1;
        // Adding numLevels - 1 instead of subtracting 1 keeps the modulo non-negative. Example:
        // numUndos 3 gives slots 0 to 3; slot 0 steps back to 3, and slot 2 to 1.
        int undoLevel = (SaveDataManager.GetInt("current_undo", level, 0) + numLevels - 1) % numLevels;
        // Undo only steps back to a turn that was saved.
        if (!m_button.interactable || !m_tray.HasSave(undoLevel))
        {
            return;
        }
        // Disabled before saving, so a second click has to wait for the next TurnComplete.
        Disable();
        SaveDataManager.SetInt("current_undo", level, undoLevel);
        GameplayEvents.SendUndoEvent(undoLevel);
    }
}
