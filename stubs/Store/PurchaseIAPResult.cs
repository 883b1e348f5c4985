// Stand-in for the billing service's answer to a real-money purchase.
namespace TabTale
{
    public class PurchaseIAPResult
    {
        public string iapConfigId;
        public bool success;
    }
}
