using TabTale;

/// <summary>
/// The classroom layouts.
/// </summary>
public class LayoutConfigModel : ConfigModel<LayoutConfigData>
{
}
