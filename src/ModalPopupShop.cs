/*
 * Runs the in-game shop modal: on the first shop-started signal it builds one row per item group
 * config into three tab contents (upgrades, free stuff, store), and stores each row in allItems
 * under its group id. A buy click is routed by the group's category to a purchase method. That
 * method calls the store manager and, in its Done callback, refills rows, dispatches a currency
 * change and shows a notification popup. Per-frame work runs through the multicast delegate
 * m_updater, so opening waits a frame and animations are chained onto it and taken off it.
 * Visibility-bound listeners follow OnEnable/OnDisable, while the start, unlock and sync listeners
 * live from Awake/Start until OnDestroy.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using TabTale;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing;

/// <summary>
/// The back-button contract is met by HandleBackButtonPress, which closes the shop the same way the
/// close button does.
/// </summary>
public class ModalPopupShop : BaseModalView, IBackButtonListener
{
	[Inject]
	public ShopModalStarted shopModalStarted { get; set; }
	
	[Inject]
	public ShopPopupAnimationInFinished shopPopupAnimationInFinished { get; set; }
	
	[Inject]
	public ShopPopupAnimationOutFinished shopPopupAnimationOutFinished { get; set; }
	
	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }
	
	[Inject]
	public CurrencyStateChanged currencyStateChanged { get; set; }

	[Inject]
	public ItemGroupConfigModel itemGroupConfigModel { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public NewStuffUnlocked newStuffUnlocked { get; set; }
	
	[Inject]
	public BuyNotificationPopupStarted buyNotificationPopupStarted { get; set; }
	
	[Inject]
	public ItemServices itemServices { get; set; }
	
	[Inject]
	public GeneralServices generalServices { get; set; }
	
	[Inject]
	public MapStateModel mapStateModel { get; set; }
	
	[Inject]
	public IStoreManager storeManager { get; set; }
	
	[Inject]
	public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged { get; set; }
	
	[Inject]
	public IModalityManager modalityManager { get; set; }
	
	[Inject]
	public RewardConfigModel rewardConfigModel { get; set; }
	
	[Inject]
	public RewardItemConfigModel rewardItemConfigModel { get; set; }
	
	[Inject]
	public RewardStateModel rewardStateModel { get; set; }
	
	[Inject]
	public RewardService rewardService { get; set; }
	
	[Inject]
	public IBillingService billingService { get; set; }
	
	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }
	
	[Inject]
	public RequestRewardedAdsSignal requestRewardedAdsSignal { get; set; }
	
	[Inject]
	public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
	
	[Inject]
	public OpenMysteryBoxSignal openMysteryBoxSignal { get; set;}
	
	[Inject]
	public MapConfigModel mapConfigModel { get; set; }

	[Inject]
	public BuyNotificationPopupAnimationOutFinished buyNotificationPopupAnimationOutFinished { get; set; }

	[Inject]
	public PromptModalStarted promptModalStarted { get; set; }

	[Inject]
	public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { get; set; }

	[Inject]
	public ModalMysteryBoxRewardStarted modalMysteryBoxRewardStarted { get; set; }

	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public EnergySystemService energySystemService { get; set; }

	[Inject]
	public ShopOpenedSignal shopOpenedSignal { get; set; }

	[Inject]
	public ShopClosedSignal shopClosedSignal { get; set; }

	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public AchievementManager achievementManager { get; set; }

	[Inject]
	public ModelSyncCompletedSignal modelSyncCompletedSignal { get; set; }

	[Inject]
	public CollectGameElementsSignal collectGameElementsSignal { get; set; }

	[Inject]
	public NetworkCheck networkCheck { get; set; }

	[Inject]
	public ModalMysteryBoxPrizeListStarted modalMysteryBoxPrizeListStarted { get; set; }

	[Inject]
	public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }

	[Inject]
	public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }

	[Inject]
	public CorridorDoorUnlocked corridorDoorUnlocked { get; set; }
	
	/// <summary>
	/// Starts on UPGRADES. GoToStoreTab compares against it to skip re-enabling the store tab, and
	/// OpenShopInNextFrame overwrites it with the forced tab.
	/// </summary>
	private ShopTabs pressedTab = ShopTabs.UPGRADES;
	/// <summary>
	/// Set from the shop-started signal. Its default value is NONE (0), which means no tab was
	/// forced.
	/// </summary>
	private ShopTabs forcedTab;
	
	/// <summary>
	/// EnableTab and the tutorial steps point its content at one of the three tab RectTransforms,
	/// so only that tab scrolls.
	/// </summary>
	public ScrollRect scrollList;
	
	public GameObject contentUpgradesBoosts;
	/// <summary>
	/// The Single Use and Powerup targets are inner contents. Their parent is resized from its
	/// children's heights after rows are added.
	/// </summary>
	public GameObject contentUpgradesSingleUse;
	public GameObject contentUpgradesPowerups;
	public RectTransform contentUpgrades;
	public RectTransform contentFreeStuff;
	public RectTransform contentStore;
	/// <summary>
	/// Each tab has an unpressed Button and a pressed Image. EnableTab shows only one of each pair.
	/// </summary>
	public Button unpressedUpgradesButton;
	public Button unpressedFreeStuffButton;
	public Button unpressedStoreButton;
	public Image pressedUpgradesButton;
	public Image pressedFreeStuffButton;
	public Image pressedStoreButton;

	public Text softCurrency;

	/// <summary>
	/// Shown while a store request is pending. It is hidden by the Done callbacks, by
	/// ShowNotificationPopup and by the popup-out handler.
	/// </summary>
	public GameObject contactingStoreOverlay;
	public GameObject middlePart;
	public GameObject topPart;
	public GameObject bottomPart;

	public GameObject tutorialHand;
	public Transform tutorialHandPosHolder;
	/// <summary>
	/// Static flags read by OnShopModalStarted. When rows already exist, either flag makes the next
	/// open refresh every row and clear both flags.
	/// </summary>
	public static bool reloadShop = false;
	public static bool refreshAfterPurchasesRestored = false;
	public Button closeButton;

	/// <summary>
	/// Taken from the FbConnect row's NotConnectPart child when that row is loaded.
	/// </summary>
	private NotConnectedPart notConnectedPart;
	/// <summary>
	/// The last row filled for a RewardVideo item. Only this row has its buy elements toggled by ad
	/// readiness.
	/// </summary>
	private ShopListItem rvMemorizedShopListItem;
    
	/// <summary>
	/// Set by a successful social login. The next Upgrades tab click runs RefreshAllItems once and
	/// clears it.
	/// </summary>
	private bool refreshAllUpgrades = false;
	
	/// <summary>
	/// Lets OpenShopInNextFrame skip its first call after a close. OnClickHandlerClose resets it to
	/// false.
	/// </summary>
	private bool openShop;
	/// <summary>
	/// Source tag sent with every shop-entered analytics event. The coin-bar plus button changes
	/// it, and closing resets it to "MAP".
	/// </summary>
	public static string ShopOpenedFrom = "MAP";

	/// <summary>
	/// Empty is chained first so m_updater is never null when Update invokes it. It stays in the
	/// chain after every other handler is removed.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		m_updater += Empty;
		
		// Subscribed here, not in OnEnable, so the signal still reaches the view while its
		// GameObject is inactive. OpenShopInNextFrame activates it later.
		shopModalStarted.AddListener(OnShopModalStarted);
	}

	protected override void Start()
	{
		base.Start();
		
		// These two also stay subscribed while hidden, so unlocks and model syncs that happen
		// while the shop is closed are kept for the next open.
		newStuffUnlocked.AddListener(OnNewStuffUnlocked);
		modelSyncCompletedSignal.AddListener(OnModelSyncCompletedSignal);
	}

	void Update()
	{
		// Runs every handler currently chained, in the order they were added.
		m_updater();
	}
	
	delegate void Updater();
	/// <summary>
	/// Handlers are chained with -= before +=, so a repeated request leaves one copy of each
	/// handler in the chain.
	/// </summary>
	private Updater m_updater;
	private void Empty() { }

	/// <summary>
	/// Refills the MaxOutHearts row when its button state disagrees with energy: disabled while
	/// energy is not full (the case in the comment), or enabled while energy is full. Needs a
	/// "MaxOutHearts" key in allItems, because the Dictionary indexer throws for a missing key.
	/// </summary>
	private void RefreshMaxOutHeartsIfNecessary()
	{
		//if at start the button is not interactable because the energy is full, but after that an energy is used, the button must be refreshed
		if (!allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && !energySystemService.IsEnergyFull || allItems["MaxOutHearts"].GetComponent<ShopListItem>().buyButton.interactable && energySystemService.IsEnergyFull)
		{
			// RefillItem asks itemServices for the item to show. FillItem then writes "MAX HEARTS"
			// and disables the button when energy is full.
			ItemGroupConfigData maxOutHearts = itemGroupConfigModel.GetConfig("MaxOutHearts");
			RefillItem(maxOutHearts);
		}
	}
    
	public enum ShopTabs
	{
		/// <summary>
		/// NONE only means no tab is forced. EnableTab(NONE) would hide all three contents and
		/// leave the scroll content unchanged.
		/// </summary>
		NONE = 0,
		UPGRADES = 1,
		FREE_STUFF = 2,
		STORE = 3
	}
    
	/// <summary>
	/// Maps a category name to the content its rows go into, and several categories share
	/// contentFreeStuff. While it is empty the rows have not been built, so the first
	/// OnShopModalStarted fills it and builds everything.
	/// </summary>
	private Dictionary<string, GameObject> categoryScrollContents = new Dictionary<string, GameObject>();

	/// <summary>
	/// Maps group id to its row. Tutorial rows are never added. Dictionary.Add throws if the same
	/// group id is loaded twice.
	/// </summary>
	private Dictionary<string, GameObject> allItems = new Dictionary<string, GameObject>();
    
	/// <summary>
	/// Group ids queued by the unlock signal. They are consumed and cleared by
	/// AddNewUnlockedItemsIfExist on the next open.
	/// </summary>
	List<string> newUnlockedItems = new List<string>();
    
	/// <summary>
	/// Currency name sent with the shop-started signal. GoToStoreTab parses it with Enum.Parse,
	/// which throws unless it names a Currency member.
	/// </summary>
	string insufficientCurrencyType = string.Empty;
    
	/// <summary>
	/// Queue of upgrade stars waiting to be stamped. StampStarEffect animates only the first entry
	/// and removes it when done.
	/// </summary>
	List<GameObject> starForAnimationStampGameObject = new List<GameObject>();
    
	Vector3 stampStarRotation = Vector3.zero;
	Vector3 stampStarScale = Vector3.one;
	/// <summary>
	/// World position for tutorial rows. It is taken from the MysteryBox row when that row is
	/// placed, and stays Vector3.zero until then.
	/// </summary>
	Vector3 tutorialElementPos = Vector3.zero;
    
	/// <summary>
	/// Group or item names the player can currently afford in soft currency. Refilled on each
	/// call-to-action check.
	/// </summary>
	List<string> _availableItems = new List<string>();

	/// <summary>
	/// Each frame, turns the first queued star by -85 degrees per second and shrinks every axis by
	/// 3.2 per second until x scale is at or below 1. For example, a star at scale 1.8 takes 0.8 /
	/// 3.2 = 0.25 s. It then snaps the star to scale one with no rotation, triggers the row's
	/// Shake, and dequeues it.
	/// </summary>
	void StampStarEffect()
	{
		if(starForAnimationStampGameObject.Count > 0)
		{
			stampStarRotation = starForAnimationStampGameObject [0].transform.localRotation.eulerAngles;      
			stampStarScale = starForAnimationStampGameObject [0].transform.localScale;
            
			// Rates are scaled by Time.deltaTime, so the animation takes the same time at any
			// frame rate.
			stampStarRotation.z -= 85.0f * Time.deltaTime;
			stampStarScale.x -= 3.2f * Time.deltaTime;
			stampStarScale.y -= 3.2f * Time.deltaTime;
			stampStarScale.z -= 3.2f * Time.deltaTime;

			starForAnimationStampGameObject [0].transform.localRotation = Quaternion.Euler (stampStarRotation);
			starForAnimationStampGameObject [0].transform.localScale = stampStarScale;

			if (starForAnimationStampGameObject [0].transform.localScale.x <= 1.0f)
			{          
				if (starForAnimationStampGameObject.Count == 0)
				{
					m_updater -= StampStarEffect;
					starForAnimationStampGameObject.Clear();
					starForStampGameObject = null;
					starForStampShopListItem = null;
				}

				// The last step usually overshoots below 1, so the scale and rotation are snapped
				// back to exact rest values.
				starForAnimationStampGameObject [0].transform.localScale = Vector3.one;
				starForAnimationStampGameObject [0].transform.localRotation = Quaternion.Euler (Vector3.zero);
				// starForStampShopListItem is set by BuyPowerup to the row whose star is being
				// stamped.
				starForStampShopListItem.shakeAnimator.SetTrigger("Shake");
				starForAnimationStampGameObject.Remove(starForAnimationStampGameObject[0]);

			}
		}
	}
	
	private ShopListItem starForStampShopListItem;
	/// <summary>
	/// BuyPowerup sets this before refilling the row. FillItem compares each full star against it,
	/// so the refill leaves the animating star's transform alone.
	/// </summary>
	private GameObject starForStampGameObject;
	/// <summary>
	/// Tutorial rows are parented to the shop root, not to a tab content. These fields are the only
	/// references to them.
	/// </summary>
	private GameObject tutorialMysteryBoxElement;
	private GameObject tutorialUpgradeElement;
	/// <summary>
	/// After the delay, starts the first-upgrade tutorial if Invisibility is unlocked and that
	/// tutorial has not been shown. It pulses the hand and locks the other tabs and the close
	/// button. RefreshPowerupItem unlocks them once the first upgrade is bought.
	/// </summary>
	private System.Collections.IEnumerator TryToStartTutorial(float delay)
	{
		yield return new WaitForSeconds(delay);
		if(mapStateModel.ItemIsUnlocked("Invisibility") && !mapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			tutorialHand.transform.GetComponent<Pulsar>().StartPulse(false);
			
			unpressedFreeStuffButton.interactable = false;
			unpressedStoreButton.interactable = false;
			closeButton.interactable = false;
			
			scrollList.content = contentFreeStuff;
			analytics.TutorialStepStartEvent("TUTORIAL_SHOP_2");
		}
	}
	
	/// <summary>
	/// Scratch value shared with the two counters below. CountPurchesedItemsInPackage fills all
	/// three and CheckAllClassesPack reads and resets them, so each row's counting must be followed
	/// by that check.
	/// </summary>
	private string groupPackCostItemId = string.Empty;
	/// <summary>
	/// Chained by OnShopModalStarted. After a close, the first call only sets openShop and the next
	/// call opens. For example, it is chained in frame N, the first Update sets openShop, and the
	/// following Update activates the shop and unchains this handler. If openShop is still true, it
	/// opens on the first call.
	/// </summary>
	private void OpenShopInNextFrame()
	{
		
		if(openShop)
		{
			// OnShopModalStarted has already run EnableTab on the forced tab. GoToStoreTab then
			// switches to STORE unless that was the forced tab, scrolls by currency, and
			// pressedTab is set back to the forced value.
			if (forcedTab != ShopTabs.NONE)
			{
				GoToStoreTab(insufficientCurrencyType);
				pressedTab = forcedTab;
				forcedTab = ShopTabs.NONE;
			}
			gameObject.SetActive(true);
			shopOpenedSignal.Dispatch();
			// The tutorial check waits 0.2 s after activation before touching the hand and
			// buttons.
			StartCoroutine(TryToStartTutorial(0.2f));
			m_updater -= OpenShopInNextFrame;
		}
		else
		{
			openShop = true;
		}
	}
	
	protected override void OnDestroy()
	{
		// Removes the lifetime subscriptions made in Awake and Start, along with the
		// visibility-bound ones.
		base.OnDestroy();
		shopModalStarted.RemoveListener(OnShopModalStarted);
		newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
		modelSyncCompletedSignal.RemoveListener(OnModelSyncCompletedSignal);
		RemoveShopListeners();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		// Signals that change what is on screen are only listened to while the shop is active.
		// OnDisable removes the same set.
		AddShopListeners();
	}

	protected override void OnDisable()
	{
		base.OnDisable();
		RemoveShopListeners();
	}
	
	/// <summary>
	/// Reused list for the one reward granted after a rewarded ad. It is cleared before each
	/// dispatch.
	/// </summary>
	private List<TabTale.GameElementData> gameElementsData = new List<TabTale.GameElementData>();

	/// <summary>
	/// AddShopListeners is itself a handler of the mystery-box reward-out signal, so closing a
	/// reward re-runs this method. RemoveShopListeners removes both handlers of that signal.
	/// </summary>
	void AddShopListeners()
	{
		shopPopupAnimationInFinished.AddListener(OnShopPopupAnimationInFinished);
		shopPopupAnimationOutFinished.AddListener(OnShopPopupAnimationOutFinished);
		currencyStateChanged.AddListener(OnCurrencyStateChanged);
		singleUseItemQuantuityChanged.AddListener(OnSingleUseItemQuantuityChanged);
		rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);
		buyNotificationPopupAnimationOutFinished.AddListener(OnBuyNotificationPopupAnimationOutFinished);
		socialLoginCompletedSignal.AddListener(OnSocialLoginCompletedSignal);
		modalMysteryBoxRewardOutFinished.AddListener(AddShopListeners);
		modalMysteryBoxRewardOutFinished.AddListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
	}

	private void RemoveShopListeners()
	{
		shopPopupAnimationInFinished.RemoveListener(OnShopPopupAnimationInFinished);
		shopPopupAnimationOutFinished.RemoveListener(OnShopPopupAnimationOutFinished);
		currencyStateChanged.RemoveListener(OnCurrencyStateChanged);
		singleUseItemQuantuityChanged.RemoveListener(OnSingleUseItemQuantuityChanged);
		rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);
		buyNotificationPopupAnimationOutFinished.RemoveListener(OnBuyNotificationPopupAnimationOutFinished);
		socialLoginCompletedSignal.RemoveListener(OnSocialLoginCompletedSignal);
		modalMysteryBoxRewardOutFinished.RemoveListener(AddShopListeners);
		modalMysteryBoxRewardOutFinished.RemoveListener(RefreshCurrencyChangeTextAfterMysteryBoxClose);
	}

	/// <summary>
	/// Both ignore their argument and rebuild every row through RefreshAllItems.
	/// </summary>
	void RefreshAllItemsAfterRestore(bool b)
	{
		Debug.LogError ("+++ Shop RefreshAllItemsAfterRestore");
		RefreshAllItems ();
	}
	
	void RefreshAllItemsAfterPurchased(PurchaseIAPResult b)
	{
		RefreshAllItems ();
	}

	#region Unity's back button logic
	public void SubscribeToBackButtonEvent()
	{
	}

	public void UnSubscribeFromBackButtonEvent()
	{
	}

	/// <summary>
	/// Returning true reports the back press as handled after the shop starts closing.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		OnClickHandlerClose();
		return true;
	}
	#endregion
	#region Signals

	/// <summary>
	/// Re-dispatching the currency signal makes OnCurrencyStateChanged redraw the balance and the
	/// call-to-action marks after a mystery box reward.
	/// </summary>
	void RefreshCurrencyChangeTextAfterMysteryBoxClose()
	{
		currencyStateChanged.Dispatch();
	}
	#endregion

	/// <summary>
	/// Set only by EnableTab. CheckCallToActionMarks reads isUpgradeTab to hide the upgrades tab
	/// mark while that tab is open.
	/// </summary>
	private bool isUpgradeTab;
	private bool isFreeTab;
	private bool isStoreTab;

	/// <summary>
	/// Reports a shop-entered event on every call, even when the tab is already open. It points the
	/// scroll at the tab's content, shows exactly one pressed or unpressed graphic per tab, and
	/// shows only the chosen content.
	/// </summary>
	void EnableTab(ShopTabs tab)
	{
		bool enableUpgrades = (tab == ShopTabs.UPGRADES);
		isUpgradeTab = enableUpgrades;
        
		bool enableFree = (tab == ShopTabs.FREE_STUFF);
		isFreeTab = enableFree;
        
		bool enableStore = (tab == ShopTabs.STORE);
		isStoreTab = enableStore;

		ReportShopToAnalytics(tab.ToString(), tab.ToString(), "SHOP");
		if (isUpgradeTab)
			scrollList.content = contentUpgrades;
		else if(isFreeTab)
			scrollList.content = contentFreeStuff;
		else if(isStoreTab)
			scrollList.content = contentStore;

		pressedUpgradesButton.gameObject.SetActive(enableUpgrades);
		unpressedUpgradesButton.gameObject.SetActive(!enableUpgrades);

		pressedFreeStuffButton.gameObject.SetActive(enableFree);
		unpressedFreeStuffButton.gameObject.SetActive(!enableFree);
		
		pressedStoreButton.gameObject.SetActive(enableStore);
		unpressedStoreButton.gameObject.SetActive(!enableStore);
        
		contentUpgrades.gameObject.SetActive(enableUpgrades);
		contentFreeStuff.gameObject.SetActive(enableFree);
		contentStore.gameObject.SetActive(enableStore);
        
		pressedTab = tab;
	}
	
	/// <summary>
	/// Enables the memorized rewarded-video row when an ad is ready and the network is up,
	/// otherwise shows its not-available label. It also writes interactableBuyButton, which
	/// FillItem reads at its end, so readiness decides that row's final button state.
	/// </summary>
	void CheckIsVideoReadyAndSetElementsForBuyButton()
	{
		if(rvMemorizedShopListItem != null)
		{
			if(rewardedAds.IsAdReady() && networkCheck.HasInternetConnection())
			{
				rvMemorizedShopListItem.buyButton.interactable = true;
				interactableBuyButton = true;
				rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(true);
				rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(true);
				rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(false);
			}
			else
			{
				rvMemorizedShopListItem.buyButton.interactable = false;
				interactableBuyButton = false;
				rvMemorizedShopListItem.buyButtonImage.gameObject.SetActive(false);
				rvMemorizedShopListItem.priceLabelPrefix.gameObject.SetActive(false);
				rvMemorizedShopListItem.notAvailableLabel.gameObject.SetActive(true);
			}
		}
	}
	/// <summary>
	/// Takes the value of the last asset whose id is "prefabPath", loads it with Resources.Load and
	/// instantiates it. Returns null when no such asset exists. LoadShopItem treats a null row as a
	/// failed load.
	/// </summary>
	GameObject InstantiateItemPrefab(List<AssetData> assets)
	{
		string prefabPath = string.Empty;
		foreach (AssetData asset in assets)
		{
			if(asset.id == "prefabPath")
				prefabPath = asset.value;
		}
        
		if (prefabPath == string.Empty)
		{
			Debug.LogError("Not possible populate this item because prefabPath is not found!");
			return null;
		}
        
		var theObject = Resources.Load(prefabPath);
		return Instantiate(theObject) as GameObject;
	}
    
	/// <summary>
	/// Scratch state for a single FillItem call. Each call resets or recomputes it, so it carries
	/// nothing between rows.
	/// </summary>
	int currentItemLevel;
	bool interactableBuyButton;
	bool freeUpgrade;
	bool itemIsUpgradebale;
	/// <summary>
	/// Set to the "Default" map config in OnShopModalStarted before any row is built. FillItem
	/// reads its unlocks map.
	/// </summary>
	MapConfigData mapConfigData;
	/// <summary>
	/// Writes one row's prices, texts, markers, stars and button state from item and group config.
	/// Builds and refreshes share it. Every call adds a buy listener, so refreshes pass refresh =
	/// true to clear the old one first. Without that, one tap would buy twice.
	/// </summary>
	void FillItem(GameObject item, ItemConfigData data, ItemGroupConfigData groupData, bool refresh = false)
	{
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		shopListItem.itemConfigData = data;
		shopListItem.itemGroupConfigData = groupData;
		interactableBuyButton = true;
		freeUpgrade = false;

		//if it is common shop item
		if(data.iapConfigId == string.Empty || data.iapConfigId == "EMPTY")
		{
			// Powerups, single-use rewards and tutorial rows show a currency price. Each currency
			// cost overwrites the icon and label, so with several costs the last one is shown.
			if(data.itemType == TabTale.ItemType.Powerup || (data.itemType == TabTale.ItemType.Reward && groupData.category == "Single Use") || groupData.category == "Tutorial Shop")
			{
				shopListItem.priceIconHolder.gameObject.SetActive (data.costs.Count > 0);
				foreach(GameElementData cost in data.costs)
				{
					if(cost.type == GameElementType.Currency)
					{
						// Enum.Parse throws if a cost key is not a Currency member name.
						Currency currency = (Currency)Enum.Parse(typeof(Currency),cost.key);
						if(currency == Currency.SOFT)
							shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
						else if(currency == Currency.HARD)
							shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;

						if(shopListItem.priceLabelAdditional == null)
						{
							shopListItem.priceLabel.text = cost.value.ToString();
							// A zero cost shows the free text once Invisibility is unlocked.
							// Example: cost 0 sets freeUpgrade true and interactableBuyButton
							// false, and the method's last line (buyButton.interactable) still enables it.
							if(mapStateModel.ItemIsUnlocked("Invisibility") && shopListItem.freeText != null)
							{
								shopListItem.priceLabel.gameObject.SetActive(cost.value > 0);
								shopListItem.priceIconHolder.gameObject.SetActive(cost.value > 0);
							    shopListItem.freeText.gameObject.SetActive(cost.value == 0);
								freeUpgrade = cost.value == 0;
								interactableBuyButton = cost.value > 0;
							}
						}
						else
						{
							// Rows that have an additional price label show the cost there and
							// hide the main label, and the free-text rule above does not apply to
							// them.
							shopListItem.priceLabel.gameObject.SetActive(false);
							shopListItem.priceLabelAdditional.gameObject.SetActive(true);
							shopListItem.priceLabelAdditional.text = cost.value.ToString();
						}
					}
				}
				
			}
			else if(data.itemType == TabTale.ItemType.Reward)
			{
				shopListItem.buyButton.gameObject.SetActive(true);
				// The rewarded-video row is remembered so later ad-readiness checks can update it
				// without a rebuild.
				if(data.category == "RewardVideo")
				{
					rvMemorizedShopListItem = item.GetComponent<ShopListItem>();
					CheckIsVideoReadyAndSetElementsForBuyButton();
				}
				else if(data.id == "FbConnect")
				{
					// PlayerPrefs.GetInt returns 0 for a missing key, so the row is hidden unless
					// the social-network setting was stored as non-zero.
					if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
						shopListItem.gameObject.SetActive(false);

					shopListItem.buyButton.gameObject.SetActive(false);
					
					// Logged-out players get a connect button, with any earlier listener cleared
					// first. Logged-in players see the claimed button.
					if(!generalServices.FacebookIsLoggedInAndVerified())
					{
						shopListItem.FbConnectButton.gameObject.SetActive(true);
						shopListItem.FbConnectButton.onClick.RemoveAllListeners();
						shopListItem.FbConnectButton.onClick.AddListener(OnClickHandlerFbConnect);
					}
					else
					{
						shopListItem.claimedButton.gameObject.SetActive(true);
						shopListItem.FbConnectButton.gameObject.SetActive(false);
					}
				}
				else
				{
					if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
						shopListItem.gameObject.SetActive(false);

					// Other rewards show the granted amount on the price label. With several
					// currency rewards the last one is shown.
					RewardItemConfigData itemData = rewardItemConfigModel.GetItemById(data.itemTypeKey);
					foreach(GameElementData reward in itemData.rewards)
					{
						if(reward.type == GameElementType.Currency)
						{
							Currency currency = (Currency)Enum.Parse(typeof(Currency),reward.key);
							if(shopListItem.priceIconHolder != null)
							{
								if(currency == Currency.SOFT)
									shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.softCurrencyImage;
								else if(currency == Currency.HARD)
									shopListItem.priceIconHolder.sprite = itemServices.mapImagesHolder.hardCurrencyImage;
								
								shopListItem.priceLabel.text = reward.value.ToString();
							}
						}
					}
				}
			}
			
		}
		else
		{
			if(shopListItem.itemConfigData != null)
			{
				// Boost store items show a checkmark instead of a buy button once the item is in
				// the inventory.
				if(shopListItem.itemConfigData.category == "Boost" && shopListItem.onCheckmark != null)
				{
					shopListItem.onCheckmark.SetActive(inventoryStateModel.HasItem(shopListItem.itemConfigData.id));
					shopListItem.buyButton.gameObject.SetActive(!inventoryStateModel.HasItem(shopListItem.itemConfigData.id));
				}
			}
			
			shopListItem.priceLabel.text = billingService.GetLocalizedPriceString(data.iapConfigId);
		}

		// Each property id updates its own element. bool.Parse throws unless the value is "true"
		// or "false", case-insensitively.
		foreach(GenericPropertyData property in data.properties)
		{
			if(property.id == "title")
				shopListItem.title.text = property.value;
			if(property.id == "description")
				shopListItem.description.text = property.value;
			if(property.id == "image")
			{
				if(property.type == PropertyType.Image)
				{
					itemServices.SetImageOnItemHolder(shopListItem.imageHolder, property.value);
				}
				else
				{
					Debug.LogError ("Item image in shop have a wrong type in editor!");
				}
			}
			if(property.id == "marker")
			{
				shopListItem.marker.gameObject.SetActive(true);
				shopListItem.markerText.text = property.value;
			}
			if(property.id == "priceLabelPrefix")
			{
				shopListItem.priceLabelPrefix.text = property.value;
			}
			if(property.id == "doubleMark")
			{
				shopListItem.doubleMark.gameObject.SetActive(bool.Parse(property.value));
			}
			if(property.id == "markerPopular")
			{
				shopListItem.markerPopular.gameObject.SetActive(bool.Parse(property.value));
			}
			if(property.id == "markerBest")
			{
				shopListItem.markerBest.gameObject.SetActive(bool.Parse(property.value));
			}
		}

		//for HC Items show number of that items in inventory
		if(itemServices.GetPropertyFromItemDataById(data, "showCounterLabel") != string.Empty)
		{
			int quantity = inventoryStateModel.GetQuantity(data.id);
			shopListItem.quantityLabel.text = "YOU HAVE: " + quantity.ToString();
			shopListItem.quantityLabel.transform.gameObject.SetActive(true);
		}

		if (refresh)
		{
			shopListItem.buyButton.onClick.RemoveAllListeners();
		}

		// Rows with a claimed button swap to it once the item is owned. Its listener is cleared
		// before it is added, so one tap makes one call however often the row is refilled.
		if (shopListItem.claimedButton != null && data.id != "FbConnect")
		{
			bool hasItem = inventoryStateModel.HasItem(data.id);
			shopListItem.buyButton.gameObject.SetActive(!hasItem);
			shopListItem.claimedButton.gameObject.SetActive(hasItem);
			shopListItem.claimedButton.onClick.RemoveAllListeners();
			shopListItem.claimedButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, data.id, false));
		}
		
		// Level and upgradeability are recomputed for each row. They decide the status text and
		// the stars below.
		currentItemLevel = itemServices.GetLevelOfItem(groupData);
		itemIsUpgradebale = itemServices.isUpgradebale(groupData);
		if(itemIsUpgradebale || data.category == "Single Use")
		{
			// Finds the map number that unlocks this group: the last unlocks entry whose value is
			// the group id, with its key parsed as an int. For example, {"4": id} gives "FINISH
			// LEVEL 4". A non-numeric key leaves 0.
			int mapNumber = 0;
			foreach (KeyValuePair<string, string> pair in mapConfigData.unlocks)
			{
				if(pair.Value == groupData.id)
				{
					int.TryParse(pair.Key, out mapNumber);
				}
			}
			// The checks run in order: still locked at level 0, then at or above the item count,
			// then hearts already full. Only the first matching case sets the status.
			if(!mapStateModel.ItemIsUnlocked(groupData.id) && currentItemLevel == 0)
			{
				shopListItem.statusLabel.text = "FINISH \n LEVEL " + mapNumber;
				interactableBuyButton = false;
			}
			else if(currentItemLevel >= groupData.items.Count)
			{
				shopListItem.statusLabel.text = "MAX \n LEVEL";
				interactableBuyButton = false;
			}
			else if(data.id == "MaxOutHearts" && energySystemService.IsEnergyFull)
			{
				shopListItem.statusLabel.text = "MAX \n HEARTS";
				interactableBuyButton = false;
			}

		    
			if (itemIsUpgradebale)
			{
			    
				// Stars are drawn only when the prefab has exactly five empty and five full stars.
				// Star i is full when i + 1 <= level. For example, level 3 fills stars 0-2 and
				// activates empty stars 3 and 4.
				int maxStarsEmpty = shopListItem.emptyUpgradeStars.Length;
				int maxStarsFull = shopListItem.fullUpgradeStars.Length;

				if(maxStarsEmpty == 5 && maxStarsFull == 5)
				{
					for (int i = 0; i <= 4; i++)
					{
						if(i + 1 <= currentItemLevel)
						{
							shopListItem.fullUpgradeStars[i].SetActive(true);
							// Stars other than the one being stamped are reset to rest. When the
							// stamped star is the only one queued, StampStarEffect is chained
							// once, using -= then +=.
							if(shopListItem.fullUpgradeStars[i] != starForStampGameObject)
							{
								shopListItem.fullUpgradeStars[i].transform.localScale = Vector3.one;
								shopListItem.fullUpgradeStars[i].transform.localRotation = Quaternion.Euler (Vector3.zero);
							}
							else if((shopListItem.fullUpgradeStars[i] == starForStampGameObject) && starForAnimationStampGameObject.Count == 1)
							{
								m_updater -= StampStarEffect;
								m_updater += StampStarEffect;
							}
						}
						else if(i + 1 == currentItemLevel)
						{
							Debug.LogError("++++++ " + currentItemLevel + " / " + shopListItem.fullUpgradeStars[i].GetInstanceID() + " // " + shopListItem.fullUpgradeStars[i].name + " / " + item.name);
						}
						else
							shopListItem.emptyUpgradeStars[i].SetActive(true);
					}
				}
			}

			// Price and icon are hidden whenever the row cannot be bought. The status text
			// replaces them, except on a free upgrade, where the free text shows.
			shopListItem.priceLabel.gameObject.SetActive(interactableBuyButton);
			shopListItem.priceIconHolder.gameObject.SetActive(interactableBuyButton);
            
			if(!freeUpgrade)
				shopListItem.statusLabel.gameObject.SetActive(!interactableBuyButton);
		}

		// A free upgrade stays clickable even though interactableBuyButton was cleared for it.
		shopListItem.buyButton.interactable = interactableBuyButton || freeUpgrade;
		
		// The lambda captures this call's group and item ids, so after a refill the click buys the
		// item the row now shows.
		shopListItem.buyButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, data.id, false));
		
		if(data.id == "MysteryBox")
		{
			// Only the MysteryBox row gets the prize-list button. Its listener is cleared first
			// because refills reach this line again.
			shopListItem.showPrizesButton.gameObject.SetActive(true);
			shopListItem.showPrizesButton.onClick.RemoveAllListeners();
			shopListItem.showPrizesButton.onClick.AddListener(ShowPrizeList);
		}

		// The row is renamed to the item id. RefreshAllItems looks up the item config by this
		// name, and CheckCallToActionMarks matches it against affordable items.
		item.name = data.id;
	}
	
	private void ShowPrizeList()
	{
		// Opens the prize list as a masked modal, then tells it which box's prizes to show.
		modalityManager.Add (new AppModalHandle ("Prefabs/MysteryBox/MysteryBoxPrizeListView", IModalMaskType.Masked), true, true);
		modalMysteryBoxPrizeListStarted.Dispatch ("MysteryBoxNormal");
	}

	/// <summary>
	/// Instantiates the item's prefab and fills it. Refreshes later call FillItem directly on the
	/// same object.
	/// </summary>
	GameObject PopulateItem(ItemConfigData data, ItemGroupConfigData groupData)
	{
		GameObject result = InstantiateItemPrefab(data.assets);
		FillItem(result, data, groupData);
		return result;
	}
    
	/// <summary>
	/// Builds a pack row. Repeated item ids are merged by adding quantities, so [A x1, A x2, B]
	/// becomes [A x3, B]. The merged list is sorted by index, each item's pack image fills the slot
	/// at its sorted position, and the PackCost item supplies the localized price.
	/// </summary>
	GameObject PopulateItemPack(ItemGroupConfigData groupData)
	{
		GameObject result = InstantiateItemPrefab(groupData.assets);
        
		// Fill ShopListItem bottom
		ShopListItem shopListItem = result.GetComponent<ShopListItem>();
		shopListItem.itemConfigData = null;
		shopListItem.itemGroupConfigData = groupData;
        
		shopListItem.packPart.SetActive(true);

		List<ItemConfigData> items = new List<ItemConfigData>();
		foreach (string itemID in groupData.items)
		{
			ItemConfigData item = itemConfigModel.GetItem(itemID);
			bool duplicate = false;
			foreach (ItemConfigData newItem in items)
			{
				if (newItem.id == item.id)
				{
					// The merge adds into the row's own copy, so the model's item keeps its
					// quantity however often the pack is populated.
					newItem.quantity += item.quantity;
					duplicate = true;
					break;
				}
			}

			if (!duplicate)
				items.Add((ItemConfigData)item.Clone());
		}

		// Sorts ascending by config index. List.Sort is not stable, so items that share an index
		// can come out in either order.
		items.Sort((ItemConfigData x, ItemConfigData y) => {
			
			if (x.index < y.index)
			{
				return -1;
			}
			
			if (x.index > y.index)
			{
				return 1;
			}
			return 0;
		});
		
		for (int i = 0; i < items.Count; i++)
		{
			// The PackCost item must sit last, which means config indexes must run 0..Count-1
			// after merging. For example, with three distinct items a PackCost at index 2 passes
			// and one at index 1 logs and stops filling the rest.
			if(items[i].itemType == ItemType.PackCost && items[i].index < items.Count - 1)
			{
				Debug.LogError("PackCost item in items must have highest index in group! Check indexes for item " + items[i].id);
				break;
			}
			
			if(items[i].itemType != ItemType.PackCost)
			{
				foreach(GenericPropertyData property in items[i].properties)
				{
					// Slots are indexed by sorted position, so packImageHolders and
					// packQuantityTexts need an entry at every position that has a packImage.
					// "N00" formats with group separators and no decimals, so 1500 shows as
					// "x1,500" in an English culture.
					if(property.id == "packImage" && shopListItem.packImageHolders.Count > 0)
					{
						shopListItem.packImageHolders[i].transform.parent.gameObject.SetActive (true);
						shopListItem.packQuantityTexts[i].enabled = items[i].GetId() != "RemoveAds";
						shopListItem.packQuantityTexts[i].text = "x" + items[i].quantity.ToString("N00");
						shopListItem.packQuantity.Add (items[i].quantity);

						if (property.type == TabTale.PropertyType.Image)
							itemServices.SetImageOnItemHolder (shopListItem.packImageHolders[i], property.value);
						else
							Debug.LogError ("Item image in shop have a wrong type in editor!");
					}
				}
			}
			else
			{
				shopListItem.priceLabel.text = billingService.GetLocalizedPriceString(items[i].iapConfigId);
			}
			
		}
		
		foreach(GenericPropertyData property in groupData.properties)
		{
			if(property.id == "title")
				shopListItem.title.text = property.value;
			if(property.id == "description")
				shopListItem.description.text = property.value;
			if(property.id == "image")
			{
				itemServices.SetImageOnItemHolder(shopListItem.imageHolder, property.value);
			}
		}
        
		// Only rows with a checkmark track ownership. Owning the PackCost item shows the checkmark
		// and hides buy. The counters are reset, filled per item and consumed by
		// CheckAllClassesPack before the other completion checks.
		if (shopListItem.onCheckmark != null)
		{
			countPurchesedItems = 0;
			countItemsWithIAPConfigId = 0;
			groupPackCostItemId = string.Empty;

			for (int i = 0; i < groupData.items.Count; i++)
			{
				if (itemConfigModel.GetItem(groupData.items[i]).itemType == ItemType.PackCost)
				{
					shopListItem.onCheckmark.SetActive (inventoryStateModel.HasItem (itemConfigModel.GetItem(groupData.items[i]).id));
					shopListItem.buyButton.gameObject.SetActive(!inventoryStateModel.HasItem (itemConfigModel.GetItem(groupData.items[i]).id));
				}
				CountPurchesedItemsInPackage(groupData.id, groupData.items[i]);
			}
			CheckAllClassesPack(shopListItem);
			CheckUnlockAllPackage(shopListItem, groupData.id);
			if(groupData.id == "AllCostumesUnlock")
			{
				CheckAllCostumes(shopListItem);
			}
		}
		// An empty item id sends the click down the pack branch of OnClickHandlerBuyInStore, which
		// for these categories calls BuyPackIAPItem.
		shopListItem.buyButton.onClick.AddListener(() => OnClickHandlerBuyInStore(groupData.id, string.Empty, true));
		
		// Pack rows are named after the group's name, not an item id. RefreshAllItems never looks
		// up an item by a pack row's name.
		result.name = groupData.name;
		return result;
	}
    
	void ParentAndSetInitialPosAndScale(GameObject item, GameObject content)
	{
		// Setting transform.parent keeps the world position, so the local scale and position are
		// reset right after to start each row at the content origin.
		item.transform.parent = content.transform;
		item.transform.localScale = new Vector3 (1f, 1f, 1f);
		item.transform.localPosition = new Vector3 (0f, 0f, 0f);
	}
    
	void AddTutorialElementInShopContent(GameObject item, GameObject scrollContent)
	{
		ParentAndSetInitialPosAndScale (item, scrollContent);
		// Tutorial rows are placed at a world position taken from the MysteryBox row, so that row
		// must be placed before them to get a non-zero position.
		item.transform.position = tutorialElementPos;
	}
    
	/// <summary>
	/// Stacks a row below the content's current last child and grows the content. With no rows, the
	/// offset is 0 + 15 = 15. With a previous row at y = -15 and height 200, the offset is 15 + 200
	/// + 15 = 230. The content height is (rows + 1) × (this row's height + 30) plus 25; for a
	/// second 200-high row that is 2 × 230 + 25 = 485.
	/// </summary>
	void AddInShopContent(GameObject item, GameObject scrollContent, bool loadInWrappedInnerContent = false)
	{
		float firstItemPosYOffsetCorrection = loadInWrappedInnerContent ? 0 : 0;
		float space = 15;
		float contentHeightOffsetCorrection = 25;
		float prevItemPosY=0, prevItemHeight=0, itemPosYOffset=0;
		// In wrapped mode one child of the content is not counted as a row. The previous item is
		// still read from the last child.
		int childCount = loadInWrappedInnerContent ? scrollContent.transform.childCount - 1 : scrollContent.transform.childCount;

		if (childCount > 0)
		{
			// The previous row is measured before the new one is parented, so the new row never
			// measures itself.
			Transform prevItem = scrollContent.transform.GetChild(scrollContent.transform.childCount-1);
			prevItemPosY = prevItem.localPosition.y;
			prevItemHeight = prevItem.GetComponent<RectTransform>().GetHeight();
		}
		
		ParentAndSetInitialPosAndScale (item, scrollContent);
		float currentItemHeight = item.GetComponent<RectTransform>().GetHeight();

		itemPosYOffset = childCount > 0 ? Mathf.Abs(prevItemPosY) + (prevItemHeight) + space : firstItemPosYOffsetCorrection + space;
		float contentHeight = (childCount + 1) * (currentItemHeight + 2 * space) + firstItemPosYOffsetCorrection;

		scrollContent.GetComponent<RectTransform>().SetHeight(contentHeight + contentHeightOffsetCorrection);
		Vector3 itemPos = item.transform.localPosition;
		itemPos.y -= itemPosYOffset;
		item.transform.localPosition = itemPos;

		if (item.name == "MysteryBox")
		{
			// Remembers the MysteryBox row's world position, raised by 0.02, as the spot where
			// tutorial rows are placed.
			tutorialElementPos = item.transform.position + new Vector3(0f, 0.02f, 0f);
		}
	}

	int countPurchesedItems = 0;
	int countItemsWithIAPConfigId = 0;
	/// <summary>
	/// Builds and places one group's row. Returns false when the group has no items, when its level
	/// is above its item count, or when the prefab failed to load. Tutorial Shop groups return true
	/// without joining allItems or a tab content.
	/// </summary>
	bool LoadShopItem(ItemGroupConfigData groupData, GameObject content, bool loadInWrappedInnerContent)
	{
	    if (groupData.items.Count == 0)
		{
			Debug.LogError("Not found items for this group! groupID = " + groupData.id);
			return false;
		}
		
		GameObject itemResult = null;
		if(groupData.type == ItemType.Pack)
		{
			itemResult = PopulateItemPack(groupData);
		}
		else
		{
			// A level above the item count skips the row. For example, level 6 in a five-item
			// group shows nothing.
			if(itemServices.GetLevelOfItem(groupData) > groupData.items.Count)
			{
				return false;
			}
			itemResult = PopulateItem(itemServices.GetItemForPopulate(groupData), groupData);
		}
		
		if(itemResult != null)
		{

			if(groupData.category == "Tutorial Shop")
			{
				if(!mapStateModel.IsMysteryBoxTutorialShown() && itemResult.name == "MysteryBoxTutorial")
				{
					analytics.TutorialStepStartEvent("MYSTERY_BOX_TUTORIAL");
					
					// Before the mystery-box tutorial, a soft balance of 2500 or less gains 2500,
					// so 1000 becomes 3500 while 3000 stays as it is.
					if(currencyStateModel.GetCurrency(Currency.SOFT).value <= 2500)
					{
						currencyStateModel.IncreaseCurrency(Currency.SOFT, 2500);
					}
					
					tutorialMysteryBoxElement = itemResult;
					AddTutorialElementInShopContent(itemResult, gameObject);
				}
				else if(!mapStateModel.IsTutorialFirstPowerupUpgradeShown() && itemResult.name == "UpgradeTutorial")
				{
					// Before the first-upgrade tutorial, a soft balance of 2000 or less gains
					// 2000.
					if(currencyStateModel.GetCurrency(Currency.SOFT).value <= 2000)
					{
						currencyStateModel.IncreaseCurrency(Currency.SOFT, 2000);
					}
					
					tutorialUpgradeElement = itemResult;
					AddTutorialElementInShopContent(itemResult, gameObject);
				}
				return true;
			}

			AddInShopContent(itemResult, content, loadInWrappedInnerContent);
			// Registers the row so refills, buys and call-to-action checks can find it by group
			// id.
			allItems.Add(groupData.id, itemResult);
			if(itemResult.name == "FbConnect")
			{
				notConnectedPart =  itemResult.transform.Find("NotConnectPart").gameObject.GetComponent<NotConnectedPart>();
			}
			return true;
		}
		else
		{
			Debug.LogError(groupData.category + " item not populated successful! itemID = " + groupData.id);
		}
		return false;
	}

	/// <summary>
	/// Shifts the content down by the total height of every child of its parent, the content itself
	/// included. For example, a 100-high header and a 300-high content move it down 400.
	/// </summary>
	void MoveDownWrappedContent(GameObject content)
	{
		float wrappedContentHeight=0;
		foreach (Transform child in content.transform.parent.GetChildren())
		{
			wrappedContentHeight += child.gameObject.GetComponent<RectTransform>().GetHeight();
		}
		
		Vector3 contentPosition = content.transform.localPosition;
		contentPosition.y -= wrappedContentHeight;
		content.transform.localPosition = contentPosition;
	}

	/// <summary>
	/// Sets the container's height to the sum of its children's heights, so the scroll range covers
	/// the wrapped sections.
	/// </summary>
	void CalculateAndSetHeight(GameObject scrollContent)
	{
		float postprocessedWrappedContentHeight = 0;
		
		foreach (Transform child in scrollContent.transform.GetChildren())
		{
			postprocessedWrappedContentHeight += child.gameObject.GetComponent<RectTransform>().GetHeight();
		}
		scrollContent.GetComponent<RectTransform>().SetHeight(postprocessedWrappedContentHeight);
	}
    
	/// <summary>
	/// Loads every group whose category matches, in list order. Rows go into
	/// categoryScrollContents[categoryName], and the scrollContent argument is only moved, resized
	/// and hidden. The counter counts matching groups, not successful loads, and a category with no
	/// groups hides its content.
	/// </summary>
	void LoadByCategory(List<ItemGroupConfigData> allGroupConfigDataList, GameObject scrollContent, string categoryName, bool loadInWrappedInnerContent = false)
	{
		int counter = 0;

		if(loadInWrappedInnerContent)
		{
			MoveDownWrappedContent(scrollContent);
		}
		
		foreach (ItemGroupConfigData itemGroupConfigData in allGroupConfigDataList)
		{
			if(itemGroupConfigData.category == categoryName)
			{
				counter++;
				LoadShopItem(itemGroupConfigData, categoryScrollContents[categoryName], loadInWrappedInnerContent);
			}
		}

		if(loadInWrappedInnerContent)
		{
			CalculateAndSetHeight(scrollContent.transform.parent.gameObject);
		}
		
		if(counter == 0)
			scrollContent.SetActive(false);
	}
    
	/// <summary>
	/// The "0,0" format adds group separators, so 12500 shows as "12,500". Below 1000 it would pad
	/// to two digits, turning 5 into "05", so small values use plain ToString.
	/// </summary>
	void ChangeCurrencyText()
	{
		int softValue = currencyStateModel.GetCurrency(Currency.SOFT).value;
		int hardValue = currencyStateModel.GetCurrency(Currency.HARD).value;
        
		softCurrency.text = (softValue >= 1000) ? String.Format("{0:0,0}", softValue) : softValue.ToString();
	}
    
	/// <summary>
	/// Stamps the new star after a successful upgrade. The index is the new level minus one,
	/// clamped at 0, so reaching level 3 stamps star 2. The star is queued and set as
	/// starForStampGameObject before the refill, so FillItem recognizes it and chains
	/// StampStarEffect.
	/// </summary>
	void BuyPowerup(string groupID, string itemID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig (groupID);
		int prevPowLevel = itemServices.GetLevelOfItem (groupData);
		contactingStoreOverlay.SetActive(true);
		storeManager.BuyItemGroup(groupID)
			.Done((result) =>
		      {
				if (result.resultCode == BuyItemResultCode.Success)
				{
					contactingStoreOverlay.SetActive(false);
					
			    	currentItemLevel = itemServices.GetLevelOfItem(groupData);
					if(groupData.category != "Tutorial Shop")
					{
						// Tutorial upgrades use the tutorial row, because those rows are not in
						// allItems.
						starForStampShopListItem = allItems[groupID].GetComponent<ShopListItem>();
					}
					else
					{
						starForStampShopListItem = tutorialUpgradeElement.GetComponent<ShopListItem>();
						analytics.TutorialStepCompleteEvent("TUTORIAL_SHOP_2");
					}
		    
					int tmp = currentItemLevel - 1;
					if(tmp < 0)
						tmp = 0;
					
					starForStampGameObject = starForStampShopListItem.fullUpgradeStars[tmp];
					starForAnimationStampGameObject.Add (starForStampShopListItem.fullUpgradeStars[tmp]);
					
					// Refilling updates stars, status and price for the new level. The analytics
					// event then gets the level before and after the purchase.
					RefreshPowerupItem(groupData);
					int curPowLevel = itemServices.GetLevelOfItem (groupData);
					analytics.SkillUpgradedEvent (prevPowLevel, curPowLevel, groupID, itemID);
					AnalyticsTransactionReport(groupID, itemID);
			    	currencyStateChanged.Dispatch();
					
				}
				else
				{
					// On failure the popup explains the result code, and an insufficient-currency
					// result later switches to the store tab.
					ShowNotificationPopup (result.resultCode, groupID, itemID);
					contactingStoreOverlay.SetActive(false);
				}
		    
		     });
	}
    
	void RefreshPowerupItem(ItemGroupConfigData groupData)
	{
		// The first Invisibility upgrade, or the upgrade tutorial row's, ends the locked tutorial
		// step: tabs and close are re-enabled and the hand moves to its holder.
		if((groupData.id == "Invisibility" || groupData.category == "Tutorial Shop") && itemServices.GetLevelOfItem(groupData) == 1)
		{
			scrollList.content = contentUpgrades;
			
			closeButton.interactable = true;
			unpressedFreeStuffButton.interactable = true;
			unpressedStoreButton.interactable = true;
			
			tutorialHand.transform.position = tutorialHandPosHolder.position;
			
			Quaternion tutorialHandRot = tutorialHandPosHolder.gameObject.GetComponent<RectTransform>().rotation;
			tutorialHand.GetComponent<RectTransform>().rotation = tutorialHandRot;
			
			mapStateModel.SetTutorialFirstPowerupUpgradeShown();
			analytics.TutorialStepStartEvent("TUTORIAL_SHOP_3");
		}
		
		RefillItem(groupData);
	}

	/// <summary>
	/// Refills from itemServices' choice of item for the group's current level, with refresh set so
	/// the old buy listener is cleared.
	/// </summary>
	void RefillItem(ItemGroupConfigData groupData)
	{
		// Tutorial rows are kept out of allItems; the upgrade tutorial's row is its own element.
		GameObject item = groupData.category != "Tutorial Shop" ? allItems[groupData.id] : tutorialUpgradeElement;
		ItemConfigData itemConfigData = itemServices.GetItemForRefreshOrUnlock(groupData);
		FillItem(item, itemConfigData, groupData, true);
	}

	/// <summary>
	/// Records the item as owned at most once, then swaps the row's buy button for its checkmark
	/// when it has one.
	/// </summary>
	void MarkAsBought(ShopListItem sopListItem, string itemID)
	{
		AddToInventoryIfNotExist(itemID);
		if (sopListItem.onCheckmark != null)
		{
			sopListItem.onCheckmark.SetActive (true);
			sopListItem.buyButton.gameObject.SetActive(false);
		}
	}
    
	/// <summary>
	/// Counts the combined pack as bought once its three parts are owned separately, even though
	/// its own cost item was never bought.
	/// </summary>
	void CheckUnlockAllPackage(ShopListItem shopListItem, string groupID)
	{
		if (groupID == "UnlockAllStaff" && !inventoryStateModel.HasItem ("FullPackCost") &&
		    inventoryStateModel.HasItem ("AllCostumesUnlockCost") &&
		    inventoryStateModel.HasItem ("AllClassesUnlockCost") &&
		    inventoryStateModel.HasItem ("RemoveAds"))
		{
			Debug.LogError("+++ CheckUnlockAllPackage MarkAsBought: FullPackCost");
			MarkAsBought(shopListItem, "FullPackCost");
		}
	}
    
	/// <summary>
	/// Only the CorridorDoors group is counted. Each store-priced, non-PackCost item counts, and
	/// counts as purchased when owned or when its door is already unlocked. The group's PackCost id
	/// is remembered for the check that follows.
	/// </summary>
	void CountPurchesedItemsInPackage(string groupID, string itemID)
	{
		if(groupID == "CorridorDoors")
		{
			if (itemConfigModel.GetItem (itemID).iapConfigId != null && itemConfigModel.GetItem (itemID).iapConfigId != string.Empty && itemConfigModel.GetItem (itemID).itemType != ItemType.PackCost)
			{
				countItemsWithIAPConfigId++;
				
				if(inventoryStateModel.HasItem(itemID) || mapStateModel.DoorIsUnlocked(itemID))
				{
					countPurchesedItems++;
				}
			}
			
			if (itemConfigModel.GetItem (itemID).itemType == ItemType.PackCost)
			{
				groupPackCostItemId = itemID;
			}
		}
	}
	
	void CheckAllClassesPack(ShopListItem shopListItem)
	{
		// All counted doors bought marks the pack bought. For example, 3 of 3 marks it and 2 of 3
		// does not. Groups that counted nothing skip this, and the reset below clears the counts
		// for the next row.
		if(countItemsWithIAPConfigId > 0 && countPurchesedItems > 0 && countItemsWithIAPConfigId == countPurchesedItems)
		{
			Debug.LogError("MarkAsBought: " + groupPackCostItemId);
			MarkAsBought(shopListItem, groupPackCostItemId);
		}
		
		countPurchesedItems = 0;
		countItemsWithIAPConfigId = 0;
		groupPackCostItemId = string.Empty;
	}
	
	/// <summary>
	/// With the full pack owned, the costumes pack is marked bought. Otherwise it counts owned
	/// items whose id lacks "CostumesUnlockCost" and marks the pack when that count is one less
	/// than the group size. For example, 4 owned of 5 items with one cost item marks it.
	/// </summary>
	void CheckAllCostumes(ShopListItem shopListItem)
	{
		if(inventoryStateModel.HasItem("FullPackCost"))
		{
			MarkAsBought(shopListItem, "AllCostumesUnlockCost");
		}
		else
		{
			ItemGroupConfigData allCostumesUnlockItemGroupConfigData = itemGroupConfigModel.GetConfig("AllCostumesUnlock");
			int countPurchesedItems = 0;
			
			for(int i = 0; i < allCostumesUnlockItemGroupConfigData.items.Count; i++)
			{
				if(!allCostumesUnlockItemGroupConfigData.items[i].Contains("CostumesUnlockCost") && inventoryStateModel.HasItem(allCostumesUnlockItemGroupConfigData.items[i]))
				{
					countPurchesedItems++;
				}
			}
			
			if(countPurchesedItems == allCostumesUnlockItemGroupConfigData.items.Count - 1)
			{
				MarkAsBought(shopListItem, "AllCostumesUnlockCost");
			}
		}
	}

	/// <summary>
	/// Refills every non-pack row from the item named by its GameObject. Pack rows only have their
	/// checkmark state recomputed. Every row then goes through the three completion checks, and
	/// CheckAllClassesPack resets the counters after each row so one pack's counts never reach the
	/// next.
	/// </summary>
	void RefreshAllItems()
	{
		foreach (KeyValuePair<string, GameObject> item in allItems)
		{
			ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(item.Key);
			if(groupData.type != ItemType.Pack)
			{
				ItemConfigData itemConfigData = itemConfigModel.GetItem(item.Value.name);
				FillItem(item.Value, itemConfigData, groupData, true);
			}
			else
			{
				if(item.Value.GetComponent<ShopListItem>().onCheckmark != null)
				{
					
					for(int i = 0; i < groupData.items.Count; i++)
					{
						if (itemConfigModel.GetItem(groupData.items[i]).itemType == ItemType.PackCost)
						{
							Debug.LogError("Refresh pack item: " + item.Key + " *** itemCostID: " + itemConfigModel.GetItem(groupData.items[i]).id);
							item.Value.GetComponent<ShopListItem>().onCheckmark.SetActive(inventoryStateModel.HasItem (itemConfigModel.GetItem(groupData.items[i]).id));
							item.Value.GetComponent<ShopListItem>().buyButton.gameObject.SetActive(!inventoryStateModel.HasItem (itemConfigModel.GetItem(groupData.items[i]).id));
						}
						CountPurchesedItemsInPackage(item.Key, groupData.items[i]);
					}
				}
			}
			CheckAllClassesPack(item.Value.GetComponent<ShopListItem>());
			CheckUnlockAllPackage(item.Value.GetComponent<ShopListItem>(), item.Key);
			if(item.Key == "AllCostumesUnlock")
			{
				CheckAllCostumes(item.Value.GetComponent<ShopListItem>());
			}
		}
	}
    
	/// <summary>
	/// On success the currency signal runs first, then the group's effect. A notification shows
	/// except for mystery boxes, which open their own reward through the signal. The mystery-box
	/// tutorial is then marked done.
	/// </summary>
	void BuySingleUse(string groupID, string itemID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		contactingStoreOverlay.SetActive(true);
		storeManager.BuyItem(itemID)
			.Done((result) =>
				{
				if (result.resultCode == BuyItemResultCode.Success)
				{
					currencyStateChanged.Dispatch();
					contactingStoreOverlay.SetActive(false);
					RefreshSingleUseItem(groupID, itemID);
					AnalyticsTransactionReport(groupID, itemID);
					if(groupID != "MysteryBox" && groupID != "MysteryBoxTutorial")
					{
						ShowNotificationPopup (result.resultCode, groupID, itemID);
					}

					if(groupID == "MysteryBoxTutorial")
					{
						mapStateModel.SetMysteryBoxTutorial();
						mysteryBoxTutorialBought.Dispatch();
						analytics.TutorialStepCompleteEvent("MYSTERY_BOX_TUTORIAL");
					}
				}
				else
				{
					ShowNotificationPopup (result.resultCode, groupID, itemID);
					contactingStoreOverlay.SetActive(false);
				}
			});
	}
    
	/// <summary>
	/// Mystery boxes are opened by dispatching the bought item. MaxOutHearts refills energy. Any
	/// other single-use item only reports a quantity change, which updates the row's counter.
	/// </summary>
	void RefreshSingleUseItem(string groupID, string itemID)
	{
		if(groupID == "MysteryBox" || groupID == "MysteryBoxTutorial")
		{
			ItemConfigData itemData = itemConfigModel.GetItem(itemID);
			openMysteryBoxSignal.Dispatch(itemData);
		}
		else if(groupID == "MaxOutHearts")
		{
			// Energy is filled to its maximum before the button check, so the check sees full
			// energy and disables the row.
			energySystemService.ChargeEnergy(energySystemService.MaxEnergy, false);
			RefreshMaxOutHeartsIfNecessary();
		}
		else
		{
			singleUseItemQuantuityChanged.Dispatch(groupID, itemID);
		}
	}
    
	/// <summary>
	/// Ownership items stay at quantity 1, because a second call finds the item and does nothing.
	/// </summary>
	void AddToInventoryIfNotExist(string itemID)
	{
		if (!inventoryStateModel.HasItem(itemID))
		{
			Debug.LogError("itemId add to inventory: " + itemID);
			inventoryStateModel.IncreaseQuantity(itemID, 1);
		}
	}
    
	/// <summary>
	/// Offline, it shows the no-connection popup before any request is made. On success it marks
	/// the row bought and records the pack's cost items. It unlocks corridor doors for door packs,
	/// adds costume achievements for costume packs, and shows the result popup. The catch covers
	/// exceptions raised by the call itself.
	/// </summary>
	void BuyPackIAPItem(string groupID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}
		
		ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig (groupID);
		contactingStoreOverlay.SetActive(true);

		try
		{
			storeManager.BuyItemGroup(groupID)
				.Done((result) =>
		      	{
				    if (result.resultCode == BuyItemResultCode.Success)
				    {
						contactingStoreOverlay.SetActive(false);

						if (allItems[groupID] != null)
						{
						    if (allItems[groupID].GetComponent<ShopListItem>().onCheckmark != null)
						    {
							    allItems[groupID].GetComponent<ShopListItem>().onCheckmark.SetActive (true);
								allItems[groupID].GetComponent<ShopListItem>().buyButton.gameObject.SetActive(false);


							    string packCostItemID = string.Empty;

								for(int i = 0; i < groupData.items.Count; i++)
								{
									if (itemConfigModel.GetItem(groupData.items[i]).itemType == ItemType.PackCost)
									{
										// The all-staff pack also records its two parts, so
										// CheckUnlockAllPackage and CheckAllCostumes see them as
										// owned on later refreshes.
										if(groupID == "UnlockAllStaff")
										{
											AddToInventoryIfNotExist ("AllClassesUnlockCost");
											AddToInventoryIfNotExist ("AllCostumesUnlockCost");
										}
										AddToInventoryIfNotExist (itemConfigModel.GetItem(groupData.items[i]).id);
									}
								}
							}
						}

						currencyStateChanged.Dispatch();
				    	if(groupData.id == "CorridorDoors" || groupData.id == "UnlockAllStaff")
					    {
						    foreach (string itemID in groupData.items)
						    {
								// Each door item is unlocked on the map and announced as an IAP
								// unlock. Items without "CorridorDoor" in their id and the
								// PackCost item are skipped.
								if (itemID.Contains("CorridorDoor") && itemConfigModel.GetItem(itemID).itemType != ItemType.PackCost)
						        {
									mapStateModel.AddToUnlockedDoors(itemID);
							    	corridorDoorUnlocked.Dispatch(itemConfigModel.GetItem(itemID), DoorsController.UnlockingType.IAP);
								}
							}

						}
				    	if(groupData.id == "AllCostumesUnlock" || groupData.id == "UnlockAllStaff")
				    	{
							achievementManager.IncreaseProgress("New_Look", 1);
							achievementManager.IncreaseProgress("Lookin_Good", 3);
							achievementManager.IncreaseProgress("High_Class_Cheater", 7);
							mapStateModel.SetTutorialFirstOpenCharacterSelectionShown();
						}
						
				    }

						// Runs for every result code, and ShowNotificationPopup also hides the
						// overlay, so failures clear it too.
						ShowNotificationPopup (result.resultCode, groupID);
				});
		}
		catch (Exception)
		{
			contactingStoreOverlay.SetActive(false);
			ShowNotificationPopup (BuyItemResultCode.InAppPurchaseFailed, groupID);
		}
	}

	/// <summary>
	/// Refreshes every row, then redraws the balance through the currency signal.
	/// </summary>
	void RefreshPackIAPItem(ItemGroupConfigData groupData)
	{
		RefreshAllItems();
		currencyStateChanged.Dispatch();
	}
    
	/// <summary>
	/// Offline, it shows the no-connection popup. Otherwise it buys the item, records RemoveAds as
	/// owned so the all-staff check can see it, and shows the result popup for any code, which also
	/// hides the overlay.
	/// </summary>
	void BuyStoreSingleIAPItem(string groupID, string itemID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);

		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}
		
		contactingStoreOverlay.SetActive(true);
		ItemConfigData itemData = itemConfigModel.GetConfig (itemID);
		Debug.LogError ("+++ BuyStoreSingleIAPItem itemID: " + itemID + " IAPconfigID: " + itemData.iapConfigId);

		try
		{
			storeManager.BuyItem(itemID)
				.Done((result) =>
		      	{
				    if (result.resultCode == BuyItemResultCode.Success)
					{
						if(itemID == "RemoveAds")
						{
							AddToInventoryIfNotExist (itemID);
						}

						currencyStateChanged.Dispatch();
						AnalyticsTransactionReport(groupID, itemID);
					} 
		    		ShowNotificationPopup (result.resultCode, groupID);
				});
		}
		catch (Exception)
		{
			contactingStoreOverlay.SetActive(false);
			ShowNotificationPopup (BuyItemResultCode.InAppPurchaseFailed, groupID);
		}
	}
    
	/// <summary>
	/// Buys with game currency. On success it refills the row from the same item id, redraws the
	/// balance and reports the transaction. The overlay is hidden after either result.
	/// </summary>
	void BuyItemForCurrency(string groupID, string itemID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		contactingStoreOverlay.SetActive(true);
		storeManager.BuyItem(itemID)
			.Done((result) =>
		      {
				if (result.resultCode == BuyItemResultCode.Success)
				{
					ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig(groupID);
					GameObject item = allItems[groupID];
					ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
					FillItem(item, itemConfigData, groupData, true);
					currencyStateChanged.Dispatch();
					
					ShowNotificationPopup (result.resultCode, groupID, itemID);
					AnalyticsTransactionReport(groupID, itemID);
				}
				else
				{
					ShowNotificationPopup (result.resultCode, groupID, itemID);
				}
				contactingStoreOverlay.SetActive(false);
		      });
	}

	void RefreshStoreSingleIAPItem()
	{
		currencyStateChanged.Dispatch();
	}
    
	/// <summary>
	/// Opens the item's URL when it has one, then buys the reward once if it is not owned. It has
	/// no tap sound and no overlay.
	/// </summary>
	void BuyFreeItem(string groupID, string itemID)
	{
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			return;
		}
		
		ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
		if (itemConfigData.itemType == ItemType.Reward)
		{
			string url = itemServices.GetUrlForFreeItem(itemConfigData);
			if (url != string.Empty)
			{
				Application.OpenURL(url);
			}
			
			// The reward is granted and claimed once the store confirms; a failed store result
			// is only logged, and the reward stays to be collected.
			if (!inventoryStateModel.HasItem(itemID))
			{
				RewardItemConfigData rewardItemConfigData = rewardItemConfigModel.GetItemById(itemConfigData.itemTypeKey);
				storeManager.BuyItem(itemID)
					.Done((result) =>
				      	{
				    		if (result.resultCode == BuyItemResultCode.Success)
				    		{
				    			rewardService.CollectReward(rewardItemConfigData.rewardConfigId);
				    			rewardStateModel.ClaimReward(rewardItemConfigData.rewardConfigId, rewardItemConfigData.id);
				    			ChangeCurrencyText();
				    			RefreshFreeItem(groupID);
				    			AnalyticsTransactionReport(groupID, itemID);
							} 
							else
							{
								Debug.LogError("+++ resultCode is " + result.resultCode);
							}
				      	});
			}
		}
		else
		{
			Debug.LogError("Item " + itemID + " have a wrong ItemType, it must be Reward !");
		}
		
	}
    
	/// <summary>
	/// Swaps the row to its claimed state. The row must have a claimedButton.
	/// </summary>
	void RefreshFreeItem(string groupID)
	{
		GameObject item = allItems[groupID];
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		shopListItem.buyButton.gameObject.SetActive(false);
		shopListItem.claimedButton.gameObject.SetActive(true);
	}
    
	/// <summary>
	/// Requests an ad for the first reward listed for the item. The reward itself arrives through
	/// OnRewardedAdResultSignal. The transaction is reported when the ad is requested, before its
	/// result is known.
	/// </summary>
	void BuyRVItem(string groupID, string itemID)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		
		if(!networkCheck.HasInternetConnection())
		{
			networkCheck.ShowNoConnectionPopup();
			gameObject.SetActive(true);
			return;
		}
		
		ItemConfigData itemData = itemConfigModel.GetItem(itemID);
		GameObject item = allItems[groupID];
		RewardItemConfigData rewardItemConfigData = rewardItemConfigModel.GetItemById(itemData.itemTypeKey);
		foreach(GameElementData reward in rewardItemConfigData.rewards)
		{
			requestRewardedAdsSignal.Dispatch(reward);
			break;
		}
		
		AnalyticsTransactionReport(groupID, itemID);
	}
    
	void BuyTutorialMysteryBoxItem(string groupID, string itemID)
	{
		// The tutorial row is destroyed before the purchase, so a second tap on it cannot happen.
		Destroy(tutorialMysteryBoxElement);
		BuySingleUse(groupID, itemID);
	}
    
	void BuyTutorialUpgradeItem(string groupID, string itemID)
	{
		// The first-upgrade signal is dispatched before the purchase starts, whatever the
		// purchase's outcome.
		powerupUpgradedFirstTimeInShop.Dispatch();
		BuyPowerup(groupID, itemID);
	}
    
	void RefreshRewardVideoItem()
	{
		// Waits 1 s before redrawing the balance and ad availability.
		StartCoroutine(DelayedChangeCurrencyText(1));
	}
    
	System.Collections.IEnumerator DelayedChangeCurrencyText(float delay)
	{
		yield return new WaitForSeconds(delay);
		ChangeCurrencyText();
		CheckIsVideoReadyAndSetElementsForBuyButton();

	}
    
	/// <summary>
	/// Hides any pending overlay and opens the notification popup. The popup gets the key of the
	/// item's first cost, or an empty string for packs and items without costs. It hands that key
	/// back through the popup-out signal when the result is insufficient currency.
	/// </summary>
	void ShowNotificationPopup(BuyItemResultCode resultCode, string groupID, string itemID = "")
	{
		if (contactingStoreOverlay.activeSelf)
		{
			contactingStoreOverlay.SetActive(false);
		}

		string currencyType = string.Empty;
		if(itemID != string.Empty)
		{
			ItemConfigData item = itemConfigModel.GetItem(itemID);
			if(item.costs.Count > 0)
			{
				currencyType = item.costs[0].key;
			}
		}
		
		modalityManager.Add (new AppModalHandle ("Prefabs/Popup/Map/ShopNotificationPopup", IModalMaskType.Masked), true, true);
		buyNotificationPopupStarted.Dispatch(resultCode, groupID, currencyType);
	}
    
	/// <summary>
	/// Applies unlocks queued while the shop was closed. Upgradeable groups get their stars and
	/// status refreshed, and single-use groups are refilled. Any other group gets a new row, and
	/// wrapped sections have their container height recomputed.
	/// </summary>
	void AddNewUnlockedItemsIfExist()
	{
		if(newUnlockedItems.Count > 0)
		{
			foreach (String itemID in newUnlockedItems)
			{
				ItemGroupConfigData groupData = itemGroupConfigModel.GetConfig (itemID);
				if(itemServices.isUpgradebale (groupData))
				{
					RefreshPowerupItem(groupData);
				}
				else if(groupData.category == "Single Use")
				{
					RefillItem(groupData);
				}
				else
				{
					bool loadInWrappedInnerContent = false;
					if (groupData.category == "Boost" || 
					    groupData.category == "Single Use" || 
					    groupData.category == "Powerup")
					{
						loadInWrappedInnerContent = true;
					}
					LoadShopItem (groupData, categoryScrollContents[groupData.category], loadInWrappedInnerContent);
					
					if(loadInWrappedInnerContent)
					{
						CalculateAndSetHeight(categoryScrollContents[groupData.category].transform.parent.gameObject);
					}
				}
			}
			
			newUnlockedItems.Clear();
		}
	}

	/// <summary>
	/// Opens the store tab unless it is already open, then scrolls to the top for soft currency
	/// (normalized y 1) or to the bottom for hard currency (0).
	/// </summary>
	void GoToStoreTab(string insufficientCurrencyType)
	{
		if (pressedTab != ShopTabs.STORE)
		{
			EnableTab(ShopTabs.STORE);
		}
		Currency currency = (Currency)Enum.Parse(typeof(Currency), insufficientCurrencyType);
		if(currency == Currency.SOFT)
			scrollList.normalizedPosition = new Vector2(0, 1.0f);
		else if(currency == Currency.HARD)
			scrollList.normalizedPosition = new Vector2(0, .0f);
	}

	/// <summary>
	/// Reports the first cost's amount and key. An item with no costs reports 0 and an empty key.
	/// </summary>
	void AnalyticsTransactionReport(string groupID, string itemID)
	{
		ItemConfigData item = itemConfigModel.GetItem(itemID);
		int cost = 0;
		string costid = string.Empty;
		if (item.costs.Count > 0) 
		{
			cost = item.costs [0].value;
			costid = item.costs [0].key;
		}
		analytics.TransactionEvent (itemID, item.quantity, itemID, item.itemType.ToString(), cost, costid, "GRIND", itemID, "PURCHASE");
	}
        
	/// <summary>
	/// Only logged-out players get the login prompt. A tap while logged in plays the sound and
	/// nothing else.
	/// </summary>
	public void OnClickHandlerFbConnect()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		if(!generalServices.FacebookIsLoggedInAndVerified())
		{
			modalityManager.Add(new AppModalHandle ("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);
			promptModalStarted.Dispatch(true, false);
		}
	}
    
	public void OnClickHandlerClose()
	{
		// A visible hand with positive scale means the third shop tutorial step is showing, so
		// closing completes it and stops the pulse.
		if(tutorialHand.activeSelf && tutorialHand.transform.localScale.x > 0)
		{
			analytics.TutorialStepCompleteEvent("TUTORIAL_SHOP_3");
			tutorialHand.GetComponent<Pulsar>().KillPulse();
		}
		
		openShop = false;

		soundManager.PlaySound (CustomSoundMapping.Map.MenuClose);
		shopClosedSignal.Dispatch();
		// Closing goes through the AppModalView on the same GameObject, which must be present.
		gameObject.GetComponent<AppModalView>().Close();

		ShopOpenedFrom = "MAP";
	}

	public void OnClickHandlerUpgrades()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		// Applies the refresh deferred by a social login before the upgrades tab is shown.
		if(refreshAllUpgrades)
		{
			RefreshAllItems();
			refreshAllUpgrades = false;
		}
		EnableTab(ShopTabs.UPGRADES);
	}

	public void OnClickHandlerFreeStuff()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		EnableTab(ShopTabs.FREE_STUFF);
	}

	public void OnClickHandlerStore()
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		EnableTab(ShopTabs.STORE);
	}

	public void OnClickHandlerSoftCurrencyPlus()
	{
		// The source is changed before GoToStoreTab, so any shop-entered event from its EnableTab
		// carries it.
		ShopOpenedFrom = "STORE_OPEN_FROM_COIN_BAR";
		GoToStoreTab(Currency.SOFT.ToString());
	}

	public void OnClickHandlerHardCurrencyPlus()
	{
		GoToStoreTab(Currency.HARD.ToString());
	}
    
	/// <summary>
	/// Routes a buy click by group category. Powerup and Single Use go to their own methods. Boost,
	/// Store and CorridorDoors rows go to the rewarded-video flow for RewardVideo items, to the
	/// store purchase for items with a store id, to the pack purchase for door rows or an empty
	/// item id, and otherwise to the currency purchase. Tutorial rows go by group id.
	/// </summary>
	public void OnClickHandlerBuyInStore(string groupID, string itemID, bool packItem = false)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.MenuTap);
		analytics.UIInteractionEvent (groupID, "SHOP");

		ItemGroupConfigData config = itemGroupConfigModel.GetConfig (groupID);
		bool result = false;
		if(config.category == "Powerup")
		{
			BuyPowerup(groupID, itemID);
		}
		else if(config.category == "Single Use")
		{
			BuySingleUse(groupID, itemID);
		}
		else if(config.category == "Boost" || 
				config.category == "Store" ||
			config.category == "CorridorDoors")
		{
			if (itemID != string.Empty)
			{
				ItemConfigData itemConfigData = itemConfigModel.GetItem(itemID);
				if (itemConfigData.category == "RewardVideo")
				{
					BuyRVItem(groupID, itemID);
				}
				else if (itemConfigData.iapConfigId != string.Empty && itemConfigData.iapConfigId != "EMPTY")
				{
					BuyStoreSingleIAPItem(groupID, itemID);
				}
				else if (config.category == "CorridorDoors")
				{
					BuyPackIAPItem(groupID);
				}
				else
				{
					BuyItemForCurrency(groupID, itemID);
				}
			}
			else
			{
				BuyPackIAPItem(groupID);
			}
		}
		else if(config.category == "Free")
		{
			BuyFreeItem(groupID, itemID);
		}
		else if(config.category == "RewardVideo")
		{
			BuyRVItem(groupID, itemID);
		}
		else if(config.category == "Tutorial Shop")
		{
			if(config.id == "MysteryBoxTutorial")
			{
				BuyTutorialMysteryBoxItem(groupID, itemID);
			}
			else if(config.id == "UpgradeTutorial")
			{
				BuyTutorialUpgradeItem(groupID, itemID);
			}
		}
		// Runs right after a purchase is started, before its result arrives, so it reads the
		// levels from before the purchase completes.
		ReportAchievementData();
	}
	private int numberOfPowerups = 0;
	private int powerupsWithFiveStars = 0;
	/// <summary>
	/// Counts Powerup groups and those at level 5, and adds progress to the named achievement of
	/// each maxed powerup. For example, with five powerups all at level 5, five named achievements
	/// and Power_Cheater each get 1. With no powerup groups at all, 0 equals 0 and Power_Cheater
	/// also gets 1.
	/// </summary>
	private void ReportAchievementData()
	{
		numberOfPowerups = 0;
		powerupsWithFiveStars = 0;
		List<ItemGroupConfigData> allItemGroupConfigDatas = itemGroupConfigModel.GetAllGroups();
		
		foreach (ItemGroupConfigData itemGroupConfigData in allItemGroupConfigDatas)
		{
			if (itemGroupConfigData.category == "Powerup")
			{
				numberOfPowerups++;
				
				if(itemServices.GetLevelOfItem(itemGroupConfigData) == 5)
				{
					powerupsWithFiveStars++;
					
					switch (itemGroupConfigData.GetId())
					{
						case "Odie":
							achievementManager.IncreaseProgress("Busted", 1);
							break;
						case "Invisibility":
							achievementManager.IncreaseProgress("See_Through_You", 1);
							break;
						case "Pookie":
							achievementManager.IncreaseProgress("Smoooth", 1);
							break;
						case "Timefreeze":
							achievementManager.IncreaseProgress("McFly", 1);
							break;
						case "Lasagna":
							achievementManager.IncreaseProgress("Hyper", 1);
							break;
						default:
							break;
					}
				}
			}
		}
		
		// Checked after the loop, once every powerup is counted, so it needs all of them maxed.
		if(numberOfPowerups == powerupsWithFiveStars)
		{
			achievementManager.IncreaseProgress("Power_Cheater", 1);
		}
	}
	
	
	#region Signals handlers
    
    /// <summary>
    /// Prepares the shop for display. It handles flagged refreshes and the forced tab, loads the
    /// map config, builds all rows on the first call only, applies queued unlocks, and redraws the
    /// balance, ad button and marks. It may start the tutorial scroll, and finally chains
    /// OpenShopInNextFrame.
    /// </summary>
    void OnShopModalStarted(ShopTabs forcedTab, string insufficientCurrencyType)
	{
		// When items already exist and a model sync or a purchase restore has flagged the shop,
		// refresh the built items and clear both flags; the opening then goes on as usual.
		if(allItems.Count > 0 && reloadShop || (allItems.Count > 0 && refreshAfterPurchasesRestored))
		{
		    if (refreshAfterPurchasesRestored)
		    {
		        Debug.LogError("+++ Shop refreshed after Purchases Restored");
		    }

		    generalServices.RefreshCorridorDoors();
		    RefreshAllItems();
			reloadShop = false;
		    refreshAfterPurchasesRestored = false;
		}

		this.forcedTab = forcedTab;
		this.insufficientCurrencyType = insufficientCurrencyType;
		if (forcedTab != ShopTabs.NONE)
		{
			// With no forced tab the current tab is kept, but analytics still reports the upgrades
			// tab.
			EnableTab(forcedTab);
		}
		else
		{
			ReportShopToAnalytics(ShopTabs.UPGRADES.ToString(), ShopTabs.UPGRADES.ToString(), "SHOP");
		}

		if(!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
			analytics.TutorialStepCompleteEvent("MAP_SHOP_IS_OPEN");
		
		// Must run before any row is filled, because FillItem reads this config's unlocks for the
		// "FINISH LEVEL" text.
		mapConfigData = mapConfigModel.GetMapConfigById("Default");
		// An empty map means nothing is built yet. Categories that share contentFreeStuff are
		// stacked in call order: RewardVideo, Boost, Free, then CorridorDoors.
		if(categoryScrollContents.Count == 0)
		{
			itemServices.Init();
			categoryScrollContents.Add("CorridorDoors", contentFreeStuff.gameObject);
			categoryScrollContents.Add("Boost", contentFreeStuff.gameObject);
			categoryScrollContents.Add("Single Use", contentUpgradesSingleUse);
			categoryScrollContents.Add("Powerup", contentUpgradesPowerups);
			categoryScrollContents.Add("RewardVideo", contentFreeStuff.gameObject);
			categoryScrollContents.Add("Free", contentFreeStuff.gameObject);
			categoryScrollContents.Add("Store", contentStore.gameObject);

			List<ItemGroupConfigData> allGroupConfigDataList = itemGroupConfigModel.GetAllGroups();
			
			// Sorted in ascending order first, so rows within each category appear in that order.
			itemServices.SortGroupListItems(allGroupConfigDataList, ItemServices.SortOrder.ASC);
			
			LoadByCategory(allGroupConfigDataList, contentUpgradesSingleUse, "Single Use", true);
			LoadByCategory(allGroupConfigDataList, contentUpgradesPowerups, "Powerup", true);
			
			LoadByCategory(allGroupConfigDataList, contentFreeStuff.gameObject, "RewardVideo");
			LoadByCategory(allGroupConfigDataList, contentFreeStuff.gameObject, "Boost");
			LoadByCategory(allGroupConfigDataList, contentFreeStuff.gameObject, "Free");
			LoadByCategory(allGroupConfigDataList, contentFreeStuff.gameObject, "CorridorDoors");
			LoadByCategory(allGroupConfigDataList, contentStore.gameObject, "Store");
		}
		AddNewUnlockedItemsIfExist();
		
		ChangeCurrencyText();
		CheckIsVideoReadyAndSetElementsForBuyButton();
		CheckCallToActionMarks();
		// The scroll starts at the top, and ScrollOnItemForUpgrade is chained once to glide down
		// to the tutorial row.
		if(showUpgradeTut && tutorialUpgradeElement != null)
		{
			scrollList.verticalNormalizedPosition = 1.0f;
			m_updater -= ScrollOnItemForUpgrade;
			m_updater += ScrollOnItemForUpgrade;
		}
		
		m_updater -= OpenShopInNextFrame;
		m_updater += OpenShopInNextFrame;
	}
	/// <summary>
	/// Static switch read on every open. The tutorial scroll also needs the tutorial row to exist.
	/// </summary>
	public static bool showUpgradeTut = false;
	/// <summary>
	/// Lowers the normalized position by half the range per second. From 1.0 it reaches 0.455 after
	/// about 1.09 s, then clamps there, unchains itself and shows the tutorial row.
	/// </summary>
	private void ScrollOnItemForUpgrade()
	{
		scrollList.verticalNormalizedPosition -= Time.deltaTime / 2;
		if (scrollList.verticalNormalizedPosition <= 0.455f)
		{
			m_updater -= ScrollOnItemForUpgrade;
			scrollList.verticalNormalizedPosition = 0.455f;
			tutorialUpgradeElement.SetActive(true);
		}
	}
    
	Transform _callToActionMarkTransform;
    
	/// <summary>
	/// Shows each row's CallToActionMark when the row's name is among the affordable items. The
	/// upgrades tab mark shows when that tab is closed and anything at all is affordable.
	/// </summary>
	void CheckCallToActionMarks()
	{
		_availableItems.Clear();
		_availableItems = itemServices.GetItemsAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT);
		
		foreach (var item in allItems)
		{
			_callToActionMarkTransform = null;
			_callToActionMarkTransform = item.Value.transform.Find("CallToActionMark");
			if(_callToActionMarkTransform != null)
				_callToActionMarkTransform.gameObject.SetActive(_availableItems.Contains(item.Value.name));
		}
		
		_callToActionMarkTransform = unpressedUpgradesButton.transform.Find("CallToActionMark");
		if(_callToActionMarkTransform != null)
			_callToActionMarkTransform.gameObject.SetActive(!isUpgradeTab && _availableItems.Count > 0);
	}
    
	void ReportShopToAnalytics(string shopID, string shopNAME, string shopTYPE)
	{
		// Each event carries ShopOpenedFrom as its source.
		analytics.ShopEnteredEvent (shopID, shopNAME, shopTYPE, ShopOpenedFrom);
	}
    
	void OnShopPopupAnimationInFinished()
	{
	}
    
	void OnShopPopupAnimationOutFinished()
	{
        
	}
    
	void OnCurrencyStateChanged()
	{
		// Balance and marks change together, because affordability depends on the balance.
		ChangeCurrencyText();
		CheckCallToActionMarks();
	}
    
	void OnNewStuffUnlocked(string groupID)
	{
		// Queued even while the shop is hidden. A group unlocked twice is processed twice on the
		// next open.
		newUnlockedItems.Add(groupID);
	}
    
	void OnSingleUseItemQuantuityChanged(string groupID, string itemID)
	{
		// The indexer throws for a group without a row, so the group must have been loaded.
		GameObject item = allItems[groupID];
		if (item == null)
		{
			Debug.LogError("For this groupID: " + groupID + " not exist item in shop!");
		}
		ShopListItem shopListItem = item.GetComponent<ShopListItem>();
		int itemQuantity = inventoryStateModel.GetQuantity(itemID);
		shopListItem.quantityLabel.text = "YOU HAVE: " + itemQuantity.ToString();
	}

	void OnRewardedAdResultSignal(bool watch, GameElementData reward)
	{
		// Only watched ads with a currency reward grant anything. The reward is collected,
		// analytics is told, a success popup opens and the balance redraws 1 s later.
		if ((watch) && (reward.type == GameElementType.Currency))
		{
			gameElementsData.Clear();
			gameElementsData.Add(reward);
			collectGameElementsSignal.Dispatch(gameElementsData);
			analytics.RVWatchedEvent("SHOP WATCH VIDEO FOR REWARD");
			ShowNotificationPopup(BuyItemResultCode.Success, "FreeVideo");
			RefreshRewardVideoItem();
		}
	}

	/// <summary>
	/// After the notification closes, an insufficient-currency result moves to the store tab at
	/// that currency's section. Every row is then refreshed and the balance redrawn.
	/// </summary>
	void OnBuyNotificationPopupAnimationOutFinished(BuyItemResultCode resultCode, string insufficientCurrencyType)
	{
		if (contactingStoreOverlay != null && contactingStoreOverlay.activeSelf)
		{
			contactingStoreOverlay.SetActive(false);
		}

		if (resultCode == BuyItemResultCode.InsufficientCurrency)
		{
			GoToStoreTab(insufficientCurrencyType);
		}
		RefreshAllItems();

		currencyStateChanged.Dispatch();
	}
    
	void OnSocialLoginCompletedSignal(bool status, string msg)
	{
		// A successful login marks the FbConnect row claimed and defers a full refresh to the next
		// Upgrades tab click.
		if(status)
		{
			RefreshFreeItem("FbConnect");
			refreshAllUpgrades = true;
		}
    }

	void OnModelSyncCompletedSignal()
	{
		// Only flags the shop. The rows refresh on the next open through OnShopModalStarted.
		reloadShop = true;
	}
	
	#endregion
}
