// Stand-in for the maker's market server (Evrario.Market): a product of its catalogue, the items
// and amounts it grants.
using System.Collections.Generic;

namespace Evrario.Market
{
    public class Product
    {
        public class Item
        {
            public string itemId;
            public int amount;
        }

        public string clientId;
        public string productCode;
        public List<Item> items = new List<Item>();
    }
}
