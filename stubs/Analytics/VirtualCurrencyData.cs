// Stand-in for the analytics SDK's virtual currency of a transaction or reward.
namespace TabTale
{
    public class VirtualCurrencyData
    {
        public int virtualCurrencyAmount;
        public string virtualCurrencyName;
        public string virtualCurrencyType;
    }
}
