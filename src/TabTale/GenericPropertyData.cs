namespace TabTale
{
    /// <summary>
    /// A named property of an item or a group.
    /// </summary>
    public class GenericPropertyData
    {
        public string id;
        public PropertyType type;
        public string value;
    }

    public enum PropertyType
    {
        Text,
        Image
    }
}
