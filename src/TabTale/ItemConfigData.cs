/*
 * Config record from the item_config table, keyed by id. Its costs and restrictions use the same
 * GameElementData type as the saved currency balances.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// An item of the game: what it is, what it costs, its properties and assets.
    /// </summary>
    public class ItemConfigData : IConfigData
    {
        public string id;
        public string name;
        public int index;
        public int quantity;
        public string category;
        public string itemTypeKey;
        /// <summary>
        /// Stored alongside itemTypeKey; this class does not derive either one from the other.
        /// </summary>
        public ItemType itemType;
        public string iapConfigId;
        public List<GameElementData> costs = new List<GameElementData>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();
        public List<AssetData> assets = new List<AssetData>();
        public List<GameElementData> restrictions = new List<GameElementData>();

        public string GetTableName()
        {
            return "item_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // Each of the four lists is copied into a new list, so list edits on the clone don't
            // reach the original, while the remaining fields are copied by assignment.
            return new ItemConfigData() { id = id, name = name, index = index, quantity = quantity, category = category, itemTypeKey = itemTypeKey, itemType = itemType, iapConfigId = iapConfigId, costs = new List<GameElementData>(costs), properties = new List<GenericPropertyData>(properties), assets = new List<AssetData>(assets), restrictions = new List<GameElementData>(restrictions) };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "ItemConfigData: id:" + id;
        }
    }
}
