/*
 * Config model for achievement records, with no members beyond its generic base.
 */
namespace TabTale
{
    public class AchievementsConfigModel : ConfigModel<AchievementsConfigData>
    {
    }
}
