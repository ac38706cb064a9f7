using System;
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;
using UnityEngine;

namespace Core
{
    /// <summary>
    /// Starts the framework's systems one step at a time, in the order of m_initList. A game
    /// fills each step and may insert its own steps in AmmendInitList.
    /// </summary>
    public abstract class Bootstrap : BaseBehaviour
    {
        [SerializeField]
        protected GameObject m_prefabThemeManager;

        protected List<Action> m_initList = new List<Action>();

        protected override void Awake()
        {
            base.Awake();
            Init();
        }

        protected virtual void Init()
        {
            m_initList.Clear();
            m_initList.Add(InitDebugger);
            m_initList.Add(InitServer);
            m_initList.Add(InitSaveDataManager);
            m_initList.Add(InitGameSettings);
            m_initList.Add(InitThemeManager);
            m_initList.Add(InitAdsManager);
            m_initList.Add(InitAdsCanShowInterstitial);
            m_initList.Add(InitCrossPromotionInterstitialsAndBanners);
            m_initList.Add(InitRateAppManager);
            m_initList.Add(InitNotifications);
            m_initList.Add(InitScreenManager);
            m_initList.Add(InitMappingsShouldNowBeSet);
            m_initList.Add(InitInventoryItemManager);
            m_initList.Add(InitProductManager);
            AmmendInitList();

            for (int i = 0; i < m_initList.Count; i++)
            {
                Debugger.Log("Init step " + m_initList[i].Method.Name, Debugger.Severity.VERBOSE, (int)Debugger.Feature.CORE);
                m_initList[i]();
            }
        }

        protected abstract void AmmendInitList();
        protected abstract void InitDebugger();
        protected abstract void InitServer();
        protected abstract void InitSaveDataManager();
        protected abstract void InitGameSettings();
        protected abstract void InitThemeManager();
        protected abstract void InitAdsManager();
        protected abstract void InitAdsCanShowInterstitial();
        protected abstract void InitCrossPromotionInterstitialsAndBanners();
        protected abstract void InitRateAppManager();
        protected abstract void InitNotifications();
        protected abstract void InitInventoryItemManager();
        protected abstract void InitProductManager();

        protected void InitScreenManager()
        {
            MonoSingleton<UI.ScreenManager>.Instance.Touch();
        }

        /// <summary>
        /// From here on the steps may rely on the game settings being in place.
        /// </summary>
        protected void InitMappingsShouldNowBeSet()
        {
            if (MonoSingleton<Evrario.GameSettingsManager>.Instance.GetGameSettings() == null)
            {
                Debugger.Log("Game settings are missing at the mappings step", Debugger.Severity.ERROR, (int)Debugger.Feature.CORE);
            }
        }
    }
}
