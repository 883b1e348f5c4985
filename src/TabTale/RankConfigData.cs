/*
 * Config record from rank_config that holds only an id; GetId returns it and Clone copies it.
 */
namespace TabTale
{
    /// <summary>
    /// A player rank.
    /// </summary>
    public class RankConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "rank_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new RankConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "RankConfigData: id:" + id;
        }
    }
}
