namespace TabTale
{
    /// <summary>
    /// The in-app purchase products.
    /// </summary>
    public class IAPConfigModel : ConfigModel<IAPConfigData>
    {
    }
}
