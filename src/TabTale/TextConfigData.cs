/*
 * Config record from text_config with a single id; GetId returns it and Clone copies it.
 */
namespace TabTale
{
    /// <summary>
    /// A text of the game.
    /// </summary>
    public class TextConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "text_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            return new TextConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "TextConfigData: id:" + id;
        }
    }
}
