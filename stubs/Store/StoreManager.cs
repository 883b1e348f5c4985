// Plain stand-in for the store: every purchase answers unpaid, and the items asked for are recorded.
using System.Collections.Generic;

namespace TabTale
{
    public class StoreManager : IStoreManager
    {
        public List<string> asked = new List<string>();

        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect)
        {
            asked.Add(itemId);
            return new Promise<BuyItemResult>(new BuyItemResult() { resultCode = BuyItemResultCode.InAppPurchaseFailed });
        }
    }
}
