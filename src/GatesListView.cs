using TabTale;
using UnityEngine.UI;

/// <summary>
/// A locked gate's popup: the gate's stars against those it needs and the cost of opening it with
/// hard currency; paying records the gate as unlocked and tells the map.
/// </summary>
public class GatesListView : BaseModalView, IBackButtonListener
{
    public Text starsText;
    public Text costText;

    [Inject]
    public GatePanelModalStarted gatePanelModalStarted { get; set; }

    [Inject]
    public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

    private LevelStation _gate;

    protected override void Awake()
    {
        base.Awake();
        gatePanelModalStarted.AddListener(OnGatePanelModalStarted);
    }

    protected override void OnDestroy()
    {
        gatePanelModalStarted.RemoveListener(OnGatePanelModalStarted);
        base.OnDestroy();
    }

    private void OnGatePanelModalStarted(LevelStation gate, int actualLevel, int beforeGateLevel)
    {
        _gate = gate;
        starsText.text = gate.gateStars + "/" + gate.gateRequirements;
        costText.text = Cost.ToString();
    }

    private int Cost
    {
        get { return generalParameterConfigModel.GetInt("GateUnlockCost"); }
    }

    /// <summary>
    /// With enough hard currency the gate opens and the popup closes; otherwise nothing happens.
    /// </summary>
    public void OnClickHandlerUnlock()
    {
        if (currencyStateModel.DecreaseCurrency(Currency.HARD, Cost))
        {
            mapStateModel.AddGateUnlockedWithCurrency(_gate.levelindex);
            OnClickHandlerClose();
            gateUnlockWithCurrencySignal.Dispatch(_gate);
        }
    }

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    public bool HandleBackButtonPress()
    {
        OnClickHandlerClose();
        return true;
    }

    public void OnClickHandlerClose()
    {
        GetComponent<AppModalView>().Close();
    }
}
