/*
 * Runs the map/corridor HUD: it shows or hides the HUD buttons, opens the popups the buttons lead
 * to and hides the HUD root while popups or tutorial steps are up. Awake and Start prepare the
 * shared modal list, the object pool, the unlocked-button set and the signal subscriptions;
 * OnDestroy undoes the subscriptions made there. Each popup is opened the same way: build an
 * AppModalHandle, record it, attach the open/close handlers, hand it to the modality manager, then
 * dispatch a started signal. Several started/closed signal pairs also toggle UIRoot. On Android,
 * Start may also restore purchases, at most once per install.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using TabTale;

public class UIMap : GameView
{
	public enum UIMapButtons {SHOP, CHARACTER_SELECTION, YEARBOOK, ENERGY, EVENT, MESSAGE, DAILY_VIDEO, HOME_GO_TO_CORRIDOR}

	[Inject]
	public ObjectPool	ObjectPool				{ get; set; }

	[Inject]
	public SoundManager	SoundManager			{ get; set; }

	[Inject]
	public NetworkCheck networkCheck 			{ get; set; }

	[Inject]
	public MapStateModel MapStateModel 			{ get; set; }

	[Inject]
	public IBillingService billingService 		{ get; set; }

	[Inject]
	public QuitAppModalOpen quitAppModalOpen 	{ get; set; }
    
	[Inject]
	public IModalityManager modalityManager		{ get; set; }

    [Inject]
	public ShopModalStarted ShopModalStarted	{ get; set; }

    [Inject]
	public QuitAppModalStarted quitAppModalStarted	{ get; set; }
    
    [Inject]
    public EnergySystemService EnergySystemService { get; set; }

    [Inject]
    public ModalYearBookStarted ModalYearBookStarted { get; set; }

    [Inject]
    public FinishTutorialMapStep FinishTutorialMapStep { get; set; }

    [Inject]
    public RestorePurchaseClicked restorePurchaseClicked { get; set; }

    [Inject]
    public SettingsPopupModalStarted SettingsPopupModalStarted { get; set; }

    [Inject]
    public MessagesPopupModalStarted MessagesPopupModalStarted { get; set; }

    [Inject]
    public StartScenesSequenceLoading StartScenesSequenceLoading { get; set; }

    [Inject]
    public UnlockDoorModalPopupStarted UnlockDoorModalPopupStarted { get; set; }

    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal { get; set; }

    [Inject]
    public LeftCorridorArrowButtonClick LeftCorridorArrowButtonClick { get; set; }

    [Inject]
    public RightCorridorArrowButtonClick RightCorridorArrowButtonClick { get; set; }

    [Inject]
    public CharacterSelectionModalStarted CharacterSelectionModalStarted { get; set; }

    [Inject]
    public LeftCorridorArrowButtonChanged LeftCorridorArrowButtonChanged { get; set; }

    [Inject]
    public RightCorridorArrowButtonChanged RightCorridorArrowButtonChanged { get; set; }

    [Inject]
    public UnlockDoorModalPopupAnimOutFinished UnlockDoorModalPopupAnimOutFinished { get; set; }

    [Inject]
    public CheckNextDoorTutorialInCorridorStart CheckNextDoorTutorialInCorridorStart { get; set; }

    [Inject]
    public LastAdditiveSceneLoaded LastAdditiveSceneLoaded { get; set; }

    [Inject]
    public TutorialClickOnFirstDoorInCorridorStart TutorialClickOnFirstDoorInCorridorStart { get; set; }
    
    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public ShopClosedSignal ShopClosedSignal { get; set; }

    [Inject]
    public CharacterSelectionClosedSignal CharacterSelectionClosedSignal { get; set; }

    [Inject]
    public SettingsPopupAnimationOutFinished settingsPopupAnimationOutFinished { get; set; }

    [Inject]
    public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    public GameObject UIRoot;

    public Button LeftCorridorArrowButton;
    public Button RightCorridorArrowButton;

    public Image meButtonIcone;
    public Sprite tom;
    public Sprite tammy;
    
    /// <summary>
    /// One inspector entry linking a HUD enum value to its Button. When hasParent is set,
    /// CheckHUDButtons shows or hides the button's parent GameObject instead of the button itself.
    /// </summary>
    [Serializable]
	public class UIMapButtonPair
	{
        public UIMapButtons enumValue;
		public Button button;
        public bool hasParent;
	}

	public List<UIMapButtonPair> hudButtons;
    /// <summary>
    /// Every handle opened by this view, appended in opening order. OnModalCloseComplete
    /// unsubscribes from the last entry.
    /// </summary>
    private List<AppModalHandle> _allAppModaleHandle;
    /// <summary>
    /// Most recently opened handle. SubscribeOnModalEvents and OnModalOpening read this field, so
    /// it must be assigned before either of them runs.
    /// </summary>
    private AppModalHandle _appModalHandle;
    private AppModalView _appModalView;
    private TutorialMapUI _tutorialMapUI;
    private Transform _callToActionMark;

	protected override void Awake()
	{
		base.Awake();
        
        // ActiveModals is shared loader state. Clearing it empties the old list for anything still
        // holding it, and the new list starts modal tracking for this map from empty.
        LevelLoader.Loader.ActiveModals.Clear();
        LevelLoader.Loader.ActiveModals = new List<AppModalView>();

        _allAppModaleHandle = new List<AppModalHandle>();

        _tutorialMapUI = gameObject.GetComponent<TutorialMapUI>();
        // These two are subscribed in Awake rather than Start, so they are live before Start runs;
        // OnDestroy removes them.
        UnlockDoorModalPopupStarted.AddListener(OnUnlockDoorModalPopupStarted);
        UnlockDoorModalPopupAnimOutFinished.AddListener(OnUnlockDoorModalPopupAnimOutFinished);
    }
    // Use this for initialization
    protected override void Start ()
    {
        base.Start();
        
        SoundManager.StopSoundLayer(SoundLayer.Music);
		SoundManager.PlaySound(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music, true);

        CheckRestorePurchases();

        // Frees the pooled popups used by levels and makes sure each map popup prefab has one
        // pooled instance, adding it only when missing so a reload doesn't duplicate it.
        foreach (string modalPrefab in GameDefinitions.modalityPopupsForPoolLevel)
        {
            ObjectPool.RemoveFromPool(modalPrefab);
        }

        foreach (string modalPrefab in GameDefinitions.modalityPopupsForPoolMap)
        {
            if (!ObjectPool.IsInPool(modalPrefab))
            {
                ObjectPool.AddToPool(modalPrefab, 1);
            }
        }

        // A HUD button unlocks once the player has reached its level and that level's pin
        // animation has finished. For the yearbook, max level 5 with pin 4 finished unlocks it;
        // max level 4 does not, because the test is strictly greater than 4. The unlocked check
        // before each add avoids storing a name twice.
        if (progressStateModel.GetMaxLevel() >= TutorialMapUI.MapShopTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(TutorialMapUI.MapShopTutorialLevelIndex))
        {
            if (!MapStateModel.HudButtonIsUnlocked(UIMapButtons.SHOP.ToString()))
            {
                MapStateModel.AddToUnlockedHudButtons(UIMapButtons.SHOP.ToString());
            }
        }
        if (progressStateModel.GetMaxLevel() > 4 && MapStateModel.IsFinishedPinAnimation(4))
        {
            if (!MapStateModel.HudButtonIsUnlocked(UIMapButtons.YEARBOOK.ToString()))
            {
                MapStateModel.AddToUnlockedHudButtons(UIMapButtons.YEARBOOK.ToString());
            }
        }
        if (progressStateModel.GetMaxLevel() >= TutorialMapUI.MapCharSelTutorialLevelIndex && MapStateModel.IsFinishedPinAnimation(TutorialMapUI.MapCharSelTutorialLevelIndex))
        {
            if (!MapStateModel.HudButtonIsUnlocked(UIMapButtons.CHARACTER_SELECTION.ToString()))
            {
                MapStateModel.AddToUnlockedHudButtons(UIMapButtons.CHARACTER_SELECTION.ToString());
            }
        }
        
        // These subscriptions last for the view's lifetime and are matched one for one in
        // OnDestroy.
        LeftCorridorArrowButtonChanged.AddListener(OnLeftCorridorArrowButtonChanged);
        RightCorridorArrowButtonChanged.AddListener(OnRightCorridorArrowButtonChanged);
        CheckNextDoorTutorialInCorridorStart.AddListener(OnCheckNextDoorTutorialInCorridorStart);
        TutorialClickOnFirstDoorInCorridorStart.AddListener(OnTutorialClickOnFirstDoorInCorridorStart);
        LastAdditiveSceneLoaded.AddListener(OnLastAdditiveSceneLoaded);
        restorePurchaseClicked.AddListener(RestorePurchase);
        quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
        ModalYearBookStarted.AddListener(OnModalYearBookStarted);
        ShopModalStarted.AddListener(OnShopModalStarted);
        CharacterSelectionModalStarted.AddListener(OnCharacterSelectionModalStarted);
        ShopClosedSignal.AddListener(OnShopClosedSignal);
        CharacterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
        settingsPopupAnimationOutFinished.AddListener(OnSettingsPopupAnimationOutFinished);
        settingsPopupModalStarted.AddListener(OnSettingsPopupModalStarted);
        currencyStateChanged.AddListener(OnCurrencyStateChanged);

        // Fetches the tutorial component again in case Awake found none.
        if (_tutorialMapUI == null)
        {
            _tutorialMapUI = gameObject.GetComponent<TutorialMapUI>();
        }
        
        // In the middle of the corridor tutorial (go-to-corridor shown, check-next-door not yet
        // shown), only the "TutorialMap" child of UIRoot stays visible and the HUD button states
        // are not evaluated. Otherwise the buttons are set from the unlocked set.
        if(MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            SetVisibilityForUIExceptTutorial(false);
        }
        else
        {
            CheckHUDButtons();
        }

        // The "me" button shows the tammy sprite only when TAMMY is the selected cheater; any
        // other value shows tom.
        meButtonIcone.sprite = GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY ? tammy : tom;
    }
    
    /// <summary>
    /// Sets each HUD entry active exactly when its enum name is in the unlocked set. For an
    /// unlocked SHOP or CHARACTER_SELECTION button, a child named "CallToActionMark" under the
    /// button's parent is shown only if some item in that section can be bought with soft currency.
    /// OnCurrencyStateChanged reruns this so the marks follow the balance.
    /// </summary>
    private void CheckHUDButtons()
    {
        for (int i = 0; i < hudButtons.Count; i++)
        {
            if (hudButtons[i].hasParent)
            {
                hudButtons[i].button.transform.parent.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            else
            {
                hudButtons[i].button.transform.gameObject.SetActive(MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
            }
            if(hudButtons[i].enumValue == UIMapButtons.SHOP && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
                }
            }
            if (hudButtons[i].enumValue == UIMapButtons.CHARACTER_SELECTION && MapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
            {
                _callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
                if (_callToActionMark != null)
                {
                    _callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
                }
            }
        }
    }

    protected override void OnEnable()
	{
		base.OnEnable();

        // This listener exists only while the view is enabled; OnDisable removes it.
        StartScenesSequenceLoading.AddListener(OnStartScenesSequenceLoading);
    }

	protected override void OnDisable()
	{
		base.OnDisable();

        StartScenesSequenceLoading.RemoveListener(OnStartScenesSequenceLoading);
    }

    protected override void OnDestroy()
	{
		base.OnDestroy();

        UnlockDoorModalPopupStarted.RemoveListener(OnUnlockDoorModalPopupStarted);
        UnlockDoorModalPopupAnimOutFinished.RemoveListener(OnUnlockDoorModalPopupAnimOutFinished);
        LeftCorridorArrowButtonChanged.RemoveListener(OnLeftCorridorArrowButtonChanged);
        RightCorridorArrowButtonChanged.RemoveListener(OnRightCorridorArrowButtonChanged);
        CheckNextDoorTutorialInCorridorStart.RemoveListener(OnCheckNextDoorTutorialInCorridorStart);
        TutorialClickOnFirstDoorInCorridorStart.RemoveListener(OnTutorialClickOnFirstDoorInCorridorStart);
        LastAdditiveSceneLoaded.RemoveListener(OnLastAdditiveSceneLoaded);
        restorePurchaseClicked.RemoveListener(RestorePurchase);
        quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
        ModalYearBookStarted.RemoveListener(OnModalYearBookStarted);
        ShopModalStarted.RemoveListener(OnShopModalStarted);
        CharacterSelectionModalStarted.RemoveListener(OnCharacterSelectionModalStarted);
        ShopClosedSignal.RemoveListener(OnShopClosedSignal);
        CharacterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
        settingsPopupAnimationOutFinished.RemoveListener(OnSettingsPopupAnimationOutFinished);
        settingsPopupModalStarted.RemoveListener(OnSettingsPopupModalStarted);
        currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
    }
    
    public void OnClickHandlerMessage()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // Every popup opener here uses the same order: the handle is recorded and its handlers are
        // attached before it goes to the modality manager, and the started signal is dispatched
        // last.
        _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle, true);

        MessagesPopupModalStarted.Dispatch();
    }

    public void OnClickHandlerSettings()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle, true);

        SettingsPopupModalStarted.Dispatch();
    }

	public void OnClickHandlerEvents()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
    }

    public void OnClickHandlerGarfield()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        OpenCharacterSelection();
    }

    public void OnClickHandlerYearBook()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        OpenYearBook();
    }

	public void OnClickHandlerShop()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);

        // The static origin is set before OpenShop so the shop can read where it was opened from.
        ModalPopupShop.ShopOpenedFrom = "CORRIDOR";
        OpenShop();
    }

    public void OnClickHandlerDebugMaxHearts()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // Debug helper that fills energy to the service's MaxEnergy.
        EnergySystemService.ChargeEnergy(EnergySystemService.MaxEnergy, false);
    }

    public void OnClickHandlerDebugSpendHeart()
    {
        SoundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main);
        // Debug helper that removes one unit of energy.
        EnergySystemService.ConsumeEnergy(1);
    }

    /// <summary>
    /// The arrows only dispatch clicks here. Their visibility and interactability come back through
    /// the Changed signals handled below.
    /// </summary>
    public void OnClickHandlerLeftCorridorArrow()
    {
        LeftCorridorArrowButtonClick.Dispatch();
    }
    public void OnClickHandlerRightCorridorArrow()
    {
        RightCorridorArrowButtonClick.Dispatch();
    }
    
    /// <summary>
    /// The insufficient-currency value is forwarded unchanged with the tab forced to NONE.
    /// </summary>
    private void OpenShop(string insufficientCurrencyType = "")
    {
        _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle, true);

        ShopModalStarted.Dispatch(ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);
    }
    
    private void OpenYearBook()
    {
        _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle, true);

        ModalYearBookStarted.Dispatch();
    }

    private void OpenCharacterSelection()
    {
        _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked);
        _allAppModaleHandle.Add(_appModalHandle);
        SubscribeOnModalEvents();
        modalityManager.Add(_appModalHandle, true);

        CharacterSelectionModalStarted.Dispatch();
    }

    /// <summary>
    /// Applies visibility and interactability pushed by the corridor logic. The null check lets the
    /// view run when the arrow is not assigned.
    /// </summary>
    private void OnLeftCorridorArrowButtonChanged(bool visibility, bool interactable)
    {
        if (LeftCorridorArrowButton != null)
        {
            LeftCorridorArrowButton.gameObject.SetActive(visibility);
            LeftCorridorArrowButton.interactable = interactable;
        }
    }
    private void OnRightCorridorArrowButtonChanged(bool visibility, bool interactable)
    {
        if (RightCorridorArrowButton != null)
        {
            RightCorridorArrowButton.gameObject.SetActive(visibility);
            RightCorridorArrowButton.interactable = interactable;
        }
    }
    /// <summary>
    /// Hides the whole HUD once scene-sequence loading starts.
    /// </summary>
    private void OnStartScenesSequenceLoading()
    {
        UIRoot.SetActive(false);
    }
    private void OnUnlockDoorModalPopupStarted(ItemConfigData currentDoorConfigData, ItemConfigData lastUnlockedDoorConfigData)
    {
        // Uses the same mid-tutorial test as Start. When it holds, the tutorial pointers fade out
        // before the unlock-door popup covers the HUD.
        if (MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown())
        {
            _tutorialMapUI.FadeOutTutorialPointers();
        }
        UIRoot.SetActive(false);
    }
    /// <summary>
    /// Brings the HUD back once the unlock-door popup's exit animation ends.
    /// </summary>
    private void OnUnlockDoorModalPopupAnimOutFinished()
    {
        UIRoot.SetActive(true);
    }
    private void SubscribeOnModalEvents()
    {
        // The handlers attach to whichever handle is in _appModalHandle at call time.
        if (_appModalHandle != null)
        {
            _appModalHandle.OpenHandlerEvent += OnModalOpening;
            _appModalHandle.CloseHandlerEvent += OnModalCloseComplete;
        }
    }
    /// <summary>
    /// Records the newest handle's view as both the last opened and an active modal, then hides the
    /// HUD while the popup is up.
    /// </summary>
    private void OnModalOpening()
    {
        _appModalView = _appModalHandle.AppModalView;
        if (_appModalView != null)
        {
            LevelLoader.Loader.LastOpenedModal = _appModalView;
            LevelLoader.Loader.ActiveModals.Add(_appModalView);
        }
        UIRoot.SetActive(false);
    }
    /// <summary>
    /// Shows the HUD again and removes LastOpenedModal from the shared list, logging an error if
    /// that list is already empty. It then detaches both handlers from the most recently recorded
    /// handle, so after one close the next close event comes from a handle that is still
    /// subscribed.
    /// </summary>
    private void OnModalCloseComplete()
    {
        UIRoot.SetActive(true);
        if (_allAppModaleHandle.Count > 0)
        {
            if (LevelLoader.Loader.ActiveModals.Count > 0)
            {
                LevelLoader.Loader.ActiveModals.Remove(LevelLoader.Loader.LastOpenedModal);
            }
            else
            {
                Debug.LogError("You tried to remove element from empty LevelLoader.Loader.ActiveModals list!");
            }
            _allAppModaleHandle[_allAppModaleHandle.Count - 1].OpenHandlerEvent -= OnModalOpening;
            _allAppModaleHandle[_allAppModaleHandle.Count - 1].CloseHandlerEvent -= OnModalCloseComplete;
        }
        else
        {
            Debug.LogError("You tried to unsubscribe listener for last element of empty _allAppModaleHandle list!");
        }
    }
    /// <summary>
    /// Toggles every direct child of UIRoot except the one named "TutorialMap", which stays as it
    /// is. Deeper children keep their own active state.
    /// </summary>
    private void SetVisibilityForUIExceptTutorial(bool visibility)
    {
        for (int i = 0; i < UIRoot.transform.childCount; i++)
        {
            if (UIRoot.transform.GetChild(i).gameObject.name != "TutorialMap")
            {
                UIRoot.transform.GetChild(i).gameObject.SetActive(visibility);
            }
        }
    }
    private void OnLastAdditiveSceneLoaded()
    {
        // Since && binds tighter than ||, both arrows are hidden when mid-corridor-tutorial holds,
        // or whenever the click-on-first-door tutorial has not been shown, whatever the other
        // flags say.
        if(MapStateModel.IsTutorialGoToCorridorShown() && !MapStateModel.IsTutorialCheckNextDoorInCorridorShown() || !MapStateModel.IsTutorialClickOnFirstDoorInCorridorShown())
        {
            LeftCorridorArrowButton.gameObject.SetActive(false);
            RightCorridorArrowButton.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Each tutorial step clears the rest of the HUD before the tutorial component starts its
    /// pointers.
    /// </summary>
    private void OnCheckNextDoorTutorialInCorridorStart()
    {
        SetVisibilityForUIExceptTutorial(false);
        _tutorialMapUI.StartTutorialCheckNextDoorInCorridor();
    }
    private void OnTutorialClickOnFirstDoorInCorridorStart()
    {
        SetVisibilityForUIExceptTutorial(false);
        _tutorialMapUI.StartTutorialClickOnFirstDoorInCorridor();
    }

    /// <summary>
    /// With a connection, this shows the restoring popup, listens for completion and starts the
    /// restore. Online or not, it then detaches from restorePurchaseClicked, so later clicks no
    /// longer reach it in this view's lifetime.
    /// </summary>
    public void RestorePurchase()
    {
        Debug.LogError("+++ UIMap RestorePurchase");
        if (networkCheck.HasInternetConnection())
        {
            modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
            billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            billingService.RestorePurchases();
        }
        restorePurchaseClicked.RemoveListener(RestorePurchase);
    }
    /// <summary>
    /// Runs only on Android and only while the "PurchasesRestored" pref is still its default 0 and
    /// the device is online. RestorePurchaseComplete sets the pref to 1, which stops later map
    /// loads from restoring again.
    /// </summary>
    private void CheckRestorePurchases()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            Debug.LogError("+++ UIMap Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt("PurchasesRestored", 0));
            if (networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored", 0) == 0)
            {
                billingService.RestorePurchases();
                Debug.LogError("+++ UIMap CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete");
                billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
            }
        }
    }
    /// <summary>
    /// Runs whatever the done flag says: it marks the shop for refresh, stores the restored flag,
    /// asks the restoring popup to close and detaches so a later restore does not call it twice.
    /// </summary>
    public void RestorePurchaseComplete(bool done)
    {
        Debug.LogError("+++ UIMap RestorePurchaseComplete");
        ModalPopupShop.refreshAfterPurchasesRestored = true;
        PlayerPrefs.SetInt("PurchasesRestored", 1);
        restoringPurchasesCloseModal.Dispatch();
        billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
    }
    private void OnOpenQuitAppPopup()
    {
        OpenQuitAppDialog();
    }
    private void OnCurrencyStateChanged()
    {
        CheckHUDButtons();
    }
    private void OpenQuitAppDialog()
    {
        // The quit popup opens only when no other modal is present, so it never stacks on top of
        // one.
        if (!modalityManager.IsModalPresent)
        {
            _appModalHandle = new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked);
            _allAppModaleHandle.Add(_appModalHandle);
            SubscribeOnModalEvents();
            modalityManager.Add(_appModalHandle, true);

            quitAppModalStarted.Dispatch();
        }
    }
    /// <summary>
    /// The started/closed handlers hide and show UIRoot on the signals themselves, including the
    /// ones this view dispatches. The yearbook has no closed handler here, so its HUD comes back
    /// through OnModalCloseComplete.
    /// </summary>
    private void OnShopModalStarted(ModalPopupShop.ShopTabs forcedTab, string insufficientCurrencyType)
    {
        UIRoot.SetActive(false);
    }
    private void OnModalYearBookStarted()
    {
        UIRoot.SetActive(false);
    }
    private void OnCharacterSelectionModalStarted()
    {
        UIRoot.SetActive(false);
    }
    private void OnShopClosedSignal()
    {
        UIRoot.SetActive(true);
    }
    private void OnCharacterSelectionClosedSignal()
    {
        UIRoot.SetActive(true);
    }
    private void OnSettingsPopupModalStarted()
    {
        UIRoot.SetActive(false);
    }
    private void OnSettingsPopupAnimationOutFinished()
    {
        UIRoot.SetActive(true);
    }
}
