/*
 * Items are found by itemConfigId through a linear search of the saved list, and the first match
 * wins. Quantity and the in-use flag share one ItemData entry, so an item can be worn at quantity
 * zero. IncreaseQuantity creates missing entries, while DecreaseQuantity refuses a missing or
 * short entry without saving.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// The items the player owns and those in use, saved.
    /// </summary>
    public class InventoryStateModel : StateModel<InventoryStateData>
    {
        public ItemData GetItem(string itemConfigId)
        {
            return _data.items.Find(item => item.itemConfigId == itemConfigId);
        }

        public bool HasItem(string itemConfigId)
        {
            // A missing entry counts as zero, so HasItem is false for it.
            return GetQuantity(itemConfigId) > 0;
        }

        public int GetQuantity(string itemConfigId)
        {
            ItemData item = GetItem(itemConfigId);
            return item == null ? 0 : item.quantity;
        }

        public bool IncreaseQuantity(string itemConfigId, int amount)
        {
            ItemData item = GetItem(itemConfigId);
            if (item == null)
            {
                item = new ItemData() { itemConfigId = itemConfigId };
                _data.items.Add(item);
            }
            // No lower bound is checked; PowerupManager passes -1 here to spend one SummonTom.
            item.quantity += amount;
            return Save();
        }

        public bool DecreaseQuantity(string itemConfigId, int amount)
        {
            ItemData item = GetItem(itemConfigId);
            // Refuses rather than clamping: holding 2 and removing 3 returns false and leaves 2.
            if (item == null || item.quantity < amount)
            {
                return false;
            }
            item.quantity -= amount;
            return Save();
        }

        public bool ItemInUse(string itemConfigId)
        {
            ItemData item = GetItem(itemConfigId);
            return item != null && item.inUse;
        }

        public List<ItemData> GetItemsInUse()
        {
            // The result is a new list holding the same ItemData entries as the saved data.
            return _data.items.FindAll(item => item.inUse);
        }

        public void SetItemInUse(string itemConfigId)
        {
            SetInUse(itemConfigId, true);
        }

        public void SetItemUnUsed(string itemConfigId)
        {
            SetInUse(itemConfigId, false);
        }

        private void SetInUse(string itemConfigId, bool inUse)
        {
            ItemData item = GetItem(itemConfigId);
            // Only switching a flag on creates an entry; switching off an unknown item does
            // nothing.
            if (item == null && inUse)
            {
                // A costume whose restriction is met is worn without being owned.
                IncreaseQuantity(itemConfigId, 0);
                // IncreaseQuantity adds and saves a zero-quantity entry, so the lookup is repeated
                // to get it.
                item = GetItem(itemConfigId);
            }
            if (item != null)
            {
                item.inUse = inUse;
                Save();
            }
        }
    }
}
