using System;
using Core.Utils;
using UnityEngine;

/// <summary>
/// A popup made from the prefab at a Resources path, shown over the current screen. A button
/// closes it and calls back with its number.
/// </summary>
public class PopupBase : BaseBehaviour
{
    private Action<int> m_callback;

    public static T ShowPopup<T>(string path, Action<int> callback) where T : PopupBase
    {
        UI.Screen screen = MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen();
        T popup = Instantiate(Resources.Load<T>(path), screen != null ? screen.transform : null, false);
        popup.m_callback = callback;
        return popup;
    }

    public void OnButtonPressed(int button)
    {
        Destroy(gameObject);
        if (m_callback != null)
        {
            m_callback(button);
        }
    }
}

public class PopupNoConnection : PopupBase
{
}

public class PopupCoinShop : PopupBase
{
    public enum State { SHOP, OUT_OF_COINS }

    [SerializeField]
    private GameObject m_outOfCoinsTitle;

    public void Init(State state, string location)
    {
        m_outOfCoinsTitle.SetActive(state == State.OUT_OF_COINS);
        Core.Analytics.Dispatcher.SendEvent("coin_shop_shown", "location", location);
    }
}

/// <summary>
/// Shown at most once a calendar day, on the first check after a boot on a new day.
/// </summary>
public class PopupDailyBonus : PopupBase
{
    public enum Locations { START_SCREEN }

    public const string LAST_BOOT_DAY_KEY = "daily_bonus_last_boot_day";
    public const string LAST_SHOWN_DAY_KEY = "daily_bonus_last_shown_day";
    private const string PATH = "Prefabs/PopUps/PopUpDailyBonus";

    private static string Today()
    {
        return DateTime.Now.ToString("yyyy-MM-dd");
    }

    public static void RecordBoot()
    {
        SaveDataManager.SetString(LAST_BOOT_DAY_KEY, Today());
    }

    public static void CheckForDailyBonusPopup(Locations location)
    {
        string bootDay = SaveDataManager.GetString(LAST_BOOT_DAY_KEY, string.Empty);
        if (bootDay != SaveDataManager.GetString(LAST_SHOWN_DAY_KEY, string.Empty))
        {
            SaveDataManager.SetString(LAST_SHOWN_DAY_KEY, bootDay);
            ShowPopup<PopupDailyBonus>(PATH, null);
            Core.Analytics.Dispatcher.SendEvent("daily_bonus_shown", "location", location.ToString());
        }
    }
}
