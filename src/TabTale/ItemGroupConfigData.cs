/*
 * Config record for one group of item ids, with the group's assets and generic properties, read
 * from the item_group_config table and looked up by its id.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// A group of items, such as a shop's tab or the corridor's doors.
    /// </summary>
    public class ItemGroupConfigData : IConfigData
    {
        public string id;
        public string name;
        public ItemType type;
        public string category;
        public List<string> items = new List<string>();
        public List<AssetData> assets = new List<AssetData>();
        public List<GenericPropertyData> properties = new List<GenericPropertyData>();

        public string GetTableName()
        {
            return "item_group_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // The copy gets its own three lists, so adding or removing entries there leaves this
            // record's lists unchanged.
            return new ItemGroupConfigData() { id = id, name = name, type = type, category = category, items = new List<string>(items), assets = new List<AssetData>(assets), properties = new List<GenericPropertyData>(properties) };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "ItemGroupConfigData: id:" + id;
        }
    }
}
