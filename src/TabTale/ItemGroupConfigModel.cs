namespace TabTale
{
    /// <summary>
    /// The groups of items.
    /// </summary>
    public class ItemGroupConfigModel : ConfigModel<ItemGroupConfigData>
    {
    }
}
