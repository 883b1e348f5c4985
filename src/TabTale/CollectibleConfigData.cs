/*
 * Config record from the collectible_config table whose single field, id, is both its content and
 * its key.
 */
namespace TabTale
{
    /// <summary>
    /// A collectible.
    /// </summary>
    public class CollectibleConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "collectible_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // With only a string field, the clone is independent of the original.
            return new CollectibleConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "CollectibleConfigData: id:" + id;
        }
    }
}
