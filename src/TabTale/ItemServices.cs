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
            GenericPropertyData property = item.properties.Find(p => p.id == propertyId);
            return property == null ? string.Empty : property.value;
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
