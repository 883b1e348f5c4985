/*
 * Finds a loaded map config by id, "Default" unless given, and yields null when none matches.
 */
using TabTale;
using UnityEngine;
using System.Linq;


    public class MapConfigModel : ConfigModel<MapConfigData>
    {

        public MapConfigData GetMapConfigById(string id = "Default")
        {

            return _configs.FirstOrDefault(x => x.id == id);

        }

    }
