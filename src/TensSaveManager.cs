/*
 * Sets up save storage, moves stored purchases into market inventory, and runs the game's boot
 * sequence. BucketTheme registers the theme and skin keys that TensSaveManager routes to it. Every
 * time the market reports fetched products, TensSaveManager grants inventory for stored coins,
 * no-ads and purchase flags and clears those flags. TensBootstrap reorders the base init list so
 * game managers start before the screens that use them, then counts sessions, picks the first
 * screen and reports foreground session length when the app is paused.
 */
using Core;
using Core.Ads;
using Core.Analytics;
using Core.Localisation;
using Core.Utils;
using EvrarioObjects;
using Evrario;
using Evrario.Market;
using System.Collections.Generic;
using UnityEngine;
using Evrario.Utils;
using System;
using Core.Events;
using System.Security.Cryptography;
using System.Text;
using UI;

/// <summary>
/// Save bucket that owns the selected and unlocked skin and theme keys.
/// </summary>
public class BucketTheme : BucketBase
{
    private const string BUCKET_KEY = "BUCKET_THEME";
    public const string SELECTED_SKIN_ID_KEY = "selected_skin_id";
    public const string SELECTED_SKIN_KEY = "selected_skin";
    public const string UNLOCKED_SKIN_KEY = "unlocked_skin";
    public const string SELECTED_THEME_KEY = "selected_theme";

    public override string GetBucketKey()
    {
        return BUCKET_KEY;
    }

    /// <summary>
    /// Maps each key to this bucket; Dictionary.Add throws ArgumentException if another bucket has
    /// already registered the same key.
    /// </summary>
    public override void AddKeys(Dictionary<string, BucketBase> keyBucketDict)
    {
        base.AddKeys(keyBucketDict);
        keyBucketDict.Add(SELECTED_SKIN_ID_KEY, this);
        keyBucketDict.Add(SELECTED_SKIN_KEY, this);
        keyBucketDict.Add(UNLOCKED_SKIN_KEY, this);
        keyBucketDict.Add(SELECTED_THEME_KEY, this);
    }

    /// <summary>
    /// Any key that begins with the unlocked prefix, such as "unlocked_skin_7", collapses to
    /// "unlocked_skin" so it resolves to this bucket; all other keys use the base rule.
    /// </summary>
    public override string CutLegacyKey(string fullKey)
    {
        if (fullKey.StartsWith(UNLOCKED_SKIN_KEY))
        {
            return UNLOCKED_SKIN_KEY;
        }
        else
        {
            return base.CutLegacyKey(fullKey);
        }
    }
}

public class TensSaveManager : EvrarioSaveDataManager
{
    public TensSaveManager() : base() { }

    public static TensSaveManager Instance
    {
        get
        {
            return MonoSingleton<SaveDataManager>.GetTypedInstance<TensSaveManager>();
        }
    }

    /// <summary>
    /// Base buckets are created first, then one bucket per game area is added.
    /// </summary>
    protected override void CreateBuckets()
    {
        base.CreateBuckets();
        AddBucket(new BucketBootStrap(), false);
        AddBucket(new BucketCompetition(), false);
        AddBucket(new BucketDiceTray(), false);
        AddBucket(new BucketFacebook(), false);
        AddBucket(new BucketFtue(), false);
        AddBucket(new BucketGamePlay(), false);
        AddBucket(new BucketGridCreator(), false);
        AddBucket(new BucketScoreBar(), false);
        AddBucket(new BucketStart(), false);
        AddBucket(new BucketStats(), false);
        AddBucket(new BucketTheme(), false);
    }

    public delegate void HighScoreUpdateDelegate(int score);
    public static event HighScoreUpdateDelegate HighScoreUpdated;

    /// <summary>
    /// The null check avoids invoking the event when nothing has subscribed, which would throw
    /// NullReferenceException.
    /// </summary>
    public static void SendHighScoreUpdatedEvent(int score)
    {
        if(HighScoreUpdated != null)
        {
            HighScoreUpdated(score);
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Subscribes to the static market event; OnDestroy removes the handler so the static event
        // does not keep calling a destroyed manager.
        MarketEvents.ProductsFetched += HandleProductsFetched;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MarketEvents.ProductsFetched -= HandleProductsFetched;
    }

    private void HandleProductsFetched()
    {
        ProcessMigrationDataToMarket();
    }

    /// <summary>
    /// Runs on every ProductsFetched, so each step clears its source flag after granting; otherwise
    /// the same grant would repeat on the next fetch.
    /// </summary>
    public override void ProcessMigrationDataToMarket()
    {
        base.ProcessMigrationDataToMarket();

        // Currency
        int coins = SaveDataManager.GetInt("bank_currency_ammount", "0", -1);
        // A missing amount reads as -1 and is skipped; writing -1 back through the same key pair
        // makes later calls skip it too, so coins are deposited once. A stored 0 still passes and
        // records a zero transaction.
        if (coins >= 0)
        {
            MutationHistoryManager.Instance.DoBankTransaction("coin", coins, "Data migration");
            SaveDataManager.SetInt("bank_currency_ammount", "0", -1);
        }

        // NoAds
        if (SaveDataManager.GetBool("has_purchased_no_ads", false))
        {
            Product product = ProductManager.Instance.GetProductWithClientID("tens_no_ads");
            if(product != null)
            {
                InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
            }
            // The flag is cleared even when the product lookup returns null.
            SaveDataManager.SetBool("has_purchased_no_ads", false);
        }

        // DICE
        // All dice and dice skins

        ThemeManager.Instance.ConvertBucketDiceToMarketDice();

        // Parallel to productEnumNames: entry i here is the product granted when flag i there is
        // set, so both arrays must keep the same length and order.
        string[] productNames = {
            "tens_dice_free",
            "tens_dice_rate",
            "tens_dice_two",
            "tens_dice_three",
            "tens_dice_four",
            "tens_dice_five",
            "tens_dice_six",
            "tens_dice_seven",
            "tens_dice_eight",
            "tens_dice_nine",
            "tens_dice_ten",
            "tens_dice_eleven",
            "tens_dice_twelve",
            "tens_dice_sixteen",
            "tens_dice_spider",
            "tens_dice_christmas_tree",
            "tens_dice_christmas_present",
            "tens_dice_snowman_01",
            "tens_dice_pizza",
            "tens_dice_scifi",
            "tens_dice_pool"
        };

        string[] productEnumNames = {
            "DICE_FREE",
            "DICE_RATE",
            "DICE_TWO",
            "DICE_THREE",
            "DICE_FOUR",
            "DICE_FIVE",
            "DICE_SIX",
            "DICE_SEVEN",
            "DICE_EIGHT",
            "DICE_NINE",
            "DICE_TEN",
            "DICE_ELEVEN",
            "DICE_TWELVE",
            "DICE_PUMPKIN_SIXTEEN",
            "DICE_SPIDER",
            "DICE_CHRISTMAS_TREE",
            "DICE_CHRISTMAS_PRESENT",
            "DICE_CHRISTMAS_SNOWMAN",
            "DICE_PIZZA",
            "DICE_SCIFI",
            "DICE_POOL"
        };

        string[] expertEnumNames = {
            "EXPERT_MODE",
            "EXPERT_MODE_0",
            "EXPERT_MODE_1",
            "EXPERT_MODE_2"
        };

        string[] noAdsEnumNames = {
            "NO_ADS_0",
            "NO_ADS_1",
            "NO_ADS_2",
            "SPECIAL_OFFER_3"
        };

        // The default dice is granted only if it has not been purchased yet, so repeated calls do
        // not grant it again.
        Product defaultDice = ProductManager.Instance.GetProductFromProductCode("tens_dice_default");
        if(defaultDice != null)
        {
            if (!InventoryItemManager.Instance.HasPurchasedProduct(defaultDice))
            {
                InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(defaultDice);
            }
        }

        // The flag keys depend on the advertising identifier, so they can only be computed inside
        // this callback.
        Application.RequestAdvertisingIdentifierAsync((string advertisingId, bool trackingEnabled, string error) =>
        {
            // Convert ad id to hash
            HMACSHA256 hmac = new HMACSHA256(Encoding.ASCII.GetBytes(advertisingId));

            // Purchase dice, store as inventory items
            for (int i = 0; i < productNames.Length; i++)
            {
                // Each flag key is the Base64 text of an HMAC-SHA256 over the name, keyed with the
                // identifier's ASCII bytes, and the same instance is reused for every name.
                string hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(productEnumNames[i])));

                // A flag counts as set when either PlayerPrefs or the save data holds 1 under that
                // key.
                if (PlayerPrefs.GetInt(hash, 0) == 1 || SaveDataManager.GetInt(hash, 0) == 1)
                {
                    // Get the product
                    Product product = ProductManager.Instance.GetProductFromProductCode(productNames[i]);
                    if(product != null)
                    {
                        InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);

                        // Wipe
                        PlayerPrefs.SetInt(hash, 0);
                        // The flag is cleared only after a product was found, so a flag whose
                        // product is missing stays set and is checked again on the next fetch.
                        SaveDataManager.SetInt(hash, 0);
                    }
                }
            }

            bool expertModeUnlocked = false;

            // Any of the four flags unlocks the mode, and the single product is granted once after
            // the loop no matter how many were set.
            for (int i = 0; i < expertEnumNames.Length; i++)
            {
                string hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(expertEnumNames[i])));

                if (PlayerPrefs.GetInt(hash, 0) == 1 || SaveDataManager.GetInt(hash, 0) == 1)
                {
                    expertModeUnlocked = true;

                    // Wipe
                    PlayerPrefs.SetInt(hash, 0);
                    SaveDataManager.SetInt(hash, 0);
                }
            }

            if (expertModeUnlocked)
            {
                Product product = ProductManager.Instance.GetProductWithClientID("product_expert_mode_1");
                if(product != null)
                {
                    InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
                }
            }

            bool noAdsPurchased = false;

            // As with expert mode, any set flag leads to one no-ads grant after the loop.
            for (int i = 0; i < noAdsEnumNames.Length; i++)
            {
                string hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(noAdsEnumNames[i])));

                if (PlayerPrefs.GetInt(hash, 0) == 1 || SaveDataManager.GetInt(hash, 0) == 1)
                {
                    noAdsPurchased = true;

                    // Wipe
                    PlayerPrefs.SetInt(hash, 0);
                    SaveDataManager.SetInt(hash, 0);
                }
            }

            if (noAdsPurchased)
            {
                Product product = ProductManager.Instance.GetProductWithClientID("tens_no_ads");
                if(product != null)
                {
                    InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
                }
            }

            // Special Offer 1
            string specialOffer1Hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes("SPECIAL_OFFER_1")));
            // The two special offers each map to their own product and are handled one by one.
            if (PlayerPrefs.GetInt(specialOffer1Hash, 0) == 1 || SaveDataManager.GetInt(specialOffer1Hash, 0) == 1)
            {
                // Wipe
                PlayerPrefs.SetInt(specialOffer1Hash, 0);
                SaveDataManager.SetInt(specialOffer1Hash, 0);
                Product product = ProductManager.Instance.GetProductWithClientID("tens_special_offer_1");
                if(product != null)
                {
                    InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
                }
            }

            // Special Offer 2
            string specialOffer2Hash = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes("SPECIAL_OFFER_2")));
            if (PlayerPrefs.GetInt(specialOffer2Hash, 0) == 1 || SaveDataManager.GetInt(specialOffer2Hash, 0) == 1)
            {
                // Wipe
                PlayerPrefs.SetInt(specialOffer2Hash, 0);
                SaveDataManager.SetInt(specialOffer2Hash, 0);
                Product product = ProductManager.Instance.GetProductWithClientID("tens_special_offer_2");
                if(product != null)
                {
                    InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
                }
            }
        });

        // Save is called as soon as the advertising identifier is requested, without waiting for
        // the callback.
        Save(true);
    }
}


// Responsible for a smooth transition from the ui boot to the game boot
public class TensBootstrap : Core.Bootstrap
{
    /// <summary>
    /// PlayerPrefs key that records the storage permission request has already been shown.
    /// </summary>
    private const string PERMISSIONS_ASKED = "permissions_asked";

    /// <summary>
    /// Static so that IsAppQuitting can be read from anywhere; set once by OnApplicationQuit.
    /// </summary>
    private static bool s_appQuitting = false;

    /// <summary>
    /// Epoch milliseconds at which the current foreground span began; set in Init and reset on
    /// every resume.
    /// </summary>
    long m_sessionStartTime = 0;

    protected override void Init()
    {
        base.Init();
        m_sessionStartTime = Date.GetEpochTimeMills();
    }

    protected override void InitDebugger()
    {
        Core.Debugging.Debugger.Init(typeof(TensSystems.Systems), null);
    }

    protected override void InitServer()
    {
        TensServer.Instance.BootStrap();
    }

    protected override void InitGameSettings()
    {
        // as we are doing things slightly differently in this game we
        // dont actually want this in the boot slot, it will get called when we get the mappings message
    }

    /// <summary>
    /// Left empty; the theme manager is created by InitTensThemeManager, which AmmendInitList
    /// places before InitMappingsShouldNowBeSet.
    /// </summary>
    protected override void InitThemeManager()
    {
    }

    /// <summary>
    /// Sets the banner to the top and enables it, then loads an interstitial.
    /// </summary>
    protected override void InitAdsManager()
    {
        SlowDeviceCheck.Disable();

        var manager = AdsManager.Instance;
        manager.Touch();
        manager.SetBannerPosition(AdsManager.BannerPosition.TOP);
        manager.EnableBannerAds(true);
        manager.LoadInterstitial();
    }

    protected override void InitSaveDataManager()
    {
        TensSaveManager.Instance.Touch();
    }

    protected override void InitProductManager()
    {
        ProductManager.Instance.RegisterProducts(new TensProducts());
    }

    protected override void InitCrossPromotionInterstitialsAndBanners()
    {
        CrossPromotionInterstitialPopup.ConfigureCrossPromotionAds(CrossPromotionLocations.INTERSTITIAL, CrossPromotionLocations.BOOT_INTERS);
        CrossPromotionBanner.ConfigureCrossPromotionBannerAds(CrossPromotionLocations.BANNER);
    }

    protected override void InitInventoryItemManager()
    {
        InventoryItemManager.Instance.Touch();
    }

    protected override void InitRateAppManager()
    {
        TensRateAppManager.Instance.Touch();
    }

    /// <summary>
    /// Clears every pending local notification on boot.
    /// </summary>
    protected override void InitNotifications()
    {
        LocalPushNotification.CancelAllLocalNotifications();
    }

    private void InitLevelManager()
    {
        LevelManager.Instance.Touch();
    }

    protected override void InitAdsCanShowInterstitial()
    {
        AdsManager.Instance.SetCanShowIntersitialAtLocationDelegate(GameSettingsUtils.Instance.CanShowInterstitialAtLocation);
    }

    private void HandleRecievedGameSettings()
    {
    }

    /// <summary>
    /// Each Insert goes in front of the named step, which moves that step down by one. IndexOf
    /// finds steps because delegates from the same method on the same instance compare equal. The
    /// first two inserts have no -1 check, so InitScreenManager must be in the base list or
    /// List.Insert throws ArgumentOutOfRangeException. With all anchors present the tail becomes
    /// InitEveryplay, InitGameSettingsUtils, InitLevelManager, InitFullScreenLoading,
    /// InitMutationHistoryManager, InitScreenManager, and InitTensGameSettings and
    /// InitTensThemeManager come just before InitMappingsShouldNowBeSet.
    /// </summary>
    protected override void AmmendInitList()
    {
        m_initList.Insert(m_initList.IndexOf(InitScreenManager), InitLevelManager);
        m_initList.Insert(m_initList.IndexOf(InitScreenManager), InitFullScreenLoading);
        int noAdsInitActionNumber = m_initList.IndexOf(InitAdsCanShowInterstitial);
        if (noAdsInitActionNumber >= 0)
        {
            m_initList.Insert(noAdsInitActionNumber, InitNoAdsWithPurchaseManager);
        }
        int initScreenActionNumber = m_initList.IndexOf(InitScreenManager);
        if (initScreenActionNumber >= 0)
        {
            m_initList.Insert(initScreenActionNumber, InitMutationHistoryManager);
        }
        int inventoryActionNumber = m_initList.IndexOf(InitInventoryItemManager);
        if (inventoryActionNumber >= 0)
        {
            m_initList.Insert(inventoryActionNumber, InitBankManager);
        }
        // InitLevelManager was inserted above, so this lookup finds it.
        int initLevelManagerActionNumber = m_initList.IndexOf(InitLevelManager);
        if (initLevelManagerActionNumber >= 0)
        {
            m_initList.Insert(initLevelManagerActionNumber, InitGameSettingsUtils);
        }
        int initGameSettingsActionNumber = m_initList.IndexOf(InitGameSettingsUtils);
        if (initGameSettingsActionNumber >= 0)
        {
            m_initList.Insert(initGameSettingsActionNumber, InitEveryplay);
        }
        int mappingsActionNumber = m_initList.IndexOf(InitMappingsShouldNowBeSet);
        if (mappingsActionNumber >= 0)
        {
            m_initList.Insert(mappingsActionNumber, InitTensThemeManager);
        }
        // InitTensThemeManager was just inserted, so InitTensGameSettings ends up right before it.
        int initThemeManagerActionNumber = m_initList.IndexOf(InitTensThemeManager);
        if(initThemeManagerActionNumber >= 0)
        {
            m_initList.Insert(initThemeManagerActionNumber, InitTensGameSettings);
        }
    }

    /// <summary>
    /// Creates the settings singleton and reads its settings once through the typed accessor; the
    /// returned object is not kept.
    /// </summary>
    private void InitTensGameSettings()
    {
        TensGameSettingsManager manager = TensGameSettingsManager.Instance;
        manager.Touch();
        manager.GetGameSettings();
    }

    private void InitLivesManager()
    {
        LivesManager.Instance.Touch();
    }

    private void InitTensThemeManager()
    {
        // Does nothing when the prefab field is unassigned.
        if (m_prefabThemeManager != null)
        {
            Instantiate(m_prefabThemeManager);
        }
    }

    private void InitNoAdsWithPurchaseManager()
    {
        NoAdsWithPurchaseManager.Instance.Touch();
    }

    private void InitMutationHistoryManager()
    {
        MutationHistoryManager.Instance.Touch();
    }

    private void InitBankManager()
    {
        BankManager.Instance.Touch();
    }

    private void InitGameSettingsUtils()
    {
        GameSettingsUtils.Instance.Touch();
    }

    private void InitEveryplay()
    {
        EveryplayManager.Instance.Touch();
    }

    private void InitFullScreenLoading()
    {
        FullScreenLoading.Instance.Touch();
    }


    protected override void Start()
    {
        base.Start();

        // The asked flag is written before the request, so the prompt appears at most once per
        // install whatever the user answers.
        if (PlayerPrefs.GetInt(PERMISSIONS_ASKED, 0) == 0 && !DeviceSettingsManager.Instance.Settings.HasStoragePermission())
        {
            PlayerPrefs.SetInt(PERMISSIONS_ASKED, 1);
            DeviceSettingsManager.Instance.Settings.RequestStoragePermision(TextManager.Get("Android.StoragePermissionTitle"), TextManager.Get("Android.StoragePermissionBody"), TextManager.Get("Android.Okay"));
        }

        // Each boot adds one to three separate counters; for example, sessions_played goes from 4
        // to 5.
        int currentCount = SaveDataManager.GetInt("sessions_played", 0);
        SaveDataManager.SetInt("sessions_played", currentCount + 1);
        int sessionsThisVersionCount = SaveDataManager.GetInt("sessions_played_this_version", 0);
        SaveDataManager.SetInt("sessions_played_this_version", sessionsThisVersionCount + 1);
        int xmasCompetitionSessionsSinceStats = SaveDataManager.GetInt("xmas_competition_sessions_since_stats", 0);
        SaveDataManager.SetInt("xmas_competition_sessions_since_stats", xmasCompetitionSessionsSinceStats + 1);
        // StartingCoins is touched only while the gift registration flag is still false.
        if (!SaveDataManager.GetBool("bank_currency_gift_registration", false))
        {
            StartingCoins.Instance.Touch();
        }

        // The lives manager is started here, after the init list, not as a list step.
        InitLivesManager();

        // A relogin is tried only when the stored login flag is 1 and the banned flag is not 1.
        if (PlayerPrefs.GetInt("fb_logged_in", 0) == 1 && PlayerPrefs.GetInt("fb_banned", 0) != 1)
        {
            StartCoroutine(WaitForFBInitAndLogin());
        }
        // Players who have not completed the tutorial start on the gameplay screen at level -1
        // instead of the start screen.
        if (LevelManager.Instance.GetFTUECompeleted())
        {
            TensScreenManager.PushScreen(TensScreenManager.Screen.START_SCREEN, false);
        }
        else
        {
            LevelManager.Instance.SetCurrentLevel(-1);
            TensScreenManager.PushScreen(TensScreenManager.Screen.GAMEPLAY_SCREEN, false);
        }
    }

    /// <summary>
    /// Unity calls this with true when the app goes to the background and with false when it
    /// returns.
    /// </summary>
    public void OnApplicationPause(bool paused)
    {
        if (paused) // Going into background
        {
            // Check if we can send events
            AnalyticUAEvents.EndYTimeSpentInXHours();

            long sessionEndTime = Date.GetEpochTimeMills();

            // Spans of 1000 ms or less are not reported; for example, start 10,000 and pause at
            // 10,800 gives 800, so no event is sent. The session is flushed either way.
            if((sessionEndTime - m_sessionStartTime) > 1000)
            {
                // Send normal analytics
                Dispatcher.Param[] data = new Dispatcher.Param[3];
                data[0] = new Dispatcher.Param() { name = "start_time", value = m_sessionStartTime };
                data[1] = new Dispatcher.Param() { name = "end_time", value = sessionEndTime };
                data[2] = new Dispatcher.Param() { name = "session_length", value = sessionEndTime - m_sessionStartTime };
                Dispatcher.SendEvent("session_length", data);
            }
            Handler.FlushSession();

            TensServer.Instance.FlushQueue();
        }
        else // Coming back from a pause
        {
            AnalyticUAEvents.TryToSendEventYSessionsInXHours();
            AnalyticUAEvents.BeginYTimeSpentInXHours();

            // Check if we should show a daily bonus
            PopupDailyBonus.RecordBoot();
            PopupDailyBonus.CheckForDailyBonusPopup(PopupDailyBonus.Locations.START_SCREEN);

            // Resetting the start time on resume means the next pause measures only this
            // foreground span.
            m_sessionStartTime = Date.GetEpochTimeMills();

            // Facebook calls are made only after its SDK has initialized.
            if(Facebook.Unity.FB.IsInitialized)
            {
                Facebook.Unity.FB.ActivateApp();
                FacebookAuth.UpdateFacebookData();
            }

            AdsManager.Instance.LockScreen();
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        Core.Debugging.Debugger.CloseFileStream();
    }

    /// <summary>
    /// Lets other code check whether OnApplicationQuit has already run.
    /// </summary>
    public static bool IsAppQuitting()
    {
        return s_appQuitting;
    }

    private void OnApplicationQuit()
    {
        s_appQuitting = true;
        if (FacebookAuth.IsSwapAccountPopupPresent)
        {
            // Just blindly try to log out incase we are switching accounts.
            Facebook.Unity.FB.LogOut();
        }
    }

    /// <summary>
    /// WaitUntil checks the predicate every frame, so the login check runs only once Facebook has
    /// initialized.
    /// </summary>
    private System.Collections.IEnumerator WaitForFBInitAndLogin()
    {
        // Wait for Init to finish
        yield return new WaitUntil(Core.Facebook.FacebookHelper.IsInitialized);

        // Ensure login just in case we are not already logged in.
        if (!Core.Facebook.FacebookHelper.IsLoggedIn())
        {
            FacebookAuth.TryReLogin();
        }
    }
}
