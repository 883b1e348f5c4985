/*
 * Config record from the general_parameter_config table; its value stays a string until
 * GeneralParameterConfigModel parses it.
 */
namespace TabTale
{
    /// <summary>
    /// A tuning parameter: a key and its value.
    /// </summary>
    public class GeneralParameterConfigData : IConfigData
    {
        public string id;
        public string value;

        public string GetTableName()
        {
            return "general_parameter_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // Both fields are strings, so the clone is independent of the original.
            return new GeneralParameterConfigData() { id = id, value = value };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "GeneralParameterConfigData: id:" + id;
        }
    }
}
