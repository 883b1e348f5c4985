namespace TabTale
{
    /// <summary>
    /// The item categories.
    /// </summary>
    public class CategoryConfigModel : ConfigModel<CategoryConfigData>
    {
    }
}
