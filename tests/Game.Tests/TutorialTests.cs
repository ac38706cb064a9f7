/*
 * Drives the game through text commands to check the first-play tutorial, the rotate lesson and
 * the upgrade popup. Each test boots the game and sends commands such as drag, click, undo and
 * rotate through the GameTest helpers. It then checks the grid, the tray, the score and the
 * tutorial flags. The rotate tests share BeginRotateLesson, and FirstOpenCell picks a drop target
 * at run time.
 */
using Core.Utils;
using UnityEngine;
using Xunit;

public class TutorialTests : GameTest
{
    private static GridCreator Grid()
    {
        // This looks the grid up on every call instead of caching it, so after Host.Reset and a
        // second Boot each assertion reads the GridCreator the scene holds at that moment.
        return Object.FindObjectOfType<GridCreator>();
    }

    [Fact]
    public void FirstPlayTutorialRunsToCompletion()
    {
        Boot(false);
        Command("drag 0 0 0");
        // This first drag leaves all three groups in the tray.
        Assert.Equal(3, Grid().GetTray().GetDiceGroups().Length);
        Command("drag 1 2 1");
        Command("click");
        Command("drag 0 4 2");
        // The drag arguments read as group, x, y, and the grid is indexed [y][x], so "drag 0 4 2"
        // lands in GetGrid()[2][4].
        Assert.Equal(3, Grid().GetGrid()[2][4].GetDice().GetNumber());
        Command("click");
        Assert.Equal(3, Grid().GetScore());
        Command("drag 2 4 4");
        Assert.Empty(Grid().GetTray().GetDiceGroups());
        Command("undo");
        // Undo removes the dice just placed at [4][4], but the tutorial stays incomplete until the
        // following click.
        Assert.Null(Grid().GetGrid()[4][4].GetDice());
        Assert.False(LevelManager.Instance.GetFTUECompeleted());
        Command("click");
        Assert.True(LevelManager.Instance.GetFTUECompeleted());
        Command("drag 2 4 4");
        // After completion, the same drag that emptied the tray now leaves three groups in it.
        Assert.Equal(3, Grid().GetTray().GetDiceGroups().Length);
    }

    [Fact]
    public void ATutorialLeftPartWayBeginsAgainAndRunsToItsEnd()
    {
        Boot(false);
        Command("drag 1 2 1");
        Command("click");
        Command("drag 0 4 2");
        Command("click");
        Host.Reset();
        Boot(false);
        Assert.Equal(0, Grid().GetScore());
        // After the reset the tutorial starts from scratch: score 0, every cell empty, and tray
        // groups holding 1, 3 and 2 dice in that order.
        Assert.All(Grid().GetGrid(), row => Assert.All(row, p => Assert.Null(p.GetDice())));
        Assert.Equal(new[] { 1, 3, 2 }, System.Array.ConvertAll(Grid().GetTray().GetDiceGroups(), g => g.GetState().diceNumbers.Length));
        // This replays the whole script, adding "step 5" before the undo, to show that the
        // restarted tutorial still reaches its end.
        foreach (string line in new[] { "drag 1 2 1", "click", "drag 0 4 2", "click", "drag 2 4 4", "step 5", "undo", "click" })
        {
            Command(line);
        }
        Assert.True(LevelManager.Instance.GetFTUECompeleted());
    }

    [Fact]
    public void LeavingTheTutorialUnfreezesTheNextLevel()
    {
        Boot(false);
        // Play stays frozen while the tutorial runs; going to the start screen and playing level 0
        // lifts the freeze.
        Assert.True(FTUE.FreezeGameplay());
        TensScreenManager.PushScreen(TensScreenManager.Screen.START_SCREEN, false);
        Host.Step(1);
        Command("play 0");
        Assert.False(FTUE.FreezeGameplay());
    }

    [Fact]
    public async System.Threading.Tasks.Task ShufflingTheTutorialsEmptyTrayReturns()
    {
        Boot(false);
        Command("drag 1 2 1");
        Command("click");
        Command("drag 0 4 2");
        Command("click");
        Command("drag 2 4 4");
        // The shuffle runs on a worker task with a 10-second WaitAsync, so a hang fails the test
        // with a timeout instead of blocking it.
        await System.Threading.Tasks.Task.Run(() => Command("shuffle")).WaitAsync(System.TimeSpan.FromSeconds(10));
        Assert.Empty(Grid().GetTray().GetDiceGroups());
    }

    [Fact]
    public void RotateTutorialConditions()
    {
        Boot();
        Command("play -1");
        SaveDataManager.SetBool("ftue_rotate_completed", false);
        PlayerPrefs.SetInt("TurnsCompleted", 10);
        // With 10 turns the conditions fail and with 11 they pass. Each later case breaks one
        // condition at a time: level 0, rotate_pressed set, or the lesson already completed.
        Assert.False(RotateTutorial.DoesMeetRotateTutorialConditions());
        PlayerPrefs.SetInt("TurnsCompleted", 11);
        Assert.True(RotateTutorial.DoesMeetRotateTutorialConditions());
        LevelManager.Instance.SetCurrentLevel(0);
        Assert.False(RotateTutorial.DoesMeetRotateTutorialConditions());
        LevelManager.Instance.SetCurrentLevel(-1);
        SaveDataManager.SetBool("rotate_pressed", true);
        Assert.False(RotateTutorial.DoesMeetRotateTutorialConditions());
        SaveDataManager.SetBool("rotate_pressed", false);
        SaveDataManager.SetBool("ftue_rotate_completed", true);
        Assert.False(RotateTutorial.DoesMeetRotateTutorialConditions());
    }

    private static Vector2Int FirstOpenCell()
    {
        GridPiece[][] cells = Grid().GetGrid();
        // Scans row by row and returns the first cell, as (x, y), where IsPointOverGridPiece gives
        // non-null for its own position. It returns (-1, -1) if no cell does.
        for (int y = 0; y < cells.Length; y++)
        {
            for (int x = 0; x < cells[y].Length; x++)
            {
                if (Grid().IsPointOverGridPiece(cells[y][x].transform.position) != null)
                {
                    return new Vector2Int(x, y);
                }
            }
        }
        return new Vector2Int(-1, -1);
    }

    /// <summary>Three turns on level -1 with the lesson due; the third starts it.</summary>
    private void BeginRotateLesson()
    {
        Boot();
        // These flags are set after Boot and before play -1, so the turn count of 11 already meets
        // the lesson conditions when the three drags run.
        SaveDataManager.SetBool("ftue_rotate_completed", false);
        PlayerPrefs.SetInt("TurnsCompleted", 11);
        Command("play -1");
        Command("drag 0 0 0");
        Command("drag 1 0 2");
        Command("drag 2 3 4");
    }

    [Fact]
    public void RotateTutorialSteps()
    {
        BeginRotateLesson();
        Transform tutorial = Object.FindObjectOfType<RotateTutorial>().transform;
        Assert.True(tutorial.Find("step0").gameObject.activeSelf);
        DiceGroup group = Grid().GetTray().GetDiceGroups()[0];
        // The first tray group starts as a DOUBLE at rotation 1, and one rotate command moves it
        // to 2.
        Assert.Equal(DiceGroup.Shape.DOUBLE, group.GetState().shape);
        Assert.Equal(1, group.GetState().rotation);
        Command("rotate 0");
        Assert.Equal(2, group.GetState().rotation);
        Assert.True(tutorial.Find("step1").gameObject.activeSelf);
        Command("drag 1 3 3");
        Assert.Equal(3, Grid().GetTray().GetDiceGroups().Length);
        Vector2Int cell = FirstOpenCell();
        // The drop aims one column right of the cell found, and the check below expects that found
        // cell itself to receive dice.
        Command("drag 0 " + (cell.x + 1) + " " + cell.y);
        Assert.NotNull(Grid().GetGrid()[cell.y][cell.x].GetDice());
        Assert.True(tutorial.Find("step2").gameObject.activeSelf);
        Command("rotate-continue");
        Assert.False(tutorial.Find("step2").gameObject.activeSelf);
        Assert.False(RotateTutorial.IsActive);
    }

    [Fact]
    public void ALessonCutShortLeavesNothingActive()
    {
        BeginRotateLesson();
        Assert.True(RotateTutorial.IsActive);
        TensScreenManager.PushScreen(TensScreenManager.Screen.START_SCREEN, false);
        // One frame after the start screen is pushed, the interrupted lesson is no longer active.
        Host.Step(1);
        Assert.False(RotateTutorial.IsActive);
    }

    [Fact]
    public void UpgradeMessageOpensTheLinkAndTheChallengeScreen()
    {
        Boot();
        Command("play -1");
        Command("upgrade");
        Assert.True(Object.FindObjectOfType<FTUE>().transform.Find("UpgradePopup").gameObject.activeSelf);
        Command("upgrade-ok");
        // Confirming the popup opens the configured share link and moves to a screen whose name
        // starts with ChallengeScreen.
        Assert.Equal(EmbededCoreConfig.NATIVE_SHARE_LINK, Host.LastOpenedUrl);
        Assert.StartsWith("ChallengeScreen", MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen().name);
    }
}
