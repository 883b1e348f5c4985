/*
 * Hands out every patron config as a fresh list built from the base model's _configs field.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;

/// <summary>
/// The students.
/// </summary>
public class PatronConfigModel : ConfigModel<PatronConfigData>
{
    public List<PatronConfigData> GetAllPatronConfigs()
    {
        return _configs.ToList();
    }
}
