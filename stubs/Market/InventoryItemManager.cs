// Stand-in for the maker's market server (Evrario.Market): the player's inventory. A product's
// items are granted by the market itself (migration, gifts); no store purchase with real money is
// made here: there is no billing, and billing would answer unpaid. Coins go to the bank as a
// transaction; other items are owned items, kept in the save data with the products granted.
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;

namespace Evrario.Market
{
    public class InventoryItemManager : MonoSingleton<InventoryItemManager>
    {
        public const string CURRENCY_ITEM = "coin";
        private const string INVENTORY_KEY = "market_inventory";
        private const string PURCHASES_KEY = "market_purchases";

        public void PurchaseInventoryItemsFromProduct(Product product)
        {
            Dictionary<string, int> inventory = MarketStore.Load<Dictionary<string, int>>(INVENTORY_KEY);
            foreach (Product.Item item in product.items)
            {
                if (item.itemId == CURRENCY_ITEM)
                {
                    MutationHistoryManager.Instance.DoBankTransaction(item.itemId, item.amount, "Product " + product.productCode);
                }
                else
                {
                    int owned;
                    inventory.TryGetValue(item.itemId, out owned);
                    inventory[item.itemId] = owned + item.amount;
                }
            }
            MarketStore.Store(INVENTORY_KEY, inventory);

            List<string> purchases = MarketStore.Load<List<string>>(PURCHASES_KEY);
            purchases.Add(product.productCode);
            MarketStore.Store(PURCHASES_KEY, purchases);

            Debugger.Log("Granted product " + product.productCode + " (" + string.Join(", ", product.items.ConvertAll(item => item.itemId + " x" + item.amount)) + ")", Debugger.Severity.MESSAGE, (int)Debugger.Feature.MARKET);
        }

        public bool HasPurchasedProduct(Product product)
        {
            return MarketStore.Load<List<string>>(PURCHASES_KEY).Contains(product.productCode);
        }
    }
}
