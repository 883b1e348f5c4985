/*
 * Config record from the category_config table holding only its id, which is also its key.
 */
namespace TabTale
{
    /// <summary>
    /// An item category.
    /// </summary>
    public class CategoryConfigData : IConfigData
    {
        public string id;

        public string GetTableName()
        {
            return "category_config";
        }

        public string GetId()
        {
            return id;
        }

        public IConfigData Clone()
        {
            // The only field is a string, so the clone shares nothing mutable with the original.
            return new CategoryConfigData() { id = id };
        }

        public bool IsBlob()
        {
            return false;
        }

        public string ToLogString()
        {
            return "CategoryConfigData: id:" + id;
        }
    }
}
