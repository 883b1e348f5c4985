using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// What the game asks of its items: upgrade levels, quantities, costs, granting.
/// </summary>
public class ItemServices
{
    public enum SortOrder
    {
        ASC
    }

    public enum CheckAvailabilityIn
    {
        SHOP,
        CHARACTER_SELECTION
    }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    public ImagesHolder mapImagesHolder = new ImagesHolder();
    public ImagesHolder levelImagesHolder = new ImagesHolder();

    /// <summary>
    /// Readies the images for a screen; here they load when shown, so nothing is to be done.
    /// </summary>
    public void Init()
    {
    }

    /// <summary>
    /// Shows the named image in the holder.
    /// </summary>
    public void SetImageOnItemHolder(GameObject holder, string imageName)
    {
        holder.GetComponent<Image>().sprite = Resources.Load<Sprite>(imageName);
    }

    /// <summary>
    /// The value of the item's property, or empty when it has none.
    /// </summary>
    public string GetPropertyFromItemDataById(ItemConfigData item, string propertyId)
    {
        return PropertyValue(item.properties, propertyId);
    }

    private static string PropertyValue(List<GenericPropertyData> properties, string propertyId)
    {
        GenericPropertyData property = properties.Find(p => p.id == propertyId);
        return property == null ? string.Empty : property.value;
    }

    /// <summary>
    /// Shows in the holder a copy of the source object, image and all.
    /// </summary>
    public void SetImageDuplicateOnItemHolder(GameObject holder, GameObject source)
    {
        Object.Instantiate(source, holder.transform);
    }

    /// <summary>
    /// The value of the group's property, or empty when it has none.
    /// </summary>
    public string GetPropertyFromItemGroupDataById(ItemGroupConfigData group, string propertyId)
    {
        return PropertyValue(group.properties, propertyId);
    }

    /// <summary>
    /// The path of the group's asset, or empty when it has none.
    /// </summary>
    public string GetAssetFromItemGroupDataById(ItemGroupConfigData group, string assetId)
    {
        AssetData asset = group.assets.Find(a => a.id == assetId);
        return asset == null ? string.Empty : asset.value;
    }

    /// <summary>
    /// The three Summon Tom tokens that unlocking it gives.
    /// </summary>
    public void AddTomTokensForTutorial()
    {
        AddSummonTom(3);
    }

    /// <summary>
    /// A power-up's upgrade level: how many of its items the player owns. Other groups, such as
    /// the single-use ones bought again and again, have no levels.
    /// </summary>
    public int GetLevelOfItem(ItemGroupConfigData group)
    {
        return group == null || !isUpgradebale(group) ? 0 : group.items.FindAll(inventoryStateModel.HasItem).Count;
    }

    public int GetQuantityForItem(string itemId)
    {
        return inventoryStateModel.GetQuantity(itemId);
    }

    public void AddSummonTom(int amount)
    {
        inventoryStateModel.IncreaseQuantity("SummonTom", amount);
    }

    public bool UpgradeToNextLevel(ItemGroupConfigData group, ItemConfigData item)
    {
        return inventoryStateModel.IncreaseQuantity(item.id, 1);
    }

    /// <summary>
    /// The group's items in order of their index.
    /// </summary>
    public List<ItemConfigData> GetSortedListItem(ItemGroupConfigData group, SortOrder order)
    {
        List<ItemConfigData> items = group.items.ConvertAll(itemConfigModel.GetItem);
        items.Sort((x, y) => x.index.CompareTo(y.index));
        return items;
    }

    /// <summary>
    /// Sorts the groups in place by name.
    /// </summary>
    public void SortGroupListItems(List<ItemGroupConfigData> groups, SortOrder order)
    {
        groups.Sort((x, y) => string.CompareOrdinal(x.name, y.name));
    }

    /// <summary>
    /// The graduation caps a door costs: its cost in HARD, 0 if it has none.
    /// </summary>
    public int GetCapsCostForUnlockingCorridorDoor(string doorId)
    {
        GameElementData cost = itemConfigModel.GetItem(doorId).costs.Find(c => c.type == CostType.HARD_CURRENCY && c.key == Currency.HARD.ToString());
        return cost == null ? 0 : cost.value;
    }

    /// <summary>
    /// Power-ups are the groups that are bought level by level.
    /// </summary>
    public bool isUpgradebale(ItemGroupConfigData group)
    {
        return group.category == "Powerup";
    }

    /// <summary>
    /// The item a group's row offers: the next level's, or the last one once all are owned.
    /// </summary>
    public ItemConfigData GetItemForRefreshOrUnlock(ItemGroupConfigData group)
    {
        List<ItemConfigData> items = GetSortedListItem(group, SortOrder.ASC);
        return items[Mathf.Min(GetLevelOfItem(group), items.Count - 1)];
    }

    public ItemConfigData GetItemForPopulate(ItemGroupConfigData group)
    {
        return GetItemForRefreshOrUnlock(group);
    }

    /// <summary>
    /// The page a free reward opens, from its "url" property; empty for none.
    /// </summary>
    public string GetUrlForFreeItem(ItemConfigData item)
    {
        return GetPropertyFromItemDataById(item, "url");
    }

    public bool AnyItemAvailableToBuy(CheckAvailabilityIn where, Currency currency)
    {
        return GetItemsAvailableToBuy(where, currency).Count > 0;
    }

    /// <summary>
    /// The ids of what the player could buy now with the currency, costing no more than the
    /// balance: in the shop the upgrades unlocked and not at their last level, in the character
    /// selection the costumes not owned.
    /// </summary>
    public List<string> GetItemsAvailableToBuy(CheckAvailabilityIn where, Currency currency)
    {
        List<string> available = new List<string>();
        int balance = currencyStateModel.GetCurrency(currency).value;
        foreach (ItemGroupConfigData group in itemGroupConfigModel.GetAllGroups())
        {
            ItemConfigData item;
            if (where == CheckAvailabilityIn.CHARACTER_SELECTION)
            {
                if (group.category != "TomCostumes" && group.category != "TaffyCostumes")
                {
                    continue;
                }
                item = itemConfigModel.GetItem(group.items[group.items.Count - 1]);
                if (inventoryStateModel.HasItem(item.id))
                {
                    continue;
                }
            }
            else
            {
                int level = GetLevelOfItem(group);
                if (!isUpgradebale(group) || level >= group.items.Count || (level == 0 && !mapStateModel.ItemIsUnlocked(group.id)))
                {
                    continue;
                }
                item = GetItemForRefreshOrUnlock(group);
            }
            GameElementData cost = item.costs.Find(c => c.key == currency.ToString());
            if (cost != null && cost.value <= balance)
            {
                available.Add(item.id);
            }
        }
        return available;
    }

    /// <summary>
    /// Whether the item is unlocked by connecting to Facebook.
    /// </summary>
    public bool HasFbConnectedRestriction(ItemConfigData item)
    {
        return item.restrictions.Exists(r => r.key == "FbConnect");
    }

    public List<ItemConfigData> GetAllItemsWithFbConnectedRestriction()
    {
        return new List<ItemConfigData>(itemConfigModel.GetAllConfigs()).FindAll(HasFbConnectedRestriction);
    }

    /// <summary>
    /// The image of the token a restriction collects: its item's "image" property, empty for none.
    /// </summary>
    public string GetCollectibleRewardImage(string key)
    {
        ItemConfigData token = itemConfigModel.GetItem(key);
        return token == null ? string.Empty : GetPropertyFromItemDataById(token, "image");
    }
}
