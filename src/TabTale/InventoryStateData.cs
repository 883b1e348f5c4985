/*
 * State record saved under the name inventoryState, holding one ItemData per owned or worn item.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// Saved items of the player.
    /// </summary>
    public class InventoryStateData : IStateData
    {
        public List<ItemData> items = new List<ItemData>();

        public string GetStateName()
        {
            return "inventoryState";
        }

        public IStateData Clone()
        {
            // The clone's list is new, but it shares the ItemData objects with the original.
            return new InventoryStateData() { items = new List<ItemData>(items) };
        }

        public string ToLogString()
        {
            return "InventoryStateData";
        }
    }
}
