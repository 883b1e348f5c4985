// Plain stand-in for the game server's model sync: a sync completes at once; an uploaded config is written as JSON to the folder GAME_SERVER_FOLDER names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace TabTale
{
    public class ModelSyncService
    {
        private static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

        // Every file written, in order, kept for tests.
        public List<string> uploaded = new List<string>();

        private static string Folder
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("GAME_SERVER_FOLDER");
                return string.IsNullOrEmpty(folder) ? Path.Combine(Path.GetTempPath(), "game-server") : folder;
            }
        }

        // The sync completes at once, never timed out.
        public bool IsTimeOut()
        {
            return false;
        }

        // The config's own table name and id name its file: <folder>/<table>/<id>.json.
        public IEnumerator UploadConfig(object config)
        {
            dynamic row = config;
            string table = row.GetTableName();
            string id = row.GetId();
            string path = Path.Combine(Folder, table, id + ".json");
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonSerializer.Serialize(config, config.GetType(), Options));
            uploaded.Add(path);
            yield break;
        }
    }
}
