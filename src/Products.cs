/// <summary>
/// Base product queries reporting no ad-free purchase and no such product.
/// </summary>
public class Products
{
	public Products()
	{
	}

    public virtual bool HasPurchasedNoAds()
    {
        return false;
    }

    public virtual string GetNoAdsProduct()
    {
        return null;
    }

}
