using Core.Utils;
using TensServerObjects;
using UnityEngine;

/// <summary>
/// The level in play: -1 is the endless game, 0 and up the levels with grid blocks read from
/// Resources/Levels.
/// </summary>
public class LevelManager : MonoSingleton<LevelManager>
{
    public const string FTUE_COMPLETED_KEY = "ftue_completed";
    private const string LEVELS_PATH = "Levels";

    [System.Serializable]
    private class LevelList
    {
        public LevelSettings[] levels = null;
    }

    private int m_levelNumber = -1;
    private LevelSettings m_endlessLevel = new LevelSettings();
    private LevelList m_levels;

    public bool GetFTUECompeleted()
    {
        return SaveDataManager.GetBool(FTUE_COMPLETED_KEY, false);
    }

    public void SetFTUECompeleted()
    {
        SaveDataManager.SetBool(FTUE_COMPLETED_KEY, true);
    }

    public void SetCurrentLevel(int levelNumber)
    {
        m_levelNumber = levelNumber;
    }

    public int GetLevelNumber()
    {
        return m_levelNumber;
    }

    public LevelSettings GetCurrentLevel()
    {
        if (m_levelNumber < 0)
        {
            return m_endlessLevel;
        }
        if (m_levels == null)
        {
            m_levels = JsonUtility.FromJson<LevelList>(Resources.Load<TextAsset>(LEVELS_PATH).text);
        }
        return m_levels.levels[m_levelNumber];
    }
}

/// <summary>
/// Lives on the levels with blocks: a game over there costs one. Difficulty is minus the lives
/// lost, so the piece weights ease after each loss.
/// </summary>
public class LivesManager : MonoSingleton<LivesManager>
{
    public const string LIVES_KEY = "lives";

    protected override void Awake()
    {
        base.Awake();
        GameplayEvents.GameOver += HandleGameOver;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.GameOver -= HandleGameOver;
    }

    private int GetMaxLives()
    {
        return TensGameSettingsManager.Instance.GetGameSettings().livesSettings.maxLives;
    }

    public int GetLives()
    {
        return SaveDataManager.GetInt(LIVES_KEY, GetMaxLives());
    }

    public float GetDifficulty()
    {
        return GetLives() - GetMaxLives();
    }

    private void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
    {
        if (LevelManager.Instance.GetLevelNumber() >= 0)
        {
            SaveDataManager.SetInt(LIVES_KEY, Mathf.Max(0, GetLives() - 1));
        }
    }
}
