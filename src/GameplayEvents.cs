/*
 * Static hub for gameplay events: each Send method invokes its event directly, so every handler
 * has run by the time Send returns. The only shared state is the static event fields, which
 * outlive any scene object. Subscribers therefore remove their handlers in OnDestroy, as
 * GridCreator and ScoreBar do, so that later sends do not reach destroyed objects.
 */
using UnityEngine;

/// <summary>
/// The events of a game in play. Each Send raises its event for the current subscribers, in the
/// order they subscribed.
/// </summary>
public static class GameplayEvents
{
    #region Delegates
    public delegate void GameplayDelegate();
    public delegate void UndoLevelDelegate(int undoLevel);
    /// <summary>
    /// location gives the reason the game ended, one of ScoreBar.GameoverLocation's NO_MOVES_LEFT
    /// or CONTINUE_DECLINED; triggerUI reaches every subscriber unchanged.
    /// </summary>
    public delegate void GameOverDelegate(bool triggerUI, ScoreBar.GameoverLocation location);
    public delegate void EffectPressedDelegate(string effect);
    public delegate void GridPositionDelegate(Vector2Int gridPos);
    public delegate void TrayShuffledDelegate(bool forCoins, int coinsCost, int numDice);
    #endregion

    #region Events
    public static event GameplayDelegate TurnStarted;
    public static event GameplayDelegate TurnComplete;
    /// <summary>
    /// GridCreator raises this at start when a save was loaded or the level has blocks, after every
    /// undo, and once per turn after the blocks settle, so subscribers can recount the grid.
    /// </summary>
    public static event GameplayDelegate GridHasChanged;
    public static event GameplayDelegate TenMade;
    /// <summary>
    /// Carries no amount: ScoreBar adds exactly one point per raise, so adding three points takes
    /// three raises.
    /// </summary>
    public static event GameplayDelegate AddToScore;
    public static event GameplayDelegate DicePickedUp;
    public static event GameplayDelegate DiceDroppedbackToTray;
    public static event GameplayDelegate PieceRotated;
    /// <summary>
    /// GridCreator raises this when IsGameOver finds that no tray group fits: after each completed
    /// turn, and once for a resumed game.
    /// </summary>
    public static event GameplayDelegate NoMovesLeft;
    public static event GameplayDelegate ActivateBomb;
    /// <summary>
    /// On restart GridCreator sets the current undo slot back to 0 and ScoreBar sets the score to
    /// 0; the high score is kept.
    /// </summary>
    public static event GameplayDelegate Restart;
    public static event GameOverDelegate GameOver;
    /// <summary>
    /// The int is an undo slot from 0 to numUndos. GridCreator and ScoreBar each store their own
    /// state under the level number joined with that slot, and Undo with the same slot reads it
    /// back.
    /// </summary>
    public static event UndoLevelDelegate Save;
    public static event UndoLevelDelegate Undo;
    public static event EffectPressedDelegate EffectPressed;
    public static event GridPositionDelegate RotateTutorialTriggered;
    public static event TrayShuffledDelegate TrayShuffled;
    #endregion

    #region Broadcasts
    public static void SendTurnStartEvent()
    {
        // An event with no subscribers is null, and invoking it would throw
        // NullReferenceException; every Send below makes this same check, so raising an event that
        // nobody listens to does nothing.
        if (TurnStarted != null)
        {
            // Handlers run synchronously in the caller's frame; if one throws, the later handlers
            // are skipped and the exception reaches the sender.
            TurnStarted();
        }
    }

    public static void SendTurnCompleteEvent()
    {
        if (TurnComplete != null)
        {
            TurnComplete();
        }
    }

    public static void SendGridHasChangedEvent()
    {
        if (GridHasChanged != null)
        {
            GridHasChanged();
        }
    }

    public static void SendTenMadeEvent()
    {
        if (TenMade != null)
        {
            TenMade();
        }
    }

    public static void SendAddToScoreEvent()
    {
        if (AddToScore != null)
        {
            AddToScore();
        }
    }

    public static void SendDicePickedUpEvent()
    {
        if (DicePickedUp != null)
        {
            DicePickedUp();
        }
    }

    public static void SendDiceDroppedbackToTrayEvent()
    {
        if (DiceDroppedbackToTray != null)
        {
            DiceDroppedbackToTray();
        }
    }

    public static void SendPieceRotatedEvent()
    {
        if (PieceRotated != null)
        {
            PieceRotated();
        }
    }

    public static void SendNoMovesLeftEvent()
    {
        if (NoMovesLeft != null)
        {
            NoMovesLeft();
        }
    }

    public static void SendActivateBombEvent()
    {
        if (ActivateBomb != null)
        {
            ActivateBomb();
        }
    }

    public static void SendRestartEvent()
    {
        if (Restart != null)
        {
            Restart();
        }
    }

    public static void SendGameOverEvent(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        if (GameOver != null)
        {
            GameOver(triggerUI, location);
        }
    }

    public static void SendSaveEvent(int undoLevel)
    {
        if (Save != null)
        {
            Save(undoLevel);
        }
    }

    public static void SendUndoEvent(int undoLevel)
    {
        if (Undo != null)
        {
            Undo(undoLevel);
        }
    }

    public static void SendEffectPressedEvent(string effect)
    {
        if (EffectPressed != null)
        {
            EffectPressed(effect);
        }
    }

    public static void SendRotateTutorialTriggeredEvent(Vector2Int gridPos)
    {
        if (RotateTutorialTriggered != null)
        {
            RotateTutorialTriggered(gridPos);
        }
    }

    public static void SendTrayShuffledEvent(bool forCoins, int coinsCost, int numDice)
    {
        if (TrayShuffled != null)
        {
            TrayShuffled(forCoins, coinsCost, numDice);
        }
    }
    #endregion
}
