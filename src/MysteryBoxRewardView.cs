using System.Collections.Generic;
using TabTale;
using UnityEngine.UI;

/// <summary>
/// A mystery box's reward: once shown, the box is taken from the inventory and its reward is
/// granted and shown; closing it tells those who wait for it.
/// </summary>
public class MysteryBoxRewardView : GameView
{
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

    public Text rewardText;

    /// <summary>
    /// The box comes with the popup's handle, which is set once the popup is shown.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        ItemConfigData box = ((AppModalHandle<MysteryBoxData>)GetComponent<AppModalView>().handle).Data.box;
        inventoryStateModel.DecreaseQuantity(box.id, 1);
        List<string> lines = new List<string>();
        foreach (GameElementData reward in rewardItemConfigModel.GetItemById(box.itemTypeKey).rewards)
        {
            if (reward.type == GameElementType.Currency)
            {
                currencyStateModel.IncreaseCurrency(reward);
            }
            else
            {
                inventoryStateModel.IncreaseQuantity(reward.key, reward.value);
            }
            lines.Add("+" + reward.value + " " + reward.key);
        }
        rewardText.text = string.Join("\n", lines);
        currencyStateChanged.Dispatch();
    }

    public void OnClickHandlerClose()
    {
        GetComponent<AppModalView>().Close();
        modalMysteryBoxRewardOutFinished.Dispatch();
    }
}
