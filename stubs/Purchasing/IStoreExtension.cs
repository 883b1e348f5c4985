// Placeholder for Unity's in-app purchasing package (namespace UnityEngine.Purchasing.Extension); no type of it is used yet.
namespace UnityEngine.Purchasing.Extension
{
    public interface IStoreExtension
    {
    }
}
