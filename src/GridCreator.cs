/*
 * Lays out a width-by-height grid of GridPiece cells centred on the layout group, adds a Counter
 * to the right of each row and above each column, and attaches the current level's block effects
 * to their cells. A turn opens on TurnStarted, and Update then advances it one step per frame. It
 * waits for active block effects and lets blocks whose cell holds a dice try to begin. It then
 * raises GridHasChanged once and waits for counter, dice and score animations and any tutorial
 * freeze before completing the turn. Completing moves the current undo slot round a ring of
 * numUndos + 1 slots, spawns new tray groups, raises Save and checks for game over. Save and Undo
 * write and read every cell's dice state as JSON under the level number and undo slot.
 */
using System.Collections.Generic;
using Core.Utils;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the grid of cells with a counter per row and column and the level's blocks, and runs
/// each turn: blocks act, the counters recount, and once nothing animates the turn completes and
/// is saved under the next undo level.
/// </summary>
public class GridCreator : BaseBehaviour
{
    /// <summary>
    /// HandleSave and LoadGrid pass the level number and undo slot joined as text as the second key
    /// part, so level -1 at slot 2 uses "-12".
    /// </summary>
    public const string GRID_SAVE_KEY = "grid_state_";
    private const string TURNS_COMPLETED_KEY = "TurnsCompleted";
    /// <summary>
    /// ScoreBar.Start reads this same key through the literal "current_undo", so the two must stay
    /// equal; the value is stored per level number.
    /// </summary>
    private const string CURRENT_UNDO_KEY = "current_undo";

    /// <summary>
    /// Grid size in cells; the Inspector value replaces these defaults, and Start reads both to
    /// size m_grid and to place cells and counters.
    /// </summary>
    [SerializeField]
    private int m_width = 5;
    [SerializeField]
    private int m_height = 5;
    [SerializeField]
    private GridPiece m_gridPiecePrefab;
    [SerializeField]
    private Counter m_counterPrefab;
    /// <summary>
    /// Its cellSize and spacing give the step between cell centres and the hit box in
    /// IsPointOverGridPiece; Start parents the cells to its transform but positions them itself.
    /// </summary>
    [SerializeField]
    private GridLayoutGroup m_layoutGroup;
    [SerializeField]
    private ScoreBar m_scoreBar;
    [SerializeField]
    private DiceGroupTray m_tray;
    [SerializeField]
    private FTUE m_ftue;

    /// <summary>
    /// Wrapper that lets JsonUtility serialize the array: cells has one entry per grid cell,
    /// indexed by GridPiece.GetGridIndex, and HandleSave writes null for a cell with no dice.
    /// </summary>
    [System.Serializable]
    private class GridState
    {
        public Dice.State[] cells = null;
    }

    /// <summary>
    /// Indexed [y][x]; Start places row 0 at the top and column 0 at the left.
    /// </summary>
    private GridPiece[][] m_grid;
    /// <summary>
    /// Cells that carry a block effect, in the level's template order, which is also the order in
    /// which BeginEffects tries them.
    /// </summary>
    private readonly List<GridPiece> m_blockPieces = new List<GridPiece>();
    /// <summary>
    /// Effects that have had their one try this turn, whether or not they began; HandleTurnStarted
    /// clears it.
    /// </summary>
    private readonly List<Effect> m_actedThisTurn = new List<Effect>();

    private bool m_turnInProgress;
    /// <summary>
    /// Set at turn start and by OnEffectEnded; Update clears it and runs BeginEffects once every
    /// effect is idle.
    /// </summary>
    private bool m_checkEffects;
    private bool m_gridChangeSent;
    /// <summary>
    /// False until the starting grid has been saved or loaded; when Update finds it false it saves
    /// the current grid, which also happens after a restart.
    /// </summary>
    private bool m_startSaved;
    /// <summary>
    /// Set only when Start loaded a save, so the no-moves check for a resumed game runs once, on
    /// the first Update.
    /// </summary>
    private bool m_checkResumed;

    /// <summary>
    /// While the bomb waits for a counter click, the pieces stay put.
    /// </summary>
    public static bool IsCentreBombAnimating()
    {
        return Counter.IsBombAnimating();
    }

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.TurnStarted += HandleTurnStarted;
        GameplayEvents.Save += HandleSave;
        GameplayEvents.Undo += HandleUndo;
        GameplayEvents.Restart += HandleRestart;
    }

    protected override void OnDestroy()
    {
        // Without this the static events would keep calling this destroyed object; afterwards each
        // block effect is given its Cleanup.
        base.OnDestroy();
        GameplayEvents.TurnStarted -= HandleTurnStarted;
        GameplayEvents.Save -= HandleSave;
        GameplayEvents.Undo -= HandleUndo;
        GameplayEvents.Restart -= HandleRestart;
        for (int i = 0; i < m_blockPieces.Count; i++)
        {
            m_blockPieces[i].GetEffect().Cleanup();
        }
    }

    protected override void Start()
    {
        base.Start();
        // Step between neighbouring cell centres: with cellSize 100 and spacing 10 it is 110.
        Vector2 pitch = m_layoutGroup.cellSize + m_layoutGroup.spacing;
        m_grid = new GridPiece[m_height][];
        for (int y = 0; y < m_height; y++)
        {
            m_grid[y] = new GridPiece[m_width];
            for (int x = 0; x < m_width; x++)
            {
                GridPiece piece = Instantiate(m_gridPiecePrefab, m_layoutGroup.transform, false);
                // Centres the grid on the layout transform: with width 5 and pitch 110, x from 0
                // to 4 gives -220 to 220, and y = 0 gives +220, the top row.
                piece.transform.localPosition = new Vector3((x - (m_width - 1) * 0.5f) * pitch.x, ((m_height - 1) * 0.5f - y) * pitch.y, 0);
                piece.Init(this, x, y);
                m_grid[y][x] = piece;
            }
        }
        for (int y = 0; y < m_height; y++)
        {
            Counter counter = Instantiate(m_counterPrefab, transform, false);
            // Each row counter sits one step right of the row's last cell and each column counter
            // one step above the column's top cell; Configure is given that end cell.
            counter.transform.position = m_grid[y][m_width - 1].transform.position + new Vector3(pitch.x, 0, 0);
            counter.Configure(Counter.Axis.ROW, m_grid[y][m_width - 1]);
        }
        for (int x = 0; x < m_width; x++)
        {
            Counter counter = Instantiate(m_counterPrefab, transform, false);
            counter.transform.position = m_grid[0][x].transform.position + new Vector3(0, pitch.y, 0);
            counter.Configure(Counter.Axis.COLUMN, m_grid[0][x]);
        }
        // Blocks are attached before the first GridHasChanged below, so that recount already sees
        // them.
        CreateBlocks();

        // The endless game resumes from its save at the current undo level, an unfinished tutorial
        // from an empty grid; the counters count what the grid starts with.
        m_startSaved = LevelManager.Instance.GetLevelNumber() < 0 && LevelManager.Instance.GetFTUECompeleted() && LoadGrid(GetCurrentUndo());
        m_checkResumed = m_startSaved;
        // An empty grid with no blocks has nothing to count, so no GridHasChanged is sent.
        if (m_startSaved || m_blockPieces.Count > 0)
        {
            GameplayEvents.SendGridHasChangedEvent();
        }
    }

    private void CreateBlocks()
    {
        LevelBlockTemplate[] blocks = LevelManager.Instance.GetCurrentLevel().blocks;
        for (int i = 0; i < blocks.Length; i++)
        {
            LevelBlockTemplate template = blocks[i];
            Effect effect = null;
            // template.effect must be one of these five strings; any other leaves effect null at
            // the Initialize call below.
            switch (template.effect)
            {
                case "blocker":
                    effect = new BlockerEffect(template);
                    break;
                case "shifter":
                    effect = new ShifterEffect(template);
                    break;
                case "death":
                    effect = new BurnEffect();
                    break;
                case "re_roll":
                    effect = new RerollEffect();
                    break;
                case "warp":
                    effect = new WarpEffect();
                    break;
            }
            // template.x and template.y must lie inside the grid; note the [y][x] order.
            GridPiece piece = m_grid[template.y][template.x];
            effect.Initialize(piece, template);
            piece.SetEffect(effect);
            m_blockPieces.Add(piece);
            m_ftue.CheckSeenBlockType(piece);
        }
    }

    /// <summary>
    /// Each step that acts returns, so the next step starts on a later frame. For example: after
    /// TurnStarted, the next frame finds no active effect, BeginEffects starts one and Update
    /// returns. Frames pass while it is active. When it ends it sets m_checkEffects, and
    /// BeginEffects finds nothing new. The next frame GridHasChanged is sent, and later frames wait
    /// on animations until CompleteTurn.
    /// </summary>
    protected override void Update()
    {
        base.Update();
        if (!m_startSaved)
        {
            // A first save of the start, after every piece has spawned, for the first undo.
            m_startSaved = true;
            GameplayEvents.SendSaveEvent(GetCurrentUndo());
        }
        if (m_checkResumed)
        {
            // A resumed game may have been left with no moves; its tray has spawned by now.
            m_checkResumed = false;
            CheckNoMovesLeft();
        }
        if (!m_turnInProgress)
        {
            return;
        }
        // Any block effect still running holds back every later step, including the next
        // BeginEffects pass.
        for (int i = 0; i < m_blockPieces.Count; i++)
        {
            if (m_blockPieces[i].GetEffect().IsActive())
            {
                return;
            }
        }
        if (m_checkEffects)
        {
            m_checkEffects = false;
            if (BeginEffects())
            {
                return;
            }
        }
        // Sent once per turn and followed by a return, so the animation checks below run no
        // earlier than the next frame.
        if (!m_gridChangeSent)
        {
            m_gridChangeSent = true;
            GameplayEvents.SendGridHasChangedEvent();
            return;
        }
        // While the tutorial freezes gameplay the turn stays open, so its ten waits too.
        if (Counter.IsAnimating() || Dice.IsAnimating() || ScoreBar.IsAnimating() || FTUE.FreezeGameplay())
        {
            return;
        }
        CompleteTurn();
    }

    /// <summary>
    /// Each block whose cell holds a dice gets one try a turn; those that begin apply at once.
    /// </summary>
    private bool BeginEffects()
    {
        bool begun = false;
        for (int i = 0; i < m_blockPieces.Count; i++)
        {
            GridPiece piece = m_blockPieces[i];
            Effect effect = piece.GetEffect();
            // Skipped are effects that already tried this turn, cells with no dice and cells with
            // a pending warp-in. The effect is recorded before TryBegin, so one that does not
            // begin is not retried this turn. Several can begin in one pass, and a result of true
            // makes Update wait for them.
            if (m_actedThisTurn.Contains(effect) || piece.GetDice() == null || piece.WarpInPending())
            {
                continue;
            }
            m_actedThisTurn.Add(effect);
            effect.TryBegin();
            if (effect.IsActive())
            {
                effect.Apply();
                begun = true;
            }
        }
        return begun;
    }

    public void OnEffectEnded()
    {
        // A block that ended may have moved a dice onto another block's cell.
        m_checkEffects = true;
    }

    private void HandleTurnStarted()
    {
        // Reopens the turn: Update stops returning early and works again through effects,
        // GridHasChanged and completion.
        m_turnInProgress = true;
        m_checkEffects = true;
        m_gridChangeSent = false;
        m_actedThisTurn.Clear();
    }

    private void CompleteTurn()
    {
        m_turnInProgress = false;
        // Every cell's per-turn flags are cleared before the next turn can start.
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                m_grid[y][x].ClearTurnFlags();
            }
        }
        // A running total across all levels, kept in PlayerPrefs directly rather than through
        // SaveDataManager.
        PlayerPrefs.SetInt(TURNS_COMPLETED_KEY, PlayerPrefs.GetInt(TURNS_COMPLETED_KEY, 0) + 1);

        int numLevels = TensGameSettingsManager.Instance.GetGameSettings().numUndos + 1;
        // Undo slots form a ring: with numUndos 3 there are 4 slots, and after slot 3 comes (3 +
        // 1) % 4 = 0, so the oldest save is overwritten.
        int undoLevel = (GetCurrentUndo() + 1) % numLevels;
        // Stored before TurnComplete and Save are raised, so GetCurrentUndo already returns the
        // new slot while their handlers run.
        SaveDataManager.SetInt(CURRENT_UNDO_KEY, LevelNumber(), undoLevel);
        GameplayEvents.SendTurnCompleteEvent();
        m_tray.SpawnDiceGroups();
        GameplayEvents.SendSaveEvent(undoLevel);
        // Runs after SpawnDiceGroups, so it tests the groups just spawned.
        CheckNoMovesLeft();
    }

    private void CheckNoMovesLeft()
    {
        if (IsGameOver(m_tray.GetDiceGroups()))
        {
            GameplayEvents.SendNoMovesLeftEvent();
        }
    }

    private string LevelNumber()
    {
        // Level number as text for save keys; the endless game has a negative number.
        return LevelManager.Instance.GetLevelNumber().ToString();
    }

    private int GetCurrentUndo()
    {
        // Gives slot 0 when nothing is stored for this level.
        return SaveDataManager.GetInt(CURRENT_UNDO_KEY, LevelNumber(), 0);
    }

    #region save
    private void HandleSave(int undoLevel)
    {
        GridState state = new GridState();
        state.cells = new Dice.State[m_width * m_height];
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                Dice dice = m_grid[y][x].GetDice();
                // Stored by grid index, not by x and y, so LoadGrid must read back through the
                // same GetGridIndex.
                state.cells[m_grid[y][x].GetGridIndex()] = dice != null ? dice.GetState() : null;
            }
        }
        SaveDataManager.SetString(GRID_SAVE_KEY, LevelNumber() + undoLevel, JsonUtility.ToJson(state));
    }

    private void HandleUndo(int undoLevel)
    {
        // If the slot holds no save, LoadGrid returns without touching the grid, and the counters
        // still recount it.
        LoadGrid(undoLevel);
        GameplayEvents.SendGridHasChangedEvent();
    }

    /// <summary>
    /// Every existing dice is destroyed first, so cells that are empty in the save end up empty.
    /// state.cells must cover every grid index, as it does when HandleSave wrote it from a grid of
    /// the same size. Returns false and changes nothing when the JSON gives no state.
    /// </summary>
    private bool LoadGrid(int undoLevel)
    {
        GridState state = JsonUtility.FromJson<GridState>(SaveDataManager.GetString(GRID_SAVE_KEY, LevelNumber() + undoLevel));
        if (state == null)
        {
            return false;
        }
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                GridPiece piece = m_grid[y][x];
                if (piece.GetDice() != null)
                {
                    piece.DestroyDice();
                }
                Dice.State diceState = state.cells[piece.GetGridIndex()];
                if (diceState != null)
                {
                    piece.SetDice(piece.GenerateFakeDice(piece.transform, diceState), false, false);
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Puts the current slot back to 0 and drops any open turn; clearing m_startSaved makes the
    /// next Update save the grid at slot 0 as the new start.
    /// </summary>
    private void HandleRestart()
    {
        SaveDataManager.SetInt(CURRENT_UNDO_KEY, LevelNumber(), 0);
        m_turnInProgress = false;
        m_startSaved = false;
    }
    #endregion

    #region queries
    /// <summary>
    /// World-space hit test: a point is over a cell when it lies within half the cell size, times
    /// the cell's lossy scale, of the cell centre on both axes; cellSize 100 at scale 0.01 gives
    /// 0.5 units each side.
    /// </summary>
    public GridPiece IsPointOverGridPiece(Vector3 point)
    {
        Vector2 half = m_layoutGroup.cellSize * 0.5f;
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                GridPiece piece = m_grid[y][x];
                Vector3 offset = point - piece.transform.position;
                if (Mathf.Abs(offset.x) <= half.x * piece.transform.lossyScale.x && Mathf.Abs(offset.y) <= half.y * piece.transform.lossyScale.y)
                {
                    // The first cell hit decides: a cell that cannot take a dice, or is busy,
                    // gives null, and no other cell is tried.
                    return piece.CanTakeDice() && !piece.IsBusy() ? piece : null;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// True when no group fits anywhere, trying every rotation of a group that may rotate.
    /// </summary>
    public bool IsGameOver(DiceGroup[] groups)
    {
        for (int i = 0; i < groups.Length; i++)
        {
            for (int rotation = 0; rotation < 4; rotation++)
            {
                // A group that may not rotate is tested with its one set of spaces on all four
                // passes.
                DiceGroup.PopulatedSpaces spaces = groups[i].IsRotateAllowed() ? groups[i].GetRotatedPopulatedSpaces(rotation) : groups[i].GetPopulatedSpaces();
                for (int y = 0; y < m_height; y++)
                {
                    for (int x = 0; x < m_width; x++)
                    {
                        // One fit of any group anywhere means play can go on.
                        if (Fits(spaces, x, y))
                        {
                            return false;
                        }
                    }
                }
            }
        }
        // Nothing to place is no game over.
        return groups.Length > 0;
    }

    /// <summary>
    /// The anchor cell must take a dice, and each direction the shape uses needs a neighbour that
    /// takes a dice; a shape that uses right fails at x = m_width - 1 when GetNeighbour gives no
    /// cell there.
    /// </summary>
    private bool Fits(DiceGroup.PopulatedSpaces spaces, int x, int y)
    {
        GridPiece piece = m_grid[y][x];
        return piece.CanTakeDice()
            && (!spaces.left || Free(piece.GetNeighbour(GridPiece.Direction.LEFT)))
            && (!spaces.right || Free(piece.GetNeighbour(GridPiece.Direction.RIGHT)))
            && (!spaces.up || Free(piece.GetNeighbour(GridPiece.Direction.UP)))
            && (!spaces.down || Free(piece.GetNeighbour(GridPiece.Direction.DOWN)));
    }

    private static bool Free(GridPiece piece)
    {
        // A null neighbour counts as not free.
        return piece != null && piece.CanTakeDice();
    }

    public GridLayoutGroup GetLayoutGroup()
    {
        return m_layoutGroup;
    }

    public int GetScore()
    {
        return m_scoreBar.GetScore();
    }

    public DiceGroupTray GetTray()
    {
        return m_tray;
    }

    public GridPiece[][] GetGrid()
    {
        return m_grid;
    }
    #endregion

    #region tutorial
    public void DisableGrid(bool disabled)
    {
        // IsPointOverGridPiece returns null over every cell while the cells are busy.
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width; x++)
            {
                m_grid[y][x].SetBusy(disabled);
            }
        }
    }

    public void SetGridPieceBusy(bool busy, int x, int y)
    {
        // Arguments come as x then y, but the array is indexed [y][x].
        m_grid[y][x].SetBusy(busy);
    }

    /// <summary>
    /// An upright pair for two free cells side by side in a row, so it has to be rotated to fit
    /// there; null when no row has such cells.
    /// </summary>
    public DiceGroup.State GetStateForRotateTutorial()
    {
        // Rows are scanned top to bottom and each row left to right; the first free pair wins.
        for (int y = 0; y < m_height; y++)
        {
            for (int x = 0; x < m_width - 1; x++)
            {
                if (m_grid[y][x].CanTakeDice() && m_grid[y][x + 1].CanTakeDice())
                {
                    DiceGroup.State state = new DiceGroup.State();
                    state.shape = DiceGroup.Shape.DOUBLE;
                    state.rotation = 1;
                    state.coloringRotation = 1;
                    // The left cell of the pair is announced before the state is returned.
                    GameplayEvents.SendRotateTutorialTriggeredEvent(new Vector2Int(x, y));
                    return state;
                }
            }
        }
        return null;
    }
    #endregion
}
