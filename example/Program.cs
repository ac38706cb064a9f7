using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The start: boots the game, then reads one command a line, turns it into pointer input or a
/// button call, runs the frames and prints what the screen shows.
/// </summary>
public static class Program
{
    private const int SETTLE_FRAMES = 90;

    public static int Main(string[] args)
    {
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--seed") UnityEngine.Random.InitState(int.Parse(args[i + 1]));
            if (args[i] == "--data") Host.DataFolder = args[i + 1];
        }
        TensScene.Build();
        // The server's setting for the shuffle button: for a rewarded ad instead of coins.
        TensGameSettingsManager.Instance.GetGameSettings().shuffleSettings.usesCoins = Array.IndexOf(args, "--shuffle-for-ads") < 0;
        Host.Step(SETTLE_FRAMES);
        Console.WriteLine(Describe());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            Console.WriteLine("> " + line);
            try
            {
                if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) return 0;
            }
            catch (Exception e)
            {
                // A command for a button the screen does not show fails here, and the session goes on.
                Console.WriteLine("! " + e.GetType().Name + ": " + e.Message);
            }
            Console.WriteLine(Describe());
        }
        return 0;
    }

    private static T Find<T>() where T : Component
    {
        foreach (GameObject root in Host.SceneRoots())
        {
            T found = root.GetComponentInChildren<T>();
            if (found != null) return found;
        }
        throw new InvalidOperationException("nothing on screen has a " + typeof(T).Name);
    }

    private static Text Label(Component owner, string child)
    {
        return owner.transform.Find(child).GetComponent<Text>();
    }

    /// <summary>
    /// Runs one command; false ends the session.
    /// </summary>
    public static bool Run(string[] words)
    {
        int frames = SETTLE_FRAMES;
        switch (words[0])
        {
            case "step": frames = int.Parse(words[1]); break;
            case "play": Find<StartScreen>().OnPlayPressed(int.Parse(words[1])); break;
            case "drag": Drag(int.Parse(words[1]), int.Parse(words[2]), int.Parse(words[3])); break;
            case "tap": Press(SlotGroup(int.Parse(words[1])).transform.position, SlotGroup(int.Parse(words[1])).transform.position); break;
            case "click": Press(new Vector3(-500, -500, 0), new Vector3(-500, -500, 0)); break;
            case "cell": Find<GridCreator>().GetGrid()[int.Parse(words[2])][int.Parse(words[1])].OnPressed(); break;
            case "counter": Counter(words[1], int.Parse(words[2])).OnClicked(); break;
            case "popup": Find<PopupBase>().OnButtonPressed(int.Parse(words[1])); break;
            case "undo": Find<UndoButton>().OnClicked(); break;
            case "rotate": Find<DiceGroupTray>().GetRotateWidgets()[int.Parse(words[1])].OnRotatePressed(); break;
            case "shuffle": Find<DiceGroupTrayShuffle>().OnShufflePressed(); break;
            case "shuffle-confirm": Find<DiceGroupTrayShuffle>().FirstShuffleConfirm(); break;
            case "shuffle-cancel": Find<DiceGroupTrayShuffle>().FirstShuffleCancel(); break;
            case "block-ok": Find<FTUE>().OnButtonPress(); break;
            case "upgrade": Find<FTUE>().ShowUpgradeMessage(); break;
            case "upgrade-ok": Find<FTUE>().UpgradeOkay(); break;
            case "rotate-continue": Find<RotateTutorial>().PressecContinue(); break;
            case "pause": Host.SendApplicationPause(true); break;
            case "resume": Host.SendApplicationPause(false); break;
            case "quit": Host.SendApplicationQuit(); Host.Reset(); return false;
            default: throw new ArgumentException("unknown command " + words[0]);
        }
        Host.Step(frames);
        return true;
    }

    private static DiceGroup SlotGroup(int slot)
    {
        DiceGroup group = Find<DiceGroupTray>().GetDiceGroups().FirstOrDefault(g => g.GetTraySlotId() == slot);
        if (group == null) throw new ArgumentException("slot " + slot + " is empty");
        return group;
    }

    private static Counter Counter(string axis, int index)
    {
        GridCreator grid = Find<GridCreator>();
        Counter[] counters = grid.GetComponentsInChildren<Counter>();
        return counters[(axis == "row" ? 0 : grid.GetGrid().Length) + index];
    }

    /// <summary>
    /// Presses on the piece, moves so that its first dice lands on the cell, and lets go.
    /// </summary>
    public static void Drag(int slot, int column, int row)
    {
        DiceGroup group = SlotGroup(slot);
        Vector3 start = group.transform.position;
        Vector3 cell = Find<GridCreator>().GetGrid()[row][column].transform.position;
        Vector3 firstDice = group.GetComponentsInChildren<Dice>()[0].transform.position - start;
        Vector3 target = cell - firstDice - new Vector3(0, TensScene.CELL * group.transform.lossyScale.y * 0.75f, 0);
        Press(start, target);
    }

    private static void Press(Vector3 from, Vector3 to)
    {
        Host.SetPointer(from, true);
        Host.SetPointer(from, true);
        Host.SetPointer(to, true);
        Host.SetPointer(to, true);
        Host.SetPointer(to, false);
    }

    public static string Describe()
    {
        StringBuilder text = new StringBuilder();
        UI.Screen screen = Core.Utils.MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
        text.AppendLine("== " + (screen != null ? screen.name : "no screen"));
        GridCreator grid = screen != null ? screen.GetComponentInChildren<GridCreator>() : null;
        if (grid != null)
        {
            ScoreBar score = screen.GetComponentInChildren<ScoreBar>();
            text.AppendLine("level " + LevelManager.Instance.GetLevelNumber() + "  score " + Label(score, "Score").text + "  high " + Label(score, "HighScore").text
                + "  coins " + Evrario.Market.BankManager.Instance.GetCurrencyBalance("coin"));
            Counter[] counters = grid.GetComponentsInChildren<Counter>();
            GridPiece[][] cells = grid.GetGrid();
            for (int y = 0; y < cells.Length; y++)
            {
                text.Append("  ");
                foreach (GridPiece cell in cells[y])
                {
                    Dice dice = cell.GetDice();
                    Effect effect = cell.GetEffect();
                    string block = effect == null ? "" : effect.GetEffectName().Substring(0, 2).ToUpper() + (effect.GetValue() > 0 ? effect.GetValue().ToString() : "");
                    text.Append((dice != null ? dice.GetNumber().ToString() : block.Length > 0 ? "" : ".") + block).Append(' ', 4 - Math.Min(3, (dice != null ? 1 : block.Length > 0 ? 0 : 1) + block.Length));
                }
                text.AppendLine("| " + Label(counters[y], "Total").text);
            }
            text.Append("  ");
            for (int x = 0; x < cells[0].Length; x++) text.Append(Label(counters[cells.Length + x], "Total").text.PadRight(4));
            text.AppendLine();
            DiceGroupTrayShuffle tray = screen.GetComponentInChildren<DiceGroupTrayShuffle>();
            foreach (DiceGroup group in tray.GetDiceGroups())
            {
                DiceGroup.State state = group.GetState();
                text.AppendLine("  slot " + group.GetTraySlotId() + ": " + state.shape + " rot " + state.rotation + " [" + string.Join(",", state.diceNumbers) + "]"
                    + (group.IsRotateAllowed() ? " rotatable" : group.CanRotate() ? " rotate-locked" : ""));
            }
            text.AppendLine("  shuffle " + tray.transform.Find("ShuffleCost").GetComponent<Text>().text + (tray.transform.Find("VideoIcon").gameObject.activeSelf ? " (ad)" : " coins")
                + "  undo " + (tray.GetComponentInChildren<UndoButton>().GetComponent<Button>().interactable ? "on" : "off"));
        }
        foreach (GameObject root in Host.SceneRoots())
        {
            foreach (Transform open in root.GetComponentsInChildren<Transform>())
            {
                bool popup = open.GetComponent<PopupBase>() != null || open.name.EndsWith("Popup") || open.name.EndsWith("PopUp") || open.parent != null && open.parent.name == "NewGridEffectPopUp" || open.parent != null && open.parent.name == "RotateTutorial";
                if (popup && open.gameObject.activeInHierarchy) text.AppendLine("  [" + open.name.Replace("(Clone)", "") + "]");
            }
        }
        return text.ToString();
    }
}
