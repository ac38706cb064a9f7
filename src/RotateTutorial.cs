/*
 * Runs a one-time guided lesson on rotating a dice group, started by a GameplayEvents trigger that
 * carries a target grid position. Init marks the lesson active, saves it as completed, subscribes
 * to grid, turn and rotation events, and then calls GoNextStep, which runs the case for the
 * current step counter and then increments it. The events move the lesson forward: a rotation
 * leads to a hand animation that drags the first group to the target cell, and a completed turn
 * leads to the final panel. A later call unsubscribes the handlers and unlocks the grid and tray.
 * The static IsActive flag lets other code check whether the lesson is running.
 */
using System.Collections;
using Core.Analytics;
using Core.Utils;
using TensServerObjects;
using UnityEngine;
using UnityEngine.UI;

public class RotateTutorial : BaseBehaviour
{
    /// <summary>
    /// Shared by all instances and read through IsActive; Init sets it, and FinishTutorial or
    /// OnDestroy clears it.
    /// </summary>
    private static bool s_isActive;

    /// <summary>
    /// Index of the case GoNextStep runs next; because Init calls GoNextStep once, it is 1 by the
    /// time Init returns.
    /// </summary>
    private int  m_currentStep;
    /// <summary>
    /// x is the column and y the row; step 1 frees this cell and the cell at x + 1, so the group
    /// covers two horizontally adjacent cells.
    /// </summary>
    private Vector2Int m_gridPosition;

    private DiceGroupTray        m_tray;    
    private PayForRotateWidget   m_rotate;

    [SerializeField]
    private GameObject m_step0 = null;
    [SerializeField]
    private GameObject m_step1 = null;
    [SerializeField]
    private GameObject m_step2 = null;

    [SerializeField]
    private GameObject m_movingHand = null;
    [SerializeField]
    private GameObject m_pontyHand = null;

    [SerializeField]
    private GameObject m_hilight = null;

    [SerializeField]
    private GridCreator m_grid = null;

    const float HAND_WAIT_TIME = 0.2f;
    const float HAND_MOVE_TIME = 1.0f;

    public static bool IsActive { get { return s_isActive ;} }

    /// <summary>
    /// Added to the first dice group in step 1 so it draws above other UI, and destroyed in step 2.
    /// </summary>
    private Canvas m_tempCanvas;

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.RotateTutorialTriggered += RotateTutorialTriggered;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.RotateTutorialTriggered -= RotateTutorialTriggered;
        // A lesson cut short by a scene change leaves no handlers behind and is no longer active.
        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.TurnComplete   -= HandleTurnComplete;
        GameplayEvents.PieceRotated   -= HandlePieceRotated;
        s_isActive = false;
    }

    /// <summary>
    /// Returns false once the completion flag is saved; otherwise it needs level number -1, rotate
    /// never pressed, and more completed turns than the configured threshold. For example, with a
    /// threshold of 3 it stays false until TurnsCompleted reaches 4.
    /// </summary>
    public static bool DoesMeetRotateTutorialConditions()
    {
        bool tutorialAlreadyPlayed = SaveDataManager.GetBool("ftue_rotate_completed", false);
        if (tutorialAlreadyPlayed)
        {
            return false;
        }

        bool rotatePressed = SaveDataManager.GetBool("rotate_pressed", false);

        // Falls back to 1 when the key has never been written.
        int turnCount = PlayerPrefs.GetInt("TurnsCompleted", 1);
        TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();

        return !tutorialAlreadyPlayed
            && LevelManager.Instance.GetLevelNumber() == -1
            && !rotatePressed
            && (turnCount > settings.dicesPlacedBeforeRotationTutorial);
    }

    private void RotateTutorialTriggered(Vector2Int gridPos)
    {
        Init(gridPos);
        var settings = TensGameSettingsManager.Instance.GetGameSettings();
        Dispatcher.SendEvent("rotate_tutorial_played", "dice_required", settings.dicesPlacedBeforeRotationTutorial);
    }
    
    // ---------------------------------------------------------------------------
    //  PUBLIC METHODS
    // --------------------------------------------------------------------------- 

    public void Init(Vector2Int gridPosition)
    {
        s_isActive = true;
        
        m_currentStep = 0;
        m_gridPosition = gridPosition;
        
        m_tray          = m_grid.GetTray();
          
        GameplayEvents.GridHasChanged += HandleGridHasChanged;
        GameplayEvents.TurnComplete   += HandleTurnComplete;
        GameplayEvents.PieceRotated   += HandlePieceRotated;
                   
        // Saved at the start rather than the end, so an interrupted lesson is never offered again.
        SaveDataManager.SetBool("ftue_rotate_completed", true);
                    
        GoNextStep();
    }

    public void GoNextStep()
    {
        // Cases 0 to 3 are the lesson's steps; a value above 3 matches no case but the counter
        // still increments.
        switch (m_currentStep)
        {
            case 0:
                
                m_step0.SetActive(true);

                PayForRotateWidget[] rotates = m_tray.GetRotateWidgets();
                m_rotate = rotates[0];

                // Runs on the next frame and also disables all three tray groups, so the tray
                // stays locked after the rotate unlock.
                StartCoroutine(UnlockRotateOneFrameDelayed()); 
                                
                m_grid.DisableGrid(true);

                m_pontyHand.SetActive(true);
                m_pontyHand.transform.position = rotates[0].transform.position;

                break;
            
            case 1:
                                                 
                m_pontyHand.SetActive(false);
                m_step0.SetActive(false);
                m_step1.SetActive(true);
                
                // Frees the target cell and its right neighbour so the group can be dropped there.
                m_grid.SetGridPieceBusy(false, m_gridPosition.x, m_gridPosition.y);
                m_grid.SetGridPieceBusy(false, m_gridPosition.x + 1, m_gridPosition.y);

                m_rotate.GetRotateButton().interactable = false;
                // Leaves only group 0 usable, and it is the group the hand animation points at.
                m_tray.SetGroupDisabled(false, 0);
                m_tray.SetGroupDisabled(true, 1);
                m_tray.SetGroupDisabled(true, 2);

                DiceGroup group = m_tray.GetDiceGroups()[0];
                Canvas canvas = group.gameObject.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 1;
                m_tempCanvas = canvas;

                Vector3 initialPos = group.transform.position;
                // The grid is indexed by row (y) first, then by column (x).
                Vector3 finalPos = m_grid.GetGrid()[m_gridPosition.y][m_gridPosition.x].transform.position;

               
                m_movingHand.SetActive(true);
                StartCoroutine(MoveHand(initialPos, finalPos));
                
                group.DisableRotate();

                m_hilight.SetActive(true);
                m_hilight.transform.position = finalPos;
                
                break;
            
            case 2:
               
                // Removing the override canvas returns the group to its normal draw order.
                Destroy(m_tempCanvas);
                m_step2.SetActive(true);
                m_rotate.GetRotateButton().interactable = true;

                break;
            
            case 3:
                
                m_step2.SetActive(false);
                FinishTutorial();
                break;
        }
        
        m_currentStep++;
    }

    private IEnumerator UnlockRotateOneFrameDelayed()
    {
        yield return null; // unlock rotate button takes one frame to work
        m_rotate.UnlockRotate("tutorial", true);
        m_tray.SetGroupDisabled(true, 0);
        m_tray.SetGroupDisabled(true, 1);
        m_tray.SetGroupDisabled(true, 2);
    }

    /// <summary>
    /// Loops forever: it lerps from initPost to endpos over HAND_MOVE_TIME seconds, pauses for
    /// HAND_WAIT_TIME, then starts again. Only StopAllCoroutines in HandleGridHasChanged ends it.
    /// </summary>
    IEnumerator  MoveHand(Vector3 initPost, Vector3 endpos)
    {
        while (true)
        {
            float t = 0f;
            while (t < HAND_MOVE_TIME)
            {
                m_movingHand.transform.position = Vector3.Lerp(initPost, endpos, t / HAND_MOVE_TIME);
                t += Time.deltaTime;
                yield return null;
            }
            yield return new WaitForSeconds(HAND_WAIT_TIME);
        }
    }

    /// <summary>
    /// Advances one step, just as a rotation event does.
    /// </summary>
    public void PressecContinue()
    {
        GoNextStep();
    }

    // ---------------------------------------------------------------------------
    //  PRIVATE METHODS
    // --------------------------------------------------------------------------- 

    private void FinishTutorial()
    {
        // Removes the same three handlers Init added, so later events no longer move the counter.
        GameplayEvents.GridHasChanged -= HandleGridHasChanged;
        GameplayEvents.TurnComplete   -= HandleTurnComplete;
        GameplayEvents.PieceRotated   -= HandlePieceRotated;
        
        m_grid.DisableGrid(false);
        m_tray.SetGroupDisabled(false, 0);
        m_tray.SetGroupDisabled(false, 1);
        m_tray.SetGroupDisabled(false, 2);
        
        s_isActive = false;
    }

    /// <summary>
    /// Runs on any grid change and leaves the step unchanged; it clears the step 1 visuals and
    /// stops the hand loop.
    /// </summary>
    private void HandleGridHasChanged()
    {
        m_grid.DisableGrid(false);
        m_step1.SetActive(false);
        
        m_movingHand.SetActive(false);
        m_hilight.SetActive(false);

        StopAllCoroutines();
    }

    private void HandleTurnComplete()
    {
        // A finished turn only counts once case 1 has run, and it then moves the lesson to case 2.
        if (m_currentStep == 2)
        {
            GoNextStep();
        }
    }

    private void HandlePieceRotated()
    {
        // Advances on every rotation whatever the step, so a rotation at step 0 reaches case 1 and
        // a later rotation can run case 3 and finish the lesson.
        GoNextStep();
    }
}
