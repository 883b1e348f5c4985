/*
 * Runs a modal character-selection popup with two tabs of costumes, one per category. On the first
 * open it builds a horizontal scroll strip for each category from group configuration. On every
 * open it picks the costume in use, shows it large and activates the popup one frame later through
 * a per-frame updater delegate. That same updater, which Update invokes every frame, also carries
 * a routine that eases the selected costume toward a centre marker once a drag settles. Showing a
 * costume fills the text, the effect circles and one buy layout (price, discount, switch, in use,
 * collectible progress or social connect). Purchases go through the store manager and a
 * notification popup, whose closing either closes this view or opens the shop.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TabTale;

/// <summary>
/// Serves as the back-button listener by closing the popup the same way the close button does; its
/// subscribe and unsubscribe hooks have no body.
/// </summary>
public class ModalPopupCharacterSelection : BaseModalView, IBackButtonListener
{
    /// <summary>
    /// NONE is the tab before the first open; CalculateNormalizedOffsetForScroll gives a zero
    /// offset for it because neither content is chosen.
    /// </summary>
    public enum CharacterSelectionTabs
    {
        NONE,
        TOM,
        TAFFY
    }

    public ScrollRect scrollView;
    public RectTransform charactersContent;
    public RectTransform dancesContent;
    public Text title;
    public Text description;
    public Text Effect1Counter;
    public Text Effect1Description;
    public Image Effect1FillImage;
    public Text Effect2Counter;
    public Text Effect2Description;
    public Image Effect2FillImage;
    public GameObject callToActionMark;
    public Text priceStandard;
    public Image priceIconStandard;
    public Text priceDiscount;
    public Image priceIconDiscount;
    public Text oldPrice;
    public GameObject marker;
    public Text markerText;
    public GameObject imageHolder;
    public GameObject tomButtonInactive;
    public GameObject tuffyButtonInactive;
    public GameObject tomButton;
    public GameObject tuffyButton;
    public GameObject tomAlert;
    public GameObject taffyAlert;
    public GameObject buyPartStandardBuy;
    public GameObject buyPartStandardBuyWithDiscount;
    public GameObject buyPartFacebook;
    public GameObject buyPartSwitch;
    public GameObject buyPartInUse;
    public GameObject buyPartCollectProgress;
    public Text currentCollectibleCounterText;
    public Image collectiblesFillAmount;
    public GameObject collectiblesTokenImageHolder;
    public Button closeButton;
    public Button plusCurrencyButton;
    public Text softCurrency;
    public GameObject tutorialHand;
    public Transform tutFirstStepPosHolder;
    public Transform tutSecondStepPosHolder;
    /// <summary>
    /// SetBuyPart deactivates every object in this array before activating one layout, so a buy
    /// part missing from it would stay visible next to the newly chosen one.
    /// </summary>
    public GameObject[] buyPartLayouts;
    public GameObject contactingStoreOverlay;
    /// <summary>
    /// Its world x is the target CenterElement pulls the selected costume toward, and the open
    /// handler derives the snap-area limits from it.
    /// </summary>
    public Transform centerSnapElement;
    public Transform leftScrollLimit;
    public Transform rightScrollLimit;

    /// <summary>
    /// Half-width of the snap area in world units: with the centre marker at x 0.4 the area is 0.35
    /// to 0.45.
    /// </summary>
    private float snapAreaWidth = 0.05f;
    private Vector3 newPosSnap = Vector3.zero;
    private float leftSnapAreaLimit;
    private float rightSnapAreaLimit;
    private float elementForSnapPosX;
    /// <summary>
    /// CenterElement adds the selected element's absolute x to this each frame the element is
    /// inside the snap area and stops snapping at 2. For example, an element settled at x 0.04
    /// needs 50 such frames. DragFinished resets it.
    /// </summary>
    private float accumulatedToUnsubscribeUpdater = 0f;

    private RectTransform scrollContentSnap;

    /// <summary>
    /// previousFramePosx and currentFramePosx hold the content's world x on consecutive frames.
    /// Their difference tells CenterElement whether the scroll has stopped moving.
    /// </summary>
    private float previousFramePosx;
    private float currentFramePosx;
    private float diffBetweenFrames;
    private float posDiffSnap;

    private CharacterSelectionTabs currentTab = CharacterSelectionTabs.NONE;

    /// <summary>
    /// Set by a successful social login and consumed, then cleared, on the next modal start.
    /// </summary>
    private bool refreshFbConnectItems = false;
    private List<ItemGroupConfigData> allGroupConfigDataList = new List<ItemGroupConfigData>();

    /// <summary>
    /// All four dictionaries are keyed by group id and filled by LoadCharacterItem. Only the
    /// "TomCostumes" category goes into allmaleCostumes and allCostumesGameObjects; every other
    /// category goes into the two female ones.
    /// </summary>
    private Dictionary<string, ItemConfigData> allmaleCostumes = new Dictionary<string, ItemConfigData>();
    private Dictionary<string, ItemConfigData> allfemaleCostumes = new Dictionary<string, ItemConfigData>();
    private Dictionary<string, GameObject> allCostumesGameObjects = new Dictionary<string, GameObject>();
    private Dictionary<string, GameObject> allfemaleCostumesGameObjects = new Dictionary<string, GameObject>();
    /// <summary>
    /// Receives a reference to one of the two costume dictionaries depending on the open tab, so it
    /// shares that dictionary rather than holding its own entries.
    /// </summary>
    private Dictionary<string, ItemConfigData> allItemsForRefresh = new Dictionary<string, ItemConfigData>();

    /// <summary>
    /// currentItemID is set whenever a costume is shown large, and Buy and Switch act on it.
    /// currentGroupItemID travels with it into the buy notification.
    /// </summary>
    private string currentItemID = string.Empty;
    private string currentGroupItemID = string.Empty;
    /// <summary>
    /// CenterElement uses this string as a key into the group-id-keyed GameObject dictionaries. It
    /// is written from the shown item's id and from the id reported by the centre signal.
    /// </summary>
    private string lastInCenter = string.Empty;

    private float _effect1FillFactor;
    private float _effect2FillFactor;
    private string _effect1CircleTxt = string.Empty;
    private string _effect1CircleDesc = string.Empty;
    private string _effect2CircleTxt = string.Empty;
    private string _effect2CircleDesc = string.Empty;

    /// <summary>
    /// Set when the tutorial purchase succeeds, so the popup closes once the buy notification
    /// finishes its out animation.
    /// </summary>
    private bool _closeAfterTutorial;
    private Transform _callToActionMarkTransform;
    /// <summary>
    /// Once set during a check these stay true until the modal start or a currency change clears
    /// them, so each full check has to begin from false.
    /// </summary>
    private bool _foundCallToActionForFemale;
    private bool _foundCallToActionForMale;
    private ItemCharacter _centredCharacter;
    private Transform imageOfCentredElement;
    /// <summary>
    /// The centred costume's image is drawn at 1.3 times size and all others are reset to 1.
    /// </summary>
    private Vector3 _scaleForCentredElement = new Vector3(1.3f, 1.3f, 1.3f);
    private Vector3 _scaleForUncentredElement = Vector3.one;

    /// <summary>
    /// Two-step flag for the one-frame delay in OpenCharacterSelectionInNextFrame; Close resets it
    /// so every open waits a frame again.
    /// </summary>
    private bool openCharacterSelection = false;

    /// <summary>
    /// Multicast delegate run from Update. Handlers are attached and detached as the popup opens
    /// and as drags start and stop.
    /// </summary>
    private delegate void Updater();
    private Updater updater;

    /// <summary>
    /// Awake dereferences the modal-started signal, so the injected properties must be set before
    /// Awake runs.
    /// </summary>
    [Inject]
    public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }

    [Inject]
    public CharacterSelectionPopupAnimationInFinished characterSelectionPopupAnimationInFinished { get; set; }

    [Inject]
    public CharacterSelectionPopupAnimationOutFinished characterSelectionPopupAnimationOutFinished { get; set; }

    [Inject]
    public CharacterSelectionShowBig characterSelectionShowBig { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel { get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public GeneralServices generalServices { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public ProgressStateModel progressStateModel { get; set; }

    [Inject]
    public IStoreManager storeManager { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public BuyNotificationPopupStarted shopNotificationPopupStarted { get; set; }

    [Inject]
    public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public SocialStateModel socialStateModel { get; set; }

    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

    [Inject]
    public RestrictionVerifier restrictionVerifier { get; set; }

    [Inject]
    public PromptModalStarted promptModalStarted { get; set; }

    [Inject]
    public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public ShopModalStarted shopModalStarted { get; set; }

    [Inject]
    public CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }

    [Inject]
    public CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

    [Inject]
    public CharacterSelectionNewElementInCenter characterSelectionNewElementInCenter { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

    [Inject]
    public AchievementManager achievementManager { get; set; }

    /// <summary>
    /// The modal-started listener is added here and removed only in OnDestroy, so it does not
    /// follow enable and disable like the listeners in AddCharactersListeners.
    /// </summary>
    protected override void Awake()
    {
		base.Awake();
        // Empty stays subscribed for the object's whole life, so removing the other handlers never
        // leaves the delegate null when Update calls it.
        updater += Empty;
        characterSelectionModalStarted.AddListener(OnCharacterSelectionModalStarted);
    }

	protected override void Start()
	{
        // The social-login listener is also removed inside its own handler after the first
        // successful login.
        socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);
        modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
	}

    private void Update()
    {
        // Invokes Empty plus whichever of OpenCharacterSelectionInNextFrame and CenterElement are
        // subscribed this frame.
        updater();
    }

    void Empty() { }

    /// <summary>
    /// The first call after subscription only raises the flag. The next frame dispatches the opened
    /// signal, activates the object and detaches itself, so opening happens one Update after the
    /// modal start.
    /// </summary>
    void OpenCharacterSelectionInNextFrame()
    {
        if(openCharacterSelection)
        {
            characterSelectionOpenedSignal.Dispatch();
            gameObject.SetActive(true);
            updater -= OpenCharacterSelectionInNextFrame;
        }
        else
        {
            openCharacterSelection = true;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        characterSelectionModalStarted.RemoveListener(OnCharacterSelectionModalStarted);
        socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
    }

    /// <summary>
    /// The per-view listeners exist only while the object is enabled; OnDisable removes the same
    /// set.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        AddCharactersListeners();
    }
    protected override void OnDisable()
    {
        base.OnDisable();

        RemoveCharactersListeners();
    }

    void AddCharactersListeners()
    {
        characterSelectionShowBig.AddListener(OnCharacterSelectionShowBig);
        characterSelectionPopupAnimationInFinished.AddListener(OnCharacterSelectionPopupAnimationInFinished);
        characterSelectionPopupAnimationOutFinished.AddListener(OnCharacterSelectionPopupAnimationOutFinished);
        currencyStateChanged.AddListener(OnCurrencyStateChanged);
        buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
        promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
        characterSelectionNewElementInCenter.AddListener(OnCharacterSelectionNewElementInCenter);
    }

    void RemoveCharactersListeners()
    {
        characterSelectionShowBig.RemoveListener(OnCharacterSelectionShowBig);
        characterSelectionPopupAnimationInFinished.RemoveListener(OnCharacterSelectionPopupAnimationInFinished);
        characterSelectionPopupAnimationOutFinished.RemoveListener(OnCharacterSelectionPopupAnimationOutFinished);
        currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
        buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
        promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
        characterSelectionNewElementInCenter.RemoveListener(OnCharacterSelectionNewElementInCenter);
    }

    #region back button handling

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {

    }

    /// <summary>
    /// Returns true after starting the same close sequence as the close button: closed signal,
    /// close sound, then the modal view's Close.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        Close();
        return true;
    }

    #endregion

    #region CustomPopulateMethods

    /// <summary>
    /// Scans the group's assets for the id "prefabPath", and when several match the last one wins.
    /// With none it logs and returns null, which LoadCharacterItem treats as a failed load;
    /// otherwise the prefab is loaded by path from Resources and instantiated.
    /// </summary>
    GameObject InstantiateItemPrefab(ItemGroupConfigData groupData)
    {
        string path = string.Empty;
        foreach (var item in groupData.assets)
        {
            if (item.id == "prefabPath")
                path = item.value;
        }

        if (path == string.Empty)
        {
            Debug.LogError("Not possible populate this item because prefabPath is not found!");
            return null;
        }

        Object o = Resources.Load(path);
        return Instantiate(o) as GameObject;
    }

    /// <summary>
    /// Binds the config data to the ItemCharacter component and loads the silhouette and scroll
    /// images from the matching properties. It also switches the character button on.
    /// </summary>
    GameObject PopulateItem(GameObject item, ItemConfigData data)
    {
        ItemCharacter pItem = item.GetComponent<ItemCharacter>();
        pItem.itemData = data;
        foreach (var property in data.properties)
        {
            if (property.id == "imageSilhouette")
            {
                itemServices.SetImageOnItemHolder(pItem.silhouetteHolder, property.value);
            }
            if (property.id == "imageScroll")
            {
                itemServices.SetImageOnItemHolder(pItem.imageHolder, property.value);
            }
        }
        pItem.charachterButton.gameObject.SetActive(true);
        // The object's name becomes the item id; CheckCallToActionMarks compares names with the
        // purchasable list and CalculateNormalizedOffsetForScroll passes them to ItemInUse.
        item.name = data.id;

        return item;
    }

    //Add item on specified category scrollview
    void LoadCharacterItem(ItemGroupConfigData groupData, GameObject content)
    {

        // One prefab instance is created per group. When a group lists several items, each pass
        // repopulates that same instance, so the last item's data is what ends up shown and
        // stored.
        GameObject instantiatedPrefab = InstantiateItemPrefab(groupData);

        if (instantiatedPrefab == null)
        {
            Debug.LogError(groupData.category + " item is not instantiate successful! itemID = " + groupData.id);
            return;
        }

        GameObject item = null;
        ItemConfigData data = null;
        // With an empty item list, item stays null, so the not-populated error below is logged as
        // well.
        if (groupData.items.Count > 0)
        {
            foreach (var itemID in groupData.items)
            {
                data = itemConfigModel.GetItem(itemID);
                // While social networking is not allowed, a group whose item has an FbConnect
                // restriction is dropped completely. The early return skips adding it to the
                // content and to the costume dictionaries, and the instantiated prefab is
                // destroyed.
                if (PlayerPrefs.GetInt("isSocialNetworkAllowed") != 1)
                {
                    for (int i = 0; i < data.restrictions.Count; i++)
                    {
                        if (data.restrictions[i].key == "FbConnect")
                        {
                            Destroy(instantiatedPrefab);
                            return;
                        }
                    }
                }
                // The group id is stored on the component next to the item data that PopulateItem
                // assigns.
                instantiatedPrefab.GetComponent<ItemCharacter>().groupID = groupData.id;
                item = PopulateItem(instantiatedPrefab, data);
            }
        }
        else
        {
            Debug.LogError("No items in editor for this group item! groupItemID = " + groupData.id);
        }

        // Adding the same group id twice makes Dictionary.Add throw, so group ids within a
        // category must be distinct.
        if (item != null)
        {
            AddToContent(item, content);

            if (data.category == "TomCostumes")
            {
                allmaleCostumes.Add(groupData.id, data);
                allCostumesGameObjects.Add(groupData.id, item);
            }
            else
            {
                allfemaleCostumes.Add(groupData.id, data);
                allfemaleCostumesGameObjects.Add(groupData.id, item);
            }
        }
        else
        {
            Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
        }

    }

    /// <summary>
    /// Lays items out left to right. The first sits at x 550 and each later one at the previous x's
    /// absolute value plus this item's width plus 150. Content width is the last x plus width plus
    /// 550. With 200-wide items: first at 550 (width 1300), second at 900 (width 1650).
    /// </summary>
    void AddToContent(GameObject item, GameObject scrollContent)
    {

        float startXForScroll = 550;
        float offsetBetweenItemsOnScroll = 150;
        float lastXPos = 0;

        // The child count is read before reparenting, so it is the number of items already placed.
        int childCnt = scrollContent.transform.childCount;

        if (childCnt > 0)
        {
            Transform lastChild = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1);
            lastXPos = lastChild.localPosition.x;
        }

        item.transform.parent = scrollContent.transform;
        // Scale and local position are reset after reparenting so the placement depends only on
        // the x offset computed below.
        item.transform.localScale = Vector3.one;
        item.transform.localPosition = Vector3.zero;
        float width = item.GetComponent<RectTransform>().GetWidth();

        float itemWidthWithOffset = childCnt > 0 ? (Mathf.Abs(lastXPos) + width) + offsetBetweenItemsOnScroll : startXForScroll;

        Vector3 oldLocalPos = item.transform.localPosition;

        oldLocalPos.x += itemWidthWithOffset;
        item.transform.localPosition = oldLocalPos;

        // After reparenting, the new item is the last child, so this reads back the x just
        // assigned to it.
        float xPosOfLastElement = scrollContent.transform.GetChild(scrollContent.transform.childCount - 1).localPosition.x;
        float smallOffset = startXForScroll;

        float newWidthOfScroll = xPosOfLastElement + width + smallOffset;

        scrollContent.GetComponent<RectTransform>().SetWidth(newWidthOfScroll);
    }

    /// <summary>
    /// Walks the group list in the order it was sorted at first open, so the strip follows that
    /// order.
    /// </summary>
    private void LoadByCategory(GameObject scrollContent, string categoryName)
    {
        foreach (ItemGroupConfigData groupData in allGroupConfigDataList)
        {
            if (groupData.category == categoryName)
            {
                LoadCharacterItem(groupData, scrollContent);
            }
        }
    }

    /// <summary>
    /// Kept across calls. When FindInitialCostume finds neither an in-use costume nor an index-1
    /// costume, it returns whatever this held from the previous call, which is the default pair on
    /// the very first call.
    /// </summary>
    KeyValuePair<string, ItemConfigData> _initialCostume;

    /// <summary>
    /// Returns the first costume in use in enumeration order. If none is in use it returns the
    /// index-1 costume seen during the scan (the last one, if several), recorded before the in-use
    /// test on each entry.
    /// </summary>
    KeyValuePair<string, ItemConfigData> FindInitialCostume(Dictionary<string, ItemConfigData> costumesDict)
    {
        foreach (KeyValuePair<string, ItemConfigData> costume in costumesDict)
        {
            if(costume.Value.index == 1)
            {
                _initialCostume = costume;
            }
            if(inventoryStateModel.ItemInUse(costume.Value.id))
            {
                return costume;
            }
        }
        return _initialCostume;
    }

    #endregion

    List<string> _availableItems = new List<string>();

    /// <summary>
    /// Shows the "CallToActionMark" child on each costume whose name is in the list of items
    /// purchasable with soft currency. Each tab button shows its mark only while the other tab is
    /// open and has such an item: Tom's when not on TOM, the other when on TOM.
    /// </summary>
    void CheckCallToActionMarks()
    {
        _availableItems.Clear();

        _availableItems = itemServices.GetItemsAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT);

        foreach (var item in allCostumesGameObjects)
        {
            _callToActionMarkTransform = null;
            _callToActionMarkTransform = item.Value.transform.Find("CallToActionMark");
            if (_callToActionMarkTransform != null)
            {
                if(!_foundCallToActionForMale && _availableItems.Contains(item.Value.name))
                {
                    _foundCallToActionForMale = true;
                }
                _callToActionMarkTransform.gameObject.SetActive(_availableItems.Contains(item.Value.name));
            }
        }

        foreach (var item in allfemaleCostumesGameObjects)
        {
            _callToActionMarkTransform = null;
            _callToActionMarkTransform = item.Value.transform.Find("CallToActionMark");
            if (_callToActionMarkTransform != null)
            {
                if (!_foundCallToActionForFemale && _availableItems.Contains(item.Value.name))
                {
                    _foundCallToActionForFemale = true;
                }
                _callToActionMarkTransform.gameObject.SetActive(_availableItems.Contains(item.Value.name));
            }
        }

        _callToActionMarkTransform = tomButton.transform.Find("CallToActionMark");
        _callToActionMarkTransform.gameObject.SetActive(_callToActionMarkTransform != null && currentTab != CharacterSelectionTabs.TOM && _foundCallToActionForMale);

        _callToActionMarkTransform = tuffyButton.transform.Find("CallToActionMark");
        _callToActionMarkTransform.gameObject.SetActive(_callToActionMarkTransform != null && currentTab == CharacterSelectionTabs.TOM && _foundCallToActionForFemale);
    }

    //Switch between the Cheaters
    void EnableTab(CharacterSelectionTabs tab)
    {
        currentTab = tab;
        // ScrollRect.content is reassigned so dragging moves the strip of the tab being shown.
        scrollView.content = tab == CharacterSelectionTabs.TOM ? charactersContent : dancesContent;
        charactersContent.gameObject.SetActive(tab == CharacterSelectionTabs.TOM);
        dancesContent.gameObject.SetActive(tab == CharacterSelectionTabs.TAFFY);

        // The inactive-looking button stands in for the open tab, and the clickable one is shown
        // for the other tab.
        tomButtonInactive.SetActive(tab == CharacterSelectionTabs.TOM);
        tomButton.SetActive(!(tab == CharacterSelectionTabs.TOM));
        tuffyButtonInactive.SetActive(tab == CharacterSelectionTabs.TAFFY);
        tuffyButton.SetActive(!(tab == CharacterSelectionTabs.TAFFY));

        _initialCostume = FindInitialCostume(tab == CharacterSelectionTabs.TOM ? allmaleCostumes : allfemaleCostumes);
        characterSelectionShowBig.Dispatch(_initialCostume.Value, _initialCostume.Key);

        // This also lights the spotlight on the in-use costume in the strip.
        scrollView.normalizedPosition = CalculateNormalizedOffsetForScroll();

        CheckCallToActionMarks();

        // Sent on every tab switch, including the one triggered by each modal start.
        analytics.ShopEnteredEvent("CT3", "CT3", "CHARACTER_SELECT", "MAP");
    }

    //Fill Currency and Price Icons
    private void SetCurrency(ItemConfigData itemData, Image priceIcon, Text priceText, int oldPrice)
    {
        // Each SOFT or HARD cost sets the icon and the price text, so with several costs the last
        // matching one is what stays shown. "{0:N0}" prints whole numbers with group separators,
        // e.g. 12500 as "12,500" in an English culture.
        foreach (GameElementData cost in itemData.costs)
        {
            if (cost.key == "SOFT")
            {
                priceIcon.sprite = itemServices.mapImagesHolder.softCurrencyImage;
                priceText.text = string.Format("{0:N0}", cost.value);
            }
            else if (cost.key == "HARD")
            {
                priceIcon.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
                priceText.text = string.Format("{0:N0}", cost.value);
            }
            // The mark is compared against the cost's own currency, and with several costs the
            // last one decides.
            callToActionMark.SetActive(cost.value <= currencyStateModel.GetCurrency(cost.key == "HARD" ? Currency.HARD : Currency.SOFT).value);
        }
        // At zero the old-price text is left as it was and not cleared.
        if (oldPrice > 0)
        {
            this.oldPrice.text = string.Format("{0:N0}", oldPrice);
        }
    }

    //Change BuyButton between(Faceboo/Buy/Switch/InUse)
    private void SetBuyPart(ItemConfigData itemData)
    {
        foreach (GameObject buyLayout in buyPartLayouts)
            buyLayout.SetActive(false);

        // An owned costume that is in use shows only the in-use layout.
        if (inventoryStateModel.HasItem(itemData.id) && inventoryStateModel.ItemInUse(itemData.id))
            buyPartInUse.SetActive(true);
        else if (inventoryStateModel.HasItem(itemData.id) && !inventoryStateModel.ItemInUse(itemData.id))
            buyPartSwitch.SetActive(true);
        else
        {
            // With no costs, no price layout is activated at this point.
            if (itemData.costs.Count > 0)
            {
                int oldPrice = 0;
                foreach (var property in itemData.properties)
                {
                    // When several OldPrice properties exist the last one is used. Text that does
                    // not parse leaves TryParse's result at 0, so the plain price layout is used.
                    if (property.id == "OldPrice")
                        int.TryParse(property.value, out oldPrice);
                }

                if (oldPrice > 0)
                {
                    buyPartStandardBuyWithDiscount.SetActive(true);
                    SetCurrency(itemData, priceIconDiscount, priceDiscount, oldPrice);
                }
                else
                {
                    buyPartStandardBuy.SetActive(true);
                    SetCurrency(itemData, priceIconStandard, priceStandard, oldPrice);
                }
            }

            // This runs after the price layout has been set. A restriction that passes swaps the
            // price layout for the switch button.
            if (itemData.restrictions.Count > 0)
            {
                if (restrictionVerifier.VerifyRestrictions(itemConfigModel.GetRestrictions(itemData.id)))
                {
                    buyPartStandardBuy.SetActive(false);
                    buyPartStandardBuyWithDiscount.SetActive(false);
                    buyPartSwitch.SetActive(true);
                }
                else if (!itemServices.HasFbConnectedRestriction(itemData))
                {
                    int maxSize = itemData.restrictions[0].value;
                    int currentHitCnt = 0;
                    GameElementData data = progressStateModel.GetProgress(itemData.restrictions[0].key);
                    if (null != data)
                    {
                        currentHitCnt = data.value;
                    }
                    // When the count has already reached the target, nothing here is shown and the
                    // price layout chosen above stays.
                    if (currentHitCnt < maxSize)
                    {
                        buyPartCollectProgress.SetActive(true);
                        string collectibleImage = itemServices.GetCollectibleRewardImage(itemData.restrictions[0].key);
                        // The previous token image is returned to its pool before a new one is
                        // set, so the holder shows a single token.
                        if (collectiblesTokenImageHolder.transform.childCount > 0)
                            itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(collectiblesTokenImageHolder);

                        if (collectibleImage != string.Empty)
                        {
                            // The token image path is the reward image name plus the item's
                            // "tokenCollectibleSuffix" property.
                            string path = collectibleImage + itemServices.GetPropertyFromItemDataById(itemData, "tokenCollectibleSuffix");
                            itemServices.SetImageOnItemHolder(collectiblesTokenImageHolder, path);
                        }

                        // For example, 3 of 10 collected gives a fill of 0.3 and the text "3/10".
                        float fillamount = (float)currentHitCnt / (float)maxSize;
                        collectiblesFillAmount.fillAmount = fillamount;
                        currentCollectibleCounterText.text = currentHitCnt.ToString() + "/" + maxSize.ToString();

                    }
                }
                else if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
                {
                    buyPartFacebook.SetActive(true);
                    buyPartStandardBuy.SetActive(false);
                }
                else
                {
					buyPartFacebook.SetActive(false);
					buyPartStandardBuy.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// Highlights the matching costume in the open tab's strip. It then applies the first-open
    /// tutorial limits, fills the text and effect circles from the item's properties, and finishes
    /// with SetBuyPart.
    /// </summary>
    private void FillMainWindow(ItemConfigData itemData)
    {
        GameObject target = currentTab == CharacterSelectionTabs.TOM ? charactersContent.gameObject : dancesContent.gameObject;

        foreach (Transform item in target.transform.GetChildren())
        {
            ItemCharacter pItem = item.GetComponent<ItemCharacter>();
            if (pItem != null)
            {
                pItem.spotLight.gameObject.SetActive(pItem.itemData.id == itemData.id);
            }
        }

        // Tab buttons are re-enabled on every fill and then disabled again while the first-open
        // tutorial has not been marked shown.
        tuffyButton.GetComponent<Button>().interactable = true;
        tomButton.GetComponent<Button>().interactable = true;
        //Tutorial show
        if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
        {
            tuffyButton.GetComponent<Button>().interactable = false;
            tomButton.GetComponent<Button>().interactable = false;

            // During the tutorial the index-1 costume must be affordable. For example, with 300
            // soft currency and a cost of 500 the shortfall is 200, which is added before the
            // currency-changed signal goes out.
            if (itemData.index == 1)
            {
                //Take soft currency if tutorial player dont have enough
                foreach (var item in itemData.costs)
                {
                    if (item.type == GameElementType.Currency)
                    {
                        int temp = currencyStateModel.GetCurrency(Currency.SOFT).value - item.value;
                        if (temp < 0)
                        {
                            currencyStateModel.IncreaseCurrency(Currency.SOFT, Mathf.Abs(temp));
                            currencyStateChanged.Dispatch();
                            break;
                        }
                    }
                }

                // The hand moves to the second tutorial step and gains 15 degrees on its current z
                // rotation.
                tutorialHand.transform.position = tutSecondStepPosHolder.transform.position;
                tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localEulerAngles.x, tutorialHand.transform.localEulerAngles.y, tutorialHand.transform.localEulerAngles.z + 15f);
            }

        }
        //Tutorial show END

        string effect1Text = string.Empty;
        string effect1CircleTxt = string.Empty;
        float effect1FillFactor = 0f;
        string effect2Text = string.Empty;
        string effect2CircleTxt = string.Empty;
        float effect2FillFactor = 0f;

        // Each property id fills at most one field. float.Parse throws on a value that is not a
        // number in the current culture.
        foreach (var property in itemData.properties)
        {

            if (property.id == "title")
            {
                title.text = property.value;
            }
            if (property.id == "description")
            {
                description.text = property.value;
            }
            if (property.id == "imageBig")
            {
                itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(imageHolder);
                itemServices.SetImageOnItemHolder(imageHolder, property.value);
            }
            if (property.id == "effect_1_int")
            {
                effect1FillFactor = float.Parse(property.value);
            }
            if (property.id == "effect_1_txt")
            {
                effect1Text = property.value;
            }
            if (property.id == "effect_1_desc")
            {
                effect1CircleTxt = property.value;
            }
            if (property.id == "effect_2_int")
            {
                effect2FillFactor = float.Parse(property.value);
            }
            if (property.id == "effect_2_txt")
            {
                effect2Text = property.value;
            }
            if (property.id == "effect_2_desc")
            {
                effect2CircleTxt = property.value;
            }
        }
        //Add effect in or hide circle
        Effect1Counter.transform.parent.gameObject.SetActive(effect1Text != string.Empty);
        Effect2Counter.transform.parent.gameObject.SetActive(effect2Text != string.Empty);
        if (effect1Text != string.Empty)
        {
            Effect1Counter.text = effect1Text;
            Effect1Description.text = effect1CircleTxt;
            // A value f above zero gives a fill of (10 - f) / 10, e.g. 3 gives 0.7. Zero, a
            // negative value or a missing property fills the circle completely.
            Effect1FillImage.fillAmount = effect1FillFactor > 0 ? ((10.0f - effect1FillFactor) / 10.0f) : 1f;
        }

        if (effect2Text != string.Empty)
        {
            Effect2Counter.text = effect2Text;
            Effect2Description.text = effect2CircleTxt;
            Effect2FillImage.fillAmount = effect2FillFactor > 0 ? ((10.0f - effect2FillFactor) / 10.0f) : 1f;
        }
        SetBuyPart(itemData);
    }

    private void ChangeCurrencyText()
    {
        int value = currencyStateModel.GetCurrency(Currency.SOFT).value;
        // The "0,0" format is used only from 1000 up, e.g. 12345 becomes "12,345". Below that it
        // would pad small values, turning 5 into "05".
        softCurrency.text = value >= 1000 ? string.Format("{0:0,0}", value) : value.ToString();
    }

    /// <summary>
    /// True only when the service reports a login and its user id equals the facebook id stored in
    /// the social state.
    /// </summary>
    private bool IsLoggedInAndVerified()
    {
        return facebookService.IsLoggedIn && ((socialStateModel.GetState().facebookId) == facebookService.UserId);
    }

    //Show Notification about specified return code
    private void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
    {
        string currencyIsUsed = string.Empty;
        
        if (itemID != string.Empty)
        {
            ItemConfigData _itemData = itemConfigModel.GetItem(itemID);
            if (_itemData.costs.Count > 0)
            {
                currencyIsUsed = _itemData.costs[0].key;
            }
        }
        modalityManager.Add(new AppModalHandle(
                    "Prefabs/Popup/Map/ShopNotificationPopup",
                    IModalMaskType.Masked), true, true);
        shopNotificationPopupStarted.Dispatch(resultCode, groupID, currencyIsUsed);
    }

    //Scroll content transform and showing first owned item on startup middle of content
    private Vector2 CalculateNormalizedOffsetForScroll()
    {
        RectTransform rT = null;
        if (currentTab == CharacterSelectionTabs.TOM)
        {
            rT = charactersContent;
        }
        else if (currentTab == CharacterSelectionTabs.TAFFY)
        {
            rT = dancesContent;
        }
        if (rT != null)
        {
            int childCnt = rT.childCount;
            
            for (int i = 0; i < childCnt; i++)
            {
                if (inventoryStateModel.ItemInUse(rT.GetChild(i).gameObject.name))
                {
                    float width = rT.GetWidth();
                    // Position of the in-use child i is (i + 1) / count of the content, e.g. child
                    // 2 of 5 gives 3/5 = 0.6. Anything under 0.15 snaps to the very start. Only
                    // the open tab's content is scanned.
                    float toTargetOffset = width / childCnt * (i + 1);
                    float dec = toTargetOffset / width;
                    if (dec < 0.15f)
                        dec = 0f;

                    rT.GetChild(i).gameObject.GetComponent<ItemCharacter>().spotLight.gameObject.SetActive(true);

                    return new Vector2(dec, 0f);
                }
            }
        }
        return new Vector2(0f, 0f);
    }

    //Switch item between InUse and Owned
    private void SwitchItem()
    {
        foreach (var item in allmaleCostumes)
        {
            inventoryStateModel.SetItemUnUsed(item.Value.id);
        }
        foreach (var item in allfemaleCostumes)
        {
            inventoryStateModel.SetItemUnUsed(item.Value.id);
        }
        GameDefinitions.selectedCheater = currentTab == CharacterSelectionTabs.TOM ? GameDefinitions.Cheaters.TOM : GameDefinitions.Cheaters.TAMMY;
        mapStateModel.SetSelectedChar(GameDefinitions.selectedCheater);
        inventoryStateModel.SetItemInUse(currentItemID);

        buyPartSwitch.SetActive(false);
        buyPartInUse.SetActive(true);
    }

    /// <summary>
    /// Every successful purchase adds one step to each of these three achievements.
    /// </summary>
    private void IncreaseAchievementItems()
    {
        achievementManager.IncreaseProgress("New_Look", 1);
        achievementManager.IncreaseProgress("Lookin_Good", 1);
        achievementManager.IncreaseProgress("High_Class_Cheater", 1);
    }

    /// <summary>
    /// This popup closes before the shop is added, and the shop opens on its store tab with the
    /// currency that triggered it (empty by default).
    /// </summary>
    private void OpenStore(string insufficientCurrencyType = "")
    {
        Close();
        modalityManager.Add(new AppModalHandle(
                    "Prefabs/Popup/Map/Shop",
                    IModalMaskType.Masked), true, false);
        shopModalStarted.Dispatch(ModalPopupShop.ShopTabs.STORE, insufficientCurrencyType);
    }

    /// <summary>
    /// The closed signal and sound go out first; the closing itself is done by the AppModalView on
    /// this same object.
    /// </summary>
    private void Close()
    {
        characterSelectionClosedSignal.Dispatch();
        openCharacterSelection = false;
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);
        gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Runs every frame while subscribed. Once the strip moves less than 0.005 between frames it
    /// pulls the content by (centre - element) × 3 × deltaTime, e.g. a gap of 0.3 at 60 fps moves
    /// 0.015 that frame. Snapping stops once the element has stayed in the snap area long enough.
    /// </summary>
    private void CenterElement()
    {
        if (currentTab == CharacterSelectionTabs.TOM)
        {
            elementForSnapPosX = allCostumesGameObjects[lastInCenter].transform.position.x + 0.15f; //magic number + offset
            scrollContentSnap = charactersContent;
        }
        else
        {
            // With no costumes in the second category there is nothing to snap, so the routine
            // detaches itself.
            if (allfemaleCostumesGameObjects.Count == 0)
            {
                updater -= CenterElement;
                return;
            }
            elementForSnapPosX = allfemaleCostumesGameObjects[lastInCenter].transform.position.x + 0.15f; //magic number + offset
            scrollContentSnap = dancesContent;
        }
        //on drag finish snap the element on the middle
        //check if dragging is still running

        currentFramePosx = scrollContentSnap.transform.position.x;

        // A zero reading is skipped, so the frame after the first recording is the earliest one
        // that can snap.
        if (previousFramePosx != 0 && currentFramePosx != 0)
        {
            diffBetweenFrames = Mathf.Abs(currentFramePosx - previousFramePosx);
            if (diffBetweenFrames < 0.005f)
            {
                //calculate the pos difference
                posDiffSnap = centerSnapElement.position.x - elementForSnapPosX;

                //move the container
                newPosSnap = scrollContentSnap.transform.position;
                newPosSnap.x += posDiffSnap * 3f * Time.deltaTime;
                scrollContentSnap.transform.position = newPosSnap;

                //at the end - unsubscribe from updater
                if (elementForSnapPosX > leftSnapAreaLimit && elementForSnapPosX < rightSnapAreaLimit)
                {
                    accumulatedToUnsubscribeUpdater += Mathf.Abs(elementForSnapPosX);
                    if (accumulatedToUnsubscribeUpdater >= 2)
                        updater -= CenterElement;
                }
            }
        }

        previousFramePosx = currentFramePosx;

    }
    /// <summary>
    /// Removing before adding keeps CenterElement subscribed once, however many drags finish.
    /// </summary>
    public void DragFinished()
    {
        accumulatedToUnsubscribeUpdater = 0f;
        updater -= CenterElement;
        updater += CenterElement;
    }

    /// <summary>
    /// Snapping is stopped while dragging so it does not pull against the user.
    /// </summary>
    public void DragStarted()
    {
        updater -= CenterElement;
    }

    /// <summary>
    /// Only the entry whose key matches gets the checkmark and the 1.3 image scale; every other
    /// entry is reset, so earlier highlights are cleared.
    /// </summary>
    void EnableCheckmarkForCentredElement(string newInCenter, Dictionary<string, GameObject> costumes)
    {
        foreach (KeyValuePair<string, GameObject> item in costumes){
            _centredCharacter = item.Value.GetComponent<ItemCharacter>();
            if (_centredCharacter != null)
            {
                _centredCharacter.checkmark.gameObject.SetActive(item.Key == newInCenter);
                imageOfCentredElement = _centredCharacter.imageHolder.transform.GetChild(0);	// Image Holders should only have 1 child
                if(imageOfCentredElement != null)
                {
                    imageOfCentredElement.localScale = item.Key == newInCenter ? _scaleForCentredElement : _scaleForUncentredElement;
                }
            }
        }
    }

    #region ButtonHandlers

    public void OnClickHandlerClose()
    {
        Close();
    }

    /// <summary>
    /// Opens the TOM tab.
    /// </summary>
    public void OnClickHandlerGarfield()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        EnableTab(CharacterSelectionTabs.TOM);
    }

    /// <summary>
    /// Opens the TAFFY tab.
    /// </summary>
    public void OnClickHandlerDances()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        EnableTab(CharacterSelectionTabs.TAFFY);
    }

    /// <summary>
    /// The switch is applied before closing, so the new selection is stored by the time the closed
    /// signal goes out.
    /// </summary>
    public void OnClickHandlerSwitch()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        SwitchItem();
        Close();
    }

    /// <summary>
    /// The store overlay stays up until the store manager returns a result. On success the bought
    /// costume is put in use right away, and the first-open tutorial is completed: every costume,
    /// tab, close and plus button is re-enabled and the popup is flagged to close afterwards.
    /// </summary>
    public void OnclickHandlerBuy()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        contactingStoreOverlay.SetActive(true);
        // The overlay is hidden and the notification popup is shown for every result code.
        storeManager.BuyItem(currentItemID, CurrencyType.AutoDetect).Done((BuyItemResult result) =>
        {
            if (result.resultCode == BuyItemResultCode.Success)
            {
                contactingStoreOverlay.SetActive(false);
                buyPartStandardBuy.SetActive(false);
                buyPartStandardBuyWithDiscount.SetActive(false);
                IncreaseAchievementItems();

                SwitchItem();

                if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
                {
                    foreach (KeyValuePair<string, GameObject> item in allCostumesGameObjects)
                    {
                        item.Value.GetComponent<ItemCharacter>().charachterButton.interactable = true;
                    }
                    foreach (KeyValuePair<string, GameObject> item in allfemaleCostumesGameObjects)
                    {
                        item.Value.GetComponent<ItemCharacter>().charachterButton.interactable = true;
                    }
                    tutorialHand.SetActive(false);
                    closeButton.interactable = true;
                    plusCurrencyButton.interactable = true;
                    tuffyButton.GetComponent<Button>().interactable = true;
                    tomButton.GetComponent<Button>().interactable = true;
                    mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
                    _closeAfterTutorial = true;
                }
            }
            else
            {
                contactingStoreOverlay.SetActive(false);
            }

            ShowNotificationPopup(result.resultCode, currentGroupItemID, currentItemID);
        });
    }

    /// <summary>
    /// Does nothing without internet or when already logged in and verified. Otherwise it opens the
    /// prompt popup, whose closing makes OnPromptAnimationOutFinished refresh the buy part.
    /// </summary>
    public void OnClickHandlerFacebook()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        if (networkCheck.HasInternetConnection() && !generalServices.FacebookIsLoggedInAndVerified())
        {
            modalityManager.Add(new AppModalHandle(
                    "Prefabs/Popup/Map/PromptPopup",
                    IModalMaskType.NonMasked), true, true);
            promptModalStarted.Dispatch(true, false);
        }
    }

    /// <summary>
    /// The shop origin is set to the plus button before the store opens; the hard-currency handler
    /// leaves the origin and sound as they are.
    /// </summary>
    public void OnClickHandlerSoftCurrencyPlus()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
        ModalPopupShop.ShopOpenedFrom = "CHARACTER_SELECT_PLUS";
        OpenStore("SOFT");
    }

    public void OnClickHandlerHardCurrencyPlus()
    {
        OpenStore("HARD");
    }

    #endregion

    #region delegatesFromSignals

    /// <summary>
    /// Runs each time the popup is asked to open. It builds the strips only on the first open, then
    /// selects a tab, sets the snap limits, applies the tutorial setup and arms the one-frame
    /// delayed activation.
    /// </summary>
    void OnCharacterSelectionModalStarted()
    {
        if (refreshFbConnectItems)
        {
            List<ItemConfigData> items = itemServices.GetAllItemsWithFbConnectedRestriction();
            foreach (ItemConfigData item in items)
            {
                if (item.category == "TomCostumes")
                {
                    SetBuyPart(item);
                }
            }
            refreshFbConnectItems = false;
        }

        // The group list is empty only before the first load, so later opens reuse the built
        // strips and keep the tab last shown.
        if (allGroupConfigDataList.Count == 0)
        {
            allGroupConfigDataList = itemGroupConfigModel.GetAllGroups();

            itemServices.Init();
            itemServices.SortGroupListItems(allGroupConfigDataList, ItemServices.SortOrder.ASC);

            LoadByCategory(charactersContent.gameObject, "TomCostumes");
            LoadByCategory(dancesContent.gameObject, "TaffyCostumes");

            currentTab = GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM
                ? CharacterSelectionTabs.TOM
                : CharacterSelectionTabs.TAFFY;
        }
        // The flags are cleared before EnableTab runs CheckCallToActionMarks on this open, as
        // each check only sets them and never clears them.
        _foundCallToActionForFemale = false;
        _foundCallToActionForMale = false;
            EnableTab(currentTab);

        if (currentTab == CharacterSelectionTabs.TOM)
        {
            allItemsForRefresh = allmaleCostumes;
        }
        else
        {
            allItemsForRefresh = allfemaleCostumes;
        }

        ChangeCurrencyText();
        // The snap limits are taken from the centre marker's world position at open time.
        leftSnapAreaLimit = centerSnapElement.position.x - snapAreaWidth;
        rightSnapAreaLimit = centerSnapElement.position.x + snapAreaWidth;

        if (!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
        {
            // Without the "AllCostumesUnlockCost" item the tutorial's first step runs. Close and
            // plus buttons are locked only when the hand has a Pulsar, and every costume button
            // except the second entry of each dictionary is disabled. Owning the item marks the
            // tutorial as shown.
            if (!inventoryStateModel.HasItem("AllCostumesUnlockCost"))
            {
                tutorialHand.transform.position = tutFirstStepPosHolder.transform.position;
                Pulsar pulse = tutorialHand.transform.GetComponent<Pulsar>();
                if (pulse != null)
                {
                    closeButton.interactable = false;
                    plusCurrencyButton.interactable = false;
                    pulse.StartPulse(false);
                }

                scrollView.content = currentTab == CharacterSelectionTabs.TOM ? dancesContent : charactersContent;
                int cnt = 0;
                foreach (KeyValuePair<string, GameObject> item in allCostumesGameObjects)
                {
                    if (++cnt != 2)
                    {
                        item.Value.GetComponent<ItemCharacter>().charachterButton.interactable = false;
                    }
                }

                cnt = 0;

                foreach (KeyValuePair<string, GameObject> item in allfemaleCostumesGameObjects)
                {
                    if (++cnt != 2)
                    {
                        item.Value.GetComponent<ItemCharacter>().charachterButton.interactable = false;
                    }
                }

            }
            else
            {
                tutorialHand.SetActive(false);
                mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
            }
        }

        // Removing before adding keeps one subscription when the modal starts again before the
        // previous delayed open has run.
        updater -= OpenCharacterSelectionInNextFrame;
        updater += OpenCharacterSelectionInNextFrame;
    }

    void OnCurrencyStateChanged()
    {
        ChangeCurrencyText();
        // The flags are cleared so the check can drop marks for items that are no longer
        // affordable.
        _foundCallToActionForFemale = false;
        _foundCallToActionForMale = false;
        CheckCallToActionMarks();
    }

    void OnCharacterSelectionPopupAnimationInFinished() { }

    void OnCharacterSelectionPopupAnimationOutFinished() { }

    void OnCharacterSelectionShowBig(ItemConfigData itemData, string groupID)
    {
        currentItemID = itemData.id;
        currentGroupItemID = groupID;
        FillMainWindow(itemData);
        // Snapping restarts only when a different item id arrives, so showing the same costume
        // again does not restart the routine.
        if (lastInCenter != itemData.id)
        {
            lastInCenter = itemData.id;
            updater -= CenterElement;
            updater += CenterElement;
        }
    }

    void OnSocialLoginCompletedSignal(bool status, string msg)
    {

        // Only a successful login sets the refresh flag and stops listening; a failed one leaves
        // the listener attached.
        if (status)
        {
            refreshFbConnectItems = true;
            socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
        }
    }
    void OnModelSyncCompletedSignal()
    {
    }

    void OnPromptAnimationOutFinished()
    {
        // The buy part is the shown costume's, so it is refreshed only when that one is restricted.
        List<ItemConfigData> items = itemServices.GetAllItemsWithFbConnectedRestriction();
        // Only the "TomCostumes" category is checked here.
        foreach (ItemConfigData item in items)
        {
            if (item.category == "TomCostumes" && item.id == currentItemID)
            {
                SetBuyPart(item);
            }
        }
    }

    void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
    {
        // For every result other than insufficient currency, the popup closes if the tutorial
        // purchase just finished. The currency-changed signal then refreshes the balance text and
        // marks, failed results included.
        if (resultCode != BuyItemResultCode.InsufficientCurrency)
        {
            if (_closeAfterTutorial)
            {
                _closeAfterTutorial = false;
                Close();
            }
            currencyStateChanged.Dispatch();
        }
        else
        {
            // On insufficient currency the shop opens with the missing currency type and records
            // this popup as its origin.
            ModalPopupShop.ShopOpenedFrom = "INSUFFICIENT_CURRENCY";
            OpenStore(insufficientCurrencyType);
        }
    }

    void OnCharacterSelectionNewElementInCenter(string newInCenter)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main, false);

        // The checkmark and scale are updated only in the open tab's dictionary.
        EnableCheckmarkForCentredElement(newInCenter, currentTab == CharacterSelectionTabs.TOM ? allCostumesGameObjects : allfemaleCostumesGameObjects);

        // lastInCenter is set before the show-big dispatch, so when the looked-up item's id equals
        // newInCenter the handler finds no change and does not restart snapping.
        lastInCenter = newInCenter;
        ItemConfigData itemData = itemConfigModel.GetItem(newInCenter);
        characterSelectionShowBig.Dispatch(itemData, newInCenter);
    }
    #endregion
}
