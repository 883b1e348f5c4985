/*
 * Each typed getter reads the raw string through GetString with a null default and then parses it.
 * A missing key and an unparsable value both yield the caller's default.
 */
using System.Globalization;

namespace TabTale
{
    /// <summary>
    /// The game's tuning parameters, by key; a missing key gives the default.
    /// </summary>
    public class GeneralParameterConfigModel : ConfigModel<GeneralParameterConfigData>
    {
        public string GetString(string key, string defaultValue)
        {
            GeneralParameterConfigData parameter = GetConfig(key);
            return parameter == null ? defaultValue : parameter.value;
        }

        public int GetInt(string key, int defaultValue = 0)
        {
            int value;
            // Parsing is culture-invariant, so results don't depend on the device locale: "12"
            // gives 12, while "12.0" fails NumberStyles.Integer and returns the default.
            return int.TryParse(GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public float GetFloat(string key, float defaultValue)
        {
            float value;
            // The invariant culture reads "1.5" as one and a half on every locale.
            return float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }

        public bool GetBool(string key, bool defaultValue)
        {
            bool value;
            // bool.TryParse accepts true or false in any letter case, so "1" or "yes" give the
            // default.
            return bool.TryParse(GetString(key, null), out value) ? value : defaultValue;
        }
    }
}
