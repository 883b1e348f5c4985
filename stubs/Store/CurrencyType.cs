// Stand-in for the store's choice of how an item is paid for.
namespace TabTale
{
    public enum CurrencyType
    {
        AutoDetect
    }
}
