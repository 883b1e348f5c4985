/*
 * Facebook reward handling, corridor door reconciliation and a cross-promotion check, all built on
 * injected state and config models. The reward path reads the "FbConnect" item's config and
 * follows its itemTypeKey to a reward entry. GiveTheFbRewardsToPlayer walks that entry's rewards
 * to grant them. The SetFbRewards methods walk the same rewards to fill UI, and differ only in the
 * item property keys they use for images.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using strange.extensions.signal.impl;
using System;

public class GeneralServices
{
    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public SocialStateModel socialStateModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public LevelStateModel levelStateModel { get; set; }

    [Inject]
    public MapConfigModel mapConfigModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameters { get; set; }

    public bool FacebookIsLoggedInAndVerified()
    {
        // Verified means the service is logged in and its user id equals the facebookId saved in
        // social state, so a different account on the device returns false.
        return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
    }

    public bool FacebookIsLogged()
    {
        return facebookService.IsLoggedIn;
    }

    public void GiveTheFbRewardsToPlayer()
    {
        // Owning "FbConnect" marks the reward as claimed, and it is added first, so later calls do
        // nothing.
        if (!inventoryStateModel.HasItem("FbConnect"))
        {
            inventoryStateModel.IncreaseQuantity("FbConnect", 1);
            inventoryStateModel.SetItemInUse("FbConnect");

            var facebookRewardItemConfigData = itemConfigModel.GetItem("FbConnect");

            // The item's itemTypeKey, not its own id, selects the reward entry.
            var facebookRewardData = rewardItemConfigModel.GetItemById(facebookRewardItemConfigData.itemTypeKey);
            
            foreach (var reward in facebookRewardData.rewards)
            {
                if (reward.type == GameElementType.Currency)
                {
                    // Enum.Parse throws if the key is not a Currency name; only SOFT is granted
                    // and other currencies are skipped.
                    Currency currency = (Currency)Enum.Parse(typeof(Currency), reward.key);

                    if (currency == Currency.SOFT)
                    {
                        currencyStateModel.IncreaseCurrency(Currency.SOFT, reward.value);
                    }
                }
                else if (reward.type == GameElementType.Item)
                {
                    var item = itemConfigModel.GetItem(reward.key);

                    // A costume item is granted only if it is not owned yet; any other item adds
                    // reward.value to its quantity.
                    if (item.category == "TaffyCostumes" || item.category == "TomCostumes")
                    {
                        if (!inventoryStateModel.HasItem(reward.key))
                        {
                            inventoryStateModel.IncreaseQuantity(reward.key, reward.value);
                        }
                    }
                    else
                    {
                        inventoryStateModel.IncreaseQuantity(reward.key, reward.value);
                    }
                }
            }
            // Sent once, after all rewards are applied, and only on the path where a grant
            // happened.
            currencyStateChanged.Dispatch();
        }
    }

    /// <summary>
    /// Fills the UI with reward amounts and images. The last two parameters name the item
    /// properties that hold image names. Rewards that are absent from the config leave their UI
    /// fields unchanged.
    /// </summary>
    public void SetFbRewardsOnPromptScreen(Text rewardSoftCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText, string costumeImageName = "promptImage", string singleUseImg = "image")
    {
        var facebookRewardItemConfigData = itemConfigModel.GetItem("FbConnect");
        var facebookRewardData = rewardItemConfigModel.GetItemById(facebookRewardItemConfigData.itemTypeKey);

        foreach (var reward in facebookRewardData.rewards)
        {
            if (reward.type == GameElementType.Currency)
            {
                Currency currency = (Currency)Enum.Parse(typeof(Currency), reward.key);

                if (currency == Currency.SOFT)
                {
                    // PadLeft only pads, never cuts: a value of 5 shows "x05" and 100 shows
                    // "x100".
                    rewardSoftCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                }
            }
            else if (reward.type == GameElementType.Item)
            {
                var item = itemConfigModel.GetItem(reward.key);
                if (item.category == "Single Use")
                {
                    itemServices.SetImageOnItemHolder(rewardTokenImgHolder, itemServices.GetPropertyFromItemDataById(item, singleUseImg));
                    rewardTokenNumberText.text = "x" + reward.value.ToString();
                }
                else if (item.category == "Costumes")
                {
                    itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder, itemServices.GetPropertyFromItemDataById(item, costumeImageName));
                    rewardUnlockItemText.text = itemServices.GetPropertyFromItemDataById(item, "title");
                }
            }
        }
    }

    public void SetFbRewardsOnNotconnectedPart(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        // Same rewards as the prompt screen, using the not-connected image properties.
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "notConnectedImage", "notConnectedSummonTom");

    }

    public void SetFbRewardsInShopItem(Text rewardSoftCurrencyNumberText, Text rewardHardCurrencyNumberText, GameObject rewardTokenImgHolder, Text rewardTokenNumberText, GameObject rewardUnlockItemImageHolder, Text rewardUnlockItemText)
    {
        SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText, "shopFbRewardItemCostumImage", "shopFbRewardItemSummonImage");
    }

    private void UnlockDoorIfNotUnlocked(string doorItemID)
    {
        // Only a door the player owns and that is not yet unlocked is added, so repeat calls add
        // no duplicates.
        if (inventoryStateModel.HasItem(doorItemID) && !mapStateModel.DoorIsUnlocked(doorItemID))
        {
            Debug.LogError("+++ GeneralServices UnlockDoorIfNotUnlocked doorItemID: " + doorItemID);
            mapStateModel.AddToUnlockedDoors(doorItemID);
        }
    }

    public void RefreshCorridorDoors()
    {
        var corridorDoorsInGroup = itemGroupConfigModel.GetConfig("CorridorDoors");
        // The biology door is checked on its own, whether or not it is in the CorridorDoors group.
        UnlockDoorIfNotUnlocked("CorridorDoor_Biology");

        for (int i = 0; i < corridorDoorsInGroup.items.Count; i++)
        {
            var corridorDoorItemGroup = itemConfigModel.GetConfig(corridorDoorsInGroup.items[i]);
            // Only doors with a non-empty iapConfigId whose type is not PackCost are reconciled;
            // the others are skipped.
            if (corridorDoorItemGroup.iapConfigId != null && corridorDoorItemGroup.iapConfigId != string.Empty && corridorDoorItemGroup.itemType != ItemType.PackCost)
            {
                UnlockDoorIfNotUnlocked(corridorDoorsInGroup.items[i]);

            }

        }
    }

    /// <summary>
    /// These are overwritten on every CrossPromotionIsEnabled call and read only there.
    /// </summary>
    List<string> levelNames;
    int startingLevelIndex = -1;
    bool crossPromotionEnabled;

    public bool CrossPromotionIsEnabled()
    {
        levelNames = mapConfigModel.GetMapConfigById("Default").levelNames;

        startingLevelIndex = 0;
        crossPromotionEnabled = generalParameters.GetBool("CrossPromotionEnabledAndroid", false);
        // The config value is a 1-based level number turned into a list index: 3 becomes 2, while
        // 0 and 1 both give 0. It must not exceed the level count of the "Default" map.
        startingLevelIndex = generalParameters.GetInt("CrossPromotionStartingLevelAndroid", 0);
        if (startingLevelIndex > 0)
        {
            startingLevelIndex--;
        }

        // True only when that level has at least one star, the config flag is on and the loader
        // allows cross promotion.
        return levelStateModel.GetLevelProgress(levelNames[startingLevelIndex], Game.LevelProgress.LEVEL_STARS)
                              .value > 0
               && crossPromotionEnabled
               && LevelLoader.Loader.allowCrossPromotion;
    }
}
