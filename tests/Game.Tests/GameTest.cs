using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test gets its own prefs folder and an empty scene; Boot starts the game through the
/// example's scene code.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string m_folder = Path.Combine(Path.GetTempPath(), "tens-tests", Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Host.Reset();
        Core.Debugging.Debugger.CloseFileStream();
        Host.DataFolder = m_folder;
        Core.Ads.AdsManager.s_noInternet = false;
        Core.Ads.AdsManager.SetRewardAdAvailable(true);
        UnityEngine.Random.InitState(7);
    }

    public void Dispose()
    {
        Host.Reset();
        Core.Debugging.Debugger.CloseFileStream();
    }

    protected static void SetStatic(Type type, string field, object value)
    {
        type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).SetValue(null, value);
    }

    protected string Log()
    {
        Core.Debugging.Debugger.CloseFileStream();
        string path = Path.Combine(m_folder, "log.txt");
        return File.Exists(path) ? File.ReadAllText(path) : string.Empty;
    }

    /// <summary>
    /// Starts the game as the example does and lets it settle.
    /// </summary>
    protected void Boot(bool tutorialDone = true)
    {
        if (tutorialDone && !PlayerPrefs.HasKey("bucket_BUCKET_FTUE"))
        {
            PlayerPrefs.SetString("bucket_BUCKET_FTUE", "{\"ftue_completed\":\"True\",\"ftue_rotate_completed\":\"True\"}");
        }
        TensScene.Build();
        Host.Step(30);
    }

    /// <summary>
    /// Runs one of the example's commands, as typed.
    /// </summary>
    protected static void Command(string line)
    {
        Program.Run(line.Split(' '));
    }
}
