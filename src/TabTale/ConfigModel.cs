using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Reads a config table (a JSON array of T) from Resources on first use and answers look-ups by id.
    /// </summary>
    public class ConfigModel<T> where T : class, IConfigData, new()
    {
        private List<T> configs;

        protected IEnumerable<T> _configs
        {
            get
            {
                if (configs == null)
                {
                    TextAsset table = Resources.Load<TextAsset>(new T().GetTableName());
                    configs = table == null ? new List<T>() : JsonMapper.ToObject<List<T>>(table.text);
                }
                return configs;
            }
        }

        public IEnumerable<T> GetAllConfigs()
        {
            return _configs;
        }

        public T GetConfig(string id)
        {
            return _configs.FirstOrDefault(config => config.GetId() == id);
        }
    }
}
