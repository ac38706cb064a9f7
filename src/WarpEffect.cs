/*
 * Moves the dice on its piece to a random grid piece that can accept a teleport. Begin moves the
 * real dice to the target at once and hides it, showing fake copies leaving here and arriving
 * there; Apply plays the arrival, then the target's own entry clip or an empty clip calls
 * EndEffect, which clears this piece and the pending flag. The target is flagged warp-in pending
 * in between so its own effect does not start. The chosen index is saved on each Save event, and
 * an Undo loads one back so the next warp can reuse it instead of rolling again.
 */
using System.Collections.Generic;
using UnityEngine;

public class WarpEffect : Effect
{
    private const string ANIM_EMPTY = "Empty";
    private const string ANIM_WARPIDLE = "WarpIdle";
    private const string ANIM_WARPOUTEFFECT = "WarpOut";
    private const string ANIM_WARPINEFFECT = "WarpIn";
    private const string ANIM_WARPENTRY = "WarpEntry";
    private const string WARP_SAVE_KEY = "warp_save_key";
    private const string SFX_WARP_OUT = "WarpOut";

    private GridPiece m_targetGridPiece;
    private Dice m_fakeDice;
    private Dice m_targetFakeDice;
    private List<GridPiece> m_avaliableGridPieces;
    /// <summary>
    /// Index into m_avaliableGridPieces chosen by the current warp; -1 when none has happened since
    /// the last save.
    /// </summary>
    private int m_generatedIndex = -1;
    /// <summary>
    /// Index loaded by an undo for Begin to reuse; -1 means pick at random.
    /// </summary>
    private int m_indexToGenerate = -1;
    private int m_lastUndoState;

    public override void Initialize(GridPiece gridPiece, TensServerObjects.LevelBlockTemplate blockTemplate)
    {
        base.Initialize(gridPiece, blockTemplate);
        m_animator.PlayAnimation(ANIM_WARPIDLE);
        GameplayEvents.Undo += HandleUndo;
        GameplayEvents.Save += HandleSave;
    }

    public override void Cleanup()
    {
        base.Cleanup();
        GameplayEvents.Undo -= HandleUndo;
        GameplayEvents.Save -= HandleSave;
    }

    public override void TryBegin()
    {
        GridPiece[][] gridPieces = m_gridPiece.GetGrid();
        m_avaliableGridPieces = new List<GridPiece>();
        // GetLength(0) on a jagged array equals its row count; each row is walked by its own
        // length.
        for (int i = 0; i < gridPieces.GetLength(0); i++)
        {
            for (int j = 0; j < gridPieces[i].Length; j++)
            {
                if (gridPieces[i][j].CanRecieveTeleport())
                {
                    m_avaliableGridPieces.Add(gridPieces[i][j]);
                }
            }
        }

        // Requires at least one target and no warp already in progress on this piece.
        if (m_avaliableGridPieces.Count > 0 && !m_isActive)
        {
            base.TryBegin();
        }
    }

    protected override void Begin()
    {
        base.Begin();
        Transform parent = m_gridPiece.GetWarpOutDiceContainer();
        m_fakeDice = m_gridPiece.GenerateFakeDice(parent, m_targetDice.GetState());

        // Either roll, e.g. 0 to 3 for four targets since the upper bound is exclusive, or reuse
        // the loaded index once and reset it to -1; m_generatedIndex holds the result either way
        // for the next save.
        if (m_indexToGenerate == -1)
        {
            m_generatedIndex = Random.Range(0, m_avaliableGridPieces.Count);
            m_indexToGenerate = m_generatedIndex;
        }
        else
        {
            m_generatedIndex = m_indexToGenerate;
            m_indexToGenerate = -1;
        }

        m_targetGridPiece = m_avaliableGridPieces[m_generatedIndex];
        // The real dice moves to the target now and is hidden below; only the fakes are seen until
        // PlayTargetEntryAnimation shows it.
        m_targetGridPiece.SetDice(m_targetDice, true, false);
        // Makes Effect.TryBegin on the target skip, so the target's effect waits until EndEffect
        // clears this.
        m_targetGridPiece.SetWarpInPending(true);

        Transform targetParent = m_targetGridPiece.GetWarpInDiceContainer();
        m_targetFakeDice = m_targetGridPiece.GenerateFakeDice(targetParent, m_targetDice.GetState());
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.WarpOut);

        m_targetDice.gameObject.SetActive(false);
        m_animator.PlayAnimation(ANIM_WARPOUTEFFECT);
    }

    public override void Apply()
    {
        // Without an active warp there is no target to animate.
        if (!m_isActive)
        {
            return;
        }

        m_targetGridPiece.GetAnimator().PlayAnimation(ANIM_WARPINEFFECT, PlayTargetEntryAnimation);
    }

    public void PlayTargetEntryAnimation()
    {
        Effect effect = m_targetGridPiece.GetEffect();
        if (effect != null)
        {
            // Either path ends this warp through the callback once the target's clip finishes.
            effect.PlayEntryAnimation(EndEffect);
        }
        else
        {
            m_targetGridPiece.GetAnimator().PlayAnimation(ANIM_EMPTY, EndEffect);
        }

        if (m_targetFakeDice != null)
        {
            m_targetFakeDice.Die();
            m_targetFakeDice = null;
        }

        if (m_targetDice != null)
        {
            m_targetDice.gameObject.SetActive(true);
        }
    }

    protected override void EndEffect()
    {
        m_targetGridPiece.SetWarpInPending(false);
        // Clears the source piece only now; the dice has belonged to the target since Begin.
        m_gridPiece.SetDice(null, false, false);
        if (m_fakeDice != null)
        {
            m_fakeDice.Die();
            m_fakeDice = null;
        }

        m_animator.PlayAnimation(ANIM_WARPENTRY);
        base.EndEffect();
    }

    public override void PlayEntryAnimation(System.Action callback = null)
    {
        m_animator.PlayAnimation(ANIM_WARPENTRY, callback);
        if (m_fakeDice != null)
        {
            m_fakeDice.Die();
            m_fakeDice = null;
        }
    }

    private void HandleUndo(int undoLevel)
    {
        if (m_targetDice == null)
        {
            return;
        }

        LoadState(undoLevel);
    }

    private void HandleSave(int undoLevel)
    {
        m_lastUndoState = undoLevel;
        int index = m_gridPiece.GetGridIndex();
        // Key is the prefix, the grid index, then the undo level, e.g. index 7 at level 0 gives
        // "warp_save_key70"; -1 is stored when no warp happened since the last save.
        GamePlaySaveManager.SetInt(WARP_SAVE_KEY + (index) + undoLevel, m_generatedIndex);
        m_generatedIndex = -1;
        m_indexToGenerate = -1;
    }

    private void LoadState(int undoLevel)
    {
        // Reads with the level from the last save and defaults to -1, so a missing entry makes the
        // next warp roll at random.
        m_indexToGenerate = GamePlaySaveManager.GetInt(WARP_SAVE_KEY + m_gridPiece.GetGridIndex() + m_lastUndoState, -1);
    }
}
