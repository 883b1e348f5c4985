/*
 * Runs the UploadConfig command against a server folder inside the test folder. It checks that the
 * sync service wrote exactly one JSON file per config, at server/table/id.json, for every model
 * type exposed as a property of GarfieldUploadConfig.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using strange.extensions.context.impl;
using TabTale;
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
            Example.Program.Main(new[] { "UploadConfig" });

            List<string> expected = new List<string>();
            // Any property type that has GetAllConfigs is counted. Its instance comes from the
            // first context's injection binder, so the expected list follows whatever the upload
            // config exposes.
            foreach (PropertyInfo property in typeof(GarfieldUploadConfig).GetProperties())
            {
                MethodInfo all = property.PropertyType.GetMethod("GetAllConfigs");
                if (all != null)
                {
                    foreach (IConfigData config in (IEnumerable)all.Invoke(((MVCSContext)Context.firstContext).injectionBinder.GetInstance(property.PropertyType), null))
                    {
                        expected.Add(Path.Combine(server, config.GetTableName(), config.GetId() + ".json"));
                    }
                }
            }
            // Both sides are sorted, so upload order does not matter, but a missing or duplicate
            // file fails the test.
            Assert.Equal(expected.OrderBy(path => path), Get<ModelSyncService>().uploaded.OrderBy(path => path));
            Assert.Contains("\"value\":\"1.0.0\"", File.ReadAllText(Path.Combine(server, "general_parameter_config", "GLD_Version.json")));
        }
    }
}
