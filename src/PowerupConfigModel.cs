using TabTale;

/// <summary>
/// The power-ups.
/// </summary>
public class PowerupConfigModel : ConfigModel<PowerupConfigData>
{
}
