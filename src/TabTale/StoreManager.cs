using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Buys the game's items: coins and caps are taken from the balances and the item is granted;
    /// an item sold for real money is asked of the app store's billing, and granted once paid.
    /// </summary>
    public class StoreManager : IStoreManager
    {
        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

        [Inject]
        public ItemGroupConfigModel itemGroupConfigModel { get; set; }

        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public CurrencyStateModel currencyStateModel { get; set; }

        [Inject]
        public ItemServices itemServices { get; set; }

        [Inject]
        public IBillingService billingService { get; set; }

        public IPromise<BuyItemResult> BuyItem(string itemId, CurrencyType currencyType = CurrencyType.AutoDetect)
        {
            ItemConfigData item = itemConfigModel.GetItem(itemId);
            return Buy(item, new List<ItemConfigData>() { item }, currencyType);
        }

        /// <summary>
        /// A pack is bought for its PackCost item's price and grants all its items; any other group
        /// buys its next level.
        /// </summary>
        public IPromise<BuyItemResult> BuyItemGroup(string groupId)
        {
            ItemGroupConfigData group = itemGroupConfigModel.GetConfig(groupId);
            List<ItemConfigData> items = group.items.ConvertAll(itemConfigModel.GetItem);
            ItemConfigData packCost = items.Find(item => item.itemType == ItemType.PackCost);
            if (packCost != null)
            {
                return Buy(packCost, items, CurrencyType.AutoDetect);
            }
            return BuyItem(itemServices.GetItemForRefreshOrUnlock(group).id);
        }

        private IPromise<BuyItemResult> Buy(ItemConfigData priceItem, List<ItemConfigData> granted, CurrencyType currencyType)
        {
            if (currencyType == CurrencyType.HardCurrency || (!string.IsNullOrEmpty(priceItem.iapConfigId) && priceItem.iapConfigId != "EMPTY"))
            {
                BuyItemResultCode code = BuyItemResultCode.InAppPurchaseFailed;
                billingService.PurchaseProduct(priceItem.iapConfigId).Done(result =>
                {
                    if (result.success)
                    {
                        Grant(granted);
                        code = BuyItemResultCode.Success;
                    }
                });
                return Answer(code);
            }

            foreach (GameElementData cost in priceItem.costs)
            {
                if (currencyStateModel.GetCurrency(Parse(cost.key)).value < cost.value)
                {
                    return Answer(BuyItemResultCode.InsufficientCurrency);
                }
            }
            foreach (GameElementData cost in priceItem.costs)
            {
                currencyStateModel.DecreaseCurrency(cost);
            }
            Grant(granted);
            return Answer(BuyItemResultCode.Success);
        }

        /// <summary>
        /// A currency item adds its quantity to the balance named by its type key; any other item
        /// is added to the inventory.
        /// </summary>
        private void Grant(List<ItemConfigData> items)
        {
            foreach (ItemConfigData item in items)
            {
                if (item.itemType == ItemType.Currency)
                {
                    currencyStateModel.IncreaseCurrency(Parse(item.itemTypeKey), item.quantity);
                }
                else
                {
                    inventoryStateModel.IncreaseQuantity(item.id, 1);
                }
            }
        }

        private static Currency Parse(string key)
        {
            return (Currency)System.Enum.Parse(typeof(Currency), key);
        }

        private static IPromise<BuyItemResult> Answer(BuyItemResultCode code)
        {
            return new Promise<BuyItemResult>(new BuyItemResult() { resultCode = code });
        }
    }
}
