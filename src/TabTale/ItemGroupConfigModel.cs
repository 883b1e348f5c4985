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
    }
}
