/*
 * Plays the endless level -1 (play -1) and tests it. Dice numbers and piece shapes follow level
 * weights, lives and score. Pieces are dragged, turned and placed. A line totalling exactly ten is
 * cleared. The tests also cover counter colours, tray refills, restarts, undo, the no-moves bomb
 * offer and shuffles paid with coins or an ad. The helpers find the live objects anew on every
 * use, so they stay valid after Host.Reset and a second Boot. Put and Cell write a known state
 * straight into the tray and the grid, and Command drives the game as a player would.
 */
using System;
using System.Linq;
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Shape = DiceGroup.Shape;

public class PlayTests : GameTest
{
    /// <summary>
    /// These lookups are properties rather than cached fields, so they find the objects of the
    /// current run after a reboot.
    /// </summary>
    private static GridCreator Grid => Object.FindObjectOfType<GridCreator>();
    private static DiceGroupTrayShuffle Tray => Object.FindObjectOfType<DiceGroupTrayShuffle>();
    private static TensServerObjects.TensGameSettings Settings => TensGameSettingsManager.Instance.GetGameSettings();
    /// <summary>
    /// The current level's settings object. Tests change its weights, and the changes reach later
    /// draws.
    /// </summary>
    private static TensServerObjects.LevelSettings Level => LevelManager.Instance.GetCurrentLevel();
    private static int Score => Grid.GetScore();
    private static int Coins => Evrario.Market.BankManager.Instance.GetCurrencyBalance("coin");
    private static string Popup => Object.FindObjectOfType<PopupBase>()?.name;
    /// <summary>
    /// Gives null when no group has that slot id, for example after a slot's piece has been placed.
    /// </summary>
    private static DiceGroup Slot(int slot) => Tray.GetDiceGroups().FirstOrDefault(g => g.GetTraySlotId() == slot);
    /// <summary>
    /// Grid is indexed [y][x]. An empty cell gives -9, so asserts can compare whole rows of
    /// numbers.
    /// </summary>
    private static int Num(int x, int y) => Grid.GetGrid()[y][x].GetDice()?.GetNumber() ?? -9;
    /// <summary>
    /// The shuffle price as shown on the tray's label.
    /// </summary>
    private static string Price => Tray.transform.Find("ShuffleCost").GetComponent<Text>().text;

    private void Start()
    {
        Boot(true);
        Command("play -1");
    }

    /// <summary>Gives a slot a known piece (rotation 0).</summary>
    private static DiceGroup Put(int slot, Shape shape, params int[] numbers)
    {
        // Put needs a group already in the slot. Slot gives null once a slot's piece has been
        // placed, and Put would then fail.
        DiceGroup group = Slot(slot);
        group.DeleteDice();
        group.CreateShape(Grid, Tray, slot, new DiceGroup.State { shape = shape, rotation = 0, diceNumbers = numbers });
        // The slot's rotate widget is pointed at the new group so that taps and rotate commands
        // act on it. The one-frame step lets the change take effect before the test goes on.
        Tray.GetRotateWidgets()[slot].Configure(group);
        Host.Step(1);
        return group;
    }

    private static void Cell(int x, int y, int number)
    {
        GridPiece piece = Grid.GetGrid()[y][x];
        // A fake die is placed straight on the cell without the tray. No grid event is sent, so
        // callers send SendGridHasChangedEvent themselves after they edit cells.
        piece.SetDice(piece.GenerateFakeDice(piece.transform, new Dice.State { number = number, shape = 0 }));
    }

    /// <summary>Every cell a 3 (no line makes ten) except the holes.</summary>
    private static void Fill(params int[] holes)
    {
        // Cell i is at x = i % 5, y = i / 5. For example, hole 12 is the centre cell (2,2).
        for (int i = 0; i < 25; i++)
        {
            if (!holes.Contains(i)) Cell(i % 5, i / 5, 3);
        }
        // Sent once after all the writes, so that counters and the game-over check see the whole
        // grid.
        GameplayEvents.SendGridHasChangedEvent();
    }

    /// <summary>Presses the piece, holds it at a point, lets go; returns where it was while held.</summary>
    private static Vector3 DragTo(DiceGroup group, Vector3 to)
    {
        Vector3 from = group.transform.position;
        // The pointer is pressed at the piece and then at the target, each point set twice before
        // the frames are stepped.
        Host.SetPointer(from, true);
        Host.SetPointer(from, true);
        Host.SetPointer(to, true);
        Host.SetPointer(to, true);
        Host.Step(4);
        // Read while still pressed, so the caller can tell whether the piece followed the pointer
        // at all. When a drag is refused, this stays at the start position.
        Vector3 held = group.transform.position;
        Host.SetPointer(to, false);
        // Sixty steps after release, so the drop or the flight back is finished before anything is
        // asserted.
        Host.Step(60);
        return held;
    }

    private static int[] Draws(Func<int> draw)
    {
        // The sorted set of distinct values seen in 100 draws. A weight that is low but not zero
        // could still be missing from the set, so tests use weights of 0 or large ones.
        return Enumerable.Range(0, 100).Select(i => draw()).Distinct().OrderBy(n => n).ToArray();
    }

    /// <summary>A fresh state drawn for slot 0's piece.</summary>
    private static DiceGroup.State NewState()
    {
        DiceGroup group = Slot(0);
        group.DeleteDice();
        // A null state makes the group draw a random shape and numbers, which GetState then
        // returns.
        group.CreateShape(Grid, Tray, 0, null);
        return group.GetState();
    }

    [Fact]
    public void NewPiecesFollowTheLevelWeights()
    {
        Start();
        // Seven number weights for 0 to 6 and three shape weights. Index 2 is the L shape, so
        // every refilled piece is three 4s.
        Level.numberProbabilities = new float[] { 0, 0, 0, 0, 1, 0, 0 };
        Level.shapeProbabilities = new float[] { 0, 0, 1 };
        Command("shuffle");
        Assert.Equal(3, Tray.GetDiceGroups().Length);
        foreach (DiceGroup group in Tray.GetDiceGroups())
        {
            Assert.Equal(Shape.L_SHAPE, group.GetState().shape);
            Assert.Equal(new[] { 4, 4, 4 }, group.GetState().diceNumbers);
        }
    }

    [Fact]
    public void LivesAndDynamicDifficultyShiftTheWeights()
    {
        Start();
        Dice dice = Slot(0).GetComponentInChildren<Dice>();
        Level.numberProbabilities = new float[] { 0, 0, 0, 0, 1, 0, 0 };
        Level.shapeProbabilities = new float[] { 1, 0, 0 };
        // At score 50 only the weighted 4 appears.
        Assert.Equal(new[] { 4 }, Draws(() => dice.DecideNumber(50)));
        // Endless game, score above the first threshold (50): ones, sixes and L pieces appear.
        Assert.Equal(new[] { 1, 4, 6 }, Draws(() => dice.DecideNumber(51)));
        // Before any score, shape weights of {1,0,0} give only singles.
        Assert.Equal(new[] { (int)Shape.SINGLE }, Draws(() => (int)NewState().shape));
        // Each event adds one point to the score, so 51 events pass the threshold of 50 and L
        // pieces start to appear.
        for (int i = 0; i < 51; i++) GameplayEvents.SendAddToScoreEvent();
        Assert.Equal(new[] { (int)Shape.SINGLE, (int)Shape.L_SHAPE }, Draws(() => (int)NewState().shape));

        // Every life lost (difficulty -5, multiplier 0.2) takes the blank weight to nothing, on levels only.
        SaveDataManager.SetInt(LivesManager.LIVES_KEY, 0);
        Level.numberProbabilities = new float[] { 1, 0, 0, 1, 0, 0, 0 };
        // With no lives left on the endless level, blanks (0) and 3s are both still drawn.
        Assert.Equal(new[] { 0, 3 }, Draws(() => dice.DecideNumber(0)));
        LevelManager.Instance.SetCurrentLevel(0);
        // SetCurrentLevel changes what Level returns, so the weights are set again on level 0's
        // object. There, with no lives, the blank is never drawn.
        Level.numberProbabilities = new float[] { 1, 0, 0, 1, 0, 0, 0 };
        Assert.Equal(new[] { 3 }, Draws(() => dice.DecideNumber(0)));
        SaveDataManager.SetInt(LivesManager.LIVES_KEY, Settings.livesSettings.maxLives);
        // With full lives the blank weight comes back on level 0.
        Assert.Equal(new[] { 0, 3 }, Draws(() => dice.DecideNumber(0)));
        // Puts the level back to -1 so the test ends where Start began.
        LevelManager.Instance.SetCurrentLevel(-1);
    }

    [Fact]
    public void ForcedDieIsNumberedUntilBlankPiecesAreAllowed()
    {
        Start();
        Dice dice = Slot(0).GetComponentInChildren<Dice>();
        Level.numberProbabilities = new float[] { 1, 0, 0, 0, 0, 0, 0 };
        Assert.Equal(new[] { 0 }, Draws(() => dice.DecideNumber(0)));
        // With the forced flag the die is never blank, even when blank is the only weighted
        // number.
        Assert.DoesNotContain(0, Draws(() => dice.DecideNumber(0, true)));
        Level.numberProbabilities = new float[] { 0.9f, 0, 0, 0.1f, 0, 0, 0 };
        // With 0.9 on blank and 0.1 on 3, the forced die falls back to the 3 every time.
        Assert.Equal(new[] { 3 }, Draws(() => dice.DecideNumber(0, true)));
        Level.shapeProbabilities = new float[] { 0, 1, 0 };
        // The highest die in each fresh piece is always 3, so no piece is all blank while blank
        // pieces are held back.
        Assert.Equal(new[] { 3 }, Draws(() => NewState().diceNumbers.Max()));
        Settings.spawnBlankDiceGroupsAfter = 0;
        // With spawnBlankDiceGroupsAfter at 0, all-blank pieces (highest die 0) can appear.
        Assert.Equal(new[] { 0, 3 }, Draws(() => NewState().diceNumbers.Max()));
    }

    [Fact]
    public void DraggedPieceLandsOnFreeCellsOrFliesBack()
    {
        Start();
        Put(0, Shape.DOUBLE, 2, 5);
        // At rotation 0 the pair lies along x. Its first die takes (1,3) and its second takes
        // (2,3).
        Command("drag 0 1 3");
        Assert.Equal(2, Num(1, 3));
        Assert.Equal(5, Num(2, 3));
        Assert.Null(Slot(0));
        // The used slot stays empty and the tray is not refilled while two pieces are left.
        Assert.Equal(2, Tray.GetDiceGroups().Length);
        // The turn counter saved in PlayerPrefs goes up by one for a placed piece.
        Assert.Equal(1, PlayerPrefs.GetInt("TurnsCompleted", 0));

        DiceGroup group = Slot(1);
        Vector3 held = DragTo(group, new Vector3(-400, 1300, 0));
        // The point (-400, 1300) is off the grid. Holding the piece there shows it followed the
        // pointer before it flew back.
        Assert.True(held.x < -300);
        Assert.Same(group, Slot(1));
        Assert.Equal(Vector3.zero, group.transform.localPosition);
        Assert.Equal(2, Grid.GetGrid().SelectMany(r => r).Count(p => p.GetDice() != null));
        // A drop that went back to the tray leaves the grid and the turn count unchanged.
        Assert.Equal(1, PlayerPrefs.GetInt("TurnsCompleted", 0));
    }

    [Fact]
    public void UnlockedPieceRotatesOnTapAndTheTraySavesIt()
    {
        Start();
        DiceGroup group = Put(2, Shape.DOUBLE, 1, 2);
        // Taps do nothing until the rotate command unlocks turning.
        Command("tap 2");
        Assert.Equal(0, group.GetState().rotation);
        Command("rotate 2");
        Assert.True(group.IsRotateAllowed());
        Command("tap 2");
        Assert.Equal(1, group.GetState().rotation);
        // The turned pair answers a tap on the outer half of its upper dice.
        Vector3 centre = group.transform.position;
        // The upper die's offset from the centre is scaled by 1.8, which gives a point past that
        // die's own centre on the far side from the group's centre.
        Vector3 outer = centre + (group.GetComponentsInChildren<Dice>().OrderBy(d => d.transform.position.y).Last().transform.position - centre) * 1.8f;
        Host.SetPointer(outer, true);
        Host.SetPointer(outer, false);
        Host.Step(30);
        Assert.Equal(2, group.GetState().rotation);
        // The saved tray state is keyed by slot 2, "-1" and the current undo counter, which is
        // read first.
        int undo = SaveDataManager.GetInt("current_undo", "-1", 0);
        DiceGroup.State saved = JsonUtility.FromJson<DiceGroup.State>(GamePlaySaveManager.GetString("tray_state_", "2-1" + undo, ""));
        // Both the new rotation and the unlocked flag are written to the saved tray JSON.
        Assert.Equal(2, saved.rotation);
        Assert.True(saved.rotateEnabled);
    }

    [Fact]
    public void ExactlyTenClearsTheLineAndScores()
    {
        Start();
        Put(0, Shape.SINGLE, 4);
        Put(1, Shape.SINGLE, 1);
        Cell(0, 2, 3);
        Cell(1, 2, 3);
        Cell(0, 0, 4);
        Cell(1, 0, 4);
        GameplayEvents.SendGridHasChangedEvent();
        // Row 2 then holds 3 + 3 + 4 = 10, so all three dice are cleared and the score rises by 3,
        // one point for each cleared die.
        Command("drag 0 2 2");
        Assert.Equal(new[] { -9, -9, -9 }, new[] { Num(0, 2), Num(1, 2), Num(2, 2) });
        Assert.Equal(3, Score);
        // Row 0 holds 4 + 4 + 1 = 9 and column 2 holds only the 1, so nothing is cleared and the
        // score stays at 3.
        Command("drag 1 2 0");
        Assert.Equal(1, Num(2, 0));
        Assert.Equal(3, Score);
    }

    [Fact]
    public void CounterColourFollowsTheTotalBand()
    {
        Start();
        Color[] bands = ThemeManager.Instance.GetBubbleColours().colours;
        Counter[] counters = Grid.GetComponentsInChildren<Counter>();
        Func<int, Color> bubble = i => counters[i].transform.Find("Bubble").GetComponent<Image>().color;
        // An empty line totals 0 and shows the first band.
        Assert.Equal(bands[0], bubble(0));
        Cell(0, 0, 6);
        Cell(1, 0, 6);
        Cell(2, 0, 3);
        Cell(0, 1, 5);
        Cell(0, 2, 2);
        GameplayEvents.SendGridHasChangedEvent();
        // Steps frames so the bubbles have their new colours before they are read.
        Host.Step(30);
        Assert.Equal(bands[3], bubble(0));     // row 0: 15
        Assert.Equal(bands[0], bubble(1));     // row 1: 5
        // Together these show that 5 is in band 0, 6 in band 1, 13 in band 2 and 15 in band 3.
        Assert.Equal(bands[2], bubble(5));     // column 0: 13
        Assert.Equal(bands[1], bubble(6));     // column 1: 6
    }

    [Fact]
    public void TrayRefillsRestartsAndIsDisabledAtGameOver()
    {
        Start();
        for (int i = 0; i < 3; i++) Put(i, Shape.SINGLE, 1);
        // Singles go to (0,4), (2,4) and (4,4). Row 4 then totals 3, so nothing clears.
        for (int i = 0; i < 3; i++) Command("drag " + i + " " + 2 * i + " 4");
        DiceGroup[] refill = Tray.GetDiceGroups();
        // After the third piece is placed, all three slots are dealt new pieces.
        Assert.Equal(new[] { 0, 1, 2 }, refill.Select(g => g.GetTraySlotId()).OrderBy(n => n));
        Assert.Equal(new[] { 1, 1, 1 }, new[] { Num(0, 4), Num(2, 4), Num(4, 4) });

        GameplayEvents.SendRestartEvent();
        Host.Step(30);
        Assert.All(Grid.GetGrid().SelectMany(r => r), p => Assert.Null(p.GetDice()));
        Assert.Equal(3, Tray.GetDiceGroups().Length);
        // Restart empties the grid and deals three new group objects, none of them reused from the
        // earlier tray.
        Assert.Empty(Tray.GetDiceGroups().Intersect(refill));

        GameplayEvents.SendGameOverEvent(true, ScoreBar.GameoverLocation.NO_MOVES_LEFT);
        DiceGroup group = Slot(0);
        Vector3 home = group.transform.position;
        // After game over a drag does not move the piece at all, and the centre cell stays empty.
        Assert.Equal(home, DragTo(group, Grid.GetGrid()[2][2].transform.position));
        Assert.Same(group, Slot(0));
        Assert.Null(Grid.GetGrid()[2][2].GetDice());
    }

    [Fact]
    public void UndoRestoresTheTurnOnceAndTheGameResumes()
    {
        Start();
        Put(0, Shape.SINGLE, 5);
        Put(1, Shape.SINGLE, 5);
        Put(2, Shape.SINGLE, 2);
        Command("drag 0 0 0");
        Command("drag 1 1 0");
        // The two 5s make ten in row 0, so both dice are cleared and the score is 2.
        Assert.Equal(2, Score);
        Assert.Equal(-9, Num(0, 0));
        Command("undo");
        Assert.Equal(0, Score);
        Assert.Equal(5, Num(0, 0));
        Assert.Equal(-9, Num(1, 0));
        // Undo puts the first die back on (0,0), returns the second piece to slot 1 at its home
        // position and removes the score.
        Assert.Equal(new[] { 5 }, Slot(1).GetState().diceNumbers);
        Assert.Equal(Vector3.zero, Slot(1).transform.localPosition);
        Assert.Equal(2, Tray.GetDiceGroups().Length);
        // A second undo changes nothing, so only one turn can be undone.
        Command("undo");
        Assert.Equal(5, Num(0, 0));
        Assert.Equal(2, Tray.GetDiceGroups().Length);

        Command("drag 1 1 0");
        Command("drag 2 4 4");
        Assert.Equal(2, Score);
        // The tray shapes are recorded to compare after a reboot.
        Shape[] tray = Tray.GetDiceGroups().Select(g => g.GetState().shape).ToArray();
        Host.Reset();
        Boot(true);
        Command("play -1");
        Assert.Equal(2, Score);
        Assert.Equal(2, Num(4, 4));
        // After the reboot the score, the single die at (4,4) and the tray shapes come back from
        // saved data.
        Assert.Equal(1, Grid.GetGrid().SelectMany(r => r).Count(p => p.GetDice() != null));
        Assert.Equal(tray, Tray.GetDiceGroups().Select(g => g.GetState().shape));
    }

    [Fact]
    public void UndoBeforeAnyTurnLeavesTheShuffledTray()
    {
        Start();
        Command("shuffle");
        DiceGroup[] tray = Tray.GetDiceGroups();
        Command("undo");
        // Assert.Equal compares the arrays element by element. The same group objects are still in
        // the tray, so undo with no turn played leaves the shuffle in place.
        Assert.Equal(tray, Tray.GetDiceGroups());
    }

    /// <summary>Grid of threes with holes at (0,0) and (2,0); the single fills (0,0) and no pair fits.</summary>
    private void NoMovesLeft()
    {
        Start();
        Put(0, Shape.SINGLE, 3);
        Put(1, Shape.DOUBLE, 3, 3);
        Put(2, Shape.DOUBLE, 3, 3);
        // Holes at (0,0) and (2,0). Filling (0,0) with the single makes row 0 total 3+3+3+3 = 12,
        // so nothing clears. Only (2,0) is then free, and neither pair fits there.
        Fill(0, 2);
        Assert.Null(Popup);
        Command("drag 0 0 0");
        Assert.Equal("PopUpContinue(Clone)", Popup);
    }

    [Fact]
    public void NoMovesOffersABombThatClearsTheClickedRow()
    {
        NoMovesLeft();
        Command("popup 1");
        // Accepting the offer arms the bomb, and the counter command then picks the row.
        Assert.True(Counter.IsBombAnimating());
        Command("counter row 2");
        Assert.All(Grid.GetGrid()[2], p => Assert.Null(p.GetDice()));
        // Row 2 loses all five dice, which gives 5 points, and the bomb is no longer animating.
        Assert.Equal(5, Score);
        Assert.Null(Popup);
        Assert.False(Counter.IsBombAnimating());
    }

    [Fact]
    public void DecliningTheBombEndsTheGameAndRestarts()
    {
        NoMovesLeft();
        Command("popup 0");
        Assert.Equal("PopUpGameOver(Clone)", Popup);
        DiceGroup group = Slot(1);
        Vector3 home = group.transform.position;
        // While the game-over popup is up, a drag leaves the piece where it was.
        Assert.Equal(home, DragTo(group, new Vector3(300, 1000, 0)));
        // Closing the game-over popup restarts the game: an empty grid, a full tray and a score of
        // 0.
        Command("popup 0");
        Assert.Null(Popup);
        Assert.All(Grid.GetGrid().SelectMany(r => r), p => Assert.Null(p.GetDice()));
        Assert.Equal(3, Tray.GetDiceGroups().Length);
        Assert.Equal(0, Score);
    }

    [Fact]
    public void AGameLeftWithNoMovesOffersTheBombWhenResumed()
    {
        NoMovesLeft();
        Host.Reset();
        Boot(true);
        Level.shapeProbabilities = new float[] { 0, 1, 0 };
        Command("play -1");
        // The saved game with no moves left brings back the continue offer when it is played
        // again.
        Assert.Equal("PopUpContinue(Clone)", Popup);
    }

    [Fact]
    public void ATurnedPairThatMayNotTurnFitsItsOwnFootprint()
    {
        Start();
        Put(0, Shape.SINGLE, 3);
        DiceGroup pair = Put(1, Shape.DOUBLE, 3, 3);
        Put(2, Shape.L_SHAPE, 3, 3, 3);
        Command("rotate 1");
        // Two taps leave the pair at rotation 2. It is then locked, so the game-over check must
        // use the pair's current footprint.
        Command("tap 1");
        Command("tap 1");
        pair.DisableRotate();
        // Holes (0,0), (2,0) and (3,0). After the single fills (0,0), the pair fits on (2,0) and
        // (3,0), so no popup appears.
        Fill(0, 2, 3);
        Command("drag 0 0 0");
        Assert.Null(Popup);
    }

    [Fact]
    public void ShuffleForCoinsStepsThePriceUpUntilTheShop()
    {
        Start();
        // With no reward ad available the button still works, because this game pays for shuffles
        // in coins.
        Core.Ads.AdsManager.SetRewardAdAvailable(false);
        Assert.True(Tray.transform.Find("ShuffleButton").GetComponent<Button>().interactable);
        // The price index is saved under a key ending in the level number, here -1.
        const string key = "shuffle_coin_cost_index-1";
        Assert.Equal(new object[] { 30, "10" }, new object[] { Coins, Price });
        DiceGroup old = Slot(0);
        Command("shuffle");
        // The first shuffle costs 10 (30 to 20) and deals new pieces. The price doubles to 20 and
        // the index moves to 1.
        Assert.Equal(new object[] { 20, "20", 1 }, new object[] { Coins, Price, SaveDataManager.GetInt(key, 0) });
        Assert.NotSame(old, Slot(0));
        Assert.Equal(3, Tray.GetDiceGroups().Length);
        Command("shuffle");
        // The second shuffle costs 20 (20 to 0) and the price doubles to 40. Level 0's index is
        // left untouched.
        Assert.Equal(new object[] { 0, "40", 2 }, new object[] { Coins, Price, SaveDataManager.GetInt(key, 0) });
        Assert.Equal(0, SaveDataManager.GetInt("shuffle_coin_cost_index0", 0));
        old = Slot(0);
        Command("shuffle");
        // With 0 coins against a price of 40, the shop popup opens instead, and neither the tray
        // nor the balance changes.
        Assert.Equal("PopUpShopAndOutOfCoins(Clone)", Popup);
        Assert.Same(old, Slot(0));
        Assert.Equal(0, Coins);
        Command("popup 0");
        GameplayEvents.SendGameOverEvent(false, ScoreBar.GameoverLocation.NO_MOVES_LEFT);
        // Game over sets the price index back to 0.
        Assert.Equal(0, SaveDataManager.GetInt(key, 0));
    }

    [Fact]
    public void ShuffleNeverDealsAGameOverTray()
    {
        Start();
        // Only the centre cell is left free.
        Fill(12);
        Level.shapeProbabilities = new float[] { 0.02f, 0.49f, 0.49f };
        Command("shuffle");
        Assert.False(Grid.IsGameOver(Tray.GetDiceGroups()));
        // Even with the weights set against singles, the tray dealt has at least one piece that
        // fits. With one free cell, only a single can fit.
        Assert.Contains(Shape.SINGLE, Tray.GetDiceGroups().Select(g => g.GetState().shape));
    }

    [Fact]
    public void ShuffleForAnAdConfirmsFirstAndNeedsInternet()
    {
        Boot(true);
        // The setting is changed before play so that the tray reads it when the level starts.
        Settings.shuffleSettings.usesCoins = false;
        Command("play -1");
        GameObject confirm = Tray.transform.Find("FirstShufflePopup").gameObject;
        Button button = Tray.transform.Find("ShuffleButton").GetComponent<Button>();
        try
        {
            DiceGroup old = Slot(0);
            Command("shuffle");
            // The first ad shuffle only opens the confirm popup. The tray changes only on
            // shuffle-confirm, and no coins are spent.
            Assert.True(confirm.activeSelf);
            Assert.Same(old, Slot(0));
            Command("shuffle-confirm");
            Assert.False(confirm.activeSelf);
            Assert.NotSame(old, Slot(0));
            Assert.Equal(30, Coins);

            Core.Ads.AdsManager.SetRewardAdAvailable(false);
            Assert.False(button.interactable);
            Core.Ads.AdsManager.SetRewardAdAvailable(true);
            Assert.True(button.interactable);
            Tray.OnShufflePressed();
            Core.Ads.AdsManager.SetRewardAdAvailable(false);
            Core.Ads.AdsManager.SetRewardAdAvailable(true);
            // Right after a shuffle the button stays disabled even when an ad becomes available
            // again. It is enabled only after the 90 steps below.
            Assert.False(button.interactable);
            Host.Step(90);
            Assert.True(button.interactable);

            old = Slot(0);
            Core.Ads.AdsManager.SetInternet(false);
            // Without internet the shuffle opens the no-connection popup and leaves the tray as it
            // was.
            Command("shuffle");
            Assert.Equal("PopUpNoConnection(Clone)", Popup);
            Assert.Same(old, Slot(0));
        }
        finally
        {
            // These ad settings are static, so they are set back here and later tests start with
            // internet and ads available.
            Core.Ads.AdsManager.SetInternet(true);
            Core.Ads.AdsManager.SetRewardAdAvailable(true);
        }
    }
}
