/*
 * Looks up a level's config by its id through the inherited GetConfig.
 */
using TabTale;

/// <summary>
/// The levels.
/// </summary>
public class LevelConfigModel : ConfigModel<LevelConfigData>
{
    public LevelConfigData GetLevelConfigById(string id)
    {
        return GetConfig(id);
    }
}
