// Plain stand-in for the publishing SDK's singleton holder.
namespace TabTale.Plugins.PSDK
{
    public class PsdkSingleton<T> where T : new()
    {
        public static T Instance = new T();
    }
}
