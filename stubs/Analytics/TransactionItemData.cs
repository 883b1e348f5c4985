// Stand-in for the analytics SDK's item of a transaction or reward.
namespace TabTale
{
    public class TransactionItemData
    {
        public int itemAmount;
        public string itemName;
        public string itemType;

        public TransactionItemData(int itemAmount, string itemName, string itemType)
        {
            this.itemAmount = itemAmount;
            this.itemName = itemName;
            this.itemType = itemType;
        }
    }
}
