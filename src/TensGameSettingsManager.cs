/*
 * Exposes the game's settings as TensGameSettings and derives ad switches from them. Initialize
 * creates a TensGameSettings, which is what lets GetGameSettings cast the base result, and the
 * Should methods combine a settings flag with the current AdsManager state.
 */
using Core.Ads;
using Core.Utils;
using Evrario;
using TensServerObjects;
using UnityEngine;

public class TensGameSettingsManager : GameSettingsManager
{
    public TensGameSettingsManager() : base()
    {
    }

    public static TensGameSettingsManager Instance
    {
        get
        {
            return MonoSingleton<GameSettingsManager>.GetTypedInstance<TensGameSettingsManager>();
        }
    }

    protected override void Initialize()
    {
        m_gameSettings = new TensGameSettings();
    }

    public new TensGameSettings GetGameSettings()
    {
        return (TensGameSettings)base.GetGameSettings();
    }

    public bool ShowAdsIcon()
    {
        return GetGameSettings().adsIconOn;
    }

    public bool ShouldBlockUndoAds()
    {
        return GetGameSettings().noAdsGivesFreeUndo16 && !AdsManager.Instance.GetAdsEnabled();
    }

    /// <summary>
    /// Returns true only when noAdsGivesFreeBomb is on and either ads are disabled or the user
    /// still has free ad time.
    /// </summary>
    public bool ShouldBlockBombAds()
    {
        if (GetGameSettings().noAdsGivesFreeBomb)
        {
            if(!AdsManager.Instance.GetAdsEnabled())
            {
                return true;
            }

            return AdsManager.Instance.DoesUserHaveFreeAdTime();
        }
        return false;
    }
}
