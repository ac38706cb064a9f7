/*
 * Tests services around the game. It covers session counters on first and later boots, the storage
 * dialog and the starting gift, and session-length events and flushes on pause. It also covers the
 * daily bonus on resume, the quit flag, save buckets in PlayerPrefs, the per-version count, and
 * moving old purchases into market items. The last tests cover the no-ads rules for undo and bomb
 * ads, and haptic calls. Many checks read the host's log with Count and Vibrations. Reboot calls
 * Host.Reset then Boot(true), and saved values outlive it.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Core.Ads;
using Core.Utils;
using Evrario.Market;
using UnityEngine;
using Xunit;

public class ServiceTests : GameTest
{
    static int Int(string key) => SaveDataManager.GetInt(key, 0);
    static int Coins() => BankManager.Instance.GetCurrencyBalance("coin");
    static int StartCoins() => TensGameSettingsManager.Instance.GetGameSettings().softCurrencySettings.startingCoins;
    static string ScreenName() => MonoSingleton<UI.ScreenManager>.Instance.GetCurrentScreen().name;
    /// <summary>
    /// Counts the places where part appears in the text, found by splitting on it. For example,
    /// "a|b|c" split on "|" gives 3 pieces, which is 2 matches.
    /// </summary>
    static int Count(string text, string part) => text.Split(part).Length - 1;
    static Product Code(string code) => ProductManager.Instance.GetProductFromProductCode(code);
    static bool Owns(string code) => InventoryItemManager.Instance.HasPurchasedProduct(Code(code));
    /// <summary>
    /// Counts daily bonus popups under every scene root, so a second popup would show up anywhere.
    /// </summary>
    static int DailyBonuses() => Host.SceneRoots().Sum(r => r.GetComponentsInChildren<PopupDailyBonus>().Length);
    static void NoAds() => InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(ProductManager.Instance.GetProductWithClientID("tens_no_ads"));
    static TensServerObjects.TensGameSettings Settings() => TensGameSettingsManager.Instance.GetGameSettings();
    void Reboot() { Host.Reset(); Boot(true); }

    [Fact]
    public void FirstBootOpensLevelMinusOneAndCountsOneSession()
    {
        Boot(false);
        Assert.StartsWith("GameplayScreen", ScreenName());
        Assert.Equal(-1, LevelManager.Instance.GetLevelNumber());
        Assert.Equal(1, Int("sessions_played"));
        Assert.Equal(1, Int("sessions_played_this_version"));
        Assert.Equal(1, Int("xmas_competition_sessions_since_stats"));
    }

    [Fact]
    public void ReturningBootOpensStartAndAsksAndGiftsOnce()
    {
        Boot(true);
        Reboot();
        Assert.StartsWith("StartScreen", ScreenName());
        // The balance equals the starting coins after two boots, so the starting gift is given
        // only once.
        Assert.Equal(StartCoins(), Coins());
        string log = Log();
        Assert.Equal(1, Count(log, "Storage permission dialog"));
        Assert.Contains("Storage permission dialog: Storage | Tens keeps your progress on this device. Please allow access to storage. | OK", log);
    }

    [Fact]
    public void PauseSendsSessionLengthAndFlushes()
    {
        Boot(true);
        Host.SendApplicationPause(false);
        Host.SendApplicationPause(true);
        // A pause straight after resuming logs no session_length event.
        Assert.DoesNotContain("session_length", Log());
        Thread.Sleep(1100);
        Host.SendApplicationPause(true);
        string log = Log();
        Match m = Regex.Match(log, @"Event session_length start_time=(\d+) end_time=(\d+) session_length=(\d+)");
        Assert.True(m.Success, log);
        long start = long.Parse(m.Groups[1].Value), end = long.Parse(m.Groups[2].Value), length = long.Parse(m.Groups[3].Value);
        Assert.Equal(end - start, length);
        // The reported length equals end minus start, and it is over 1000 after the 1.1 second
        // wait.
        Assert.True(length > 1000);
        // Each of the two pauses flushes the session once and its queue once, numbered 1 and 2.
        Assert.Equal(2, Count(log, "Flush session ("));
        Assert.Contains("Flush queue #1 ", log);
        Assert.Contains("Flush queue #2 ", log);
    }

    [Fact]
    public void ResumeShowsTheDailyBonusOnceAndQuitMarksQuitting()
    {
        Boot(true);
        Assert.Equal(0, DailyBonuses());
        Host.SendApplicationPause(false);
        Host.Step(1);
        Assert.Equal(1, DailyBonuses());
        Host.SendApplicationPause(false);
        Host.Step(1);
        // A second resume does not add a second bonus popup.
        Assert.Equal(1, DailyBonuses());
        Assert.Contains("Screen locked: True", Log());
        try
        {
            Assert.False(TensBootstrap.IsAppQuitting());
            Host.SendApplicationQuit();
            Assert.True(TensBootstrap.IsAppQuitting());
        }
        finally
        {
            // The quit flag is static, so it is set back through reflection. Otherwise later tests
            // would see the app as quitting.
            SetStatic(typeof(TensBootstrap), "s_appQuitting", false);
        }
    }

    [Fact]
    public void ValuesPersistAcrossRunsInTheirBuckets()
    {
        Boot(true);
        SaveDataManager.SetString(BucketTheme.SELECTED_THEME_KEY, "dark");
        Reboot();
        Assert.Equal("dark", SaveDataManager.GetString(BucketTheme.SELECTED_THEME_KEY, "", ""));
        // The middle argument is added to the end of the key, so "-1" gives the key
        // "shuffle_coin_cost_index-1".
        SaveDataManager.SetInt("shuffle_coin_cost_index", "-1", 2);
        Assert.Equal(2, SaveDataManager.GetInt("shuffle_coin_cost_index-1", 0));
        SaveDataManager.SetBool("unlocked_skin_7", true);
        SaveDataManager.Instance.Save(false);
        // Save(false) writes each bucket as a PlayerPrefs string named bucket_ plus the bucket
        // name. The skin key goes to the theme bucket and the shuffle key to the dice tray bucket.
        Assert.Contains("unlocked_skin_7", PlayerPrefs.GetString("bucket_BUCKET_THEME"));
        Assert.Contains("shuffle_coin_cost_index-1", PlayerPrefs.GetString("bucket_BUCKET_DICE_TRAY"));
    }

    [Fact]
    public void SameVersionKeepsTheVersionCount()
    {
        Boot(true);
        Reboot();
        Assert.Equal(2, Int("sessions_played"));
        Assert.Equal(2, Int("sessions_played_this_version"));
    }

    [Fact]
    public void NewVersionResetsOnlyTheVersionCount()
    {
        Boot(true);
        Host.Reset();
        // Setting an older last version between runs makes the next boot count as the first of a
        // new version. The total count keeps growing.
        PlayerPrefs.SetString("kanga_last_version", "0.0.1");
        Boot(true);
        Assert.Equal(2, Int("sessions_played"));
        Assert.Equal(1, Int("sessions_played_this_version"));
    }

    [Fact]
    public void OldPurchasesBecomeMarketItemsOnce()
    {
        // The PlayerPrefs key is the Base64 HMAC-SHA256 of "DICE_TWO", keyed with the device id.
        // The 1 stored under it is the old purchase flag.
        string hash = Convert.ToBase64String(new HMACSHA256(Encoding.ASCII.GetBytes(Host.DeviceId)).ComputeHash(Encoding.ASCII.GetBytes("DICE_TWO")));
        PlayerPrefs.SetInt(hash, 1);
        // The game-play bucket carries an old coin amount of 120 and an old no-ads flag.
        PlayerPrefs.SetString("bucket_BUCKET_GAME_PLAY", "{\"bank_currency_ammount0\":\"120\",\"has_purchased_no_ads\":\"True\"}");
        Boot(true);
        Assert.Equal(StartCoins() + 120, Coins());
        Assert.False(AdsManager.Instance.GetAdsEnabled());
        Assert.True(Owns("tens_dice_two"));
        Assert.True(Owns("tens_dice_default"));
        Reboot();
        // After a reboot the coins have not been added again.
        Assert.Equal(StartCoins() + 120, Coins());
        string log = Log();
        foreach (string code in new[] { "tens_dice_two", "tens_dice_default", "tens_no_ads" })
        {
            // Each product is granted exactly once across both boots.
            Assert.Equal(1, Count(log, "Granted product " + code + " "));
        }
    }

    [Fact]
    public void UndoAdsBlockedByNoAdsWhenTheSettingSaysSo()
    {
        Boot(true);
        Assert.False(TensGameSettingsManager.Instance.ShouldBlockUndoAds());
        NoAds();
        Assert.True(TensGameSettingsManager.Instance.ShouldBlockUndoAds());
        Settings().noAdsGivesFreeUndo16 = false;
        // Owning no-ads blocks undo ads only while noAdsGivesFreeUndo16 is true.
        Assert.False(TensGameSettingsManager.Instance.ShouldBlockUndoAds());
    }

    [Fact]
    public void BombAdsBlockedByNoAdsOrFreeAdTime()
    {
        Boot(true);
        TensGameSettingsManager manager = TensGameSettingsManager.Instance;
        Assert.False(manager.ShouldBlockBombAds());
        AdsManager.Instance.SetFreeAdTime(true);
        Assert.True(manager.ShouldBlockBombAds());
        Settings().noAdsGivesFreeBomb = false;
        // Free ad time blocks bomb ads only while noAdsGivesFreeBomb is true. No-ads blocks them
        // again once the setting is back on.
        Assert.False(manager.ShouldBlockBombAds());
        Settings().noAdsGivesFreeBomb = true;
        AdsManager.Instance.SetFreeAdTime(false);
        NoAds();
        Assert.True(manager.ShouldBlockBombAds());
    }

    /// <summary>
    /// Takes the text after "Vibrate " (8 characters) from each log line that holds it, in log
    /// order.
    /// </summary>
    static string[] Vibrations(string log) => log.Split('\n').Where(l => l.Contains("Vibrate ")).Select(l => l.Substring(l.IndexOf("Vibrate ") + 8).Trim()).ToArray();

    [Fact]
    public void HapticTriggerReachesEachHaptic()
    {
        HapticTrigger trigger = new GameObject("Haptics").AddComponent<HapticTrigger>();
        foreach (HapticFeedbackManager.Type type in Enum.GetValues<HapticFeedbackManager.Type>())
        {
            trigger.TriggerLightImpactHapticFeedback(type);
        }
        trigger.TriggerHapticNotification(HapticFeedbackManager.HapticNotifier.Type.WARNING);
        // The enum's order gives these four types. TriggerLightImpactHapticFeedback vibrates with
        // the type passed in, not always with a light impact.
        Assert.Equal(new[] { "SELECTION", "LIGHT_IMPACT", "MEDIUM_IMPACT", "HEAVY_IMPACT", "NOTIFICATION WARNING" }, Vibrations(Log()));
    }

    [Fact]
    public void DragVibratesOnPickUpAndPlace()
    {
        Boot(true);
        Command("play -1");
        // Vibrations already in the log from boot and play are skipped, and only the next two are
        // checked.
        int before = Vibrations(Log()).Length;
        Command("drag 0 0 0");
        // Picking the piece up gives a light impact and placing it gives a medium one.
        Assert.Equal(new[] { "LIGHT_IMPACT", "MEDIUM_IMPACT" }, Vibrations(Log()).Skip(before).Take(2));
    }
}
