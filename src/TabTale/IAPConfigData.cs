/*
 * Config record from the iap_config table with a single id that is both its content and its key.
 */
namespace TabTale
{
    /// <summary>
    /// An in-app purchase product.
    /// </summary>
    public class IAPConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "iap_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // Only a string is copied, so the clone is independent.
            return new IAPConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "IAPConfigData: id:" + id;
        }
    }
}
