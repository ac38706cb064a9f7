// Stand-in for the maker's market server (Evrario.Market): the bank. A currency balance is the sum
// of that item's recorded transactions.
using Core.Utils;

namespace Evrario.Market
{
    public class BankManager : MonoSingleton<BankManager>
    {
        public int GetCurrencyBalance(string itemId)
        {
            int balance = 0;
            foreach (MutationHistoryManager.Transaction transaction in MutationHistoryManager.Instance.GetTransactions())
            {
                if (transaction.itemId == itemId)
                {
                    balance += transaction.amount;
                }
            }
            return balance;
        }
    }
}
