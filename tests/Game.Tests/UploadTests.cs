using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TabTale;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class UploadTests : GameTest
    {
        [Fact]
        public void EveryConfigOfTheListedModelsIsUploadedOnce()
        {
            string server = Path.Combine(folder, "server");
            Environment.SetEnvironmentVariable("GAME_SERVER_FOLDER", server);
            Launch();
            GarfieldUploadConfig view = new GameObject("UploadConfig").AddComponent<GarfieldUploadConfig>();
            Engine.Frame();

            List<string> expected = new List<string>();
            foreach (PropertyInfo property in typeof(GarfieldUploadConfig).GetProperties())
            {
                MethodInfo all = property.PropertyType.GetMethod("GetAllConfigs");
                if (all != null)
                {
                    foreach (IConfigData config in (IEnumerable)all.Invoke(property.GetValue(view), null))
                    {
                        expected.Add(Path.Combine(server, config.GetTableName(), config.GetId() + ".json"));
                    }
                }
            }
            Assert.Equal(expected.OrderBy(path => path), Get<ModelSyncService>().uploaded.OrderBy(path => path));
            Assert.Contains("\"value\":\"1.0.0\"", File.ReadAllText(Path.Combine(server, "general_parameter_config", "GLD_Version.json")));
        }
    }
}
