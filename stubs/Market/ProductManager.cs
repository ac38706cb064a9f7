// Stand-in for the maker's market server (Evrario.Market): the product catalogue. Registering the
// game's products "fetches" a small built-in catalogue and raises MarketEvents.ProductsFetched.
// Each product's client id is its product code.
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;

namespace Evrario.Market
{
    public class ProductManager : MonoSingleton<ProductManager>
    {
        private static readonly string[] s_diceProducts =
        {
            "tens_dice_default", "tens_dice_free", "tens_dice_rate", "tens_dice_two", "tens_dice_three",
            "tens_dice_four", "tens_dice_five", "tens_dice_six", "tens_dice_seven", "tens_dice_eight",
            "tens_dice_nine", "tens_dice_ten", "tens_dice_eleven", "tens_dice_twelve", "tens_dice_sixteen",
            "tens_dice_spider", "tens_dice_christmas_tree", "tens_dice_christmas_present",
            "tens_dice_snowman_01", "tens_dice_pizza", "tens_dice_scifi", "tens_dice_pool"
        };

        private Products m_products;
        private readonly List<Product> m_catalogue = new List<Product>();

        public void RegisterProducts(Products products)
        {
            m_products = products;
            FetchCatalogue();
            Debugger.Log("Registered " + (products != null ? products.GetType().Name : "no products") + ", " + m_catalogue.Count + " products in the catalogue", Debugger.Severity.MESSAGE, (int)Debugger.Feature.MARKET);
            MarketEvents.SendProductsFetchedEvent();
        }

        public Products GetRegisteredProducts()
        {
            return m_products;
        }

        public Product GetProductWithClientID(string clientId)
        {
            return m_catalogue.Find(product => product.clientId == clientId);
        }

        public Product GetProductFromProductCode(string productCode)
        {
            return m_catalogue.Find(product => product.productCode == productCode);
        }

        private void FetchCatalogue()
        {
            m_catalogue.Clear();
            AddProduct("tens_no_ads", "no_ads", 1);
            AddProduct("product_expert_mode_1", "expert_mode", 1);
            AddProduct("tens_special_offer_1", "coin", 500, "no_ads", 1);
            AddProduct("tens_special_offer_2", "coin", 1500, "no_ads", 1);
            foreach (string code in s_diceProducts)
            {
                AddProduct(code, code.Substring("tens_".Length), 1);
            }
        }

        /// <summary>
        /// itemsAndAmounts alternates an item id and its amount.
        /// </summary>
        private void AddProduct(string code, params object[] itemsAndAmounts)
        {
            Product product = new Product() { clientId = code, productCode = code };
            for (int i = 0; i < itemsAndAmounts.Length; i += 2)
            {
                product.items.Add(new Product.Item() { itemId = (string)itemsAndAmounts[i], amount = (int)itemsAndAmounts[i + 1] });
            }
            m_catalogue.Add(product);
        }
    }
}
