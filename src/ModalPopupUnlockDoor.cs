/*
 * Shows a locked door's name, localized price and a "have/needed" count of HARD currency, and
 * enables Play only when the player holds enough. The started signal fills the view and triggers
 * "AnimationIn", and each button only records an _action and triggers "AnimationOut" through
 * Close. When the anim-out-finished signal arrives, the modal view is closed and _action alone
 * decides whether corridorDoorUnlocked is dispatched, with the caps or the IAP unlocking type.
 * Buying goes through storeManager and closes the popup only on a successful result. Close needs
 * _animator, which is fetched in the started handler, so an opening must come before any close.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using System.Collections.Generic;


public class ModalPopupUnlockDoor : BaseModalView, IBackButtonListener
{
    //Prefab Init
    public Text LevelName;
    public Text UnlockCounterText;
    public Text PriceText;
    public Text DescriptionText;
	public Button PlayButton;
    public GameObject TutorialHand;
    public GameObject doorImageHolder;
    /// <summary>
    /// Records which button began the close. It is read only after the out animation has finished,
    /// so the choice outlives the animation.
    /// </summary>
    private ActionAfterAnimOutFinished _action;
    //Prefab fn
    private ItemConfigData _lastUnlockedDoorConfigData;
    private List<ItemConfigData> _doorsConfigData;
    private ItemGroupConfigData _groupData;
    /// <summary>
    /// Fetched once, on the first opening, and reused afterwards.
    /// </summary>
    private Animator _animator;
    private ItemConfigData _currentDoorConfigData;


    #region Signals
    [Inject]
    public UnlockDoorModalPopupStarted UnlockDoorModalPopupStarted { get; set; }
    [Inject]
    public UnlockDoorModalPopupAnimOutFinished UnlockDoorModalPopupAnimOutFinished { get; set; }
    [Inject]
    public ItemGroupConfigModel ItemGroupConfigModel { get; set; }
    [Inject]
    public ItemServices itemServices { get; set; }
    [Inject]
    public MapStateModel MapStateModel { get; set; }
    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }
    [Inject]
    public IStoreManager storeManager { get; set; }
    [Inject]
    public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public NetworkCheck networkCheck { get; set; }
    [Inject]
    public IBillingService billingService { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }
    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }
    #endregion
    /// <summary>
    /// The back button reaches this view only through HandleBackButtonPress, and these two hooks do
    /// nothing.
    /// </summary>
    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// Starts the out animation the way the buttons do, and returns true.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        Close();

        return true;
    }

    protected override void Awake()
    {
		base.Awake ();

        // Awake runs before Start, so this listener is in place earlier than the anim-out listener
        // added in Start.
        UnlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
    }

	protected override void Start ()
    {
		base.Start ();

		UnlockDoorModalPopupAnimOutFinished.AddListener (OnUnlockDoorModalPopupAnimOutFinished);
	}
	
	protected override void OnDestroy()
    {
		base.OnDestroy ();

		UnlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
        UnlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
	}

    private void OnUnlockDoorModalPopupStarted(ItemConfigData currentDoorConfigData, ItemConfigData lastUnlockedDoorConfigData)
    {
        if (_animator == null)
        {
			_animator = gameObject.GetComponent<Animator> ();
        }
        itemServices.Init();
        // Reset on every opening, so a choice from an earlier opening can't unlock a door when
        // this one is closed by the back button.
        _action = ActionAfterAnimOutFinished.NONE;
        _currentDoorConfigData = currentDoorConfigData;
        LevelName.text = currentDoorConfigData.name;

        PriceText.text = billingService.GetLocalizedPriceString(_currentDoorConfigData.iapConfigId);


        int totalUnlockCounter = 0;
        int currentUnlockCounter = currencyStateModel.GetCurrency(Currency.HARD).value;

        // The last cost that is a VALUE cost keyed "HARD" sets the requirement, and with no such
        // cost it stays 0. Example: a door costing 10 HARD while the player holds 7 shows "7/10"
        // and leaves Play disabled.
        for (int counter = 0; counter < currentDoorConfigData.costs.Count; counter++)
        {
            if (currentDoorConfigData.costs[counter].type == CostType.VALUE && currentDoorConfigData.costs[counter].key == "HARD")
            {
                totalUnlockCounter = currentDoorConfigData.costs[counter].value;
            }
        }


        DescriptionText.text = "Get graduation caps in other classes!";
        UnlockCounterText.text = currentUnlockCounter + "/" + totalUnlockCounter;
        _lastUnlockedDoorConfigData = lastUnlockedDoorConfigData;
        // Holding exactly the required amount is enough, so 10 of 10 enables Play.
        PlayButton.interactable = currentUnlockCounter >= totalUnlockCounter;


        // The hand appears only between the two tutorials: after the corridor one has been shown
        // and before the next-door one has.
        if (mapStateModel.IsTutorialGoToCorridorShown() && !mapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            TutorialHand.SetActive(true);
            var _pulsar = TutorialHand.transform.GetComponent<Pulsar>();

            if (_pulsar != null) _pulsar.StartPulse();
        }

        _animator.SetTrigger("AnimationIn");

		// The door config needs an asset with id "bigPopupImage", and its value names the image
		// placed on doorImageHolder one frame later.
		var imageName = currentDoorConfigData.assets.Find((x) => { return x.id == "bigPopupImage";}).value;
       
        analytics.ClassLockedEvent(_currentDoorConfigData.id);

        StartCoroutine(WaitOnDelay(imageName));
    }

    IEnumerator WaitOnDelay(string imageName)
    {
        yield return new WaitForEndOfFrame();
        itemServices.SetImageOnItemHolder(doorImageHolder, imageName);
        StopCoroutine(WaitOnDelay(imageName));
    }


    /// <summary>
    /// Hands the door image back from doorImageHolder before the out animation starts. Everything
    /// else happens once that animation has finished.
    /// </summary>
    private void Close()
    {
        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(doorImageHolder);  
        _animator.SetTrigger("AnimationOut");
    }

    public void OnClickHandlerClose()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);

        _action = ActionAfterAnimOutFinished.CLOSE;

        Close();
    }

    /// <summary>
    /// OPEN makes the anim-out handler unlock the door with the GRADUATING_CAPS type.
    /// </summary>
    public void OnClickHandlerPlay()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        _action = ActionAfterAnimOutFinished.OPEN;

        Close();
    }
    public void OnClickHandlerBuy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        // Without a connection the no-connection popup is shown and no purchase is started.
        if (!networkCheck.HasInternetConnection())
        {
            networkCheck.ShowNoConnectionPopup();

            return;
        }

        // Captured before the asynchronous purchase, which reports back through the Done callback.
        string itemID = _currentDoorConfigData.id;

        storeManager
                .BuyItem(itemID, CurrencyType.HardCurrency)
                .Done((BuyItemResult result) =>
            {
                // Any other result code leaves the popup open with _action unchanged.
                if (result.resultCode == BuyItemResultCode.Success)
                {
                    _action = ActionAfterAnimOutFinished.BUY;
                    Close();
                    AnalyticsTransactionReport("CorridorDoors", itemID);
                }
            }
        );
    }
    /// <summary>
    /// Reports the first cost's value and key, or 0 and an empty key when the item has no costs.
    /// </summary>
    private void AnalyticsTransactionReport(string groupID,string itemID)
    {
        ItemConfigData itemConfig = itemConfigModel.GetItem(itemID);
        int costValue = 0;
        string key = string.Empty;
        if (itemConfig.costs.Count > 0)
        {
            costValue = itemConfig.costs[0].value;
            key = itemConfig.costs[0].key;
        }
        analytics.TransactionEvent(itemID, itemConfig.quantity, itemID, itemConfig.itemType.ToString(), costValue, key, "GRIND", itemID, "PURCHASE");
    }

    /// <summary>
    /// The back button never sets _action, so it keeps NONE, which each opening sets. Neither NONE
    /// nor CLOSE unlocks anything.
    /// </summary>
    private void OnUnlockDoorModalPopupAnimOutFinished()
    {
        // The modal view is closed first, and the unlock signal is dispatched after it.
        gameObject.GetComponent<AppModalView>().Close();

        switch (_action)
        {
            case ActionAfterAnimOutFinished.CLOSE:
                break;
            case ActionAfterAnimOutFinished.OPEN:
                corridorDoorUnlocked.Dispatch(_currentDoorConfigData, DoorsController.UnlockingType.GRADUATING_CAPS);
                analytics.ClassUnlockedEvent(_currentDoorConfigData.id);
                break;
            case ActionAfterAnimOutFinished.BUY:
                corridorDoorUnlocked.Dispatch(_currentDoorConfigData, DoorsController.UnlockingType.IAP);
                analytics.ClassUnlockedEvent(_currentDoorConfigData.id);
                break;
        }
    }

    private enum ActionAfterAnimOutFinished
    {
        NONE,
        CLOSE,
        OPEN,
        BUY
    }
}
