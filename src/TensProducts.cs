/*
 * Market hooks for this game plus two boot-time singletons. TensProducts counts no-ads as owned
 * only when the catalogue holds that product and the inventory records its purchase. StartingCoins
 * banks the configured coins once per save data, and NoAdsWithPurchaseManager turns the banner off
 * whenever products are fetched while ads are reported disabled.
 */
using Core.Utils;
using Evrario.Market;

public class TensProducts : Products
{
    private const string NO_ADS_PRODUCT = "tens_no_ads";

    public override bool HasPurchasedNoAds()
    {
        Product product = ProductManager.Instance.GetProductWithClientID(GetNoAdsProduct());
        // A product missing from the catalogue counts as not purchased.
        return product != null && InventoryItemManager.Instance.HasPurchasedProduct(product);
    }

    public override string GetNoAdsProduct()
    {
        return NO_ADS_PRODUCT;
    }
}

/// <summary>
/// Gives the starting coins from the settings once.
/// </summary>
public class StartingCoins : MonoSingleton<StartingCoins>
{
    private const string GIFT_KEY = "bank_currency_gift_registration";

    protected override void Awake()
    {
        base.Awake();
        if (!SaveDataManager.GetBool(GIFT_KEY, false))
        {
            int coins = TensGameSettingsManager.Instance.GetGameSettings().softCurrencySettings.startingCoins;
            MutationHistoryManager.Instance.DoBankTransaction("coin", coins, "Starting coins");
            // The flag is written after the transaction, so later launches skip the gift.
            SaveDataManager.SetBool(GIFT_KEY, true);
        }
    }
}

/// <summary>
/// Turns the banner off once the no-ads product is owned, at boot and whenever products arrive.
/// </summary>
public class NoAdsWithPurchaseManager : MonoSingleton<NoAdsWithPurchaseManager>
{
    protected override void Awake()
    {
        base.Awake();
        MarketEvents.ProductsFetched += HandleProductsFetched;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        MarketEvents.ProductsFetched -= HandleProductsFetched;
    }

    private void HandleProductsFetched()
    {
        // Nothing here turns the banner back on.
        if (!Core.Ads.AdsManager.Instance.GetAdsEnabled())
        {
            Core.Ads.AdsManager.Instance.EnableBannerAds(false);
        }
    }
}
