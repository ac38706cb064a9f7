// Stand-in for the maker's market server (Evrario.Market): its events.
using System;
using Core.Debugging;

namespace Evrario.Market
{
    public static class MarketEvents
    {
        public static event Action ProductsFetched;

        public static void SendProductsFetchedEvent()
        {
            Debugger.Log("Products fetched", Debugger.Severity.MESSAGE, (int)Debugger.Feature.MARKET);
            if (ProductsFetched != null)
            {
                ProductsFetched();
            }
        }
    }
}
