using LitJson;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// Keeps one IStateData in PlayerPrefs as JSON under its state name: loaded on first use,
    /// written by Save.
    /// </summary>
    public class StateModel<T> where T : class, IStateData, new()
    {
        private T data;

        protected T _data
        {
            get
            {
                if (data == null)
                {
                    data = Load();
                }
                return data;
            }
            set { data = value; }
        }

        private T Load()
        {
            string json = PlayerPrefs.GetString(new T().GetStateName(), string.Empty);
            if (string.IsNullOrEmpty(json))
            {
                return new T();
            }
            // The model keeps its own copy, so what Clone rebuilds from the stored fields is in place.
            return (T)JsonMapper.ToObject<T>(json).Clone();
        }

        public bool Save()
        {
            PlayerPrefs.SetString(_data.GetStateName(), JsonMapper.ToJson(_data));
            PlayerPrefs.Save();
            return true;
        }
    }
}
