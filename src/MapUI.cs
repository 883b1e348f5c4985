/*
 * Runs the level map scene. Awake instantiates the hill prefabs for the current door and collects
 * their level and gate stations. It then places the pin and styles every button from the stars
 * saved for each level. Start swaps pooled popups, subscribes to signals and decides which popups
 * or tutorial steps are due. It then starts a star effect on the level just played, whose
 * coroutine tweens the pin forward unless _waitWithPinAnim holds it. Close signals from those
 * popups call ContinueWithPinAnimation to run the held tween, and OnPinAnimationFinished
 * re-enables buttons and may open the pre-level popup. Update shows only the hills near the
 * scrolled view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.api;
using strange.extensions.injector.api;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The indices and flags below are filled in by Awake and read by Start, Update and the signal
/// handlers, so none of them are meaningful before Awake has finished.
/// </summary>
public class MapUI : GameView
{
	private ButtonState _tmpButtonState;
	
	/// <summary>
	/// Saved visibility and interactable flags per button, applied by EnableAllMapAndUiButtons;
	/// calling it with false replaces this with a new empty list before the loop runs.
	/// </summary>
	private List<ButtonState>		_buttonStates;
	/// <summary>
	/// Global index of the first level in map order that has zero stars, or of the first starred
	/// level whose index is 99 or more; -1 when ResolveAllLevels finds neither. Tutorial steps,
	/// shop gating and gate checks all read it.
	/// </summary>
	private int						lastFoundLevel;
	/// <summary>
	/// Set by GoToCorridorTutorial; OnClickHandlerBackOnCorridor only marks that tutorial as shown
	/// when this is true.
	/// </summary>
	private bool					_tutorialGoToCorridorStarted;
	/// <summary>
	/// The "Default" map config; several methods fetch it again before reading levelNames, unlocks
	/// or unlockDoorPoints.
	/// </summary>
	private	MapConfigData			mapConfigData;
	[SerializeField] public GameObject backToCorridorDebugButton;	
	[SerializeField] public GameObject askForLifeDebugButton;
	[SerializeField] public GameObject spendHeartDebugButton;
	[SerializeField] public GameObject maxheartsDebugButton;

	[SerializeField] public ScrollRect	scrollRect;
	[SerializeField] public RectTransform mapRect;
	[SerializeField] public GameObject	getMoneyButton;
	[SerializeField] public GameObject	mapPinPointer;
	[SerializeField] public GameObject tomPinPointer;
	[SerializeField] public GameObject tammyPinPointer;
	[SerializeField] public Sprite		starOn;
	[SerializeField] public Sprite		starOff;
	[SerializeField] public Sprite		vanquishedLevelSprite;
	[SerializeField] public Sprite		graduationLevelSprite;
	[SerializeField] public Sprite		currentLevelSprite;
	[SerializeField] public Sprite		disabledLevelSprite;
	[SerializeField] public Sprite		gateSprite;
	[SerializeField] public Sprite		gateSpriteUnlocked;
	[SerializeField] public GameObject	starsEffectMapPrefab;
	[SerializeField] public Animator	energyHudAnimator;
	[SerializeField] public Camera		mapCamera;
	[SerializeField] public Camera		hudCamera;
	[SerializeField] public GameObject energy;
	[SerializeField] public GameObject	settingsAndMessageParent;
	/// <summary>
	/// Ordered hill prefabs; GenerateMap instantiates only the two that belong to the current door.
	/// </summary>
	[SerializeField] public List<GameObject> mapPrefabs;
	/// <summary>
	/// Replaced by GenerateMap with the hills it instantiates; Update turns these on and off as the
	/// map scrolls.
	/// </summary>
	[SerializeField] public List<GameObject> instancedHills;
	[SerializeField] public GameObject mapModelParent;
	
	[SerializeField] public TutorialMapUI tutorialMap;
	
	/// <summary>
	/// ResolveAllLevels moves to the next gate once the 1-based level number passes this value,
	/// while UnlockGateWithCurrency reads the same value as a 0-based allLevels position, which is
	/// the first level after the gate.
	/// </summary>
	public int[] gateIndexes = new int[] { 1000 }; //next levels where a gate was set 1-based indexes
	/// <summary>
	/// Copied by position into each gate's LevelStation in ResolveAllLevels; gates past the end of
	/// the array keep whatever requirement they already had.
	/// </summary>
	public int[] gateRequirements = new int[] { 100 }; //stars required to unlock next gate - for UI
	/// <summary>
	/// The larger offset is used when the next level carries a graduation cap or, in
	/// UpdatePinPositionOnMap, while the pin animation for the current level has not finished yet.
	/// </summary>
	private Vector3 _pinOffsetWithAnim = new Vector3(0, 0.5f, 0);
	private Vector3 _pinOffsetWithoutAnim = new Vector3(0, 0.3f, 0);

	[SerializeField] public GameObject	manager;
	[SerializeField] public GameObject	hud;
	[SerializeField] public Image		winDebugButtonImage;
	
	[SerializeField] public List<UIMap.UIMapButtonPair> hudButtons;
	[SerializeField] public Image meButtonIcone;
	
	/// <summary>
	/// When true, tapping a level marks levels as won instead of opening a popup; toggled by
	/// OnClickHandlerWinDebug.
	/// </summary>
	private bool			winDebugEnabled = false;
	/// <summary>
	/// Level station objects in map order; the list position is the map index, while
	/// LevelStation.levelindex is the global index used to look up level names and progress.
	/// </summary>
	private List<GameObject> allLevels;
	private string levelName;
	/// <summary>
	/// True only while ToggleSoundState has muted the music itself, so the next call knows to
	/// unmute it.
	/// </summary>
	private bool soundWasON;
	[SerializeField] public Sprite tom;
	[SerializeField] public Sprite tammy;
	
	/// <summary>
	/// Door id found for a door point; reused as the out target of every unlockDoorPoints lookup.
	/// </summary>
	private string _unlockNextDoorId = string.Empty;
	
	/// <summary>
	/// Sum of stars over every level on this map, rebuilt by ResolveAllLevels and used for
	/// achievements.
	/// </summary>
	private int totalInGameEarnedStars;
	
	/// <summary>
	/// Global index of the level the pin should reach; set by UpdatePinPositionOnMap and then
	/// overwritten by ResolveAllLevels with the level it opens as current.
	/// </summary>
	private int		_currentGlobalLevelIndex;
	/// <summary>
	/// Position in allLevels of that same level, used for tweens, scrolling and the star effect
	/// (which plays on the position just before it).
	/// </summary>
	private int 	_currentMapLevelIndex;
	/// <summary>
	/// Gift box on the current level; while set, OnPinAnimationFinished first flies it to the
	/// centre and only enables buttons on the next pass.
	/// </summary>
	private Transform _currentUnlockGiftBox;
	private Transform _lvlButtonTo;
	/// <summary>
	/// One tween config reused by every StartWithPinAnimation call.
	/// </summary>
	private GoTweenConfig 	_tweenConfig;
	/// <summary>
	/// Snapshot of each level button's interactable flag keyed by global index, taken when win
	/// debug mode turns on and written back when it turns off.
	/// </summary>
	private Dictionary<int, bool> levelsButtonInteractableStatus = new Dictionary<int, bool>();
	/// <summary>
	/// Gate station objects in map order; a gate's position in this list is also the levelindex
	/// ResolveAllLevels gives it.
	/// </summary>
	private List<GameObject> allGates = new List<GameObject>();
	/// <summary>
	/// Set when a popup or tutorial must close before the pin moves; ContinueWithPinAnimation
	/// consumes it.
	/// </summary>
	private bool _waitWithPinAnim;
	/// <summary>
	/// Set when the unlock popup closes so OnPinAnimationFinished opens the pre-level popup even
	/// for a level whose pin animation was already recorded.
	/// </summary>
	private bool _unlockPopupAnimOutFinished;
	private DailyRewardManager _dailyRewardManager;
	private Vector3 _tmpVector3 = Vector3.zero;

	/// <summary>
	/// Last call-to-action mark found under a HUD button; reassigned each time it is looked up.
	/// </summary>
	private Transform _callToActionMark;

	/// <summary>
	/// Kept as fields only as scratch values for Update.
	/// </summary>
	private float scrollPos;
	private float prefabPos;
	private MapPrefabElement instancedHillPrefab;

	/// <summary>
	/// Global level indices at which the rate-us and prompt panels are due; five of each are read
	/// from config in Awake.
	/// </summary>
	private List<int> _rateUsSpawnPoints = new List<int>();
	private List<int> _promptSpawnPoints = new List<int>();

	/// <summary>
	/// Each ...ModalStarted signal is dispatched right after the matching modalityManager.Add call
	/// to hand the new popup its data.
	/// </summary>
	[Inject]
	public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }

	[Inject]
	public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }

	[Inject]
	public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }

	[Inject]
	public GetMoreLivesPopupModalStarted getMoreLivesPopupModalStarted { get; set; }

	[Inject]
	public ShopModalStarted shopModalStarted { get; set; }

	[Inject]
	public MessagesPopupModalStarted messagesPopupModalStarted { get; set; }

	[Inject]
	public SettingsPopupModalStarted settingsPopupModalStarted { get; set; }

	[Inject]
	public CharacterSelectionModalStarted characterSelectionModalStarted { get; set; }

	[Inject]
	public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

	[Inject]
	public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }
	
	[Inject]
	public OpenPreLevelPopup	openPreLevelPopup { get; set; }
	
	[Inject]
	public MapStateModel		mapStateModel { get; set; }

	[Inject]
	public CurrencyStateModel currencyStateModel { get; set; }
	
	[Inject]
	public ProgressStateModel 	progressStateModel { get; set; }
	
	[Inject]
	public MatchStateModel 	matchStateModel { get; set; }

	[Inject]
	public LevelStateModel 	levelStateModel { get; set; }
	
	[Inject]
	public LevelConfigModel 	levelConfigModel { get; set; }
	
	[Inject]
	public MapConfigModel 		mapConfigModel { get; set; }
	
	[Inject] 
	public IModalityManager modalityManager { get; set; }

	[Inject] 
	public ShowPromptPanel showPromptPanel { get; set; }

	[Inject] 
	public ShowRateUsPanel showRateUsPanel { get; set; }

	[Inject]
	public EnergySystemService energySystemService { get; set; }

	[Inject]
	public NewStuffUnlocked	newStuffUnlocked { get; set; }

	[Inject]
	public ItemServices		itemServices { get; set; }

	[Inject]
	public GeneralServices		generalServices { get; set; }

	[Inject]
	public ItemGroupConfigModel	itemGroupConfigModel { get; set; }

	[Inject]
	public SoundManager 	soundManager { get; set; }

	[Inject]
	public RequestRewardedAdsSignal	requestRewardedAdsSignal { get; set; }

	[Inject]
	public IRewardedAds 	rewardedAds { get; set; }

	[Inject]
	public RewardedAdResultSignal rewardedAdResultSignal { get; set; }
	 
	[Inject]
	public ServerTime	serverTime { get; set; }

	[Inject]
	public RewardNotificationPopupModalStarted	rewardNotificationPopupModalStarted { get; set; }

	[Inject]
	public EnergyRestoredPopupModalStarted		energyRestoredPopupModalStarted { get; set; }

	[Inject]
	public ISocialSync socialSync { get; set; }

	[Inject]
	public DeltaDNAEventsService	analytics { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public EventModalRequested	eventModalRequested { get; set; }

	[Inject]
	public AchievementManager	achievementManager { get; set; }

	[Inject]
	public ModelSyncCompletedSignal modelSyncCompletedSignal {get;set;}

	[Inject]
	public QuitAppModalOpen quitAppModalOpen {get;set;}

	[Inject]
	public QuitAppModalStarted	quitAppModalStarted { get; set; }

	[Inject]
	public	RequestsManager		requestsManager { get; set; }

	[Inject]
	public 	ObjectPool			objectPool { get; set; }

	[Inject]
	public 	InventoryStateModel	inventoryStateModel { get; set; }

	[Inject]
	public 	EnergyChargeCompleteSignal energyChargeCompleteSignal { get; set; }

	[Inject]
	public 	PromptModalStarted  promptModalStarted { get; set; }

	[Inject]
	public 	ShopOpenedSignal shopOpenedSignal { get; set; }

	[Inject]
	public 	ShopClosedSignal shopClosedSignal { get; set; }

	[Inject]
	public 	CharacterSelectionOpenedSignal characterSelectionOpenedSignal { get; set; }

	[Inject]
	public 	CharacterSelectionClosedSignal characterSelectionClosedSignal { get; set; }

	[Inject]
	public	CurrencyStateChanged currencyStateChanged { get; set; }

	[Inject]
	public	ISocialService		socialService { get; set; }

	[Inject]
	public IBillingService 	billingService { get; set; }

	[Inject]
	public NetworkCheck		networkCheck { get; set; }

	[Inject]
	public RestoringPurchasesCloseModal	restoringPurchasesCloseModal { get; set; }

	[Inject]
	public RestorePurchaseClicked		restorePurchaseClicked { get; set; }

	[Inject]
	public GeneralParameterConfigModel		generalParameterConfig { get; set; }

	[Inject]
	public FinishTutorialMapStep finishTutorialMapStep { get; set; }

	[Inject]
	public GatePanelModalStarted gatePanelModalStarted { get; set; }

	[Inject]
	public GateUnlockWithCurrencySignal gateUnlockWithCurrencySignal { get; set; }

	[Inject]
	public GatePanelAnimationOutFinished gatePanelAnimationOutFinished { get; set; }

	[Inject]
	public ModalYearBookStarted modalYearBookStarted { get; set; }

	[Inject]
	public ModalSelectHeroPopupStarted modalSelectHeroPopupStarted { get; set; }

	[Inject]
	public ModalSelectHeroPopupAnimationOutFinished modalSelectHeroPopupAnimationOutFinished { get; set; }

	[Inject]
	public RateUsAnimationOutFinished rateUsAnimationOutFinished { get; set; }

	[Inject]
	public PromptAnimationOutFinished promptAnimationOutFinished { get; set; }

	[Inject]
	public DailyRewardAnimationOutFinished dailyRewardAnimationOutFinished { get; set; }

	protected override void Awake ()
	{
		base.Awake();

		_tweenConfig = new GoTweenConfig();

		// Item services are initialised before anything below can ask about items to unlock or
		// buy.
		itemServices.Init();
		
		lastFoundLevel = -1;
		// Order matters: GenerateMap fills allLevels and allGates, UpdatePinPositionOnMap sets the
		// current indices from them, and ResolveAllLevels reads _currentGlobalLevelIndex to decide
		// where gift boxes and graduation caps go.
		GenerateMap();
		UpdatePinPositionOnMap();
		ResolveAllLevels();
		// Everything stays hidden or disabled until either the pin tween finishes or
		// PlayStarsEffectOnMap sees the animation is already done.
		EnableAllMapAndUiButtons(false);
		_unlockPopupAnimOutFinished = false;

		// Reads RateUsSpawnPoint_1 through RateUsSpawnPoint_5; the loop below does the same for
		// FBPanelSpawnPoint_1 to _5.
		for(var i=1; i<=5; i++)
		{
			_rateUsSpawnPoints.Add(generalParameterConfig.GetInt("RateUsSpawnPoint_"+ i));
		}

		for(var i=1; i<=5; i++)
		{
			_promptSpawnPoints.Add(generalParameterConfig.GetInt("FBPanelSpawnPoint_"+ i));
		}
	}

	private void SetPinPointerSprite()
	{
		// The Tom pin is used for TOM and also when no character is selected, so exactly one pin
		// is active for any of these three values.
		tomPinPointer.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM || GameDefinitions.selectedCheater == GameDefinitions.Cheaters.NONE);
		tammyPinPointer.SetActive(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY);
	}

	protected override void Start ()
	{
		base.Start();
		
		// Stops whatever the music layer was playing before starting the map menu track.
		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music, true);

		// Popups pooled for levels are removed and each map popup is pooled with one instance,
		// skipping any already in the pool.
		foreach(var popup in GameDefinitions.modalityPopupsForPoolLevel)
		{
			objectPool.RemoveFromPool(popup);
		}

		foreach(var popup in GameDefinitions.modalityPopupsForPoolMap)
		{
			if(!objectPool.IsInPool(popup))
			{
				objectPool.AddToPool(popup, 1);
			}
		}

		SetPinPointerSprite();

		RefreshScoreDataOnSceneLoad();
		
		_dailyRewardManager = manager.GetComponent<DailyRewardManager>();
		winDebugEnabled = false;
		mapConfigData = mapConfigModel.GetMapConfigById("Default");
		
		// OnDestroy removes each listener added here; listeners added elsewhere (reward video,
		// purchase restore) are removed by their own handlers.
		openPreLevelPopup.AddListener (OnOpenPreLevelPopup);
		energyChargeCompleteSignal.AddListener (OnEnergyChargeCompleteSignal);
		modelSyncCompletedSignal.AddListener (OnModelSyncCompletedSignal);
		shopOpenedSignal.AddListener(OnShopOpenedSignal);
		shopClosedSignal.AddListener(OnShopClosedSignal);
		characterSelectionOpenedSignal.AddListener(OnCharacterSelectionOpenedSignal);
		characterSelectionClosedSignal.AddListener(OnCharacterSelectionClosedSignal);
		currencyStateChanged.AddListener(OnCurrencyChanged);
		quitAppModalOpen.AddListener(OnOpenQuitAppPopup);
		restorePurchaseClicked.AddListener(RestorePurchase);
		gateUnlockWithCurrencySignal.AddListener(UnlockGateWithCurrency);
		preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);
		unlockPopupAnimationOutFinished.AddListener(OnUnlockPopupAnimationOutFinished);
		modalSelectHeroPopupAnimationOutFinished.AddListener(OnModalSelectHeroPopupAnimationOutFinished);
		rateUsAnimationOutFinished.AddListener(OnRateUsAnimationOutFinished);
		promptAnimationOutFinished.AddListener(OnPromptAnimationOutFinished);
		dailyRewardAnimationOutFinished.AddListener(OnDailyRewardAnimationOutFinished);

		// When the starting pin animation is due, UpdatePinPositionOnMap already scrolled the map
		// in Awake before it cleared scrollRect.content, so scrolling again here would fail.
		if(!showStartingPinAnim(_currentGlobalLevelIndex))
		{
			ScrollMapOnCurrentLevelButton();
		}
		
		CheckIfVideoIsAvailable();
		CheckRestorePurchases();

		// Must run before PlayStarsEffectOnMap, because the star coroutine checks the
		// _waitWithPinAnim flag this sets.
		ManageHudElementsAndPopups();

		PlayStarsEffectOnMap();

		// No tutorial UI is shown when every level on this map has stars and lastFoundLevel stayed
		// -1.
		if(lastFoundLevel >= 0)
		{
			tutorialMap.ManageTutorialUI(lastFoundLevel);
		}

		StartCoroutine(WaitToShowPromptScreens(1));

		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1)
		{
			CheckRewardsAfterLogingToFbAndOpenPrompt();
		}

		// The event mode flag is consumed once so a later return to the map does not reopen the
		// event modal.
		if(EventModeGlobalVars.isLevelEventMode)
		{
			eventModalRequested.Dispatch();
			EventModeGlobalVars.isLevelEventMode = false;
		}
		

		if(Debug.isDebugBuild)
		{
			Debug.Log("+++ isDebugBuild: "+ Debug.isDebugBuild);
			ShowDebugButtons();
		}


		// Only TAMMY gets the Tammy icon; TOM and no selection both show Tom.
		meButtonIcone.sprite = (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY ? tammy : tom);
	}

	private void ManageHudElementsAndPopups()
	{
		// A rate-us, prompt or daily reward popup is due on this level, so the pin waits until it
		// closes: rate us unless it was turned off for good, the prompt while social features are
		// allowed.
		if((_rateUsSpawnPoints.Contains(_currentGlobalLevelIndex) && PlayerPrefs.GetInt("NeverShow", 0) == 0) ||
			(_promptSpawnPoints.Contains(_currentGlobalLevelIndex) && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) ||
			_dailyRewardManager.IsAvailable())
		{
			_waitWithPinAnim = true;
		}

		// On the shop tutorial level the shop button is unlocked for good, and the pin waits only
		// while the first powerup upgrade tutorial is still unshown; this assignment replaces
		// whatever the popup check above set.
		if(lastFoundLevel == TutorialMapUI.MapShopTutorialLevelIndex)
		{
			if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()))
			{
				mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
			}
			
			CheckHudButtons(true);
			_waitWithPinAnim = !mapStateModel.IsTutorialFirstPowerupUpgradeShown();
		}
		
		// The yearbook button unlocks on level 4 or once saved progress has reached level 4, so it
		// also appears for players who skipped past that level.
		if(lastFoundLevel == 4 || progressStateModel.GetMaxLevel() >= 4 )
		{
			if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.YEARBOOK.ToString()))
			{
				mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.YEARBOOK.ToString());
			}
		
			CheckHudButtons(true);
		}
		
		// Same pattern for character selection: unlock the button and hold the pin until the
		// character selection tutorial has been shown.
		if(lastFoundLevel == TutorialMapUI.MapCharSelTutorialLevelIndex)
		{
			if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()))
			{
				mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString());
			}
		
			CheckHudButtons(true);
			_waitWithPinAnim = !mapStateModel.IsTutorialFirstOpenCharacterSelectionShown();
		}
		
		// The select-hero popup opens once; OnModalSelectHeroPopupAnimationOutFinished records it
		// as shown and releases the pin.
		if(lastFoundLevel == TutorialMapUI.MapShowSelectHeroPopupIndex && !mapStateModel.IsSelectHeroPopupShown() )
		{
			_waitWithPinAnim = true;
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/SelectHeroPopup", IModalMaskType.Masked), true, false);
			modalSelectHeroPopupStarted.Dispatch();
		}

		if(lastFoundLevel == TutorialMapUI.MapGoToCorridorTutorialLevelIndex && !mapStateModel.IsTutorialGoToCorridorShown() )
		{
			_waitWithPinAnim = true;

			// Unlocked without the already-unlocked check used above; the tutorial itself starts
			// here only for players holding a history corridor cap, otherwise
			// OnUnlockPopupAnimationOutFinished starts it.
			mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.HOME_GO_TO_CORRIDOR.ToString());
			CheckHudButtons(true);

			if(mapStateModel.CountPickedHardCurrenciesForDoor("CorridorDoor_History") > 0)	// force for existing users
			{
				GoToCorridorTutorial();
			}
		}
	}
	
	/// <summary>
	/// Culls hills by overlap: a hill stays active while the band from scrollPos to scrollPos +
	/// 2600 meets the band from its y to y + height + 300. With scrollPos 1000, a hill at y 3500 is
	/// active (3600 &gt; 3500) but one at y 4000 is hidden.
	/// </summary>
	void Update()
	{
	 	scrollPos = -mapRect.localPosition.y;		//master position of all the children
	 
	 	for(int i = 0 ; i < instancedHills.Count ; ++i )
		{
		 	prefabPos = instancedHills[i].transform.localPosition.y; //prefab offset position
		 
			// GetComponent is called on every hill every frame; the result is only read for its
			// height.
			instancedHillPrefab = instancedHills[i].transform.GetComponent<MapPrefabElement>();
		 
		 	if(scrollPos < prefabPos + instancedHillPrefab.height + 300 && scrollPos + 2600 > prefabPos) //2600 = screen height
			{
			 	if(instancedHills[i].activeInHierarchy == false)
				{
				 	instancedHills[i].SetActive(true);
				}
			}
			else
			{
			 	if(instancedHills[i].activeInHierarchy == true)
				{
				 	instancedHills[i].SetActive(false);
				}
			}
		}
	}

	/// <summary>
	/// Clamps to the last position: with 10 levels a current index of 4 gives 5, while 9 (or more)
	/// gives 9.
	/// </summary>
	private int GetNextLevelIndex()
	{
		if(_currentMapLevelIndex >= allLevels.Count - 1)
		{
			return allLevels.Count - 1;
		}
		else
		{
			return _currentMapLevelIndex + 1;
		}
	}
	
	private bool NextLevelHasGraduationCap()
	{
		// The door point is matched by the text shown on the next level's button, while
		// ResolveAllLevels matches door points by the config level name.
		return mapConfigData.unlockDoorPoints.ContainsKey(allLevels[GetNextLevelIndex()].GetComponent<LevelStation>().buttonText.text);
	}
	
	private Vector3 pinOffset = Vector3.zero;

	private void StartWithPinAnimation(float duration = 1f)
	{
		// UpdatePinPositionOnMap never leaves the index past the end, but this guards a value
		// equal to Count by stepping back to the last level.
		if(_currentMapLevelIndex == allLevels.Count) 
		{
			_currentMapLevelIndex --;
		}
		
		// Detaching the content stops the ScrollRect from moving the map while the pin tweens;
		// OnPinAnimationFinished reattaches mapRect.
		scrollRect.content = null;
		
		_lvlButtonTo = allLevels[_currentMapLevelIndex].transform;
		_tmpVector3 = _lvlButtonTo.position;
		// The pin rests higher above a level whose next level has a graduation cap, so the two do
		// not overlap.
		_tmpVector3.y += NextLevelHasGraduationCap() ? _pinOffsetWithAnim.y : _pinOffsetWithoutAnim.y;
		_tweenConfig.position(_tmpVector3)
			.setEaseType(GoEaseType.QuartInOut).onComplete(OnPinAnimationFinished);
		
		Go.to(mapPinPointer.transform, duration, _tweenConfig);
	}

	/// <summary>
	/// May run twice: if a gift box is pending, the first pass flies it to the centre and scales it
	/// up, and that scale tween's completion calls this method again with the box cleared so the
	/// normal branch runs.
	/// </summary>
	void OnPinAnimationFinished(AbstractGoTween tween)
	{
		scrollRect.content = mapRect;
		
		if (_currentUnlockGiftBox == null)
		{
			EnableAllMapAndUiButtons(true);

			// The pre-level popup opens once per level, when its pin animation is first recorded
			// as finished, or again right after the unlock popup has closed.
			if(!mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) || _unlockPopupAnimOutFinished)
			{
				mapStateModel.AddLevelWithFinishedPinAnimation(_currentGlobalLevelIndex);
				// Skipped when the player left the end screen through its close button, so the map
				// does not push straight into the next level.
				if(!LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen)
				{
					ShowPreLevelPopup(allLevels[_currentMapLevelIndex].GetComponent<LevelStation>());
				}
				_unlockPopupAnimOutFinished = false;
			}
		}
		else
		{
			var boxPinConfig = new GoTweenConfig();
			_currentUnlockGiftBox.parent = gameObject.transform;
			_currentUnlockGiftBox.SetAsLastSibling();
			var boxPos = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 0f);
			boxPinConfig.position(boxPos).setEaseType(GoEaseType.QuartInOut);
			// The box's first child is the highlight turned on in ResolveAllLevels for the current
			// level; it is hidden before the box flies.
			_currentUnlockGiftBox.GetChild(0).gameObject.SetActive(false);
			Go.to(_currentUnlockGiftBox, 1f, boxPinConfig);
			
			var boxScaleOutConfig = new GoTweenConfig();
			boxScaleOutConfig.scale(3f).setEaseType(GoEaseType.QuartInOut).onComplete(OnPinAnimationFinished);
			Go.to(_currentUnlockGiftBox, 1f, boxScaleOutConfig);
			
			_currentUnlockGiftBox = null;
		}
	}
	
	
	/// <summary>
	/// Level buttons keep their objects active even when disabled so the map still shows them;
	/// other buttons are shown only when enabling and marked visible, and interactability follows
	/// the same rule.
	/// </summary>
	void EnableAllMapAndUiButtons(bool enable)
	{
		int i = 0;
		
		if(!enable)
		{
			_buttonStates = new List<ButtonState>();
		}
		
		for(i=0; i<_buttonStates.Count; i++)
		{
			if(_buttonStates[i].parentGO != null)
			{
				_buttonStates[i].parentGO.SetActive(enable && _buttonStates[i].Visibility);
			}
			_buttonStates[i].Button.gameObject.SetActive((_buttonStates[i].IsLevelButton || (enable && _buttonStates[i].Visibility)));
			_buttonStates[i].Button.interactable = (enable && _buttonStates[i].Interactable);
		}
		
		CheckHudButtons(enable);
	}

	/// <summary>
	/// A HUD button, or its parent when hasParent is set, is shown only when enabling and when
	/// mapStateModel lists it as unlocked.
	/// </summary>
	private void CheckHudButtons(bool enable)
	{
		for(int i=0; i<hudButtons.Count; i++)
		{
			if(hudButtons[i].hasParent)
			{
				hudButtons[i].button.transform.parent.gameObject.SetActive(enable && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
			}
			else
			{
				hudButtons[i].button.transform.gameObject.SetActive(enable && mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()));
			}

			if(hudButtons[i].enumValue == UIMap.UIMapButtons.SHOP && enable)
			{
				// The shop and character selection buttons each show a call-to-action mark only
				// while some item in that screen can be bought with soft currency.
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
				if(_callToActionMark!=null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
				}
			}
			if(hudButtons[i].enumValue == UIMap.UIMapButtons.CHARACTER_SELECTION && enable)
			{
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
				if(_callToActionMark!=null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
				}
			}
		}

		// The corridor button is turned on for every door except index 1, whether buttons are
		// being enabled or not.
		if(LevelLoader.doorConfigData.index != 1)
		{
			tutorialMap.GoToCorridorButton.SetActive(true);
		}
	}

	
	IEnumerator PlayStarPopSound()
	{
		// The short delay lines the sound up with the star particle started just before this
		// coroutine.
		yield return new WaitForSeconds(0.1f);
		
		soundManager.PlaySound(CustomSoundMapping.Map.MapStarsAnimation, SoundLayer.Main, false);
	}


	/// <summary>
	/// Builds only the current door's part of the map. Each door owns two prefabs: end_i = index *
	/// 2 - 1 and start_i = end_i - 1, so door 1 uses prefabs 0 and 1 and door 3 uses 4 and 5.
	/// </summary>
	public void GenerateMap()
	{
		allLevels = new List<GameObject>();
		int index = 0;
		float previousHeight = 0f;
		// Replaces any list set in the inspector; allGates is not reset here.
		instancedHills = new List<GameObject>();
		int hillLevels = 2;
		int end_i = LevelLoader.doorConfigData.index * hillLevels - 1;
		int start_i = end_i + 1 - hillLevels;
		
		for(int i = 0 ; i < mapPrefabs.Count ; ++i )
		{
			if(i >= start_i && i <= end_i)
			{
				GameObject hillInstance = GameObject.Instantiate(mapPrefabs[i],Vector3.zero,Quaternion.identity);
				instancedHills.Add(hillInstance);
				MapPrefabElement hillManager = hillInstance.transform.GetComponent<MapPrefabElement>();
				
				hillInstance.transform.SetParent(mapModelParent.transform);
				hillInstance.transform.localScale = Vector3.one;
				hillInstance.transform.localEulerAngles = Vector3.zero;
				// Each hill sits on top of the total height placed so far, shifted by its own
				// heightOffset.
				hillInstance.transform.localPosition = new Vector3(0f,previousHeight + hillManager.heightOffset,i * 2f); //z is to counter overlapping at the bottom
				
				previousHeight += hillManager.height; //the height of the whole hill without the offset from the hills lower
				
				// Each hill gets the shared allLevels and allGates lists in order, and those are
				// the lists the rest of this class walks.
				hillManager.SetLevelNumbers(allLevels, allGates, gateIndexes);
			}
		}
	}
	
    /// <summary>
    /// Scrolls so the level before the current one is near the middle. Example with 20 levels,
    /// destination 10 and a level offset of 1000: 1000 / 4547 = 0.220, plus 2048 / 4547 / 2 = 0.225
    /// gives 0.445, and offsetMultiplier 10 - 10 = 0 adds nothing.
    /// </summary>
    void ScrollMapOnCurrentLevelButton ()
	{
        float fullMapHeight = 4547;
        float screenHeight = 2048;
		float levelOffset = 0; //prefab lenght of each, needed because at the bottom the buttons overlap if they are to far apart
		// The level before the pin target, which is where the pin starts when it still has to
		// animate; for map index 0 this is -1, no level matches and the first-levels branch below
		// scrolls to 0.
		int destinationLevel = _currentMapLevelIndex - 1;
		
		for(int levelID = 0; levelID < allLevels.Count; ++levelID)
		{
			if(destinationLevel == levelID)
			{
				// The button's bottom edge plus its hill's y position gives its height on the
				// whole map.
				levelOffset = allLevels[levelID].GetComponent<RectTransform>().offsetMin.y + allLevels[levelID].transform.parent.localPosition.y;
				break;
			}
		}
		float currentLevelNormalizedHeight = levelOffset / fullMapHeight; //the level plus the hill offset
		float screenNormalizedHeight = screenHeight/fullMapHeight/2; //to center the level in the middle
		int offsetMultiplier = destinationLevel - allLevels.Count/2; //counter for to little space at the bottom lvls
		// With 20 levels and destination 12: offsetMultiplier = 12 - 10 = 2, and 0.225 * 2 / 10 =
		// 0.045 is added, pulling later levels further along.
		float heightCounterOverlap = screenNormalizedHeight*offsetMultiplier/(allLevels.Count/2f);

        currentLevelNormalizedHeight += screenNormalizedHeight; //if not centered, you do less scroll, because you wont be at the bottom

        if (destinationLevel >= allLevels.Count - 5 && destinationLevel <= allLevels.Count - 1) //the last couple levels dont scroll for the overlaps
				{
            currentLevelNormalizedHeight = 1f; //go to the bottom
					}
        else if (destinationLevel < 4) //go to the top if its on the first two prefabs
					{
            currentLevelNormalizedHeight = 0f;
        }
        else //the normal middle offset counter
				{
            currentLevelNormalizedHeight += heightCounterOverlap;
        }

        // Only the upper bound is clamped; the lower branches already produce 0 for the first
        // levels.
        if (currentLevelNormalizedHeight > 1) //the bottom
				{
            currentLevelNormalizedHeight = 1;
				}
		
		// Fails with an error log while the pin tween has detached the content, which is why Start
		// skips this call when the starting pin animation is running.
		if(scrollRect != null && scrollRect.content != null)
		{
			scrollRect.verticalNormalizedPosition = currentLevelNormalizedHeight;
		}
		else
		{
			Debug.LogError("Attempt to ScrollMapOnCurrentLevelButton with scrollRect == null or scrollRect.content == null");
		}
	}
	
	
	private void ShowDebugButtons()
	{
		winDebugButtonImage.gameObject.SetActive (true);
		backToCorridorDebugButton.SetActive (true);
		spendHeartDebugButton.SetActive (true);
		maxheartsDebugButton.SetActive (true);
		
	}
	
	/// <summary>
	/// After the delay, the prompt and rate-us panels are requested for the current level unless
	/// the model says they were already shown there; whether they actually open is left to the
	/// listeners of those signals.
	/// </summary>
	private IEnumerator WaitToShowPromptScreens(float delay)
	{
		yield return new WaitForSeconds(delay);

		var maxLevelIndex = progressStateModel.GetMaxLevel();

		if(!mapStateModel.FBShowedAtLevel(_currentGlobalLevelIndex))
		{
			DevDebug.Log(">>>  FBShowedAtLevel.....");
			showPromptPanel.Dispatch(_currentGlobalLevelIndex);
		}

		if(!mapStateModel.RateUsShowedAtLevel(_currentGlobalLevelIndex))
        {
			DevDebug.Log(">>>  RateUsShowedAtLevel.....");
			showRateUsPanel.Dispatch(_currentGlobalLevelIndex);
        }
		
		SendAchievementData();
	}

	/// <summary>
	/// Thresholds are cumulative: 250 stars completes the first two achievements, 300 or more
	/// completes all three.
	/// </summary>
	private void SendAchievementData()
	{
		if(totalInGameEarnedStars >= 100)
		{
			achievementManager.Complete("So_Shiny");
		}
		
		if(totalInGameEarnedStars >= 200)
		{
			achievementManager.Complete("Shining_Bright");
		}
		
		if(totalInGameEarnedStars >= 300)
		{
			achievementManager.Complete("Star_Hoarder");
		}
	}

	private void ResolveAllLevels()
	{
		totalInGameEarnedStars = 0;
		lastFoundLevel = -1;
		int previous_level_earned_stars = -1;
		// Gates are reset first so the level pass below can add each level's stars into a gate's
		// gateStars from zero.
		for(int j = 0; j < allGates.Count;++j)
		{
			LevelStation levelStation = allGates[j].GetComponent<LevelStation>();
			
			levelStation.SetMapUI(this);
			// A gate's levelindex is its position among the gates, which ShowGatePopup and
			// UnlockGateWithCurrency use to index gateIndexes.
			levelStation.levelindex = j;
			levelStation.gateStars = 0;

			if(j < gateRequirements.Length)
			{
				levelStation.gateRequirements = gateRequirements[j];
			}
			
			if(levelStation.isGate)
			{
				levelStation.button.image.sprite = gateSprite;
				levelStation.button.interactable=true;
			}
		}

		int gateTrackIndex=0;
		for(int i=0; i<allLevels.Count; i++)
		{
			LevelStation levelStation = allLevels[i].GetComponent<LevelStation>();
			
			levelStation.SetMapUI(this);

			mapConfigData = mapConfigModel.GetMapConfigById("Default");
			levelName = mapConfigData.levelNames[levelStation.levelindex];
			var levelStars = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
			
			var current_level_earned_stars = levelStars.value;
			

			// Stars are credited to the gate that follows a level. With gateIndexes {5, 10},
			// levels 1 to 5 add to gate 0 and levels 6 to 10 to gate 1, because the index advances
			// once level 6 passes 5.
			if(gateTrackIndex < allGates.Count)
			{
				if(i+1 > gateIndexes[gateTrackIndex])
				{
					gateTrackIndex ++;
				}
				
				if(gateTrackIndex < allGates.Count )
				{
					allGates[gateTrackIndex].GetComponent<LevelStation>().gateStars += current_level_earned_stars;
				}
				
			}			
			
			totalInGameEarnedStars += current_level_earned_stars;
			// Only the first hit counts. Stars 3, 2, 0, 0 give the global index of the third
			// level.
			if (lastFoundLevel < 0)
			{
				if(current_level_earned_stars == 0 || (current_level_earned_stars > 0 && levelStation.levelindex >= 99) )
				{
					lastFoundLevel = levelStation.levelindex;
				}
			}
			
			FillMapStars(levelStation, current_level_earned_stars);

			var needUnlock = false;
			if(current_level_earned_stars > 0)
			{
				levelStation.button.image.sprite = vanquishedLevelSprite;
				levelStation.button.interactable = true;
			}
			else
			{
				// A zero-star level becomes current only right after a starred level or as the
				// very first level (the -1 start value). With stars 3, 2, 0, 0 the third level
				// opens and the fourth is disabled because its predecessor has 0.
				if( current_level_earned_stars == 0 && (previous_level_earned_stars >0 || previous_level_earned_stars == -1))
				{
					// Beyond the first gate, the level opens only if the previous gate is unlocked
					// by stars or was bought with currency.
					if(gateTrackIndex == 0 || allGates[gateTrackIndex-1].GetComponent<LevelStation>().IsGateUnlocked(lastFoundLevel, gateIndexes) || mapStateModel.IsGateUnlockedWithCurrency(gateTrackIndex-1))
					{
						levelStation.button.image.sprite = currentLevelSprite;
						levelStation.button.interactable = true;
						needUnlock = true;
					
						// Overrides the value UpdatePinPositionOnMap set with the level actually
						// opened here.
						_currentGlobalLevelIndex = levelStation.levelindex;

						// On a door point whose caps are not picked yet, the unlock popup opens
						// here, and that sets _waitWithPinAnim.
						if(mapConfigData.unlockDoorPoints.TryGetValue(levelName, out _unlockNextDoorId))
						{
							if(mapStateModel.CountPickedHardCurrenciesForDoor(_unlockNextDoorId) == 0)
							{
								OpenUnlockPopup(false, levelStation, _unlockNextDoorId);
							}
						}
					}
					else
					{
						levelStation.button.image.sprite = disabledLevelSprite;
						levelStation.button.interactable = false;
					}
				}
				else
				{
					levelStation.button.image.sprite = disabledLevelSprite;
					levelStation.button.interactable = false;
				}
			}
			
			//check for Gift Box - Unlock items
			string refItemToUnlock = string.Empty;
			// A gift box is created under each level whose unlock item is still locked; tapping it
			// opens the unlock popup for that level.
			if(mapConfigData.unlocks.TryGetValue(levelName, out refItemToUnlock))
			{
				if(!mapStateModel.ItemIsUnlocked(refItemToUnlock))
				{
					var gftBoxRes = Resources.Load("Prefabs/UnlockGiftBox");
					
					var unlockGiftBox = Instantiate(gftBoxRes) as GameObject;
					
					levelStation.unlockGiftGroupId = refItemToUnlock;
					
					unlockGiftBox.GetComponent<Button>().onClick.AddListener(() => {
						OnClickHandlerUnlockGiftBox(levelStation);
					});
					
					
					unlockGiftBox.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
					unlockGiftBox.transform.localPosition = new Vector3(0, 0, -147);
					unlockGiftBox.transform.localScale = Vector3.one;
					
					// The box on the current level gets its highlight child shown and is
					// remembered so OnPinAnimationFinished can fly it in.
					if(levelStation.levelindex == _currentGlobalLevelIndex && unlockGiftBox.transform.GetChild(0) != null)
					{
						_currentUnlockGiftBox = unlockGiftBox.transform;
						_currentUnlockGiftBox.GetChild(0).gameObject.SetActive(true);
					}
					
					// The box is clickable only on the newly opened level after a starred one, so
					// the first level's box is never clickable.
					if(previous_level_earned_stars >= 1 && needUnlock)
					{
						unlockGiftBox.GetComponent<Button>().interactable=true;
					}
					else
					{
						unlockGiftBox.GetComponent<Button>().interactable=false;
					}
					levelStation.unlockGiftBox = unlockGiftBox;
				}
				else
				{
					// Once the item is unlocked, any box left under the spawn point is destroyed.
					if(levelStation.unlockGiftBoxSpawnPoint.transform.childCount > 0)
					{
						Destroy(levelStation.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
					}
				}
			}
			
			if(mapConfigData.unlockDoorPoints.TryGetValue(levelName, out _unlockNextDoorId))
			{
				// Graduation caps appear on door points other than the current level while their
				// caps are not picked yet. The level before each cap gets the graduation sprite.
				if(_currentGlobalLevelIndex > 0 &&  _currentGlobalLevelIndex != levelStation.levelindex && 
					mapStateModel.CountPickedHardCurrenciesForDoor(_unlockNextDoorId) == 0)
				{
					var capBoxRes = Resources.Load("Prefabs/GraduatingCapBox");
					
					var graduatingCapBox = (Instantiate(capBoxRes) as GameObject);
					if(graduatingCapBox != null)
					{
						graduatingCapBox.transform.parent = levelStation.unlockGiftBoxSpawnPoint.transform;
						graduatingCapBox.transform.localPosition = new Vector3(0, 0, -1200);
						graduatingCapBox.transform.localScale = Vector3.one;
						var previouseLevel = 0;
						// Map position of the level before the cap, found from this station's
						// place in allLevels.
						previouseLevel = allLevels.IndexOf(levelStation.gameObject) - 1;
						allLevels[previouseLevel].GetComponent<LevelStation>().button.image.sprite = graduationLevelSprite;
					}
				}
			}
			// Carried to the next iteration for the current-level and gift box checks.
			previous_level_earned_stars = current_level_earned_stars;
		}

		// Runs after the level pass so gateStars are complete; gates that count as unlocked by
		// stars or by currency get the unlocked sprite and can no longer be tapped.
		for(int i=0; i<allGates.Count;++i)
		{
			LevelStation levelStation = allGates[i].GetComponent<LevelStation>();
			levelStation.DisplayGateNumbers();
			if(levelStation.IsGateUnlocked(lastFoundLevel, gateIndexes) || mapStateModel.IsGateUnlockedWithCurrency(i) )
			{
				levelStation.button.image.sprite = gateSpriteUnlocked;
				levelStation.button.interactable=false;
			}
		}

		mapConfigData = mapConfigModel.GetMapConfigById("Default");
		levelName = mapConfigData.levelNames[allLevels[allLevels.Count-1].GetComponent<LevelStation>().levelindex];
		var lastLevelDefaultStars = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
		var lvl_max_stars = lastLevelDefaultStars.value;
		// The "MoreLevelsText" on the last hill appears once the last level of this map has stars.
		if(lvl_max_stars > 0)
		{
			Transform moreLevelsText = instancedHills[instancedHills.Count-1].transform.Find("MoreLevelsText");
			if(null != moreLevelsText)
			{
				moreLevelsText.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// True only while the first level of this map has no stars and the pin animation for the given
	/// level has not been recorded.
	/// </summary>
	private bool showStartingPinAnim(int currentGlobalLevelIndex)
	{
		mapConfigData = mapConfigModel.GetMapConfigById("Default");
		levelName = mapConfigData.levelNames[allLevels[0].GetComponent<LevelStation>().levelindex];
		var lvl1Stars = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
		var lvl1_max_stars = lvl1Stars.value;

		return lvl1_max_stars == 0 && !mapStateModel.IsFinishedPinAnimation(currentGlobalLevelIndex);
	}
	
	/// <summary>
	/// Picks the pin target: the level after the last starred level in map order. Stars on
	/// positions 0 to 3 of 10 give index 4; no stars leave 0; stars on the last level keep 9.
	/// </summary>
	void UpdatePinPositionOnMap()
	{
		_currentMapLevelIndex = 0;
		var noResults = false;
		for(int i=0; i<allLevels.Count; i++)
		{
			LevelStation levelStation = allLevels[i].GetComponent<LevelStation>();
			
			mapConfigData = mapConfigModel.GetMapConfigById("Default");
			levelName = mapConfigData.levelNames[levelStation.levelindex];
			var levelStars = levelStateModel.GetLevelProgress(levelName, Game.LevelProgress.LEVEL_STARS);
			var current_level_earned_stars = levelStars.value;
			// A later starred level overrides an earlier one, so a gap of unstarred levels does
			// not stop the search.
			if(current_level_earned_stars > 0)
			{
				_currentMapLevelIndex = i;
				noResults = true;
			}
		}
		
		if( (_currentMapLevelIndex == 0 && !noResults) || (_currentMapLevelIndex == allLevels.Count-1) )
		{
			_currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
		}
		else
		{
			_currentMapLevelIndex++;
			_currentGlobalLevelIndex = allLevels[_currentMapLevelIndex].GetComponent<LevelStation>().levelindex;
		}
		
		// On a first visit the map scrolls and the pin tweens from where it already stands to the
		// first level.
		if(showStartingPinAnim(_currentGlobalLevelIndex))
		{
			ScrollMapOnCurrentLevelButton();
			StartWithPinAnimation();
		}
		else
		{
			Transform lvlButton = null;
			if(_currentMapLevelIndex > 0)
			{
				// Without a finished animation the pin is placed on the previous level, so the
				// later tween moves it onto the current one.
				lvlButton = allLevels[mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ? _currentMapLevelIndex : _currentMapLevelIndex-1].transform;
			}
			else if(_currentMapLevelIndex == 0)
			{
				// At map index 0 with no finished animation, the pin keeps its own position as the
				// base.
				lvlButton = mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ? allLevels[0].transform : mapPinPointer.transform;
			}	
			
			pinOffset = mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex) ? _pinOffsetWithoutAnim : _pinOffsetWithAnim;
			// A graduation cap on the next level always forces the higher offset.
			pinOffset = NextLevelHasGraduationCap() ? _pinOffsetWithAnim : pinOffset;
			mapPinPointer.transform.position = lvlButton.position + pinOffset;
		}
	}
	
	
	private Vector3 scaleUpFiftyPct = new Vector3(1.5f, 1.5f, 1.5f);
	
	/// <summary>
	/// Stars up to the earned count use starOn at 1.5x scale. With 2 stars, star1 and star2 are on
	/// and enlarged, star3 is off at normal size, the group is shown and the three-star lights stay
	/// off; with 0 the whole group is hidden.
	/// </summary>
	private void FillMapStars(LevelStation levelStation, int currentLevelEarnedStars)
	{
		levelStation.star1.sprite = (currentLevelEarnedStars >= 1) ? starOn : starOff;
		levelStation.star2.sprite = (currentLevelEarnedStars >= 2) ? starOn : starOff;
		levelStation.star3.sprite = (currentLevelEarnedStars >= 3) ? starOn : starOff;
		
		levelStation.star1.gameObject.transform.localScale = (currentLevelEarnedStars >= 1) ? scaleUpFiftyPct : Vector3.one;
		levelStation.star2.gameObject.transform.localScale = (currentLevelEarnedStars >= 2) ? scaleUpFiftyPct : Vector3.one;
		levelStation.star3.gameObject.transform.localScale = (currentLevelEarnedStars >= 3) ? scaleUpFiftyPct : Vector3.one;
		
		levelStation.stars.SetActive(currentLevelEarnedStars >= 1);
		levelStation.threeStarLights.SetActive(currentLevelEarnedStars >= 3);
		
		// All three star images are turned back on because PlayStarsEffectOnMap hides them while
		// its effect plays.
		levelStation.star1.gameObject.SetActive(true);
		levelStation.star2.gameObject.SetActive(true);
		levelStation.star3.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Returns -1 when LevelLoader.levelName is empty, otherwise whatever levelNames.IndexOf gives
	/// for it.
	/// </summary>
	int GetReturnLevelIndex()
	{
		int levelIndex = -1;
		
		if(LevelLoader.levelName != string.Empty)
		{
			levelIndex = mapConfigData.levelNames.IndexOf(LevelLoader.levelName);
		}
		
		return levelIndex;
	}
	
	private IEnumerator WaitOnEndStarsEffectToFillStarsImage(LevelStation levelStation, int currentLevelEarnedStars, float wait)
	{
		yield return new WaitForSeconds(wait);
		
		FillMapStars(levelStation, currentLevelEarnedStars);

		// When a popup holds the pin, ContinueWithPinAnimation starts the tween later instead.
		if(!_waitWithPinAnim)
		{
			StartWithPinAnimation();
		}
	}
	
	/// <summary>
	/// Plays the star effect on the level just before the pin target, then fills its stars and
	/// starts the pin tween. If the pin animation for the current level is already recorded,
	/// buttons are enabled at once and nothing animates.
	/// </summary>
	private void PlayStarsEffectOnMap()
	{
		if(mapStateModel.IsFinishedPinAnimation(_currentGlobalLevelIndex))
		{
			EnableAllMapAndUiButtons(true);
			return;
		}
		
		int previousLevelIndex = 0;
		
		previousLevelIndex = _currentMapLevelIndex - 1;
		LevelStation levelStation = null;
		for(int i=0; i<allLevels.Count; i++)
		{
			if(previousLevelIndex == i)
			{
				levelStation = allLevels[i].GetComponent<LevelStation>();
				break;
			}	
		}
		
		// At map index 0 no station matches, so no effect plays and no tween starts from here.
		if(levelStation != null)
		{
			var levelData = levelStateModel.GetLevelProgress(mapConfigData.levelNames[levelStation.levelindex], Game.LevelProgress.LEVEL_STARS);
			var currentLevelEarnedStars = levelData.value;
			
			levelStation.stars.SetActive(true);
			levelStation.star1.gameObject.SetActive(false);
			levelStation.star2.gameObject.SetActive(false);
			levelStation.star3.gameObject.SetActive(false);

			var particlesGO = Instantiate(starsEffectMapPrefab);
			particlesGO.transform.parent = levelStation.stars.transform;
			particlesGO.transform.localPosition = Vector3.zero;
			particlesGO.transform.localScale = Vector3.one;
			// Clamps by a single step to the number of particle children: 3 stars with 2 children
			// becomes 2.
			if(currentLevelEarnedStars > particlesGO.transform.childCount) {
			    currentLevelEarnedStars--;
			}
			if(currentLevelEarnedStars > 0)
			{
				StartCoroutine(PlayStarPopSound());
				
				// Only the particle for the highest earned star is played, chosen by its child
				// position.
				var star = particlesGO.transform.GetChild(currentLevelEarnedStars-1).gameObject.GetComponent<ParticleSystem>();
				star.gameObject.SetActive(true);
				star.Stop();					// First time, need to stop and play again
			    	star.Play();
			    	star.startLifetime = star.startLifetime; // dosome calculation to trigger the 2nd and 3rd star issue
			}
			StartCoroutine(WaitOnEndStarsEffectToFillStarsImage(levelStation, currentLevelEarnedStars, 1));
		}
	}
	
	protected override void OnDestroy ()
	{
		base.OnDestroy();
		
		openPreLevelPopup.RemoveListener (OnOpenPreLevelPopup);
		energyChargeCompleteSignal.RemoveListener (OnEnergyChargeCompleteSignal);
		modelSyncCompletedSignal.RemoveListener (OnModelSyncCompletedSignal);
		currencyStateChanged.RemoveListener(OnCurrencyChanged);
		quitAppModalOpen.RemoveListener(OnOpenQuitAppPopup);
		restorePurchaseClicked.RemoveListener(RestorePurchase);
		gateUnlockWithCurrencySignal.RemoveListener(UnlockGateWithCurrency);
		preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);		
		shopOpenedSignal.RemoveListener(OnShopOpenedSignal);
		shopClosedSignal.RemoveListener(OnShopClosedSignal);
		characterSelectionOpenedSignal.RemoveListener(OnCharacterSelectionOpenedSignal);
		characterSelectionClosedSignal.RemoveListener(OnCharacterSelectionClosedSignal);
		unlockPopupAnimationOutFinished.RemoveListener(OnUnlockPopupAnimationOutFinished);
		modalSelectHeroPopupAnimationOutFinished.RemoveListener(OnModalSelectHeroPopupAnimationOutFinished);
		rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationOutFinished);
		promptAnimationOutFinished.RemoveListener(OnPromptAnimationOutFinished);
		dailyRewardAnimationOutFinished.RemoveListener(OnDailyRewardAnimationOutFinished);
	}

	/// <summary>
	/// Gives the Facebook rewards when Facebook is logged in and the inventory has no "FbConnect"
	/// item, then opens the prompt popup after one second.
	/// </summary>
	private void CheckRewardsAfterLogingToFbAndOpenPrompt()
	{
		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
		{
			return;
		}
		
		if(generalServices.FacebookIsLogged() && !inventoryStateModel.HasItem("FbConnect"))
		{
			generalServices.GiveTheFbRewardsToPlayer();
		
			StartCoroutine(WaitToShowFbPromptScreen(1));
		}
	}

	private void OpenUnlockPopup(bool openPreLevel, LevelStation levelStation, string unlockItemId = "")
	{
		
		// Holds the pin until the unlock popup's out animation signal releases it through
		// OnUnlockPopupAnimationOutFinished.
		_waitWithPinAnim = true;

		modalityManager.Add(
				new AppModalHandle("Prefabs/Popup/Map/UnlockPopup", IModalMaskType.Masked), true, false);
		
		// unlockItemId stays empty when the popup opens from a gift box or a level tap, and is the
		// door id when ResolveAllLevels opens it for a door point.
		unlockPopupModalStarted.Dispatch(openPreLevel, levelStation.unlockGiftGroupId, levelStation, unlockItemId);
	}

	private void OpenGatePopup(LevelStation levelStation, int actualLevel, int beforeGateLevel)
	{
		modalityManager.Add(
				new AppModalHandle("Prefabs/Popup/Map/GatesListView", IModalMaskType.Masked), true, false);

		gatePanelModalStarted.Dispatch(levelStation, actualLevel, beforeGateLevel);
	}
	
	private void OpenPreLevelPopup (LevelStation levelStation)
	{
		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked), true, false);

		preLevelPopupModalStarted.Dispatch(levelStation.levelindex);
	}
	
	private void OpenOutOfLivesPopup ()
	{
		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, false);

		outOfLivesPopupModalStarted.Dispatch();
	}
	
	private void OpenGetMoreLivesPopup ()
	{
		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/GetMoreLivesPopup", IModalMaskType.Masked), true, false);

		getMoreLivesPopupModalStarted.Dispatch();
	}
	
	private void OpenShop (string insufficientCurrencyType = "")
	{
		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked), true, false);
		shopModalStarted.Dispatch(ModalPopupShop.ShopTabs.NONE, insufficientCurrencyType);

		// Opening the shop completes the first-powerup tutorial step if it is still pending;
		// OpenCharacterSelection does the same for its tutorial.
		if(!mapStateModel.IsTutorialFirstPowerupUpgradeShown())
		{
			finishTutorialMapStep.Dispatch();
		}
	}
	
	private void OpenCharacterSelection ()
	{
		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked), true, false);
		characterSelectionModalStarted.Dispatch();

		if(!mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
		{
			finishTutorialMapStep.Dispatch();
		}
	}
	
	/// <summary>
	/// Debug path: every level whose global index lies between saved max progress and the tapped
	/// level is saved as won with 2 stars and its three-star score, and its gift box is opened.
	/// ResolveAllLevels then rebuilds every button from the new data.
	/// </summary>
	void UnlockAllLevelsBeforeThis(LevelStation levelStation)
	{	
		var selectedLevelName = mapConfigData.levelNames[levelStation.levelindex];
		foreach(GameObject level in allLevels)
		{
			LevelStation candidateForUnlock = level.GetComponent<LevelStation>();
			if(candidateForUnlock.levelindex <= levelStation.levelindex && candidateForUnlock.levelindex >= progressStateModel.GetMaxLevel())
			{
				// Past level 7, the shop, yearbook and character selection buttons are unlocked as
				// the tutorials would have done.
				if(candidateForUnlock.levelindex > 7)
				{
					if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.SHOP.ToString()))
					{
						mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
					}
					
					if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.YEARBOOK.ToString()))
					{
						mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.YEARBOOK.ToString());
					}
			
					if(!mapStateModel.HudButtonIsUnlocked(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString()))
					{
						mapStateModel.AddToUnlockedHudButtons(UIMap.UIMapButtons.CHARACTER_SELECTION.ToString());
					}
				}
				
				var candidateLevelName = mapConfigData.levelNames[candidateForUnlock.levelindex];
				var levelConfigData = levelConfigModel.GetLevelConfigById(candidateLevelName);
				
				var threeStarsScore = levelConfigData.threeStarsScore;
				
				var levelOnCloudState =  new LevelStateData();
				levelOnCloudState.id = candidateLevelName;
				levelOnCloudState.score = threeStarsScore;
				
				GameElementData starsOnCloud = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), 2);
				levelOnCloudState.progress.Add(starsOnCloud);
				
				starsOnCloud = new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_SCORE.ToString(), threeStarsScore);
				levelOnCloudState.progress.Add(starsOnCloud);
				
				levelOnCloudState.status = MatchStatus.Won;
				levelStateModel.SetLevel(levelOnCloudState);
				
				candidateForUnlock.button.image.sprite = vanquishedLevelSprite;

				///////////////////////////////////////////////////
				/// unlocking all gift boxes !!!!
				///////////////////////////////////////////////////

				candidateForUnlock.star1.sprite = starOn;
				candidateForUnlock.star2.sprite = starOn;
				candidateForUnlock.star3.sprite = starOn;
				
				if(candidateForUnlock.unlockGiftGroupId != string.Empty)
				{
					mapStateModel.AddToUnlocked(candidateForUnlock.unlockGiftGroupId);
					newStuffUnlocked.Dispatch(candidateForUnlock.unlockGiftGroupId);
					
					var groupDataForUnlock = itemGroupConfigModel.GetConfig(candidateForUnlock.unlockGiftGroupId);
					// Upgradable groups are only marked unlocked; other groups also get one item
					// added to the inventory.
					var dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock (groupDataForUnlock);
					
					if (!itemServices.isUpgradebale(groupDataForUnlock))
					{
						inventoryStateModel.IncreaseQuantity (dataItemForUnlock.id, 1);
					}

					if(groupDataForUnlock==null && dataItemForUnlock == null)
					{
						Debug.LogError ("Trying to UpgradeToNextLevel with null values for groupDataForUnlock or dataItemForUnlock !");
					}

					// Removes the box ResolveAllLevels placed under the spawn point.
					Destroy(candidateForUnlock.unlockGiftBoxSpawnPoint.transform.GetChild(0).gameObject);
				}
			}
			
			// For the tapped level itself a match is started and ended as won.
			if(candidateForUnlock.levelindex == levelStation.levelindex)
			{
				matchStateModel.StartMatchInLevel(selectedLevelName);
				matchStateModel.EndMatch(MatchStatus.Won);
			}
		}
		
		ResolveAllLevels();
	}
	
	private bool IsMysteryBoxAvailableInShop()
	{
		var isMysteryBoxAvailable = false;
		
		var mysteryBoxItem = itemConfigModel.GetConfig("MysteryBox");
		var mysteryCost = mysteryBoxItem.costs[0].value;
		var hasEnoughCurrency = currencyStateModel.GetCurrencyAmount(Currency.SOFT) >= mysteryCost;
		// Available only with enough soft currency for the first MysteryBox cost and once
		// lastFoundLevel reaches UNLOCK_ME_SHOP_BUTTONS; with 300 coins and a cost of 250 the
		// level check decides.
		var shopUnlockDependingOnTheLevel = lastFoundLevel >= TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS;
		
		if(hasEnoughCurrency && shopUnlockDependingOnTheLevel)
		{
			isMysteryBoxAvailable = true;
		}
		
		return isMysteryBoxAvailable;
	}
	
	private void CheckIfVideoIsAvailable()
	{
		// The video reward is once per day, keyed by the server's local day of year, and the
		// button shows only when an ad is also ready.
		if(!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear))
		{
			if(rewardedAds.IsAdReady())
			{
				getMoneyButton.SetActive(true);
			}
			else
			{
				getMoneyButton.SetActive(false);
			}
		}
		else
		{
			getMoneyButton.SetActive(false);
		}
	}
	
	private void DisableSoundForVideoAd ()
	{
		ToggleSoundState();
	}
	
	/// <summary>
	/// Two-state toggle: if music is playing it is muted and remembered, and the next call unmutes
	/// it. If the player had muted music beforehand, neither call changes anything, so their
	/// setting is kept.
	/// </summary>
	public void ToggleSoundState()
	{
		if(!soundManager.IsLayerMuted(SoundLayer.Music) && !soundWasON)
		{
			soundWasON = true;
			soundManager.MuteSoundLayer(SoundLayer.Music);
		}
		else if(soundWasON)
		{
			soundWasON = false;
			soundManager.UnMuteSoundLayer(SoundLayer.Music);
		}
	}
	
	private IEnumerator WaitToPulseEnergyHud(float wait)
	{
		yield return new WaitForSeconds(wait);
		
		energyHudAnimator.SetTrigger("Pulse");
	}
	
	private IEnumerator WaitToShowFbPromptScreen(float wait)
	{
		yield return new WaitForSeconds(wait);

		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/PromptPopup", IModalMaskType.NonMasked), true, true);

		promptModalStarted.Dispatch(true, true);
	}
	
	private void EnableOrDisableMapAndHUDCameras(bool show)
	{
		// Both cameras are switched only when hudCamera is assigned; mapCamera is not checked
		// separately.
		if(hudCamera != null)
		{
			hudCamera.gameObject.SetActive(show);
			mapCamera.gameObject.SetActive(show);
		}
	}
	
	/// <summary>
	/// Refreshes the same call-to-action marks as CheckHudButtons, but only for buttons that are
	/// unlocked.
	/// </summary>
	private void OnCurrencyChanged()
	{
		for(int i=0; i<hudButtons.Count; i++)
		{
			if(hudButtons[i].enumValue == UIMap.UIMapButtons.SHOP &&
			   mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
			{
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
				if(_callToActionMark!=null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.SHOP, Currency.SOFT));
				}
			}
			
			if(hudButtons[i].enumValue == UIMap.UIMapButtons.CHARACTER_SELECTION &&
			   mapStateModel.HudButtonIsUnlocked(hudButtons[i].enumValue.ToString()))
			{
				_callToActionMark = hudButtons[i].button.transform.parent.Find("CallToActionMark");
				if(_callToActionMark!=null)
				{
					_callToActionMark.gameObject.SetActive(itemServices.AnyItemAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
				}
			}
		}
	}
	

#region InputHandlers	
	public void OnClickHandlerWatchRewardVideo()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		if(!mapStateModel.isEdgarVideoUsedToday(serverTime.GetLocalTime().DayOfYear))
		{
			if(rewardedAds.IsAdReady())
			{
				// Music is muted for the ad; OnRewardVideoSignal toggles it back and removes the
				// listener added here.
				DisableSoundForVideoAd();
				
				rewardedAdResultSignal.AddListener(OnRewardVideoSignal);
				var gameElement = new GameElementData(GameElementType.Item, "SummonTom", 1);
				requestRewardedAdsSignal.Dispatch(gameElement);
			}
			else
			{
				getMoneyButton.SetActive(false);
			}
		}
		else
		{
			getMoneyButton.SetActive(false);
		}
		
	}
	
	public void OnClickHandlerWinDebug()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		// Turning debug mode off restores the saved interactable flags, but only for levels at or
		// beyond saved max progress.
		if(winDebugEnabled)
		{
			foreach(KeyValuePair<int, bool> ls in levelsButtonInteractableStatus)
			{
				if(ls.Key >= progressStateModel.GetMaxLevel())
				{
					foreach(GameObject level in allLevels)
					{
						if(ls.Key == level.GetComponent<LevelStation>().levelindex)
						{
							level.GetComponent<LevelStation>().button.interactable = ls.Value;
						}
					}
				}
			}
			winDebugEnabled = false;
			winDebugButtonImage.color = Color.white;
			winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.black;
		}
		else
		{
			// Turning it on snapshots every level button's state and then makes all of them
			// tappable, so taps go to UnlockAllLevelsBeforeThis.
			levelsButtonInteractableStatus.Clear();
			foreach(GameObject level in allLevels)
			{
				var i = level.GetComponent<LevelStation>().levelindex;
				var val = level.GetComponent<LevelStation>().button.interactable;
				levelsButtonInteractableStatus.Add(i, val);
			}
			foreach(GameObject level in allLevels)
			{
				level.GetComponent<LevelStation>().button.interactable = true;
			}
			winDebugEnabled = true;
			winDebugButtonImage.color = Color.gray;
			winDebugButtonImage.transform.GetChild(0).gameObject.GetComponent<Text>().color = Color.white;
		}
	}
	
	public void OnClickHandlerBackOnCorridor()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		// The tutorial counts as shown only if it was started in this scene.
		if(_tutorialGoToCorridorStarted && !mapStateModel.IsTutorialGoToCorridorShown())
		{
			mapStateModel.SetTutorialGoToCorridorShown();
		}

		LevelLoader.LoadCorridor ();
	}

	public void ShowGatePopup(LevelStation station)
	{
		// A gate's levelindex is its gate position, so gateIndexes gives the level count before
		// it.
		OpenGatePopup(station, lastFoundLevel, gateIndexes[station.levelindex]);
	}

	public void UnlockGateWithCurrency(LevelStation station)
	{
		// Acts only once the model already records the gate as bought; the level right after the
		// gate becomes current and the pin jumps there without a tween.
		if(mapStateModel.IsGateUnlockedWithCurrency(station.levelindex))
		{
			station.button.image.sprite = gateSpriteUnlocked;
			station.button.interactable=false;
			var nextLevelIndex = gateIndexes[station.levelindex];
			var nextLevel = allLevels[nextLevelIndex].GetComponent<LevelStation>();
			nextLevel.button.image.sprite = currentLevelSprite;
			nextLevel.button.interactable = true;

			mapPinPointer.transform.position = nextLevel.transform.position + new Vector3(0, 0.4f, 0);
			gatePanelAnimationOutFinished.Dispatch();
		}
	}
	
	private void ContinueWithPinAnimation()
	{
		// Clearing the flag means a second close signal does not start another tween.
		if(_waitWithPinAnim)
		{
			StartWithPinAnimation();
			_waitWithPinAnim = false;
		}
	}
	
	public void ShowPreLevelPopup (LevelStation levelStation)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		if(!winDebugEnabled)
		{
			// A level with a gift box not yet seen opens the unlock popup first; otherwise the
			// pre-level popup opens.
			if(  (levelStation.unlockGiftBox != null && levelStation.unlockSeen == false) ||
				(levelStation.unlockGiftBox != null && !levelStation.unlockSeen)
				)
			{
				OpenUnlockPopup(true, levelStation);
			}
			else
			{
			 	this.OpenPreLevelPopup(levelStation);
			}
		}
		else
		{
			UnlockAllLevelsBeforeThis(levelStation);
		}
		
		soundManager.PlaySound(CustomSoundMapping.Map.TapLevelOnMap, SoundLayer.Main, false);
	}
	
	public void OnClickHandlerEnergy()
	{
		
	}
	
	public void OnClickHandlerMessage()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked), true, false);
		messagesPopupModalStarted.Dispatch();
	}
	
	public void OnClickHandlerSettings()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		modalityManager.Add(
			new AppModalHandle("Prefabs/Popup/Map/SettingsPopup", IModalMaskType.Masked), true, false);
		settingsPopupModalStarted.Dispatch();
	}
	
	public void OnClickHandlerEvents()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}
	
	public void OnClickHandlerGarfield()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		// Before UNLOCK_ME_SHOP_BUTTONS a tutorial message is shown instead; when lastFoundLevel
		// is -1 the screen opens.
		if(lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
		{
			tutorialMap.TutorialMessageUnlockButtons();
			return;
		}
		
		OpenCharacterSelection();
	}
	
	public void OnClickHandlerYearBook()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked), true, true);
		modalYearBookStarted.Dispatch();
	}

	public void OnClickHandlerShop()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		// Same level gate as character selection.
		if(lastFoundLevel >= 0 && lastFoundLevel < TutorialMapUI.UNLOCK_ME_SHOP_BUTTONS)
		{
			tutorialMap.TutorialMessageUnlockButtons();
			return;
		}

		OpenShop();
	}
	
	public void OnClickHandlerUnlockGiftBox(LevelStation levelStation)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		OpenUnlockPopup(false, levelStation);
	}
	
	public void OnClickHandlerDebugMaxHearts()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);

		energySystemService.ChargeEnergy(energySystemService.MaxEnergy);
	}
	
	public void OnClickHandlerDebugSpendHeart()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		
		energySystemService.ConsumeEnergy(1);
	}
#endregion
	
	
/////////////// SIGNAL	
	private void OnOpenPreLevelPopup(LevelStation levelStation)
	{
	}

	public void OnRewardVideoSignal(bool watched, GameElementData reward)
	{
		if(watched)
		{
			// A watched video gives one SummonTom and records today; the listener is removed and
			// the music restored whether or not it was watched.
			inventoryStateModel.IncreaseQuantity("SummonTom", 1);
			
			mapStateModel.setDayEdgarVideoWatched(serverTime.GetLocalTime().DayOfYear);

			modalityManager.Add(
				new AppModalHandle("Prefabs/Popup/Map/RewardNotificationPopup", IModalMaskType.Masked), true, true);
			rewardNotificationPopupModalStarted.Dispatch();
			getMoneyButton.SetActive(false);
			
			analytics.RVWatchedEvent("MAP UI VIDEO REWARD");
			TransactionItemData transactionItemData = new TransactionItemData(1, "SummonTom", "TomToken");
			TransactionItemData[] _itemsData = { transactionItemData };
			VirtualCurrencyData[] virtualCurrencyData = {};
			analytics.RewardCollectedEvent("MAP UI VIDEO REWARD", _itemsData, virtualCurrencyData, false);
		}
		
		rewardedAdResultSignal.RemoveListener(OnRewardVideoSignal);
		ToggleSoundState();
	}
	
	private void OnEnergyChargeCompleteSignal()
	{
		StartCoroutine(WaitToPulseEnergyHud(1));
	}

	private void OnModelSyncCompletedSignal()
	{
		LevelLoader.levelName = string.Empty;		//avoid entering the level when needed to go to the map !!
		
		// A finished sync reloads either the map or the first level.
		if(LevelLoader.Loader.LoadMapAfterFirstLevel())
		{
			LevelLoader.LoadMap();
		}
		else
		{
			LevelLoader.Loader.matchStateModel.StartMatchInLevel(LevelLoader.Loader.firstLevelName);
			LevelLoader.LoadLevel();
		}
	}
	
	/// <summary>
	/// Map and HUD cameras are off while the shop is open; closing it turns them back on and
	/// releases a held pin.
	/// </summary>
	private void OnShopOpenedSignal()
	{
		EnableOrDisableMapAndHUDCameras(false);
	}
	
	private void OnShopClosedSignal()
	{
		EnableOrDisableMapAndHUDCameras(true);
		
		ContinueWithPinAnimation();
	}
	
	private void OnCharacterSelectionOpenedSignal()
	{
		EnableOrDisableMapAndHUDCameras(false);
	}
	
	private void OnCharacterSelectionClosedSignal()
	{
		EnableOrDisableMapAndHUDCameras(true);
		
		ContinueWithPinAnimation();
	}

	public void RefreshScoreDataOnSceneLoad()
	{
		// Reports at least level 1: max progress 0 sends "1".
		var levelToReport = Math.Max(progressStateModel.GetMaxLevel(), 1);
		socialSync.RefreshRelationsScores(levelToReport.ToString());
	}

	private void OnOpenQuitAppPopup()
	{
		OpenQuitAppDialog();
	}

	private void OpenQuitAppDialog()
	{
		// Opens only when no other modal is showing.
		if(!modalityManager.IsModalPresent)
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/QuitAppPopup", IModalMaskType.Masked), true, false);
			quitAppModalStarted.Dispatch();
		}
	}

	/// <summary>
	/// On Android the restore runs automatically until PurchasesRestored is saved as 1, and only
	/// with an internet connection.
	/// </summary>
	private void CheckRestorePurchases()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			Debug.LogError("+++ MapUI Try CheckRestorePurchases for Android PurchasesRestored = " + PlayerPrefs.GetInt("PurchasesRestored", 0) );
			if( networkCheck.HasInternetConnection() && PlayerPrefs.GetInt("PurchasesRestored",0) == 0 )
			{
				billingService.RestorePurchases();
				Debug.LogError("+++ MapUI CheckRestorePurchases RestorePurchases and susc on RestorePurchaseComplete");
				billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
			}
		}
	}

	public void RestorePurchase()
	{
		Debug.LogError("+++ MapUI RestorePurchase");
		if(networkCheck.HasInternetConnection())
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);

			billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
			billingService.RestorePurchases();
		}
		
		// The handler removes itself after one call, whether or not a connection was there, so
		// later clicks in this scene do nothing.
		restorePurchaseClicked.RemoveListener(RestorePurchase);
	}

	public void AutoRestorePurchase()
	{
		// Same once-only restore as CheckRestorePurchases, but also requires the social service to
		// be authenticated and shows the restoring popup.
		if( networkCheck.HasInternetConnection() &&  PlayerPrefs.GetInt("PurchasesRestored",0) == 0 && socialService.IsAuthenticated)
		{
			modalityManager.Add(new AppModalHandle("Prefabs/Popup/Map/RestoringPurchasesPopup", IModalMaskType.Masked), true, true);
			billingService.purchasesRestoredSignal.AddListener(RestorePurchaseComplete);
			billingService.RestorePurchases();
		}
	}

	/// <summary>
	/// Marks purchases as restored whatever done says, flags the shop to refresh, closes the popup
	/// and unsubscribes.
	/// </summary>
	public void RestorePurchaseComplete(bool done)
	{
		Debug.LogError("+++ MapUI RestorePurchaseComplete");
		ModalPopupShop.refreshAfterPurchasesRestored = true;
		PlayerPrefs.SetInt("PurchasesRestored",1);
		restoringPurchasesCloseModal.Dispatch();
		billingService.purchasesRestoredSignal.RemoveListener(RestorePurchaseComplete);
	}

	private void GoToCorridorTutorial()
	{
		_tutorialGoToCorridorStarted = true;
		tutorialMap.StartGoToCorridorTutorial();
	}

	/// <summary>
	/// On the corridor tutorial level the tutorial starts and the pin stays held; otherwise the pin
	/// resumes and the pre-level popup opens once it lands.
	/// </summary>
	private void OnUnlockPopupAnimationOutFinished()
	{
		if(lastFoundLevel == TutorialMapUI.MapGoToCorridorTutorialLevelIndex && !mapStateModel.IsTutorialGoToCorridorShown())
		{
			GoToCorridorTutorial();
		}
		else
		{
			_unlockPopupAnimOutFinished = true;
			ContinueWithPinAnimation();
		}
	}

	private void OnModalSelectHeroPopupAnimationOutFinished()
	{
		// The pin sprite is refreshed so it matches the hero just chosen.
		SetPinPointerSprite();
		ContinueWithPinAnimation();
		mapStateModel.SetSelectHeroPopupShown();
	}

	private void OnRateUsAnimationOutFinished()
	{
		ContinueWithPinAnimation();
	}

	private void OnPromptAnimationOutFinished()
	{
		ContinueWithPinAnimation();
	}

	private void OnDailyRewardAnimationOutFinished()
	{
		ContinueWithPinAnimation();
	}

	private void OnPopupAnimationOutFinished()
	{
	}
	
	/// <summary>
	/// Set when the app loses focus with energy not full; on return with full energy a notification
	/// opens once and the flag clears.
	/// </summary>
	private bool shouldReportFullEnergy = false;
	private void OnApplicationFocus(bool inFocus)
	{
		if (inFocus)
		{			
			if(energySystemService.IsEnergyFull && shouldReportFullEnergy)
			{
				shouldReportFullEnergy = false;

				modalityManager.Add(
					new AppModalHandle("Prefabs/Popup/Map/NotificationMaxEnergyPopup", IModalMaskType.Masked), 
					true, true);
				energyRestoredPopupModalStarted.Dispatch();
			}
		}
		else if(!energySystemService.IsEnergyFull)
		{
			shouldReportFullEnergy = true;
		}
	}

	/// <summary>
	/// Saved visibility and interactable flags for one button, with an optional parent object that
	/// is shown or hidden with it.
	/// </summary>
	class ButtonState
	{
		public Button Button;
		public bool Visibility;
		public bool Interactable;
		public bool IsLevelButton;
		public GameObject parentGO;
	};
}
