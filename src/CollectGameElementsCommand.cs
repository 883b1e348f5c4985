/*
 * Runs when a CollectGameElementsSignal fires. It walks the injected list, adds each currency
 * element through CurrencyStateModel.IncreaseCurrency and each item's value to its quantity in the
 * inventory under its key. Then it dispatches CurrencyStateChanged once.
 */
using System.Collections.Generic;
using TabTale;

/// <summary>
/// Grants what a CollectGameElementsSignal carries: currencies to the balances, items to the
/// inventory.
/// </summary>
public class CollectGameElementsCommand : GameCommand
{
    [Inject]
    public List<GameElementData> gameElements { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    public override void Execute()
    {
        foreach (GameElementData element in gameElements)
        {
            // Elements whose type is neither Currency nor Item are skipped.
            if (element.type == GameElementType.Currency)
            {
                currencyStateModel.IncreaseCurrency(element);
            }
            else if (element.type == GameElementType.Item)
            {
                inventoryStateModel.IncreaseQuantity(element.key, element.value);
            }
        }
        // The signal is dispatched once after the loop, even when the list is empty or held only
        // items.
        currencyStateChanged.Dispatch();
    }
}
