/*
 * Applies purchases, free claims and video rewards to the injected item, inventory and currency
 * models, and dispatches currencyStateChanged after each currency change. Buy upgrades an item and
 * pays its costs, and BuyPack runs Buy for every item in a group. ClaimFree and GetRewardVideo add
 * an item's costs to the balance as a reward.
 */
using UnityEngine.Purchasing.Extension;
using UnityEngine.Purchasing;
using System;
using TabTale;

public class Store
{
    [Inject]
    public ItemConfigModel itemConfigModel{ get; set;}
    
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel{ get; set;}
    
    [Inject]
    public InventoryStateModel inventoryStateModel{ get; set;}
    
    [Inject]
    public CurrencyStateModel currencyStateModel{ get; set;}

    [Inject]
    public CurrencyStateChanged currencyStateChanged{ get; set;}

    [Inject]
    public ItemServices itemServices{get; set;}
    
    public bool Buy(ItemGroupConfigData groupData, string itemID)
    {
        ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);

        // The upgrade runs before payment and independently of it, so it has already happened
        // whatever the currency outcome.
        bool success2 = itemServices.UpgradeToNextLevel(groupData, itemConfigData);

        bool success = false;
        // The soft balance is read once, before any deduction made in the loop.
        var soft = currencyStateModel.GetCurrency(Currency.SOFT).value;
        foreach (var item in itemConfigData.costs)
        {
            int amountToDecrease = 0;
            // Each cost key must name a Currency member, or Enum.Parse throws ArgumentException.
            Currency currency = (Currency)Enum.Parse(typeof(Currency), item.key);
            if (currency == Currency.SOFT)
            {
                amountToDecrease = item.value;
            }
            
            // Non-soft costs leave amountToDecrease at 0, so they pass this check whenever the
            // balance is not negative. For example, a balance of 100 against a soft cost of 80
            // deducts, while a balance of 50 skips it.
            if (soft >= amountToDecrease)
            {
                success = currencyStateModel.DecreaseCurrency(item);
                currencyStateChanged.Dispatch();
            }
        }

        // success holds only the last cost's result, and it stays false when the item has no
        // costs.
        return success && success2;
    }
    
    public bool BuyAsIAP(string groupID, string itemID)
    {
        // Reports success without touching any model.
        return true;
    }
    
    public bool ClaimFree(string itemID)
    {
        ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
        // These four ids first open a social page in the browser. Every id, listed or not, then
        // continues to the reward below.
        switch(itemConfigData.id)
        {
            case "FollowFb" : 
                UnityEngine.Application.OpenURL("https://www.facebook.com/samplestudio/");
                break;
            case "FollowInstagram" :
                UnityEngine.Application.OpenURL("https://www.instagram.com/samplestudio/");
                break;
            case "FollowTwitter" :
                UnityEngine.Application.OpenURL("https://twitter.com/samplestudio");
                break;
            case "LikeFb" :
                UnityEngine.Application.OpenURL("https://www.facebook.com/samplestudio/");
                break;
        }

        bool success = false;
        bool success2 = false;
        // Only an unowned item grants anything, so a repeat claim changes nothing and returns
        // false.
        if(inventoryStateModel.HasItem(itemID) == false)
        {
            foreach (var item in itemConfigData.costs)
            {
                // Costs are added here rather than deducted, so they act as the claim's reward.
                success = currencyStateModel.IncreaseCurrency(item);
                currencyStateChanged.Dispatch();
            }
        
            success2 = inventoryStateModel.IncreaseQuantity(itemID, 1);
            inventoryStateModel.SetItemInUse(itemID);
        }

        return success && success2;
    }

    public bool GetRewardVideo(string itemID)
    {
        bool success = false;
        bool success2 = false;

        ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
        // Unlike ClaimFree, there is no ownership check, so every call pays out again. The
        // returned value is the result for the last cost.
        foreach (var item in itemConfigData.costs)
        {
            success = currencyStateModel.IncreaseCurrency(item);
            currencyStateChanged.Dispatch();
        }

		return success;

    }

    public void BuyPack(string groupID)
    {
        ItemGroupConfigData config = itemGroupConfigModel.GetConfig(groupID);
        foreach (var item in config.items)
        {
            // The results of the individual buys are ignored.
            Buy(config, item);
        }
    }
}
