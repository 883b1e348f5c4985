/*
 * Hands out every outfit config as a new list built from the base model's GetAllConfigs.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;

/// <summary>
/// The costumes' effects.
/// </summary>
public class OutfitConfigModel : ConfigModel<OutfitConfigData>
{
    public List<OutfitConfigData> GetAllOutfitConfigs()
    {
        return GetAllConfigs().ToList();
    }
}
