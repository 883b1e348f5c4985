using TabTale;

/// <summary>
/// The levels.
/// </summary>
public class LevelConfigModel : ConfigModel<LevelConfigData>
{
}
