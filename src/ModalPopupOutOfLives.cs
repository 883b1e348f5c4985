/*
 * Offers ways to get energy back when the player has run out: a soft-currency refill, a store
 * purchase when the balance is too low, and a popup for asking for lives. While popupIsOnScreen is
 * true, Update rewrites the energy timer text from tickerService every frame. The flag is set when
 * the started signal fires "AnimationIn" and cleared when closing begins. Closing only fires
 * "AnimationOut", and the AppModalView is closed once the out-finished signal arrives.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupOutOfLives : BaseModalView, IBackButtonListener
{
    #region Injected Properties

    [Inject]
    public OutOfLivesPopupAnimationOutFinished outOfLivesPopupAnimationOutFinished { get; set; }
    [Inject]
    public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }
    [Inject]
    public TickerService tickerService { get; set; }
    [Inject]
    public EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }
    [Inject]
    public IModalityManager modalityManager { get; set; }
    [Inject]
    public AskForLivesPopupModalStarted askForLivesPopupModalStarted { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameters { get; set; }
    [Inject]
    public EnergySystemService energySystemService { get; set; }
    [Inject]
    public IStoreManager storeManager { get; set; }
    [Inject]
    public BuyNotificationPopupStarted shopNotificationPopupStarted { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

    #endregion

    public Text timerCounter;
    public Text refillHardCurrencyText;
    public Button fbButton;
    private Animator animator;
    public bool popupIsOnScreen;

    #region Unity Methods

    protected override void Awake()
    {
        base.Awake();
        outOfLivesPopupModalStarted.AddListener(OnOutOfLivesPopupModalStarted);
        // The label shows the soft-currency refill cost from general parameters. The refill
        // handlers read the same key again, so the shown price and the charged price come from one
        // config value.
        refillHardCurrencyText.text = generalParameters.GetInt("EnergyRefillCostSoftCurrency").ToString();
    }

    protected override void Start()
    {
        base.Start();
        outOfLivesPopupAnimationOutFinished.AddListener(OnOutOfLivesPopupAnimationOutFinished);
        // PlayerPrefs.GetInt returns 0 when the key was never set, so the Facebook button stays
        // visible only if the flag was stored as non-zero.
        if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
        {
            fbButton.gameObject.SetActive(false);
        }
    }
    protected override void AddListeners()
    {
        base.AddListeners();
        energyChargeCompleteSignal.AddListener(OnEnergyChargeComplete);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    protected override void RemoveListeners()
    {
        base.RemoveListeners();
        energyChargeCompleteSignal.RemoveListener(OnEnergyChargeComplete);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
    }

    private void Update()
    {
        if (popupIsOnScreen)
        {
            timerCounter.text = tickerService.TimerCounter(tickerService.EnergyTimerID);
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        outOfLivesPopupAnimationOutFinished.RemoveListener(OnOutOfLivesPopupAnimationOutFinished);
        outOfLivesPopupModalStarted.RemoveListener(OnOutOfLivesPopupModalStarted);
    }
    #endregion
    #region BackButton
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// Unlike the close button, the back key closes without playing the close sound.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        ClosePopup();
        return true;
    }
    #endregion

    private void OpenHardCurrencyBuyDialog()
    {
        // On a successful purchase the refill is applied at once: energy is charged to MaxEnergy
        // and the refill cost is taken from soft currency. Whatever the result code, the shop
        // notification popup then opens and receives the result, the item and the currency type,
        // so failed purchases are reported too.
        storeManager.BuyItem("StackOfCoins").Done(result =>
            {	
                if (result.resultCode == BuyItemResultCode.Success)
                {
	                energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
	                currencyStateModel.DecreaseCurrency(Currency.SOFT, generalParameters.GetInt("EnergyRefillCostSoftCurrency"));
                }
                // The popup is added before the dispatch. The popups shown here subscribe to their
                // started signal in Awake, so the signal needs the new instance in place to reach
                // it.
                modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true);
                shopNotificationPopupStarted.Dispatch(result.resultCode, "StackOfCoins","SOFT");
            });
    }

    private void OpenAskForLivesPopup()
    {
        modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/AskForLivesPopup", IModalMaskType.Masked), true);
        askForLivesPopupModalStarted.Dispatch();
    }

    private void ClosePopup()
    {
        // Cleared before the out trigger, so Update stops writing the timer text during the close
        // animation.
        popupIsOnScreen = false;
        animator.SetTrigger("AnimationOut");
    }

    #region UIEvents
    public void OnClickHandlerClose()
    {
	    soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main);
        ClosePopup();
    }

    public void OnClickHandlerAskForLives()
    {
	    soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
        OpenAskForLivesPopup();
    }

    public void OnClickHandlerRefillEnergyForHardCurrency()
    {
        // Example: with a refill cost of 50 and 80 soft coins, energy is filled to MaxEnergy and
        // the balance drops to 30. With 40 coins the check fails, nothing is deducted here, and
        // the store purchase path runs instead.
        if (currencyStateModel.SufficientCurrency(Currency.SOFT, generalParameters.GetInt("EnergyRefillCostSoftCurrency")))
        {
            energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
            currencyStateModel.DecreaseCurrency(Currency.SOFT, generalParameters.GetInt("EnergyRefillCostSoftCurrency"));
        }
        else
        {
            OpenHardCurrencyBuyDialog();
        }
    }
    #endregion

    #region Callback signals methods

    private void OnOutOfLivesPopupModalStarted()
    {
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }
        animator.SetTrigger("AnimationIn");
        popupIsOnScreen = true;
    }

    private void OnOutOfLivesPopupAnimationOutFinished()
    {
        gameObject.GetComponent<AppModalView>().Close();
    }

    private void OnEnergyChargeComplete()
    {
        
    }

    private void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
    }
    #endregion
}
