namespace TabTale
{
    /// <summary>
    /// What the game asks of its items: upgrade levels, quantities, granting.
    /// </summary>
    public class ItemServices
    {
        [Inject]
        public InventoryStateModel inventoryStateModel { get; set; }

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
