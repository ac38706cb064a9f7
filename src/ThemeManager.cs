using System;
using Core.Utils;
using Evrario.Market;
using UnityEngine;

/// <summary>
/// A dice skin: its market product, dice prefab and the colours per shape type.
/// </summary>
[Serializable]
public class ShopDiceSkin
{
    public string id;
    public string productCode;
    public Dice dicePrefab;
    public Color[] primaryShapeColours;
    public Color[] secondaryShapeColours;
}

/// <summary>
/// Counter bubble colours: the four total bands, then the bomb.
/// </summary>
[Serializable]
public class BubbleColours
{
    public Color[] colours;
}

/// <summary>
/// Made from the theme prefab at boot; holds the dice skins and the bubble colours.
/// </summary>
public class ThemeManager : MonoSingleton<ThemeManager>
{
    [SerializeField]
    private ShopDiceSkin[] m_diceSkins;
    [SerializeField]
    private BubbleColours m_bubbleColours;

    /// <summary>
    /// The selected skin, the first one when none was selected.
    /// </summary>
    public ShopDiceSkin GetCurrentDiceSkin()
    {
        string selected = SaveDataManager.GetString(BucketTheme.SELECTED_SKIN_ID_KEY, string.Empty);
        ShopDiceSkin skin = Array.Find(m_diceSkins, s => s.id == selected);
        return skin ?? m_diceSkins[0];
    }

    public BubbleColours GetBubbleColours()
    {
        return m_bubbleColours;
    }

    /// <summary>
    /// Skins unlocked under the old unlocked_skin keys become owned market items.
    /// </summary>
    public void ConvertBucketDiceToMarketDice()
    {
        for (int i = 0; i < m_diceSkins.Length; i++)
        {
            string key = BucketTheme.UNLOCKED_SKIN_KEY + m_diceSkins[i].id;
            if (SaveDataManager.GetBool(key, false))
            {
                Product product = ProductManager.Instance.GetProductFromProductCode(m_diceSkins[i].productCode);
                if (product != null)
                {
                    InventoryItemManager.Instance.PurchaseInventoryItemsFromProduct(product);
                }
                SaveDataManager.SetBool(key, false);
            }
        }
    }
}
