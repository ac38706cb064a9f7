/*
 * Rerolls a dice that lands on this piece: a fake dice shows a new roll during the animation and
 * Apply copies that roll onto the real dice. The rolled state is written to the save on each Save
 * event, and an Undo reloads a state for the next roll. Cleanup must run to detach the static
 * event handlers added in Initialize.
 */
using UnityEngine;

public class RerollEffect : Effect
{
    private const string ANIM_REROLLIDLE = "ReRollIdle";
    private const string ANIM_REROLL = "ReRoll";
    private const string ANIM_REROLLIENTRY = "ReRollIEntry";
    private const string REROLL_SAVE_KEY = "reroll_save_key";
    private const string REROLL_DICE_SET_THIS_TURN = "reroll_dice_set_this_turn";

    /// <summary>
    /// Set in Begin from the fake dice's number and cleared once HandleSave stores it, so each roll
    /// is saved once.
    /// </summary>
    private Dice.State m_generatedDiceState;
    /// <summary>
    /// Filled by LoadState on undo and passed to GenerateFakeDice in Begin; HandleSave clears it.
    /// </summary>
    private Dice.State m_diceToGenerate;
    private int m_lastUndoState;
    private Dice m_fakeDice;

    public override void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        base.Initialize(gridPiece, blockTemplate);
        m_animator.PlayAnimation(ANIM_REROLLIDLE);
        GameplayEvents.Undo += HandleUndo;
        GameplayEvents.Save += HandleSave;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        GameplayEvents.Undo -= HandleUndo;
        GameplayEvents.Save -= HandleSave;
    }

    protected override void Begin()
    {
        base.Begin();
        Transform parent = m_gridPiece.GetRerollDiceContainer();
        m_fakeDice = m_gridPiece.GenerateFakeDice(parent, m_diceToGenerate);

        m_generatedDiceState = new Dice.State();
        m_generatedDiceState.number = m_fakeDice.GetNumber();

        m_animator.PlayAnimation(ANIM_REROLL, EndEffect);
    }

    public override void Apply()
    {
        m_targetDice.Generate(m_generatedDiceState);
    }

    protected override void EndEffect()
    {
        m_animator.PlayAnimation(ANIM_REROLLIDLE);
        m_fakeDice.Die();
        m_fakeDice = null;
        base.EndEffect();
    }

    public override void TryBegin()
    {
        // Only a dice placed this turn by the player, not one moved here by another effect,
        // triggers a reroll.
        if (m_gridPiece.WasDiceSetThisTurn() && !m_gridPiece.WasDiceSetByEffect())
        {
            base.TryBegin();
        }
    }

    public override void PlayEntryAnimation(System.Action callback = null)
    {
        m_animator.PlayAnimation(ANIM_REROLLIENTRY, callback);
    }

    private void HandleUndo(int undoLevel)
    {
        // Skips pieces whose effect never had a dice to target.
        if (m_targetDice == null)
        {
            return;
        }

        LoadState(undoLevel);
    }

    private void HandleSave(int undoLevel)
    {
        m_lastUndoState = undoLevel;
        if (m_generatedDiceState != null)
        {
            int index = m_gridPiece.GetGridIndex();
            // Key is the prefix, the grid index, then the undo level, e.g. index 5 at level 2
            // gives "reroll_save_key52".
            GamePlaySaveManager.SetString(REROLL_SAVE_KEY + (index) + undoLevel, JsonUtility.ToJson(m_generatedDiceState));
            m_generatedDiceState = null;
            m_diceToGenerate = null;
        }
    }

    private void LoadState(int undoLevel)
    {
        string diceState = GamePlaySaveManager.GetString(REROLL_SAVE_KEY, m_gridPiece.GetGridIndex() + m_lastUndoState.ToString());
        m_diceToGenerate = JsonUtility.FromJson<Dice.State>(diceState);
    }
}
