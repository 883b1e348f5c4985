/*
 * Subscribes to the injected started signal from Awake until OnDestroy. Each dispatch stores the
 * result code and currency and picks the message text. The close handler closes the AppModalView
 * on this object and then sends the stored pair on the out-finished signal. If close comes before
 * any started dispatch, it sends the enum's default result code and a null currency.
 */
using TabTale;
using UnityEngine.UI;

/// <summary>
/// The notice after a purchase: it shows the store's answer, and its close hands the answer back
/// to the popup that bought.
/// </summary>
public class ModalPopupShopNotification : BaseModalView
{
    [Inject]
    public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }

    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

    public Text message;

    private BuyItemResultCode resultCode;
    private string currency;

    protected override void Awake()
    {
        base.Awake();
        // The groupId argument of the started signal is received but not kept.
        buyNotificationPopupStarted.AddListener(OnBuyNotificationPopupStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        buyNotificationPopupStarted.RemoveListener(OnBuyNotificationPopupStarted);
    }

    private void OnBuyNotificationPopupStarted(BuyItemResultCode resultCode, string groupId, string currency)
    {
        this.resultCode = resultCode;
        this.currency = currency;
        switch (resultCode)
        {
            case BuyItemResultCode.Success:
                message.text = "Purchase successful!";
                break;
            case BuyItemResultCode.InsufficientCurrency:
                // Only the hard currency, compared by its enum name, gets the graduation-caps
                // text; any other currency string, null included, gets the coins text.
                message.text = currency == Currency.HARD.ToString() ? "Not enough graduation caps!" : "Not enough coins!";
                break;
            default:
                message.text = "Purchase failed!";
                break;
        }
    }

    public void OnClickHandlerClose()
    {
        GetComponent<AppModalView>().Close();
        // The result goes out after Close is requested, so listeners receive the values stored by
        // the last started dispatch.
        buyNotificationPopupAnimationOutFinished.Dispatch(resultCode, currency);
    }
}
