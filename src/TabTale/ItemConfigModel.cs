/*
 * Looks up an item's config row by id in ConfigModel's table and hands out parts of it: its
 * properties, restrictions or one named asset.
 */
using System.Collections.Generic;

namespace TabTale
{
    /// <summary>
    /// The game's items.
    /// </summary>
    public class ItemConfigModel : ConfigModel<ItemConfigData>
    {
        public ItemConfigData GetItem(string itemId)
        {
            return GetConfig(itemId);
        }

        public List<GenericPropertyData> GetProperties(string itemId)
        {
            ItemConfigData item = GetConfig(itemId);
            // An unknown id gives a new empty list; a known id gives the item's own list.
            return item == null ? new List<GenericPropertyData>() : item.properties;
        }

        /// <summary>
        /// What the player must reach before the item may be used.
        /// </summary>
        public List<GameElementData> GetRestrictions(string itemId)
        {
            return GetConfig(itemId).restrictions;
        }

        public AssetData GetAsset(string itemId, string assetId)
        {
            ItemConfigData item = GetConfig(itemId);
            // An unknown item gives null; otherwise List.Find returns the first asset with that
            // id, or null if none matches.
            return item == null ? null : item.assets.Find(asset => asset.id == assetId);
        }
    }
}
