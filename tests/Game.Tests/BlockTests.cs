/*
 * Tests the grid blockers on levels 0 to 2, one per test: a number blocker, a burner, a re-roll
 * cell, a shifter and a warp, plus the popup that introduces a new blocker kind. Each test goes
 * through Play, puts a known single die in tray slot 0, then drops it with "drag slot x y", where
 * the grid is indexed [y][x]. Save data lives through Host.Reset, so the popup test can check that
 * its seen flag holds into a second run.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BlockTests : GameTest
{
    /// <summary>
    /// Boots and starts the level, then sends block-ok twice, the number of block-ok commands
    /// NewBlockPopupShowsOncePerKind sends on level 1.
    /// </summary>
    private GridCreator Play(int level)
    {
        Boot();
        Command("play " + level);
        Command("block-ok");
        Command("block-ok");
        return Object.FindObjectOfType<GridCreator>();
    }

    /// <summary>
    /// Deals a single dice with that number into slot 0.
    /// </summary>
    private static void Single(GridCreator grid, int number)
    {
        // DeleteDice comes first, so slot 0 holds only the die built here and not the die it was
        // dealt.
        DiceGroup group = grid.GetTray().GetDiceGroups()[0];
        group.DeleteDice();
        group.CreateShape(grid, grid.GetTray(), 0, new DiceGroup.State { shape = DiceGroup.Shape.SINGLE, rotation = 0, diceNumbers = new[] { number } });
    }

    private static void Weights(int number)
    {
        // The array is indexed by die number 0 to 6. With one weight at 1 and the rest at 0, every
        // die drawn after this has that number.
        float[] weights = new float[7];
        weights[number] = 1;
        // This writes to the current level's settings object, so it affects only draws made after
        // it.
        LevelManager.Instance.GetCurrentLevel().numberProbabilities = weights;
    }

    [Fact]
    public void NumberBlockerCountsAndBlockerTakesNoDice()
    {
        GridCreator grid = Play(0);
        // Counter 4 is the row 4 total, since counters 0 to 4 are rows and 5 to 9 are columns (see
        // CounterColourFollowsTheTotalBand). The dropped 4 lands at (1,4) and the total reads 7,
        // so the rest of that row adds 3.
        Single(grid, 4);
        Command("drag 0 1 4");
        Assert.Equal("7", grid.GetComponentsInChildren<Counter>()[4].transform.Find("Total").GetComponent<Text>().text);
        // IsPointOverGridPiece gives null over cell (2,2), so that cell is not a drop target.
        Assert.Null(grid.IsPointOverGridPiece(grid.GetGrid()[2][2].transform.position));
    }

    [Fact]
    public void BurnRemovesTheDice()
    {
        GridCreator grid = Play(1);
        Single(grid, 4);
        Command("drag 0 1 1");
        Assert.Null(grid.GetGrid()[1][1].GetDice());
        // The tray still shows two groups and the burned cell stays empty, so the dropped piece
        // was used up and not sent back.
        Assert.Equal(2, grid.GetTray().GetDiceGroups().Length);
    }

    [Fact]
    public void RerollGivesTheRolledNumberAndUndoRepeatsIt()
    {
        GridCreator grid = Play(1);
        Single(grid, 4);
        // Only 6 can be rolled, so the 4 placed on (3,3) turns into a 6.
        Weights(6);
        Command("drag 0 3 3");
        Assert.Equal(6, grid.GetGrid()[3][3].GetDice().GetNumber());
        Command("undo");
        Assert.Null(grid.GetGrid()[3][3].GetDice());
        // After undo, the weights allow only 1. The replay still gives 6, so the roll is repeated
        // from the undone turn and not drawn again.
        Weights(1);
        Command("drag 0 3 3");
        Assert.Equal(6, grid.GetGrid()[3][3].GetDice().GetNumber());
    }

    [Fact]
    public void ShifterMovesTheDiceOneCell()
    {
        GridCreator grid = Play(2);
        Single(grid, 4);
        // The 4 dropped at (0,2) ends up one cell along x, at (1,2).
        Command("drag 0 0 2");
        Assert.Null(grid.GetGrid()[2][0].GetDice());
        Assert.Equal(4, grid.GetGrid()[2][1].GetDice().GetNumber());
    }

    [Fact]
    public void WarpMovesTheDiceAndUndoRepeatsTheTarget()
    {
        GridCreator grid = Play(2);
        Single(grid, 4);
        Command("drag 0 4 0");
        Assert.Null(grid.GetGrid()[0][4].GetDice());
        GridPiece target = null;
        foreach (GridPiece[] row in grid.GetGrid())
        {
            foreach (GridPiece piece in row)
            {
                // The scan keeps the last cell that holds a die. After one drop on an empty board,
                // that is the warp's target.
                target = piece.GetDice() != null ? piece : target;
            }
        }
        Assert.NotNull(target);
        Command("undo");
        // The same drop after undo must land on the cell found before, which shows that the warp
        // target is repeated.
        Command("drag 0 4 0");
        Assert.NotNull(target.GetDice());
        Assert.Null(grid.GetGrid()[0][4].GetDice());
    }

    [Fact]
    public void NewBlockPopupShowsOncePerKind()
    {
        Boot();
        Command("play 1");
        GameObject popup = Object.FindObjectOfType<FTUE>().transform.Find("NewGridEffectPopUp").gameObject;
        Assert.True(popup.activeSelf);
        Assert.True(popup.transform.Find("burner").gameObject.activeSelf);
        // The seen flag is saved when the burner popup first shows.
        Assert.Equal(1, SaveDataManager.GetInt("seen_death", 0));
        Command("block-ok");
        Command("cell 3 3");
        Assert.True(popup.transform.Find("reRoll").gameObject.activeSelf);
        Command("block-ok");
        // Host.Reset keeps saved data, so on the second run the seen flag hides the popup on level
        // 1.
        Host.Reset();
        Boot();
        Command("play 1");
        Assert.False(Object.FindObjectOfType<FTUE>().transform.Find("NewGridEffectPopUp").gameObject.activeSelf);
    }
}
