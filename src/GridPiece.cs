/*
 * Models one grid cell, and through a static list of every live cell, the whole grid. Init must
 * run before any neighbour lookup, because GetNeighbour, GetGridIndex and GetGrid read the
 * creator's jagged array, indexed row first as grid[y][x]. Line operations (GetTotal,
 * GetLastPiece, PlayAnimations) start at a cell and step toward the edge through GetNeighbour
 * until it returns null. Whether a cell can accept a dice depends on three things together: the
 * dice it holds, its block, and the warp flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Core.Utils;
using UI;
using UnityEngine;

/// <summary>
/// One cell of the grid: holds at most one dice and at most one block (Effect). y = 0 is the top
/// row, so UP is y - 1 and DOWN is y + 1.
/// </summary>
public class GridPiece : BaseBehaviour
{
    public enum Direction { NONE, LEFT, RIGHT, UP, DOWN }

    [SerializeField]
    private Transform m_diceContainer;
    [SerializeField]
    private Transform m_rerollDiceContainer;
    [SerializeField]
    private Transform m_warpOutDiceContainer;
    [SerializeField]
    private Transform m_warpInDiceContainer;

    /// <summary>
    /// Shared by every cell. Each cell adds itself in Awake and removes itself in OnDestroy, so
    /// ResetDiceOnGrid walks the cells registered at that moment.
    /// </summary>
    private static readonly List<GridPiece> s_pieces = new List<GridPiece>();

    private UIAnimator m_animator;
    private GridCreator m_grid;
    private int m_x;
    private int m_y;
    private Dice m_dice;
    private Effect m_effect;
    /// <summary>
    /// Only written by SetBusy and read by IsBusy; nothing else in the cell looks at it.
    /// </summary>
    private bool m_busy;
    /// <summary>
    /// Both turn flags are written by every SetDice call, including one with a null dice, and reset
    /// together by ClearTurnFlags.
    /// </summary>
    private bool m_setThisTurn;
    private bool m_setByEffect;
    /// <summary>
    /// While set, CanTakeDice and CanRecieveTeleport return false even though the cell may still be
    /// empty.
    /// </summary>
    private bool m_warpInPending;

    protected override void Awake()
    {
        base.Awake();
        m_animator = GetComponent<UIAnimator>();
        s_pieces.Add(this);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        s_pieces.Remove(this);
    }

    public void Init(GridCreator grid, int x, int y)
    {
        m_grid = grid;
        m_x = x;
        m_y = y;
    }

    /// <summary>
    /// Removes every dice from every grid cell.
    /// </summary>
    public static void ResetDiceOnGrid()
    {
        // DestroyDice calls Die on the held dice without a check, so empty cells must be skipped
        // here.
        for (int i = 0; i < s_pieces.Count; i++)
        {
            if (s_pieces[i].m_dice != null)
            {
                s_pieces[i].DestroyDice();
            }
        }
        Dice.ResetDiceAnimating();
    }

    public void SetDice(Dice dice, bool setByEffect = false, bool setThisTurn = true)
    {
        m_dice = dice;
        m_setByEffect = setByEffect;
        m_setThisTurn = setThisTurn;
        // A null dice empties the cell but still overwrites both turn flags.
        if (dice != null)
        {
            dice.SetGridPiece(this);
            // Parenting with worldPositionStays false and then zeroing the local transform centres
            // the dice in the container. ShiftDiceCoroutine undoes the position afterwards so the
            // move can be animated.
            dice.transform.SetParent(m_diceContainer, false);
            dice.transform.localPosition = Vector3.zero;
            dice.transform.localRotation = Quaternion.identity;
        }
    }

    public Dice GetDice()
    {
        return m_dice;
    }

    /// <summary>
    /// Precondition: the cell holds a dice. Callers check GetDice or m_dice first.
    /// </summary>
    public void DestroyDice()
    {
        m_dice.Die();
        m_dice = null;
    }

    public bool WasDiceSetThisTurn()
    {
        return m_setThisTurn;
    }

    public bool WasDiceSetByEffect()
    {
        return m_setByEffect;
    }

    public void ClearTurnFlags()
    {
        m_setThisTurn = m_setByEffect = false;
    }

    public bool IsBusy()
    {
        return m_busy;
    }

    public void SetBusy(bool busy)
    {
        m_busy = busy;
    }

    /// <summary>
    /// A cell takes a dice when it holds none, has no blocker and no warp is arriving.
    /// </summary>
    public bool CanTakeDice()
    {
        return m_dice == null && !(m_effect is BlockerEffect) && !m_warpInPending;
    }

    public bool CanRecieveTeleport()
    {
        return CanTakeDice();
    }

    public GridPiece GetNeighbour(Direction direction)
    {
        // Example: from (2,3), UP gives (2,2) and RIGHT gives (3,3). NONE leaves the cell
        // unchanged but is rejected below.
        int x = m_x + (direction == Direction.RIGHT ? 1 : direction == Direction.LEFT ? -1 : 0);
        int y = m_y + (direction == Direction.DOWN ? 1 : direction == Direction.UP ? -1 : 0);
        GridPiece[][] grid = m_grid.GetGrid();
        // y is checked before grid[y] is read, and x is checked against that row's own length.
        // Returning null for NONE, rather than this cell, is what ends every walk loop.
        if (direction == Direction.NONE || y < 0 || y >= grid.Length || x < 0 || x >= grid[y].Length)
        {
            return null;
        }
        return grid[y][x];
    }

    /// <summary>
    /// The dice numbers and block values from this cell to the edge in that direction.
    /// </summary>
    public int GetTotal(Direction direction)
    {
        int total = 0;
        // Includes this cell. Example: a dice showing 3 here, a block of value 2 next, and a dice
        // showing 4 at the edge gives 3 + 2 + 4 = 9. With NONE only this cell counts.
        for (GridPiece piece = this; piece != null; piece = piece.GetNeighbour(direction))
        {
            if (piece.m_dice != null)
            {
                total += piece.m_dice.GetNumber();
            }
            if (piece.m_effect != null)
            {
                total += piece.m_effect.GetValue();
            }
        }
        return total;
    }

    public GridPiece GetLastPiece(Direction direction)
    {
        GridPiece piece = this;
        // With NONE, or at the edge already, this cell itself is returned.
        while (piece.GetNeighbour(direction) != null)
        {
            piece = piece.GetNeighbour(direction);
        }
        return piece;
    }

    /// <summary>
    /// Each dice from this cell to the edge plays its line animation, or explodes and flies to the
    /// score when destroy is set; onFinish runs once every dice has finished.
    /// </summary>
    public void PlayAnimations(Direction direction, Action onFinish, bool destroy = true)
    {
        List<Dice> dice = new List<Dice>();
        for (GridPiece piece = this; piece != null; piece = piece.GetNeighbour(direction))
        {
            if (piece.m_dice != null)
            {
                dice.Add(piece.m_dice);
                // With destroy set, the cells are emptied before any animation runs, so they can
                // take new dice while the old ones are still animating.
                if (destroy)
                {
                    piece.m_dice = null;
                }
            }
        }
        int remaining = dice.Count;
        Action diceDone = delegate ()
        {
            remaining--;
            if (remaining == 0 && onFinish != null)
            {
                onFinish();
            }
        };
        // With no dice, no diceDone call would ever come, so onFinish runs at once. Otherwise it
        // runs on the last callback; for example, with 3 dice it runs on the third.
        if (remaining == 0 && onFinish != null)
        {
            onFinish();
        }
        for (int i = 0; i < dice.Count; i++)
        {
            dice[i].PlayAnim(direction, destroy, diceDone);
        }
    }

    public UIAnimator GetAnimator()
    {
        return m_animator;
    }

    public int GetGridIndex()
    {
        // Row-major index, using row 0's width. Example: with 5 columns, cell (2,3) gives 3 * 5 +
        // 2 = 17.
        return m_y * m_grid.GetGrid()[0].Length + m_x;
    }

    public GridPiece[][] GetGrid()
    {
        return m_grid.GetGrid();
    }

    #region blocks
    public Effect GetEffect()
    {
        return m_effect;
    }

    public void SetEffect(Effect effect)
    {
        // Nothing is cached; CanTakeDice reads the block type live, so setting a BlockerEffect
        // closes the cell immediately.
        m_effect = effect;
    }

    public bool WarpInPending()
    {
        return m_warpInPending;
    }

    public void SetWarpInPending(bool pending)
    {
        m_warpInPending = pending;
    }

    public void OnEffectEnded()
    {
        m_grid.OnEffectEnded();
    }

    /// <summary>
    /// Tapping the cell shows the popup of its block.
    /// </summary>
    public void OnPressed()
    {
        // A cell without a block ignores the tap.
        if (m_effect != null)
        {
            GameplayEvents.SendEffectPressedEvent(m_effect.GetEffectName());
        }
    }

    public Transform GetRerollDiceContainer()
    {
        return m_rerollDiceContainer;
    }

    public Transform GetWarpOutDiceContainer()
    {
        return m_warpOutDiceContainer;
    }

    public Transform GetWarpInDiceContainer()
    {
        return m_warpInDiceContainer;
    }

    /// <summary>
    /// A dice for show, made from the state, or with a new random number when there is none.
    /// </summary>
    public Dice GenerateFakeDice(Transform parent, Dice.State state)
    {
        // Built from the prefab of the currently selected skin and placed under parent at local
        // coordinates.
        Dice dice = Instantiate(ThemeManager.Instance.GetCurrentDiceSkin().dicePrefab, parent, false);
        if (state == null)
        {
            dice.GenerateNew(-1, (int)DiceGroup.Shape.SINGLE, m_grid.GetScore());
        }
        else
        {
            dice.Generate(state);
        }
        return dice;
    }

    public bool CanShiftDice(Direction direction)
    {
        GridPiece next = GetNeighbour(direction);
        // Needs a dice here and an in-bounds neighbour that CanTakeDice allows.
        return m_dice != null && next != null && next.CanTakeDice();
    }

    public IEnumerator ShiftDiceCoroutine(Direction direction)
    {
        // Precondition: CanShiftDice(direction) is true. Otherwise next or dice is null.
        GridPiece next = GetNeighbour(direction);
        Dice dice = m_dice;
        // This cell is cleared before next takes the dice, so the dice is never held by two cells.
        m_dice = null;
        Vector3 from = dice.transform.position;
        // The shifted dice is marked as both set this turn and set by an effect.
        next.SetDice(dice, true, true);
        // SetDice snapped the dice to the new container. Restoring its old world position lets the
        // animation move it visibly from here to there.
        dice.transform.position = from;
        yield return dice.AnimateToLocation(next.m_diceContainer.position);
    }
    #endregion
}
