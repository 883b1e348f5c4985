using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TabTale
{
    /// <summary>
    /// What the game asks of its items: upgrade levels, quantities, granting.
    /// </summary>
    public class ItemServices
    {
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

        [Inject]
        public ItemConfigModel itemConfigModel { get; set; }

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
        /// A power-up's group: its items are levels, bought one after another.
        /// </summary>
        public bool isUpgradebale(ItemGroupConfigData group)
        {
            return group.category == "Powerup";
        }

        /// <summary>
        /// The group's item at the player's level: the next to get, or the last once all are owned.
        /// </summary>
        public ItemConfigData GetItemForRefreshOrUnlock(ItemGroupConfigData group)
        {
            return itemConfigModel.GetItem(group.items[Mathf.Min(GetLevelOfItem(group), group.items.Count - 1)]);
        }

        /// <summary>
        /// The three Summon Tom tokens that unlocking it gives.
        /// </summary>
        public void AddTomTokensForTutorial()
        {
            AddSummonTom(3);
        }

        /// <summary>
        /// A group's upgrade level: how many of its items the player owns.
        /// </summary>
        public int GetLevelOfItem(ItemGroupConfigData group)
        {
            return group == null ? 0 : group.items.FindAll(inventoryStateModel.HasItem).Count;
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
    }
}
