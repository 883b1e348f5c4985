// Placeholder for Unity's in-app purchasing package (namespace UnityEngine.Purchasing); no type of it is used yet.
namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
    }
}
