namespace TabTale
{
    /// <summary>
    /// One row of a config table, read by a ConfigModel from the table of its name.
    /// </summary>
    public interface IConfigData
    {
        string GetTableName();
        string GetId();
        IConfigData Clone();
        bool IsBlob();
        string ToLogString();
    }
}
