/*
 * Keeps the row of dice groups waiting to be placed on the grid, one group per spawn point, each
 * paired with a pay-to-rotate widget at the same index. Gameplay events drive it: restart and game
 * over wipe the saved tray, while Save and Undo write or read per-slot JSON snapshots keyed by
 * slot, level number and undo level. GroupPlaced refills the tray once every group is used. Undo
 * level -1 holds the full tray that was on screen when an undo began, so that set can return
 * instead of a fresh spawn.
 */
using Core.Events;
using Core.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Ads;
using Core.Audio;
using System;
using Evrario.Market;
using Evrario;
using Facebook.MiniJSON;
using TensServerObjects;

public class DiceGroupTray : BaseBehaviour
{
	[SerializeField]
	protected RectTransform[] m_spawnPoints;
	[SerializeField]
	protected RectTransform[] m_rotationWidgetsContainers;

	[SerializeField]
	protected GridCreator m_gridCreator;
	[SerializeField]
	protected DiceGroup m_diceGroupPrefab;
	[SerializeField]
	PayForRotateWidget m_rotationWidgetPrefab;

	/// <summary>
	/// Built in CreateRotationWidgets; spawn and load index it by spawn slot, so it needs at least
	/// as many entries as m_spawnPoints.
	/// </summary>
	protected PayForRotateWidget [] m_rotationWidgets;
	/// <summary>
	/// Only groups still waiting in the tray; GroupPlaced removes a group as it lands, so an empty
	/// list means the tray must be refilled.
	/// </summary>
	protected List<DiceGroup> m_diceGroups = new List<DiceGroup>();
	int m_diceGroupsPlaced;
	protected int m_undoLevel;

	protected bool m_shuffleScaleEnabled;

	/// <summary>
	/// Set by GroupPlaced; LoadTray starts the restored group in this slot from this position and
	/// sends it back, then sets the slot to -1 so this happens once.
	/// </summary>
	private Vector3 m_undoPosition;
	private int m_undoSlotIndex;
	/// <summary>
	/// Set when a refill is deferred for the rotate tutorial; SpawnDiceGroups without forceSpawn
	/// spawns only while this is true.
	/// </summary>
	private bool m_waitingForDiceToSpawn;

	bool m_waitingForRotateTutorial = false;
	protected override void Awake()
	{
		base.Awake();

		GameplayEvents.NoMovesLeft += HandleNoMovesLeft;
		GameplayEvents.GameOver += HandleGameOver;
		GameplayEvents.Restart += Restart;
		GameplayEvents.Save += SaveTray;
		GameplayEvents.Undo += Undo;

	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		GameplayEvents.NoMovesLeft -= HandleNoMovesLeft;
		GameplayEvents.GameOver -= HandleGameOver;
		GameplayEvents.Restart -= Restart;
		GameplayEvents.Save -= SaveTray;
		GameplayEvents.Undo -= Undo;
	}

	protected override void Start()
	{
		base.Start();

		// Saved undo level for this level, 0 if none; it picks which snapshot LoadTray reads.
		m_undoLevel = GamePlaySaveManager.GetInt ("current_undo", MonoSingleton<LevelManager>.Instance.GetLevelNumber().ToString (), 0);
		// Widgets must exist first because LoadTray and SpawnDiceGroups both configure them by
		// slot.
		CreateRotationWidgets ();

		// LoadTray is only tried when the level number is negative; otherwise, or if nothing was
		// restored, a fresh set is spawned.
		bool trayLoadedFromSave = (MonoSingleton<LevelManager>.Instance.GetLevelNumber() < 0) && LoadTray(m_undoLevel);
		if (!trayLoadedFromSave) {
			SpawnDiceGroups(true);
		}
	}

	public int GetNumDiceGroupsPlaced()
	{
		return m_diceGroupsPlaced;
	}

	public virtual void Restart()
	{
		ClearSave();
		ClearTray();
		GridPiece.ResetDiceOnGrid();

		SpawnDiceGroups(true);
	}

	private void ClearTray()
	{
		for (int i = 0; i < m_diceGroups.Count; i++)
		{
			Destroy(m_diceGroups[i].gameObject);
		}
		m_diceGroups.Clear();
	}

	/// <summary>
	/// Empties slot snapshots for undo levels 0 through numUndos inclusive (0..3 when numUndos is
	/// 3) and clears the saved flag, so LoadTray skips this level until SaveTray sets it again. The
	/// -1 snapshot is not among these keys. With resetRotate false, rotate counts survive.
	/// </summary>
	private void ClearSave(bool resetRotate = true)
	{
		TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		for (int i = 0; i <= settings.numUndos; ++i)
		{
			for (int j = 0; j < m_spawnPoints.Length; ++j)
			{
				// The key suffix is plain concatenation of slot, level and undo level, e.g. slot
				// 1, level 12, undo 0 gives "1120".
				GamePlaySaveManager.SetString("tray_state_", j.ToString() + levelNum + i, string.Empty);
			}

			if (resetRotate) {
				GamePlaySaveManager.SetInt ("num_rotates_used", levelNum.ToString() + i, 0);
			}
		}

		GamePlaySaveManager.SetBool("tray_saved_", levelNum.ToString(), false);
	}

	private void HandleNoMovesLeft()
	{
		ClearSave(false);
	}

	protected virtual void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
	{
		ClearSave();

		// Slots are addressed as 0 to 2, so this expects at least three spawn points.
		SetGroupDisabled(true, 0);
        SetGroupDisabled(true, 1);
        SetGroupDisabled(true, 2);
	}

	public virtual void SpawnDiceGroups(bool forceSpawn = false)
	{
		if (m_waitingForDiceToSpawn || forceSpawn) {

			for (int i = 0; i < m_spawnPoints.Length; ++i) {
                DiceGroup.State stateToSpawn = null;
                // Only slot 0 gets the tutorial shape; clearing the flag makes later refills pass
                // a null state.
                if ( i == 0 && m_waitingForRotateTutorial )
                {
                    stateToSpawn = m_gridCreator.GetStateForRotateTutorial();
                    m_waitingForRotateTutorial = false;
                }
				DiceGroup diceGroup = Instantiate(m_diceGroupPrefab, m_spawnPoints[i], false);

				diceGroup.SetShuffleScaleEnabled(m_shuffleScaleEnabled);
				diceGroup.CreateShape(m_gridCreator, this, i, stateToSpawn);
                m_diceGroups.Add(diceGroup);
				m_rotationWidgets[i].Configure(diceGroup);
			}
			m_waitingForDiceToSpawn = false;
		}
	}

	public void SetGroupDisabled(bool disabled, int group)
	{
        // Looks under the spawn point rather than in m_diceGroups, and an empty slot is ignored.
        var diceGroup = m_spawnPoints[group].GetComponentInChildren<DiceGroup>();
		if (diceGroup != null)
		{
			diceGroup.SetDisabled(disabled);
		}
	}

	public void DisableAllGroups(bool disabled)
	{
		for (int i = 0; i < m_diceGroups.Count; i++)
		{
			m_diceGroups[i].SetDisabled(disabled);
		}
	}

	public void GroupPlaced(DiceGroup diceGroup)
	{
		m_diceGroups.Remove(diceGroup);
		m_diceGroupsPlaced++;

		int slotId = diceGroup.GetTraySlotId();

		m_rotationWidgets [slotId].DiceGroupPlaced ();

		// On the last placement, unless the tutorial freezes play, the refill is the -1 snapshot
		// when one exists and undoExploit is off, a deferred spawn when the rotate tutorial is
		// due, or a forced spawn.
		if (m_diceGroups.Count == 0 && !FTUE.FreezeGameplay()) {
			TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
			if (!settings.undoExploit && LoadTray(-1)) {
				for (int i = 0; i < m_spawnPoints.Length; ++i) {
					// The -1 snapshot is consumed once; the literal "-1" suffix matches the key
					// SaveTray(-1) wrote.
					GamePlaySaveManager.SetString("tray_state_", i.ToString() + MonoSingleton<LevelManager>.Instance.GetLevelNumber () + "-1", string.Empty);
				}
            } else if ( m_waitingForRotateTutorial || RotateTutorial.DoesMeetRotateTutorialConditions() ) {
				m_waitingForRotateTutorial = true;
				// Nothing spawns now; a later SpawnDiceGroups call without forceSpawn picks this
				// up.
				m_waitingForDiceToSpawn = true;
			} else {
				SpawnDiceGroups(true);
			}
		}

		// Recorded after any refill, so it describes the group just placed for the next undo.
		m_undoPosition = diceGroup.transform.localPosition;
		m_undoSlotIndex = slotId;
	}

	void Undo(int undoLevel)
	{
		// A full tray means none of the current set has been placed; saving it at -1 lets
		// GroupPlaced bring this set back once the undone groups are used.
		if (m_diceGroups.Count == m_spawnPoints.Length)
		{
			SaveTray(-1);
		}

		ClearTray ();
		LoadTray(undoLevel);
	}

	protected void SaveTray(int undoLevel)
	{
		m_undoLevel = undoLevel;

		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		for (int i = 0; i < m_spawnPoints.Length; ++i)
		{
			// A placed group still found under its spawn point is not in m_diceGroups and saves as
			// empty.
			DiceGroup diceGroup = m_spawnPoints[i].GetComponentInChildren<DiceGroup>();

			if (diceGroup != null && m_diceGroups.Contains(diceGroup))
			{
				string stateToStore = JsonUtility.ToJson(diceGroup.GetState());
				GamePlaySaveManager.SetString("tray_state_", i.ToString() + levelNum + undoLevel, stateToStore);
			}
			else
			{
				GamePlaySaveManager.SetString("tray_state_", i.ToString() + levelNum + undoLevel, string.Empty);
			}
		}

		// The -1 snapshot does not set the saved flag, so on its own it doesn't make LoadTray read
		// this level.
		if (undoLevel >= 0) {
			GamePlaySaveManager.SetBool("tray_saved_", levelNum.ToString(), true);
		}
	}

	/// <summary>
	/// Adds groups without clearing old ones, so callers clear first. Reads only when the level is
	/// flagged saved or the FTUE is incomplete, and returns true if any slot had a state.
	/// </summary>
	protected virtual bool LoadTray(int undoLevel)
	{
		bool diceFound = false;
		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		this.m_undoLevel = undoLevel;

		if (GamePlaySaveManager.GetBool("tray_saved_", levelNum.ToString(), false)
			|| !MonoSingleton<LevelManager> .Instance.GetFTUECompeleted())
		{
			for (int i = 0; i < m_spawnPoints.Length; ++i)
			{
				string loadedState = GamePlaySaveManager.GetString("tray_state_", i.ToString() + levelNum + undoLevel, string.Empty);

				if (!string.IsNullOrEmpty(loadedState))
				{
					diceFound = true;

					DiceGroup currentDiceGroup = Instantiate(m_diceGroupPrefab, m_spawnPoints[i], false);
					
					currentDiceGroup.SetShuffleScaleEnabled(m_shuffleScaleEnabled);
					DiceGroup.State state = JsonUtility.FromJson<DiceGroup.State>(loadedState);
					currentDiceGroup.CreateShape(m_gridCreator, this, i, state);
					m_diceGroups.Add(currentDiceGroup);

					m_rotationWidgets[i].Configure(currentDiceGroup);
					if (m_undoSlotIndex == i)
					{
						currentDiceGroup.transform.localPosition = m_undoPosition;
						currentDiceGroup.MoveBackToTray();
						m_undoSlotIndex = -1;
					}
				}
				else
				{
					m_rotationWidgets[i].Configure(null);
				}
			}
		}

		return diceFound;
	}

	/// <summary>
	/// Unlike LoadTray, ignores the saved flag and only checks for a non-empty state in any slot.
	/// </summary>
	public bool HasSave(int undoLevel)
	{
		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		for (int i = 0; i < m_spawnPoints.Length; ++i)
		{
			if (!string.IsNullOrEmpty(GamePlaySaveManager.GetString("tray_state_", i.ToString() + levelNum + undoLevel, string.Empty)))
			{
				return true;
			}
		}
		return false;
	}

	public DiceGroup[] GetDiceGroups()
	{
		return m_diceGroups.ToArray();
	}

	public PayForRotateWidget[] GetRotateWidgets()
	{
		return m_rotationWidgets;
	}

	protected void CreateRotationWidgets()
	{
		int count = m_rotationWidgetsContainers.Length;
		m_rotationWidgets = new PayForRotateWidget[count];
		for (int i = 0; i < count; i++)
		{
			m_rotationWidgets[i] = Instantiate(m_rotationWidgetPrefab, m_rotationWidgetsContainers[i], false);
			m_rotationWidgets[i].Init(this);
		}
	}

	/// <summary>
	/// Both rotation callbacks save at the current undo level so the rotated shape survives a
	/// reload or undo.
	/// </summary>
	public void RotationDone () {
		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		int undoLevel = GamePlaySaveManager.GetInt ("current_undo",levelNum.ToString(), 0);
		SaveTray (undoLevel);
	}

	public void RotationActivated () {
		int levelNum = MonoSingleton<LevelManager>.Instance.GetLevelNumber();
		int undoLevel = GamePlaySaveManager.GetInt ("current_undo",levelNum.ToString(), 0);
		SaveTray (undoLevel);
	}
}
