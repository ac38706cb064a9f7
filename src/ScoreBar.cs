/*
 * Keeps the real score, which AddToScore raises by one point, and a shown score that Update steps
 * one point per frame toward it; GridCreator reads IsAnimating to hold a turn open until the two
 * match. A new high score is saved per level and broadcast as soon as it is passed. Save and Undo
 * store and restore the score under the level number joined with the undo slot, and Restart sets
 * both scores to 0.
 */
using Core.Utils;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The score: one point for each dice that reaches the bar. The shown score counts up one point a
/// frame, and the high score per level is kept in the save data.
/// </summary>
public class ScoreBar : BaseBehaviour
{
    public enum GameoverLocation { NO_MOVES_LEFT, CONTINUE_DECLINED }

    public const string SCORE_KEY = "score_";
    public const string HIGH_SCORE_KEY = "high_score";

    [SerializeField]
    private Text m_scoreText;
    [SerializeField]
    private Text m_highScoreText;

    /// <summary>
    /// Set by the most recent Awake; the static queries give Vector3.zero or false while no
    /// instance exists.
    /// </summary>
    private static ScoreBar s_instance;

    private int m_score;
    private int m_shownScore;
    private int m_highScore;

    public static Vector3 GetPosition()
    {
        return s_instance != null ? s_instance.transform.position : Vector3.zero;
    }

    public static bool IsAnimating()
    {
        return s_instance != null && s_instance.m_shownScore != s_instance.m_score;
    }

    protected override void Awake()
    {
        base.Awake();
        s_instance = this;
        GameplayEvents.AddToScore += HandleAddToScore;
        GameplayEvents.Restart += HandleRestart;
        GameplayEvents.Save += HandleSave;
        GameplayEvents.Undo += HandleUndo;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        GameplayEvents.AddToScore -= HandleAddToScore;
        GameplayEvents.Restart -= HandleRestart;
        GameplayEvents.Save -= HandleSave;
        GameplayEvents.Undo -= HandleUndo;
    }

    protected override void Start()
    {
        base.Start();
        string level = LevelManager.Instance.GetLevelNumber().ToString();
        m_highScore = SaveDataManager.GetInt(HIGH_SCORE_KEY, level, 0);
        // The endless game resumes its score from the save at the current undo level, an
        // unfinished tutorial from 0.
        if (LevelManager.Instance.GetLevelNumber() < 0 && LevelManager.Instance.GetFTUECompeleted())
        {
            // This literal must match GridCreator's CURRENT_UNDO_KEY.
            HandleUndo(SaveDataManager.GetInt("current_undo", level, 0));
        }
        ShowScore();
    }

    public int GetScore()
    {
        return m_score;
    }

    protected override void Update()
    {
        base.Update();
        if (m_shownScore != m_score)
        {
            // A score of 13 against a shown 10 displays 11, 12 and 13 over three frames.
            m_shownScore += m_shownScore < m_score ? 1 : -1;
            ShowScore();
        }
    }

    private void ShowScore()
    {
        m_scoreText.text = m_shownScore.ToString();
        m_highScoreText.text = m_highScore.ToString();
    }

    private void HandleAddToScore()
    {
        m_score++;
        // Every point beyond the old high score saves it and broadcasts it again.
        if (m_score > m_highScore)
        {
            m_highScore = m_score;
            SaveDataManager.SetInt(HIGH_SCORE_KEY, LevelManager.Instance.GetLevelNumber().ToString(), m_highScore);
            TensSaveManager.SendHighScoreUpdatedEvent(m_highScore);
        }
    }

    private void HandleRestart()
    {
        // Both scores are set, so no count-up plays; the high score is kept.
        m_score = m_shownScore = 0;
        ShowScore();
    }

    private void HandleSave(int undoLevel)
    {
        SaveDataManager.SetInt(SCORE_KEY, LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, m_score);
    }

    private void HandleUndo(int undoLevel)
    {
        // Level 3 at slot 1 reads key part "31"; a slot that was never saved gives 0.
        m_score = m_shownScore = SaveDataManager.GetInt(SCORE_KEY, LevelManager.Instance.GetLevelNumber().ToString() + undoLevel, 0);
        ShowScore();
    }
}
