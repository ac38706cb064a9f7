/*
 * A piece of one to three dice sits in a tray slot, follows the pointer once grabbed, and then
 * either drops into grid pieces or tweens back to its slot. CreateShape must run first: it stores
 * the grid, tray and slot, takes or generates a State, spawns the dice and sizes the rect. Update
 * then drives each frame: pause checks, pick-up, following the pointer, the timed rotation
 * animation and the placement test after release. A static flag shared by every group lets only
 * one be picked up at a time. Releasing a press that never became a grab tries a rotation instead.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Core.Utils;

public class DiceGroup : BaseBehaviour
{
    #region constants
    /// <summary>
    /// Seconds TweenToTray takes to return the group to its slot, eased through m_tweenToTray.
    /// </summary>
    private const float TWEEN_TO_TRAY_TIME = 0.2f;
    /// <summary>
    /// Distance in screen pixels the pointer must move from the press point before the group is
    /// picked up; a shorter press counts as a tap, which tries a rotation on release.
    /// </summary>
    private const float GRAB_THRESHOLD = 0.1f;
    /// <summary>
    /// Seconds of the rotation animation; m_rotationTimer counts down from this value in Update.
    /// </summary>
    private const float ROTATION_TIME = 0.25f;

    /// <summary>
    /// Animation names played on m_animator, only while shuffle scaling is enabled: scale up on
    /// pick-up, scale down on a failed drop, and start scaled down when enabled.
    /// </summary>
    private const string ANIM_DICESCALEUP = "DiceScaleUp";
    private const string ANIM_DICESCALEDDOWN = "DiceScaledDown";
    private const string ANIM_DICESCALEDUP = "DiceScaledUp";
    private const string ANIM_DICESCALEDOWN = "DiceScaleDown";
    private const string ANIM_DEFAULT = "Default";
    #endregion

    #region Serialize fields
    [SerializeField] private AnimationCurve m_tweenToTray = null;
    [SerializeField] private Color[] m_colours = null;
    [SerializeField] private Color[] m_secondaryColours = null;
    [SerializeField] private UI.UIAnimator m_animator = null;
    #endregion

    #region Vars
    /// <summary>
    /// Order matters: indices match m_targetPositions, the layout slots set by RotateDoubleDice and
    /// RotateLShape, and State.diceNumbers.
    /// </summary>
    private List<Dice> m_dice = new List<Dice>();
    private GridCreator m_grid = null;
    private DiceGroupTray m_tray = null;

    /// <summary>
    /// Copied from the grid's layout group in CreateShape; one cell step is cellSize plus spacing.
    /// </summary>
    private float m_spacing = 0.0f;
    private Vector2 m_cellSize = Vector2.zero;

    /// <summary>
    /// m_selected is true while the group follows the pointer, and m_tweeningBack while TweenToTray
    /// runs.
    /// </summary>
    private bool m_selected = false;
    private bool m_tweeningBack = false;
    private bool m_disabled = false;
    private bool m_shuffleScaleEnabled = false;

    /// <summary>
    /// The same instance is handed out by GetState, and the rotate methods write their rotation
    /// into it.
    /// </summary>
    private State m_state = null;
    private int m_traySlotId = 0;

    private bool m_dragging = false;
    private Vector3 m_initDragPos = Vector3.zero;

    /// <summary>
    /// A positive timer means a rotation animation is playing; the target array is only allocated
    /// for DOUBLE and L_SHAPE.
    /// </summary>
    private float m_rotationTimer = 0.0f;
    private Vector3[] m_targetPositions = null;

    /// <summary>
    /// True while resting in the tray slot; it is cleared on pick-up and set again when TweenToTray
    /// finishes.
    /// </summary>
    private bool m_home = true;

    #region static vars
    /// <summary>
    /// Shared by all groups, so a second group cannot be picked up while one is held.
    /// </summary>
    private static bool s_selectionInProgress = false;
    #endregion
    #endregion
    /// <summary>
    /// Enough to rebuild a group through CreateShape: numbers in m_dice order, the shape, a
    /// rotation of 0 to 3 (-1 picks one at random), and the colouring rotation passed to dice
    /// generation.
    /// </summary>
    public class State
    {
        public int[] diceNumbers = null;
        public Shape shape = Shape.NUM;
        public int rotation = -1;
        public int coloringRotation = -1;
        public bool rotateEnabled = false;
    }

    /// <summary>
    /// NUM is the count of real shapes, used to size the probability loops, and it is the State
    /// default, for which CreateShape's switch creates no dice.
    /// </summary>
    public enum Shape
    {
        SINGLE,
        DOUBLE,
        L_SHAPE,
        NUM,
    }

    /// <summary>
    /// The directions the shape extends in for a given rotation, as filled by
    /// GetRotatedPopulatedSpaces.
    /// </summary>
    public struct PopulatedSpaces
    {
        public bool left;
        public bool right;
        public bool up;
        public bool down;
    }

    protected override void Awake()
    {
        base.Awake();
        // Clearing the static flag whenever a group wakes keeps a selection left set earlier from
        // blocking every new group.
        s_selectionInProgress = false;
    }

    public void SetShuffleScaleEnabled(bool enabled)
    {
        m_shuffleScaleEnabled = enabled;
        // Only enabling plays the scaled-down pose; disabling plays nothing.
        if (m_shuffleScaleEnabled) m_animator.PlayAnimation(ANIM_DICESCALEDDOWN);
    }

    protected override void Start()
    {
        base.Start();

        
    }

    protected override void Update()
    {
        base.Update();
        //pause logic
        if (GridCreator.IsCentreBombAnimating() || Counter.IsAnimating() || Dice.IsAnimating() || m_disabled || ScoreBar.IsAnimating())
        {
            return;
        }

        //picking up
        if (!s_selectionInProgress && !IsRotating() && m_home && Input.GetMouseButton(0) && (IsInBounds() || m_dragging))
        {
            // No pick-up happens while the gameplay screen's menu popup is open.
            UI.Screen currentScreen = Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
            bool isMenuPopupActive = false;
            if(currentScreen != null)
            {
                GameplayScreen gameplayScreen = currentScreen as GameplayScreen;
                isMenuPopupActive = gameplayScreen.IsMenuPopupActive();
            }
            if (!isMenuPopupActive)
            {
                // The first held frame records the press point; a later frame picks up once the
                // pointer has moved past GRAB_THRESHOLD. Pick-up clears m_home, so this branch
                // fires only once per grab.
                if (!m_dragging)
                {
                    m_initDragPos = Input.mousePosition;
                    m_dragging = true;
                }
                else if (Vector3.Distance(Input.mousePosition, m_initDragPos) > GRAB_THRESHOLD)
                {
                    Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.DicePickedUp);
                    Core.Utils.HapticFeedbackManager.LIGHT_IMPACT_HAPTIC.Trigger();
                    s_selectionInProgress = m_selected = true;
                    GameplayEvents.SendDicePickedUpEvent();
                    if (m_shuffleScaleEnabled) m_animator.PlayAnimation(ANIM_DICESCALEUP);
                } 


            }

        }
        else if (!Input.GetMouseButton(0) && m_dragging)
        {
            // TryRotate runs before the flags are cleared, so after a real grab
            // s_selectionInProgress is still true and it does nothing; only a tap rotates.
            TryRotate();
            m_dragging = s_selectionInProgress = m_selected = false;
        }

        if (m_selected)
        {
            // Leaving home here is what later makes Update run the placement test once the button
            // is released.
            m_home = false;
            //moving
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            pos.z = 0;
            // The group is lifted 0.75 cell heights above the pointer, scaled to world units; with
            // a 100 cell height and lossyScale 0.01 that is 0.75 world units.
            transform.position = pos + new Vector3(0, m_cellSize.y * transform.lossyScale.y * 0.75f, 0);
        }
        else if (m_home && IsRotating()) //rotating home
        {
            // rot falls from 1 to 0 as the timer runs down, so the parent turns from identity
            // toward +90 degrees; at 0.125 s left it is 45 degrees.
            m_rotationTimer -= Time.deltaTime;
            if (m_rotationTimer > 0.0f)
            {
                float rot = m_rotationTimer / ROTATION_TIME;
                Quaternion home = Quaternion.Lerp(Quaternion.AngleAxis(90.0f, Vector3.forward), Quaternion.identity, rot);
                Quaternion dice = Quaternion.Lerp(Quaternion.AngleAxis(-90.0f, Vector3.forward), Quaternion.identity, rot);
                transform.localRotation = home;
                //need to rotate dice in opposite direction to counter parent rotation
                for (int i = 0; i < m_targetPositions.Length; ++i)
                {
                    m_dice[i].transform.localRotation = dice;

                }
            }
            else
            {
                
                // On finishing, the parent snaps back to identity and the dice jump to their
                // target positions. The targets already include the new rotation, so the picture
                // matches the last animated frame.
                m_rotationTimer = 0.0f;
                transform.localRotation = Quaternion.identity;
                for (int i = 0; i < m_targetPositions.Length; ++i)
                {
                    m_dice[i].transform.localRotation = Quaternion.identity;
                    m_dice[i].transform.localPosition = m_targetPositions[i];
                }
            }
        }
        else if (!m_home && !m_tweeningBack)
        {
            //trying to place it down
            bool success = true;
            for (int i = 0; i < m_dice.Count; ++i)
            {
                Vector3 diceOffset = m_dice[i].transform.position - transform.position;
                float adjustmentScale = 1.0f / transform.localScale.x;
                GridPiece piece = m_grid.IsPointOverGridPiece(transform.position + (diceOffset * adjustmentScale));

                if (piece == null)
                {
                    success = false;
                }
                else
                {
                    // A grid piece is assigned to each dice that found one, even when another dice
                    // misses.
                    m_dice[i].SetGridPiece(piece);
                }
            }

            // All dice found a piece: they drop in, the tray is told, a new turn starts and the
            // group is destroyed at the end of the frame.
            if (success)
            {
                for (int i = 0; i < m_dice.Count; ++i)
                {
                    m_dice[i].DropIntoGridPiece();
                }
                Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.DicePlacedSuccessful);
                Core.Utils.HapticFeedbackManager.MEDIUM_IMPACT_HAPTIC.Trigger(true);
                m_tray.GroupPlaced(this);
                GameplayEvents.SendTurnStartEvent();
                Destroy(gameObject);
            }
            else if(!m_tweeningBack)
            {
                // Any miss sends the group back to its slot with fail feedback; m_tweeningBack
                // stops this test repeating until the tween ends.
                if (m_shuffleScaleEnabled) m_animator.PlayAnimation(ANIM_DICESCALEDOWN);
                Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.DicePlacedFail);
                Core.Utils.HapticFeedbackManager.NOTIFICATION_HAPTIC.Trigger(HapticFeedbackManager.HapticNotifier.Type.WARNING, false);
                m_tweeningBack = true;
                StartCoroutine(TweenToTray());
                GameplayEvents.SendDiceDroppedbackToTrayEvent();
            }
        }
    }


    

    /// <summary>
    /// Ignored while any group is held, when the State disallows rotation, or while an animation is
    /// still playing.
    /// </summary>
    public void TryRotate()
    {
        if (!s_selectionInProgress)
        {
            if (m_state.rotateEnabled && !IsRotating())
            {
                Rotate();
            }
        }
    }

    

    /// <summary>
    /// Forces a return from anywhere. Clearing m_home and setting m_tweeningBack blocks both
    /// picking and the placement test until TweenToTray ends.
    /// </summary>
    public void MoveBackToTray()
    {
        m_home = false;
        m_tweeningBack = true;
        StartCoroutine(TweenToTray());
    }

    public Dice GetDicePrefab()
    {
        return Core.Utils.MonoSingleton<ThemeManager>.Instance.GetCurrentDiceSkin().dicePrefab;
    }

    /// <summary>
    /// Lerps localPosition toward zero, the slot origin, along the curve. The timer is clamped so
    /// the last step evaluates the curve at exactly 1 before m_home is restored.
    /// </summary>
    IEnumerator TweenToTray()
    {
        RectTransform rect = (RectTransform)transform;
        float timer = 0.0f;
        Vector3 startPos = rect.localPosition;
        while (timer < TWEEN_TO_TRAY_TIME)
        {
            timer = Mathf.Min(timer + Time.deltaTime, TWEEN_TO_TRAY_TIME);
            rect.localPosition = Vector3.Lerp(startPos, Vector3.zero, m_tweenToTray.Evaluate(timer / TWEEN_TO_TRAY_TIME));
            yield return null;
        }

        m_tweeningBack = false;
        m_home = true;
    }

    public void SetDisabled(bool disabled)
    {
        m_disabled = disabled;
    }

    /// <summary>
    /// Refreshes diceNumbers from the live dice and returns the group's own State instance, so
    /// later edits to it reach the group; it is null before CreateShape.
    /// </summary>
    public State GetState()
    {
        if (m_state != null)
        {
            int [] numbers = new int[m_dice.Count];
            for (int i = 0; i < m_dice.Count; ++i)
            {
                numbers[i] = m_dice[i].GetNumber();
            }
            m_state.diceNumbers = numbers;
        }
        return m_state;
    }

    /// <summary>
    /// The pointer is taken into the rect's local units relative to its position, shifted by half
    /// the size and divided by the size; inside means both results fall in 0 to 1. For a 200 by 100
    /// rect, a pointer 50 units right gives x = 150/200 = 0.75, which is inside. Flipping y leaves
    /// the result unchanged, since the range is symmetric about the centre.
    /// </summary>
    public bool IsInBounds()
    {
        RectTransform rect = (RectTransform)transform;
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 relativePos = mousePos - rect.position;
        relativePos.x /= rect.lossyScale.x;
        relativePos.y /= rect.lossyScale.y;

        Vector2 size = rect.sizeDelta;
        relativePos.y = -relativePos.y;
        relativePos.x += size.x * 0.5f;
        relativePos.y += size.y * 0.5f;

        relativePos.x /= size.x;
        relativePos.y /= size.y;

        if (relativePos.x > 1.0f || relativePos.x < 0.0f || relativePos.y > 1.0f || relativePos.y < 0.0f) return false;

        return true;

    }

    #region create shape
    /// <summary>
    /// Picks a shape by weighted roll from the level's probabilities, copied first so the level
    /// data is not changed.
    /// </summary>
    private State GenerateState()
    {
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        TensServerObjects.LevelSettings level = Core.Utils.MonoSingleton<LevelManager>.Instance.GetCurrentLevel();

        float[] modifiedProbability = (new List<float>(level.shapeProbabilities)).ToArray();
        // The lives adjustment applies only to numbered levels (level number 0 or more).
        if (settings.livesSettings.enabled && Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber() >= 0)
        {
            // With 0.2, multiplier 0.5 and difficulty 2, the L chance becomes 0.4. A negative
            // product can push it below zero, hence the clamp.
            modifiedProbability[(int)Shape.L_SHAPE] += (modifiedProbability[(int)Shape.L_SHAPE] * settings.livesSettings.difficultyMultiplierL * Core.Utils.MonoSingleton<LivesManager>.Instance.GetDifficulty());
            modifiedProbability[(int)Shape.L_SHAPE] = Mathf.Max(0.0f, modifiedProbability[(int)Shape.L_SHAPE]);
        }
        //dynamic difficulty LShapes
        if (settings.dynamicDifficulty.enabled && Core.Utils.MonoSingleton<LevelManager>.Instance.GetLevelNumber() == -1) //infinite mode
        {
            // Only infinite mode uses this. Every passed threshold overwrites the L chance
            // outright, so the last matching entry wins: with thresholds 100 and 500 and a score
            // of 600, the second entry's shapeL is used.
            for(int i = 0; i < settings.dynamicDifficulty.levels.Length; i++)
            {
                if(m_grid.GetScore() > settings.dynamicDifficulty.levels[i].scoreThreshold)
                {
                    modifiedProbability[(int)Shape.L_SHAPE] = settings.dynamicDifficulty.levels[i].shapeL;
                }
            }
        }

        State state = new State();
        // Dividing by the total means the weights need not sum to 1. With weights 1, 1, 2 the
        // cumulative bounds are 0.25, 0.5 and 1, so a roll of 0.6 gives L_SHAPE.
        float totalProb = 0.0f;
        for (int i = 0; i < (int)Shape.NUM; ++i)
        {
            totalProb += modifiedProbability[i];
        }

        float roll = UnityEngine.Random.value;
        float probReached = 0.0f;
        for (int i = 0; i < (int)Shape.NUM; ++i)
        {
            probReached += (modifiedProbability[i] / totalProb);
            if(roll <= probReached)
            {
                state.shape = (Shape)i;
                break;
            }
        }

        // rotation is left at -1, so CreateShape picks a random rotation.
        state.coloringRotation = -1;
        state.rotateEnabled = false;

        return state;
    }

    public int GetTraySlotId()
    {
        return m_traySlotId;
    }


    /// <summary>
    /// The grid, tray and slot are stored before the State is generated, because GenerateState and
    /// CreateDice read the grid score and the tray's placed count.
    /// </summary>
    public void CreateShape(GridCreator grid, DiceGroupTray tray, int traySlotId, State state = null)
    {
        m_grid = grid;
        m_tray = tray;
        m_traySlotId = traySlotId;
        
        m_state = (state == null) ? GenerateState() : state;

        UnityEngine.UI.GridLayoutGroup gLayout = grid.GetLayoutGroup();
        m_spacing = gLayout.spacing.x;
        m_cellSize = gLayout.cellSize;

        switch (m_state.shape)
        {
            case Shape.SINGLE:
                {
                    CreateSingleDice();
                }
                break;
            case Shape.DOUBLE:
                {
                    CreateDoubleDice(m_state.rotation);
                }
                break;
            case Shape.L_SHAPE:
                {
                    CreateLShapeDice(m_state.rotation);
                }
                break;
        }

        // Saved numbers override the ones generated during creation; the array needs at least one
        // entry per dice.
        if(m_state.diceNumbers != null)
        {
            for (int i = 0; i < m_dice.Count; ++i)
            {
                m_dice[i].SetNumber(m_state.diceNumbers[i]);
            }
        }
    }

    /// <summary>
    /// Only the dice are removed; m_state and the rect size stay as they were.
    /// </summary>
    public void DeleteDice()
    {
        for(int i = 0; i < m_dice.Count; ++i)
        {
            Destroy(m_dice[i].gameObject);
        }
        m_dice.Clear();
    }

    /// <summary>
    /// Forcing a number survives only if settings always spawn one, or the tray has placed fewer
    /// than spawnBlankDiceGroupsAfter groups. gotNumber turns true once any dice in the group has a
    /// number above 0, and callers pass !gotNumber for the last dice so a group gets at least one
    /// numbered dice when forcing is allowed.
    /// </summary>
    void CreateDice(bool forceSpawnNumber, ref bool gotNumber)
    {
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        
        Dice dice = Instantiate(Core.Utils.MonoSingleton<ThemeManager>.Instance.GetCurrentDiceSkin().dicePrefab, transform, false);
        dice.transform.localPosition = Vector3.zero;
        m_dice.Add(dice);
        forceSpawnNumber &= (settings.alwaysSpawnOneNumberDice || m_tray.GetNumDiceGroupsPlaced() < settings.spawnBlankDiceGroupsAfter);
        dice.GenerateNew(m_state.coloringRotation, (int)m_state.shape, m_grid.GetScore(), forceSpawnNumber);
        if(!gotNumber)
        {
            gotNumber = dice.GetNumber() > 0;
        }
    }

    void CreateSingleDice()
    {
        RectTransform rect = (RectTransform)transform; 
        bool gotNumber = false;
        CreateDice(true, ref gotNumber);
        // A single dice takes one cell step in each direction.
        rect.sizeDelta = new Vector2(m_cellSize.x + m_spacing, m_cellSize.y + m_spacing);
    }

    void CreateDoubleDice(int rotation)
    {  
        if (rotation == -1)
        {
            // Only 0 or 1 (horizontal or vertical) is drawn; the colouring rotation adopts it when
            // unset.
            rotation = Random.Range(0, 2);
            if (m_state.coloringRotation == -1) m_state.coloringRotation = rotation;
        }
        


        RectTransform rect = (RectTransform)transform;
        bool gotNumber = false;
        CreateDice(false, ref gotNumber);
        CreateDice(!gotNumber, ref gotNumber);
        Quaternion quat = RotateDoubleDice(rotation);

        // A two-by-one step size is rotated and made positive: with cell 100 and spacing 10 it is
        // 220 by 110 at rotation 0 and 110 by 220 at rotation 1.
        Vector2 size = quat * new Vector2((m_cellSize.x + m_spacing) * 2, (m_cellSize.y + m_spacing));
        rect.sizeDelta = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y));

        m_targetPositions = new Vector3[2];
    }

    void CreateLShapeDice(int rotation)
    {        
        if (rotation == -1)
        {
            // Any of the four orientations is drawn.
            rotation = Random.Range(0, 4);
            if (m_state.coloringRotation == -1) m_state.coloringRotation = rotation;
        }
        

        RectTransform rect = (RectTransform)transform;
        bool gotNumber = false;
        CreateDice(false, ref gotNumber);
        CreateDice(false, ref gotNumber);
        CreateDice(!gotNumber, ref gotNumber);
        RotateLShape(rotation);
        // An L always fills a two-by-two step box, so its size does not depend on rotation.
        rect.sizeDelta = new Vector2((m_cellSize.x + m_spacing) * 2, (m_cellSize.y + m_spacing) * 2);

        m_targetPositions = new Vector3[3];
    }
    #endregion
    /// <summary>
    /// Advances the rotation by one with animation; a single dice only plays the sound, and the
    /// tray and events are still notified.
    /// </summary>
    void Rotate()
    {
        Core.Utils.MonoSingleton<Core.Audio.AudioManager>.Instance.PlayOneShot(AudioClips.PressedRotate);
        switch (m_state.shape)
        {          
            case Shape.DOUBLE:
                {
                    RotateDoubleDice(m_state.rotation + 1, true);
                    // A quarter turn swaps the pair's width and height, as CreateDoubleDice sizes it.
                    RectTransform rect = (RectTransform)transform;
                    rect.sizeDelta = new Vector2(rect.sizeDelta.y, rect.sizeDelta.x);
                }
                break;
            case Shape.L_SHAPE:
                {
                    RotateLShape(m_state.rotation + 1, true);
                }
                break;
        }

        m_tray.RotationDone();
        GameplayEvents.SendPieceRotatedEvent();
    }

    /// <summary>
    /// Wraps 4 back to 0 and places the two dice half a step either side of the centre, rotated. At
    /// rotation 1 the offset (-55, 0) becomes (0, -55). With animate, only the targets and timer
    /// are set, and Update plays the turn.
    /// </summary>
    Quaternion RotateDoubleDice(int rotation, bool animate = false)
    {
        m_state.rotation = rotation;
        if (m_state.rotation >= 4)
        {
            m_state.rotation = 0;
        }

        Quaternion quat = Quaternion.identity;
        switch(m_state.rotation)
        {
            case 1:
                {
                    quat = Quaternion.AngleAxis(90.0f, Vector3.forward);
                }
                break;
            case 2:
                {
                    quat = Quaternion.AngleAxis(180.0f, Vector3.forward);
                }
                break;
            case 3:
                {
                    quat = Quaternion.AngleAxis(270.0f, Vector3.forward);
                }
                break;
        }

        if (animate)
        {
            m_rotationTimer = ROTATION_TIME;
            m_targetPositions[0] = quat* new Vector3(-(m_cellSize.x + m_spacing) * 0.5f, 0);
            m_targetPositions[1] = quat* new Vector3((m_cellSize.x + m_spacing) * 0.5f, 0);
        }
        else
        {
            m_dice[0].transform.localPosition = quat * new Vector3(-(m_cellSize.x + m_spacing) * 0.5f, 0);
            m_dice[1].transform.localPosition = quat * new Vector3((m_cellSize.x + m_spacing) * 0.5f, 0);
        }
        return quat;
    }

    /// <summary>
    /// Three dice take the bottom-left, bottom-right and top-right corners of a two-by-two block
    /// centred on the origin, rotated, so at rotation 0 the top-left corner is empty.
    /// </summary>
    Quaternion RotateLShape(int rotation, bool animate = false)
    {
        m_state.rotation = rotation;
        if (m_state.rotation >= 4)
        {
            m_state.rotation = 0;
        }

        Quaternion quat = Quaternion.identity;
        switch (m_state.rotation)
        {
            case 1:
                {
                    quat = Quaternion.AngleAxis(90.0f, Vector3.forward);
                }
                break;
            case 2:
                {
                    quat = Quaternion.AngleAxis(180.0f, Vector3.forward);
                }
                break;
            case 3:
                {
                    quat = Quaternion.AngleAxis(270.0f, Vector3.forward);
                }
                break;
        }
        if (animate)
        {
            m_rotationTimer = ROTATION_TIME;
            m_targetPositions[0] = quat * new Vector3(-(m_cellSize.x + m_spacing) * 0.5f, -(m_cellSize.y + m_spacing) * 0.5f);
            m_targetPositions[1] = quat * new Vector3((m_cellSize.x + m_spacing) * 0.5f, -(m_cellSize.y + m_spacing) * 0.5f);
            m_targetPositions[2] = quat * new Vector3((m_cellSize.x + m_spacing) * 0.5f, (m_cellSize.y + m_spacing) * 0.5f);
        }
        else
        {
            m_dice[0].transform.localPosition = quat * new Vector3(-(m_cellSize.x + m_spacing) * 0.5f, -(m_cellSize.y + m_spacing) * 0.5f);
            m_dice[1].transform.localPosition = quat * new Vector3((m_cellSize.x + m_spacing) * 0.5f, -(m_cellSize.y + m_spacing) * 0.5f);
            m_dice[2].transform.localPosition = quat * new Vector3((m_cellSize.x + m_spacing) * 0.5f, (m_cellSize.y + m_spacing) * 0.5f);
        }
        return quat;
    }

    public PopulatedSpaces GetPopulatedSpaces()
    {     
        return GetRotatedPopulatedSpaces(m_state.rotation);    
    }

    bool IsRotating()
    {
        return m_rotationTimer > 0.0f;
    }

    /// <summary>
    /// A tray-level check (several dice, rotation option on, first-time tutorial done), separate
    /// from the State's rotateEnabled that TryRotate checks.
    /// </summary>
    public bool CanRotate()
    {
        TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
        return m_dice.Count > 1 && settings.rotateOptions.enabled && Core.Utils.MonoSingleton<LevelManager>.Instance.GetFTUECompeleted();
    }

    public bool IsRotateAllowed()
    {
        return m_state.rotateEnabled;
    }

    public void AllowRotate()
    {
        m_state.rotateEnabled = true;
    }

    public void DisableRotate()
    {
        m_state.rotateEnabled = false;
    }

    /// <summary>
    /// DOUBLE repeats every two rotations. SINGLE, or a rotation outside 0 to 3, leaves every side
    /// false.
    /// </summary>
    public PopulatedSpaces GetRotatedPopulatedSpaces(int rotation)
    {
        PopulatedSpaces populatedSpaces;
        populatedSpaces.down = false;
        populatedSpaces.up = false;
        populatedSpaces.left = false;
        populatedSpaces.right = false;
        if (m_state.shape == Shape.L_SHAPE)
        {
            switch (rotation)
            {
                case 0:
                {
                    populatedSpaces.up = true;
                    populatedSpaces.left = true;
                }
                break;
                case 1:
                {
                    populatedSpaces.down = true;
                    populatedSpaces.left = true;
                }
                break;
                case 2:
                {
                    populatedSpaces.down = true;
                    populatedSpaces.right = true;
                }
                break;
                case 3:
                {
                    populatedSpaces.up = true;
                    populatedSpaces.right = true;
                }
                break;
            }
        }
        else if (m_state.shape == Shape.DOUBLE)
        {
            switch (rotation)
            {
                case 0:
                {
                    populatedSpaces.right = true;
                }
                break;
                case 1:
                {
                    populatedSpaces.down = true;
                }
                break;
                case 2:
                {
                    populatedSpaces.right = true;
                }
                break;
                case 3:
                {
                    populatedSpaces.down = true;
                }
                break;
            }
        }

        return populatedSpaces;
    }
}
