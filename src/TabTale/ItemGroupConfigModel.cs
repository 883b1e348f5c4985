/*
 * Lookups over the loaded item groups: one group by id through GetConfig, or all of them as a new
 * list on each call.
 */
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    /// <summary>
    /// The groups of items.
    /// </summary>
    public class ItemGroupConfigModel : ConfigModel<ItemGroupConfigData>
    {
        public ItemGroupConfigData GetGroup(string groupId)
        {
            return GetConfig(groupId);
        }

        public List<ItemGroupConfigData> GetAllGroups()
        {
            return _configs.ToList();
        }
    }
}
