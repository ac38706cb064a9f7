/*
 * Adds a shuffle that replaces every waiting group with new shapes, paid either with coins, whose
 * price climbs with each shuffle in a level, or with a rewarded ad, as game settings choose in
 * Awake. A shuffle builds a new ShuffleTray plus filler trays, creates the new groups in the new
 * tray, rebuilds them while the grid reports game over, then plays the reroll animation. When it
 * ends, OnShuffleFinished adopts the new tray as the base tray's slots, rebuilds the rotation
 * widgets there, destroys the old and filler trays and unlocks the buttons.
 */
using Core.Events;
using Core.Utils;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.Ads;
using Core.Audio;
using Evrario.Market;
using Evrario;
using UI;

public class DiceGroupTrayShuffle : DiceGroupTray
{

	[SerializeField]
	ShuffleTray m_shuffleTrayPrefab;

	[SerializeField]
	ShuffleTray m_shuffleTray;

	[SerializeField]
	RectTransform m_shuffleTrayContainer;
	[SerializeField]
	Button m_shuffleButton;
	[SerializeField]
	Mask m_mask;

	[SerializeField]
	UIAnimator m_animator;

	[SerializeField]
	UIAnimator m_pauseAnimator;
	
	[SerializeField]
	Text m_shuffleCostUI;

	[SerializeField]
	GameObject m_videoIcon;
	[SerializeField]
	GameObject m_costIcon;

	[SerializeField]
	UndoButton m_undoButton;

	[SerializeField]
	Button m_pauseButton;

	const string ANIM_REROLL = "Reroll";
	const string ANIM_REROLLEND = "RerollEnd";
    const string ANIM_SHUFFLEPOPUPIN = "ShufflePopUpIn";
    const string ANIM_SHUFFLEPOPUPOUT = "ShufflePopUpOut";

	/// <summary>
	/// Filler trays made alongside the real one for each shuffle; their groups are disabled and all
	/// of them are destroyed when the shuffle ends.
	/// </summary>
	const int NUM_DUMMY_TRAYS = 9;

	/// <summary>
	/// Index into shuffleCoinCosts, stored per level; it rises by one per paid shuffle up to the
	/// last entry and returns to 0 on restart or game over.
	/// </summary>
	int m_shuffleCostIndex;

	List<ShuffleTray> m_traysToDestroy = new List<ShuffleTray>();
	int m_coinsCost;
	/// <summary>
	/// Group count when the shuffle started; it gates the extra undo save and is sent with the
	/// shuffle event.
	/// </summary>
	int m_numDice;

	bool m_shuffleForCoins = true;

	protected override void Awake()
	{
		TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		if (settings.shuffleSettings.usesCoins)
		{
			// Clamped so a saved index past the table uses the last price, e.g. with three costs a
			// saved 5 becomes 2.
			m_shuffleCostIndex = Mathf.Min(SaveDataManager.GetInt("shuffle_coin_cost_index" + MonoSingleton<LevelManager>.Instance.GetLevelNumber(), 0), settings.softCurrencySettings.shuffleCoinCosts.Length - 1);
			m_shuffleCostUI.text = settings.softCurrencySettings.shuffleCoinCosts[m_shuffleCostIndex].ToString();
			m_videoIcon.SetActive(false);
			m_costIcon.SetActive(true);
			m_shuffleForCoins = true;
		} else {
			m_shuffleButton.interactable = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_ad_shuffle");
			m_videoIcon.SetActive(true);
			m_costIcon.SetActive(false);
			m_shuffleForCoins = false;
		}

		// Groups created from here on use this flag; it is off when the shuffle button sits at the
		// bottom.
		m_shuffleScaleEnabled = !settings.shuffleSettings.bottomButton;
		m_mask.enabled = false;
		base.Awake();
		AdEvents.RewardAdAvailability += HandleRewardAdAvailability;
	}
		
	protected override void OnDestroy()
	{
		base.OnDestroy();
		AdEvents.RewardAdAvailability -= HandleRewardAdAvailability;
	}

	public override void Restart ()
	{
		base.Restart();

		TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
		// Saved so the first shuffle after a restart costs the first entry again.
		m_shuffleCostIndex = 0;
		m_shuffleCostUI.text = settings.softCurrencySettings.shuffleCoinCosts[m_shuffleCostIndex].ToString();
		SaveDataManager.SetInt("shuffle_coin_cost_index" + MonoSingleton<LevelManager>.Instance.GetLevelNumber(), m_shuffleCostIndex);
	}

	public void OnShufflePressed() {
		AudioManager.Instance.PlayOneShot(AudioClips.ButtonPositive);
		CheckShuffleLogic();
	}

	private void CheckShuffleLogic() {
		if (m_shuffleForCoins) {
			const string c_itemId = "coin";
			TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
			m_coinsCost = settings.softCurrencySettings.shuffleCoinCosts[m_shuffleCostIndex];
			// Check and charge use the price at the current index; the index moves only after a
			// paid shuffle and stops at the last entry.
			if (MonoSingleton<BankManager>.Instance.GetCurrencyBalance(c_itemId) >= m_coinsCost)
			{
				MonoSingleton<MutationHistoryManager>.Instance.DoBankTransaction(c_itemId, -m_coinsCost, "Shuffle");
				ShuffleTray();
				m_shuffleCostIndex = Mathf.Min(settings.softCurrencySettings.shuffleCoinCosts.Length - 1, m_shuffleCostIndex + 1);
				m_shuffleCostUI.text = settings.softCurrencySettings.shuffleCoinCosts[m_shuffleCostIndex].ToString();
				SaveDataManager.SetInt("shuffle_coin_cost_index" + MonoSingleton<LevelManager>.Instance.GetLevelNumber(), m_shuffleCostIndex);
			}
			else
			{
				// CoinShopCallback reruns the whole check for buttons 1 and 2, so the shuffle goes
				// ahead if the balance now covers it, else the shop opens again; other buttons
				// drop it.
				PopupCoinShop popup = PopupBase.ShowPopup<PopupCoinShop>("Prefabs/PopUps/PopUpShopAndOutOfCoins", CoinShopCallback);
				popup.Init(PopupCoinShop.State.OUT_OF_COINS, "shuffle");
			}
		}
		else if (GamePlaySaveManager.GetBool("first_shuffle", true))
		{
			// The first ad shuffle shows a confirm popup instead; FirstShuffleConfirm clears the
			// flag so later presses go straight to the ad.
			m_pauseAnimator.gameObject.SetActive(true);
			m_pauseAnimator.PlayAnimation(ANIM_SHUFFLEPOPUPIN, null);
		}
		else
		{
			MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(RewardAdCallback, "reward_ad_shuffle");
		}
	}

    public void FirstShuffleCancel()
    {
        // The popup is deactivated only after its out animation ends.
        m_pauseAnimator.PlayAnimation(ANIM_SHUFFLEPOPUPOUT, () => { m_pauseAnimator.gameObject.SetActive(false); });
    }

    public void FirstShuffleConfirm()
    {
		GamePlaySaveManager.SetBool("first_shuffle", false);

        MonoSingleton<AdsManager>.Instance.ShowUserRequestedAd(RewardAdCallback, "reward_ad_shuffle");

        m_pauseAnimator.PlayAnimation(ANIM_SHUFFLEPOPUPOUT, () => { m_pauseAnimator.gameObject.SetActive(false); });
    }

	private void RewardAdCallback(AdsManager.VideoResult result)
    {
        // Only a finished video shuffles; any other result besides no internet does nothing.
        switch (result)
        {
            case AdsManager.VideoResult.Finished:
                ShuffleTray();
                break;
            case AdsManager.VideoResult.FailedNoInternet:
                PopupBase.ShowPopup<PopupNoConnection>("Prefabs/PopUps/PopUpNoConnection", null);
                break;
        }
    }

	private void CoinShopCallback(int button)
	{
		if (button == 2 || button == 1)
		{
			CheckShuffleLogic();
		}
	}

	/// <summary>
	/// Charges nothing itself; payment happens in CheckShuffleLogic or the ad flow before this
	/// runs.
	/// </summary>
	public void ShuffleTray()
	{
		AudioManager.Instance.PlayOneShot(AudioClips.Shuffle);
		// Shuffle, undo and pause stay locked until OnShuffleFinished.
		m_shuffleButton.interactable = false;
		m_undoButton.Disable();
		m_pauseButton.interactable = false;

		DisableAllGroups(true);
		// Runs before m_spawnPoints is swapped, so the fillers copy which slots of the current
		// tray are filled.
		CreateDummyTrays();

		int levelNum = MonoSingleton<LevelManager> .Instance.GetLevelNumber();

		ShuffleTray tray = Instantiate(m_shuffleTrayPrefab, m_shuffleTrayContainer, false);
		RectTransform[] spawnPoints = tray.GetSpawnPoints();
		// Counted before the list is cleared; the old group objects stay under the old tray.
		m_numDice = m_diceGroups.Count;

		m_diceGroups.Clear();
		for (int i = 0; i < m_spawnPoints.Length; ++i)
		{
			if (m_spawnPoints[i].GetComponentInChildren<DiceGroup>())
			{
				// Each new group takes the same slot index on the new tray, and only slots that
				// still hold a group get one.
				DiceGroup diceGroup = Instantiate(m_diceGroupPrefab, spawnPoints[i], false);
				diceGroup.SetShuffleScaleEnabled(m_shuffleScaleEnabled);
				diceGroup.CreateShape(m_gridCreator, this, i, null);
				m_diceGroups.Add(diceGroup);

				string stateToStore = JsonUtility.ToJson(diceGroup.GetState());
				// Overwrites the current undo level's snapshot so an undo or reload shows the
				// shuffled shapes.
				GamePlaySaveManager.SetString("tray_state_", i.ToString() + levelNum + m_undoLevel, stateToStore);

				// With fewer than three groups the previous undo level is rewritten too, wrapping
				// below 0 to numUndos, e.g. undo level 0 with numUndos 3 writes level 3.
				if (m_numDice < 3)
				{
					TensServerObjects.TensGameSettings settings = TensGameSettingsManager.Instance.GetGameSettings();
					int undoToStore = m_undoLevel - 1;
					if (undoToStore < 0)
					{
						undoToStore = settings.numUndos;
					}
					if(!string.IsNullOrEmpty(GamePlaySaveManager.GetString("tray_state_", i.ToString() + levelNum + undoToStore, stateToStore)))
					{
						GamePlaySaveManager.SetString("tray_state_", i.ToString() + levelNum + undoToStore, stateToStore);
					}
				}
			}
		}

		// We never want to return a game over state
		while(m_gridCreator.IsGameOver(m_diceGroups.ToArray()))
		{
			// Each pass rebuilds every group in place; the loop ends only when IsGameOver returns
			// false.
			for(int i = 0; i < m_diceGroups.Count; ++i)
			{
				m_diceGroups[i].DeleteDice();
				m_diceGroups[i].CreateShape(m_gridCreator, this, m_diceGroups[i].GetTraySlotId(), null);
			}
		}

		// The first call covered the old groups; this one covers the new groups made above.
		DisableAllGroups(true);
		// From here the base tray works on the new tray's slots and rotation containers.
		m_spawnPoints = spawnPoints;
		m_mask.enabled = true;
		// The swap completes only from the animation callback, after the reroll animation plays.
		m_animator.PlayAnimation(ANIM_REROLL, () => OnShuffleFinished(tray));
		m_rotationWidgetsContainers = tray.GetRotationContainers();
	}

	/// <summary>
	/// Fills NUM_DUMMY_TRAYS trays with disabled groups in the currently filled slots; these groups
	/// never join m_diceGroups.
	/// </summary>
	void CreateDummyTrays()
	{
		for (int j = 0; j < NUM_DUMMY_TRAYS; ++j)
		{
			ShuffleTray tray = Instantiate(m_shuffleTrayPrefab, m_shuffleTrayContainer, false);
			RectTransform[] spawnPoints = tray.GetSpawnPoints();
			for (int i = 0; i < m_spawnPoints.Length; ++i)
			{
				if (m_spawnPoints[i].GetComponentInChildren<DiceGroup>())
				{
					DiceGroup diceGroup = Instantiate(m_diceGroupPrefab, spawnPoints[i], false);
					diceGroup.SetShuffleScaleEnabled(m_shuffleScaleEnabled);
					diceGroup.CreateShape(m_gridCreator, this, i, null);
					diceGroup.SetDisabled(true);
					m_traysToDestroy.Add(tray);
				}
			}
		}
	}

	private void OnShuffleFinished(ShuffleTray shuffleTray)
	{
		// Widgets are built in the new tray's containers, set at the end of ShuffleTray.
		CreateRotationWidgets();

		for (int i = 0; i < m_spawnPoints.Length; i++) {
			DiceGroup diceGroup = m_spawnPoints [i].GetComponentInChildren<DiceGroup> ();
			if (diceGroup != null) {
				m_rotationWidgets [i].Configure (diceGroup);
			}
		}

		m_mask.enabled = false;
		// The new tray is kept so the next shuffle destroys it in turn.
		Destroy(m_shuffleTray.gameObject);
		m_shuffleTray = shuffleTray;

		for (int i = 0; i < m_traysToDestroy.Count; ++i)
		{
			Destroy(m_traysToDestroy[i].gameObject);
		}
		m_traysToDestroy.Clear();

		// Coin mode always unlocks the button, since affordability is checked on press.
		if (m_shuffleForCoins) {
			m_shuffleButton.interactable = true;
		} else {
			m_shuffleButton.interactable = MonoSingleton<AdsManager>.Instance.CanShowUserRequestedAd("reward_ad_shuffle");
		}

		DisableAllGroups(false);

		m_undoButton.Enable();
		m_pauseButton.interactable = true;

		// m_coinsCost is only set on the coin path, so in ad mode it carries whatever it last
		// held.
		GameplayEvents.SendTrayShuffledEvent (m_shuffleForCoins, m_coinsCost, m_numDice);
	}

	protected override void HandleGameOver(bool triggerUI, ScoreBar.GameoverLocation location)
	{
		// Resets the price index like Restart, but leaves the cost label unchanged.
		base.HandleGameOver(triggerUI, location);

		m_shuffleCostIndex = 0;
		SaveDataManager.SetInt("shuffle_coin_cost_index" + MonoSingleton<LevelManager>.Instance.GetLevelNumber(), m_shuffleCostIndex);
	}

	private void HandleRewardAdAvailability(bool available)
	{
		// Only the ad button follows availability, and not while a shuffle runs (the mask is on
		// then); OnShuffleFinished reads it again.
		if (!m_shuffleForCoins && !m_mask.enabled)
		{
			m_shuffleButton.interactable = available;
		}
	}
}
