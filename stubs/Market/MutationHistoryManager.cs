// Stand-in for the maker's market server (Evrario.Market): the history of bank mutations. Each
// transaction (item, amount, reason) is appended to a list kept in the save data.
using System.Collections.Generic;
using Core.Debugging;
using Core.Utils;

namespace Evrario.Market
{
    public class MutationHistoryManager : MonoSingleton<MutationHistoryManager>
    {
        private const string TRANSACTIONS_KEY = "market_transactions";

        public class Transaction
        {
            public string itemId;
            public int amount;
            public string reason;
        }

        public void DoBankTransaction(string itemId, int amount, string reason)
        {
            List<Transaction> transactions = GetTransactions();
            transactions.Add(new Transaction() { itemId = itemId, amount = amount, reason = reason });
            MarketStore.Store(TRANSACTIONS_KEY, transactions);
            Debugger.Log("Bank transaction " + itemId + " " + amount.ToString("+0;-0;0") + " (" + reason + "), balance " + BankManager.Instance.GetCurrencyBalance(itemId), Debugger.Severity.MESSAGE, (int)Debugger.Feature.MARKET);
        }

        /// <summary>
        /// Every recorded transaction, oldest first.
        /// </summary>
        public List<Transaction> GetTransactions()
        {
            return MarketStore.Load<List<Transaction>>(TRANSACTIONS_KEY);
        }
    }
}
