/*
 * Runs one level as a scene-wide component: Start subscribes the signal handlers, InitializeLevel
 * rebuilds the room and its actors from config models and resets every per-level counter, and
 * Update then walks the State machine from INITIALIZING_LEVEL through BRIEFING,
 * SHOWING_PRE_BOOSTER and PLAYING to end animations, revive and the end screen. Per-frame gameplay
 * work runs through the updater delegate, to which GameplayUpdater is added and removed for pause,
 * tutorial steps, timeout and revive. Meals, stars and the mode's levelRequirementsMet delegate
 * choose between WinMassive, WinFeeble and the Fail methods. All of these pass through
 * StartLevelEndAnimations and FinishLevelEndAnimations, then on to revive, mystery-box rewards and
 * the end screen. Other components reach the running instance through the static game property.
 */
using TabTale;
using TabTale.Publishing;
using strange.extensions.mediation.impl;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Random = UnityEngine.Random;

public class Game : GameView
{
	/// <summary>
	/// Length in seconds of the end-of-level animation phase for a win; StartLevelEndAnimations
	/// halves it for every other cause, and SetPatronTurnDelays spreads the patrons' turns across
	/// it. Being static, it is shared by every Game instance.
	/// </summary>
	public static float levelEndAnimationDuration = 5f;
	public Hero hero;
	public FeedBar feedBar;

	/// <summary>
	/// Current phase of the level, read by Update's switch and by GameplayUpdater. It is separate
	/// from matchStatus, which decides whether GameplayUpdater runs at all.
	/// </summary>
	[HideInInspector]
	public State state;

	public PolyNav2D polyNav;

	/// <summary>
	/// Backing field for the static game accessor; Initialize sets it during Awake, so the most
	/// recently awakened Game is the one returned.
	/// </summary>
	static Game _game;

	[HideInInspector]
	public int score;

	[HideInInspector]
	public int mealsEaten;
	/// <summary>
	/// Multicast delegate called at the top of every Update. Initialize adds Empty, so removing
	/// GameplayUpdater still leaves a non-null delegate for Update to call and for
	/// GetInvocationList to read.
	/// </summary>
	[HideInInspector]
	public Updater updater;
    Updater updaterBeforePause; // updater backup
    [HideInInspector]
    public List<AnimationGroupOptimizer> animationGroupOptimizers = new List<AnimationGroupOptimizer>();

	public LevelData levelData;
	[HideInInspector]
	public float gameplayTimer;
	/// <summary>
	/// Fractional seconds left, which in BELLY_RUMBLE and EVENT_MODE also serve as the hunger
	/// amount. GameplayUpdater subtracts Time.deltaTime and rounds the result into
	/// levelData.currentTime, while completed meals in those modes and revives add to it, clamped
	/// at levelTotalTime.
	/// </summary>
	public float levelTimeLeft;
	/// <summary>
	/// Read from the 'reviveTime' general parameter in InitializeLevel and handed to the revive
	/// popup through reviveStart.
	/// </summary>
	float reviveTime;
	[HideInInspector]
	bool showCacheButtonRevive;
	/// <summary>
	/// Counts FixedUpdate calls since InitializeLevel; randomForThisFrame compares it with
	/// lastRandomFrame to hand out one random value per physics step.
	/// </summary>
	[HideInInspector]
	public int frameCounter;

    #region Strange
    [Inject]
	public DeltaDNAEventsService analytics{ get; set; }

	[Inject]
	public GameObjectReferencesValid gameObjectReferencesValid {get; set;}

	[Inject]
	public LevelInitialized levelInitialized {get; set;}

	[Inject]
	public BriefingStarted briefingStarted {get; set;}

	[Inject]
	public BriefingFinished briefingFinished {get; set;}

	[Inject]
	public IncreaseBonusScore increaseBonusScore {get; set;}

	[Inject]
	public IncreaseScore increaseScore {get; set;}

	[Inject]
	public ScoreChanged scoreChanged {get; set;}

	[Inject]
	public Caught caught {get; set;}

	[Inject]
	public GoToMap goToMap {get; set;}

	[Inject]
	public LevelRestart levelRestart {get; set;}

	[Inject]
	public LevelRetry levelRetry { get; set; }

	[Inject]
	public GameplayStarted gameplayStarted {get; set;}

	[Inject]
	public CurrencyStateModel currencyStateModel {get; set;}

	[Inject]
	public CurrencyStateChanged currencyStateChanged {get; set;}

	[Inject]
	public LevelTimerUpdated levelTimerUpdated {get; set;}

	[Inject]
	public StarEarned starEarned {get; set;}

	[Inject]
	public LevelWon levelWon {get; set;}

	[Inject]
	public LevelFailed levelFailed { get; set; }

	[Inject]
	public LevelEndAnimationsStarted levelAnimationsStarted { get; set; }

	[Inject]
	public LevelEndAnimationsEnded levelAnimationsEnded { get; set; }

	[Inject]
	public ObjectiveSlideInFinished objectiveSlideInFinished { get; set; }

	[Inject]
	public ShowEndScreen showEndScreen { get; set; }

	[Inject]
	public LevelTogglePause levelTogglePause { get; set; }

	[Inject]
	public ReviveStart reviveStart { get; set; }

	[Inject]
	public ReviveSuccess reviveSuccess { get; set; }

	[Inject]
	public ReviveFailed reviveFailed { get; set; }

	[Inject]
	public PowerUpStarted powerUpStarted {get; set;}

	[Inject]
	public PowerUpFinished powerUpFinished {get; set;}

	[Inject]
	public PowerUpTimerUpdated powerUpTimerUpdated {get; set;}

	[Inject]
	public PatronLeft patronLeft {get; set;}

	[Inject]
	public FeedingEnded feedingEnded {get; set;}

	[Inject]
	public LevelDropSoftCurrency levelDropSoftCurrency {get; set;}

	[Inject]
	public PatronSwitchMood patronSwitchMood {get; set;}

	[Inject]
	public PatronStartedBlinking patronStartedBlinking {get; set;}

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public MapStateModel mapStateModel { get; set; }

	[Inject]
	public MapConfigModel mapConfigModel { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
	public OutfitService outfitService {get;set;}

	[Inject]
	public LevelStateModel levelStateModel { get; set; }

	[Inject]
	public ProgressStateModel progressStateModel { get; set; }

	[Inject]
	public TutorialStepStarted tutorialStepStarted { get; set; }

	[Inject]
	public TutorialStepFinished tutorialStepFinished { get; set; }

	[Inject]
	public OpenMysteryBoxSignal openMysteryBoxSignal { get; set; }

	[Inject]
	public MysteryBoxOpenedSignal mysteryBoxOpenedSignal { get; set; }

	[Inject]
	public ModalMysteryBoxRewardOutFinished modalMysteryBoxRewardOutFinished { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public CurrencyStateModel currenyStateModel { get; set; }

	[Inject]
	public MatchStateModel matchStateModel { get; set; }

	[Inject]
	public LevelConfigModel levelConfigModel { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParameterConfig { get; set; }

	[Inject]
	public EnergySystemService energySystemService {get;set;}

	[Inject]
	public SingleUseItemQuantuityChanged singleUseItemQuantuityChanged {get;set;}

	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

	[Inject]
	public EventStateModel eventStateModel {get;set;}

	[Inject]
	public EventSystemService eventSystemService {get;set;}

	[Inject]
	public EventConfigModel eventConfigModel {get;set;}

	[Inject]
	public FirstWinInLevelSignal firstWinInLevel {get; set;}

	[Inject]
	public OutroIn outroIn {get;set;}

	[Inject]
	public ModalPrelevelBoosterStarted modalPrelevelBoosterStarted {get; set;}

	[Inject]
	public BoosterNotificationAnimOutFinished boosterNotificationAnimOutFinished {get; set;}

	[Inject]
	public IModalityManager modalityManager {get; set;}

	[Inject]
	public RequestInterstitialSignal requestInterstitialSignal {get; set;}

	[Inject]
	public InterstitialDoneSignal interstitialDoneSignal {get; set;}

	[Inject]
	public InterstitialChecker interstitialChecker {get; set;}

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set;}

	[Inject]
	public IInterventionManager InterventionManager {get; set;}


	#endregion

	#region MATCH_STATUS
	/// <summary>
	/// Separate from state: GameplayUpdater runs only while this is Playing, TryOpenRevive requires
	/// Playing, and OnReturnToMap passes it to matchStateModel.EndMatch. Wins set Won, pausing sets
	/// Pause, and irrevocable fails and quits set Lost.
	/// </summary>
	MatchStatus matchStatus = MatchStatus.Ready;
	float hybernationTime = 3f;
	#endregion

	#region SOFT_CURRENCY_LEVEL_VARIABLES
	// LEVEL
	int cahnceForSoftDropInLevelFirst 	= 25; // (25%)
	int cahnceForSoftDropInLevelSecond 	= 5; // (5%)
	/// <summary>
	/// Coin amounts paired with the two chances above: OnFeedingEnded awards softDropInLevelFirst
	/// for the first chance band and softDropInLevelSecond for the second. InitializeLevel replaces
	/// all four values from general parameters, falling back to 0.
	/// </summary>
	int softDropInLevelFirst 			= 10;
	int softDropInLevelSecond 			= 50;
	#endregion

	#region GAME_STATE
	// Should be Strange commands

    // NOTE - THIS IS NOT ARRAY INDEX, IT'S DIRECTLY THE ID FROM THE MAPLEVELS.ASSET
    public const int LASTLEVEL_WIN_OUTRO = 100;

	[HideInInspector]
	public float patronDissapearancesStartTime; // this is the time when the patrons will start disappearing randomly...
	/// <summary>
	/// Set by SetPatronTurnDelays to levelEndAnimationDuration divided by the number of remaining
	/// patrons. For example, 5 s over 4 patrons gives 1.25 s between successive patron turnDelay
	/// values.
	/// </summary>
	public float patronTurnInterval;

	/// <summary>
	/// Countdown for the PLAYING_END_ANIMATIONS state; ShowLevelEndAnimations subtracts
	/// Time.deltaTime each frame and ends the phase once the value goes below zero.
	/// </summary>
	float levelEndAnimationTimer;
	/// <summary>
	/// Stored by StartLevelEndAnimations. FinishLevelEndAnimations reads it to choose between
	/// revive, irrevocable fail and rewards, and ShowMysteryBoxRewardsOrEndScreen passes it on to
	/// the end screen.
	/// </summary>
	LevelEndCause levelEndCause;

    #region NEW PATRON BLINKING
    // time until next patron is allowed to blink at this point of the level
    bool ignoreIncreaseBonusScoreForRemainingTime;
    /// <summary>
    /// Raised by OnPatronStartedBlinking and lowered by decreaseBlinkingPatrons when a patron
    /// leaves; compared with levelData.config.maxPatronsBlinking to cap how many patrons blink at
    /// once.
    /// </summary>
    int numPatronsBlinking;
    /// <summary>
    /// Cooldown in seconds. GameplayUpdater counts it down only after gameplayTimer passes
    /// patronDissapearancesStartTime, clamping it at 0, and decreaseBlinkingPatrons refills it with
    /// a random gap.
    /// </summary>
    float timeUntilNextPatronAllowedToBlink;
    #endregion

    #region BONUS

    [HideInInspector]
	public OutfitConfigData activeOutfit;
	/// <summary>
	/// Seconds the active outfit adds to the level's base time; InitializeLevel takes the outfit's
	/// hunger-time value instead for BELLY_RUMBLE levels.
	/// </summary>
	[HideInInspector]
	public int gameTimeBonusFromOutfit;

    [HideInInspector]
    public PowerupManager powerupManager;

	public enum CaughtBy{NONE, WATCHER, PRINCIPAL}
	/// <summary>
	/// Reset to NONE at level start, restart and retry.
	/// </summary>
	[HideInInspector]
	public CaughtBy coughtBy;

    /// <summary>
    /// Per-star coin bonuses loaded from general parameters; CalculateEarnedSoftCurrency adds up
    /// the first N of them for N stars.
    /// </summary>
    [HideInInspector]
    public int bounusCoinsForWinOneStar;
    [HideInInspector]
    public int bounusCoinsForWinTwoStars;
    [HideInInspector]
    public int bounusCoinsForWinThreeStars;
    #endregion

    [HideInInspector]
    public bool isPaused;

    public int numberBoughtBoosters = 0;
    public int numberUsedBoosters = 0;

    public bool RVWatchedForRevive = false;

	public string chosenOutfit = "";

	/// <summary>
	/// Whole seconds as GameplayUpdater rounds them into levelData.currentTime, not the fractional
	/// levelTimeLeft; it is reported with a completed mission.
	/// </summary>
	public int remainingTimeUntilEndLevel { get { return levelData.currentTime; } }
	public int numberAngryPatrons;
	public int numberOfRevivesUsed;

	/// <summary>
	/// Stars already stored for this level before the attempt, read once in InitializeLevel and
	/// sent with the started, failed, completed, abandoned and powerup analytics events.
	/// </summary>
	int initialLevelNumberOfStarsOnStart;

	/// <summary>
	/// All three are set back to NONE in each InitializeLevel before InterventionManager.Init runs.
	/// </summary>
	[HideInInspector]
	public string interventionOne = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
	[HideInInspector]
	public string interventionTwo = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
	[HideInInspector]
	public string interventionThree = TabTale.InterventionManager.EffectOnGame.NONE.ToString();

    #endregion

    /// <summary>
    /// Unity runs every Awake before any Start for objects loaded with the scene, so calling
    /// Initialize here makes updater and the static game reference available to other components'
    /// Start methods.
    /// </summary>
    protected override void Awake() 
	{
		base.Awake ();
		Initialize(); 
	}

	/// <summary>
	/// Adding Empty gives updater a non-null invocation list; a second call would add a second
	/// Empty entry, which does nothing when invoked.
	/// </summary>
	public void Initialize()
	{
		updater += Empty;
		_game = this;
	}

	/// <summary>
	/// Listeners are added before InitializeLevel because LoadLevel dispatches
	/// setupTutorialInLevel, which must reach OnSetupTutorialInLevel to set the bonus flag. The
	/// music layer is stopped before the level music starts looping.
	/// </summary>
	protected override void Start () 
	{
		base.Start ();

		AddListeners ();
		InitializeLevel ();
        
		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);
	}

    /// <summary>
    /// Unsubscribes everything AddListeners subscribed and, through RemoveGameModesListeners, the
    /// mode listener SetGameMode added; that last step reads level.gameMode, which LoadLevel sets.
    /// </summary>
    public void OnDestroy()
    {
        base.OnDestroy();
        
        RemoveListeners();
    }

    /// <summary>
    /// Returns the delegate as it is at the moment of the call; delegates are immutable, so later
    /// += and -= on updater create a new delegate rather than changing the one a caller already
    /// holds.
    /// </summary>
    [HideInInspector]
    public Updater LevelUpdater
    {
        get { return updater; }
    }

	/// <summary>
	/// Static access to the running instance; when none has registered, it logs and returns null.
	/// </summary>
	public static Game game
	{
		get 
		{
			if (_game == null)
				DevDebug.Log ("NOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOOO!");
			return _game;
		}
	}

    /// <summary>
    /// Scratch flag that SubscribeGameplayUpdaterIfUnsubscribed recomputes on every call.
    /// </summary>
    bool _isSubscribedGameplayUpdater;

	#region INITIALIZATION
	/// <summary>
	/// Resets every per-level value and rebuilds the scene in a fixed order: LoadLevel comes first
	/// because it sets level and levelData, which SetGameMode, the timer setup, the event setup and
	/// the analytics call all read.
	/// </summary>
	public void InitializeLevel()
	{
		DevDebug.Log( "State = INITIALIZING_LEVEL in Game.InitializeLevel" );
		// Goes through OnLevelTogglePause, which sets matchStatus to Playing, restores
		// Time.timeScale to 1 and subscribes GameplayUpdater; the state check inside
		// GameplayUpdater keeps the level clock still until StartGamePlay switches to PLAYING.
		levelTogglePause.Dispatch( false );
        numberBoughtBoosters = 0;
        numberUsedBoosters = 0;
        RVWatchedForRevive = false;

		// Clearing both flags restarts the three-step handshake that Update runs in
		// INITIALIZING_LEVEL.
		firstFramePassed = false;
		referencesValid = false;
		state = State.INITIALIZING_LEVEL;

		LoadLevel ();

		SetGameMode ();

		LevelLoader.levelName = level.id;
		levelTotalTime = 0;
		gameTimeBonusFromOutfit = 0;

		// APPLY PASSIVE POWERUPS
		activeOutfit = outfitService.GetActiveOutfit();

		// With an outfit active, its bonus replaces the default of 0; BELLY_RUMBLE levels use the
		// hunger-time bonus instead of the game-time bonus. The outfit is then applied to the hero
		// that LoadLevel has just created.
		if(activeOutfit != null)
		{
			gameTimeBonusFromOutfit = outfitService.GetModedGameTime();
			if(levelData.config.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE)
			{
				gameTimeBonusFromOutfit = outfitService.GetModedHungerTime();
			}
			outfitService.WearOutfit(hero);
		}

		// Soft currency drops in gameplay
		cahnceForSoftDropInLevelFirst 		= generalParameterConfig.GetInt ("cahnceForSoftDropInLevelFirst", 0);
		cahnceForSoftDropInLevelSecond  	= generalParameterConfig.GetInt ("cahnceForSoftDropInLevelSecond", 0);

		softDropInLevelFirst 				= generalParameterConfig.GetInt ("softDropInLevelFirst", 0);
		softDropInLevelSecond 				= generalParameterConfig.GetInt ("softDropInLevelSecond", 0);

		bounusCoinsForWinOneStar			= generalParameterConfig.GetInt ("bounusCoinsForWinOneStar", 0);
		bounusCoinsForWinTwoStars			= generalParameterConfig.GetInt ("bounusCoinsForWinTwoStars", 0);
		bounusCoinsForWinThreeStars			= generalParameterConfig.GetInt ("bounusCoinsForWinThreeStars", 0);

		// Example: a base of 60 s and a 10 s outfit bonus give levelTotalTime 70. levelTimeLeft
		// starts at 70.0 and the integer display at 70, and the timer signal fires once so the UI
		// shows the full time before play. levelTotalTime is also the ceiling that meals and
		// revives clamp to.
		levelTotalTime = levelData.levelTimeLeft + gameTimeBonusFromOutfit;
		levelTimeLeft = levelTotalTime;
		levelData.currentTime = (int)levelTotalTime;
		levelTimerUpdated.Dispatch((int)levelTotalTime);

        // generate map
        polyNav.GenerateMap(true);

		score = 0;
        colectedBonusScore = 0;
        mealsEaten = 0;

		patronLeftXMark.gameObject.SetActive (false);

        numPatronsBlinking = 0;
        // Drawn once per attempt from the config's min–max range; until gameplayTimer passes this
        // value, GameplayUpdater leaves the blink cooldown untouched.
        patronDissapearancesStartTime = GetRandomPatronDissaperanceStartTime();
        timeUntilNextPatronAllowedToBlink = 0.1f;// wait a bit here so if some patron should be blinking when beggining gameplay, it can be blink without restrictions

        // Both are zeroed together, so randomForThisFrame returns the stored lastRandom until the
        // first FixedUpdate advances frameCounter.
        frameCounter = 0;
        lastRandomFrame = 0;

        // Looked up once and kept across reloads; a manager already assigned in the inspector is
        // used as it is.
        if(powerupManager == null)
        {
            powerupManager = gameObject.GetComponent<PowerupManager>();
        }

		hardCurrencyCollectedInLevel = 0;
		mysteryBoxesCollectedInLevel = 0;
		mysteryBoxesPremiumCollectedInLevel = 0;
		softCurrencyCollectedInLevel = 0;
		reviveTime = generalParameterConfig.GetFloat ("reviveTime", 0);
		numberOfRevivesUsed = 0;

		// END LEVEL FX
		FXendlevelWinHeroMale.gameObject.SetActive(false);
		FXendlevelWinHeroFemale.gameObject.SetActive(false);

		ResetPowerupCounters();

		// EVENT_MODE only: takes the first current event, sorts its progression prizes in
		// ascending order of value so the last entry holds the largest, and records the score
		// already banked. For example, prizes 100, 500 and 250 sort to 100, 250, 500, and
		// eventMaxPrize becomes 500. An empty event or prize list makes the indexing throw.
		if(level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			var eventData = eventSystemService.GetCurrentEvents();
			currentEventData = eventData[0];
			var progressionPrizes = eventConfigModel.GetProgressionPrizes(eventData[0].id);

			//find last prize (highest score)
			progressionPrizes.Sort(delegate(EventPrizeData x, EventPrizeData y) {
				if (x.value < y.value) return -1;
				else if (x.value > y.value) return 1;
				else return 0;
			});

			eventMaxPrize = progressionPrizes[progressionPrizes.Count - 1].value;
			eventScoreEarnedTillNow = currentEventData.score;
		}

        // Read after LoadLevel has set level, so it reflects the stored stars for this level id
        // before any progress from this attempt is saved.
        initialLevelNumberOfStarsOnStart = levelStateModel.GetLevelProgress (level.id, LevelProgress.LEVEL_STARS).value;
        analytics.MissionStartedEvent(
							level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
							GameDefinitions.objectives[levelData.config.gameMode],
							level.oneStarScore,
							level.twoStarsScore,
							level.threeStarsScore,
							level.id,
							levelData.config.id,
							initialLevelNumberOfStarsOnStart
						 );
		coughtBy = CaughtBy.NONE;

		interventionOne = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
		interventionTwo = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
		interventionThree = TabTale.InterventionManager.EffectOnGame.NONE.ToString();
		// The intervention manager is reinitialized for each attempt. The debug overlay flag comes
		// from general parameters with a default of false, and the overlay's background texture is
		// created again on every call.
		InterventionManager.Init();
		_dynamicFUUUDeviceConsoleEnabled = generalParameterConfig.GetBool("DynamicFUUUDeviceConsoleEnabled",false);
		CreateOnGUITexture();
	}

	/// <summary>
	/// Analytics counters for each powerup: the ...Level fields hold the item level from
	/// PowerLevelForAnalytic, and the ...Spawn and ...Used fields are counted by the two Count
	/// methods. All fifteen are sent in PowerupEvent on fail, completion and abandon.
	/// </summary>
	int invisibilityLevel;
	int invisibilitySpawn;
	int invisibilityUsed;
	int timefreezeLevel;
	int timefreezeSpawn;
	int timefreezeUsed;
	int lasagnaLevel;
	int lasagnaSpawn;
	int lasagnaUsed;
	int pookieLevel;
	int pookieSpawn;
	int pookieUsed;
	int odieLevel;
	int odieSpawn;
	int odieUsed;

	/// <summary>
	/// Called from InitializeLevel, so a new attempt in the same scene starts every powerup counter
	/// at 0.
	/// </summary>
	void ResetPowerupCounters()
	{
		invisibilityLevel = 0;
		invisibilitySpawn = 0;
		invisibilityUsed = 0;

		timefreezeLevel = 0;
		timefreezeSpawn = 0;
		timefreezeUsed = 0;

		lasagnaLevel = 0;
		lasagnaSpawn = 0;
		lasagnaUsed = 0;

		pookieLevel = 0;
		pookieSpawn = 0;
		pookieUsed = 0;

		odieLevel = 0;
		odieSpawn = 0;
		odieUsed = 0;
	}

	/// <summary>
	/// Finds the group config through groupID and asks itemServices for its level, storing it under
	/// the matching type. A groupType outside the five listed changes nothing, and a later call for
	/// the same type overwrites the earlier level.
	/// </summary>
	public void PowerLevelForAnalytic(string groupType, string groupID)
	{
		if(groupType == "INVISIBILITY")
		{
			invisibilityLevel = itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(groupID));
		}
		else if(groupType == "LASAGNA")
		{
			lasagnaLevel = itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(groupID));
		}
		else if(groupType == "TIMEFREEZE")
		{
			timefreezeLevel = itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(groupID));
		}
		else if(groupType == "POOKIE")
		{
			pookieLevel = itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(groupID));
		}
		else if(groupType == "ODIE")
		{
			odieLevel = itemServices.GetLevelOfItem(itemGroupConfigModel.GetConfig(groupID));
		}
	}

	/// <summary>
	/// Compares the argument with the type names themselves; an unrecognized name changes no
	/// counter.
	/// </summary>
	public void CountNumberOfPowerUpsSpawn(string groupID)
	{
		if(groupID == "INVISIBILITY")
		{
			invisibilitySpawn++;
		}
		else if(groupID == "LASAGNA")
		{
			lasagnaSpawn++;
		}
		else if(groupID == "TIMEFREEZE")
		{
			timefreezeSpawn++;
		}
		else if(groupID == "POOKIE")
		{
			pookieSpawn++;
		}
		else if(groupID == "ODIE")
		{
			odieSpawn++;
		}
	}

	/// <summary>
	/// ShowEndScreen calls this with the active power's type name, so a power still running when
	/// the level ends is counted as used.
	/// </summary>
	public void CountNumberOfPowerUpsUsed(string groupID)
	{
		if(groupID == "INVISIBILITY")
		{
			invisibilityUsed++;
		}
		else if(groupID == "LASAGNA")
		{
			lasagnaUsed++;
		}
		else if(groupID == "TIMEFREEZE")
		{
			timefreezeUsed++;
		}
		else if(groupID == "POOKIE")
		{
			pookieUsed++;
		}
		else if(groupID == "ODIE")
		{
			odieUsed++;
		}
	}

	/// <summary>
	/// Shows the win effect that matches the selected character; any other selection shows neither
	/// effect. PlayWinFX calls it 1.5 s after WinMassive.
	/// </summary>
	void PlayWinEffectOnEnd()
	{
		if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
		{
			FXendlevelWinHeroMale.gameObject.SetActive(true);
		}
		else if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
		{
			FXendlevelWinHeroFemale.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Cumulative star bonus. With bonuses 10, 20 and 40, stars = 2 gives 10 + 20 = 30 and stars =
	/// 3 gives 70; 0 or negative gives 0, and anything above 3 is treated as 3.
	/// </summary>
	public int CalculateEarnedSoftCurrency(int stars)
	{
		int earnedSoft  = 0;

		if(stars > 0)
		{
			earnedSoft += bounusCoinsForWinOneStar;
		}
		if(stars > 1)
		{
			earnedSoft += bounusCoinsForWinTwoStars;
		}
		if(stars > 2)
		{
			earnedSoft += bounusCoinsForWinThreeStars;
		}

		return earnedSoft;
	}

    /// <summary>
    /// Unity's float Random.Range includes both ends of the range; decreaseBlinkingPatrons draws a
    /// new gap each time a blinking slot frees up.
    /// </summary>
    float GetRandomTimeBetweenPatronDisappearances()
    {
        return UnityEngine.Random.Range(levelData.config.patronTimeBetweenDisappearances.min, levelData.config.patronTimeBetweenDisappearances.max);
    }

    float GetRandomPatronDissaperanceStartTime()
    {
        return UnityEngine.Random.Range(levelData.config.patronDisappearanceStartTime.min, levelData.config.patronDisappearanceStartTime.max);
    }
	#endregion

	#region SIGNAL_LISTENERS
	/// <summary>
	/// Subscribes the fixed set of handlers. Mode-specific listeners are added separately in
	/// SetGameMode, and RemoveListeners undoes this same list.
	/// </summary>
	public void AddListeners()
	{
		briefingFinished.AddListener (OnBriefingFinished);

		increaseScore.AddListener (OnIncreaseScore);
		caught.AddListener (OnCaught);

		goToMap.AddListener (OnReturnToMap);
		levelRestart.AddListener (OnRestart);
		levelRetry.AddListener (OnLevelRetry);

		levelTogglePause.AddListener (OnLevelTogglePause);

		reviveSuccess.AddListener (OnReviveSuccess);
		reviveFailed.AddListener(OnReviveFailed);

		powerUpStarted.AddListener(OnPowerUpStarted);
		powerUpFinished.AddListener(OnPowerUpFinished);

		patronLeft.AddListener(OnPatronLeft);
		feedingEnded.AddListener(OnFeedingEnded);

		increaseBonusScore.AddListener (OnIncreaseBonusScore);
		patronSwitchMood.AddListener (OnPatronSwitchMood);
		patronStartedBlinking.AddListener(OnPatronStartedBlinking);
		setupTutorialInLevel.AddListener (OnSetupTutorialInLevel);

		modalMysteryBoxRewardOutFinished.AddListener(OnRewardOpened);

		tutorialStepStarted.AddListener (OnTutorialStepStarted);
		tutorialStepFinished.AddListener (OnTutorialStepFinished);
		firstWinInLevel.AddListener (PlayerFirstWin);
		boosterNotificationAnimOutFinished.AddListener (OnPreBoosterOutFinished);
	}

	/// <summary>
	/// Mirrors AddListeners one handler at a time, then drops whichever mode-specific listener
	/// SetGameMode added.
	/// </summary>
	public void RemoveListeners()
	{
		briefingFinished.RemoveListener (OnBriefingFinished);

		increaseScore.RemoveListener (OnIncreaseScore);
		caught.RemoveListener (OnCaught);

		goToMap.RemoveListener (OnReturnToMap);
		levelRestart.RemoveListener (OnRestart);
		levelRetry.RemoveListener (OnLevelRetry);

		levelTogglePause.RemoveListener (OnLevelTogglePause);

		reviveSuccess.RemoveListener (OnReviveSuccess);
		reviveFailed.RemoveListener(OnReviveFailed);
		powerUpStarted.RemoveListener(OnPowerUpStarted);
		powerUpFinished.RemoveListener(OnPowerUpFinished);

		patronStartedBlinking.RemoveListener(OnPatronStartedBlinking);
		patronLeft.RemoveListener(OnPatronLeft);
		feedingEnded.RemoveListener(OnFeedingEnded);

		increaseBonusScore.RemoveListener (OnIncreaseBonusScore);
		patronSwitchMood.RemoveListener (OnPatronSwitchMood);
		setupTutorialInLevel.RemoveListener (OnSetupTutorialInLevel);

		modalMysteryBoxRewardOutFinished.RemoveListener(OnRewardOpened);

		tutorialStepStarted.RemoveListener (OnTutorialStepStarted);
		tutorialStepFinished.RemoveListener (OnTutorialStepFinished);
		firstWinInLevel.RemoveListener (PlayerFirstWin);
		boosterNotificationAnimOutFinished.RemoveListener (OnPreBoosterOutFinished);

		RemoveGameModesListeners();
	}

	/// <summary>
	/// Reports a level-up analytics event when the first-win signal fires, using the coin total
	/// from GetTotalCoinsEarnedInLevel and the current star index.
	/// </summary>
	void PlayerFirstWin(int levelNumber)
	{
		analytics.LevelUpEvent(GetTotalCoinsEarnedInLevel(), 
							   level.tutorialType != TutorialLevel.TutorialLevelType.NONE,
							   levelData.config.id,
							   GameDefinitions.objectives[levelData.config.gameMode],
							   level.oneStarScore,
							   level.twoStarsScore,
							   level.threeStarsScore,
							   levelData.currentStarIndex
							  );
	}

	/// <summary>
	/// Logs every transition before applying it.
	/// </summary>
	public void SwitchState(State newState)
	{
		DevDebug.Log( "Game.SwitchState( " + newState.ToString() + " )" );
		state = newState;
	}

	public void SwitchMatchStatus(MatchStatus newMatchStatus)
	{
		DevDebug.Log( "Game.SwitchMatchStatus( " + newMatchStatus.ToString() + " )" );
		matchStatus = newMatchStatus;
	}

	#endregion

	#region UPDATE
	/// <summary>
	/// Runs updater first on every frame, then the work for the current state. Only
	/// INITIALIZING_LEVEL and PLAYING_END_ANIMATIONS do anything here; the other states advance
	/// through signals and GameplayUpdater.
	/// </summary>
	public void Update () 
	{
        // force some updates for permanent cases...
        updater();

        switch(state)
		{
		// Initialization takes three Update calls. The first only records that a frame has passed.
		// The second marks references as valid and dispatches gameObjectReferencesValid. The third
		// dispatches levelInitialized with levelData, enters BRIEFING and fires briefingStarted.
		case State.INITIALIZING_LEVEL:
			if (firstFramePassed == false)
			{
				firstFramePassed = true;
			}
			else if (referencesValid == false)
			{
				referencesValid = true;
					
				MakeSpaghetti ();

				gameObjectReferencesValid.Dispatch ();
			}
			else
			{
				levelInitialized.Dispatch (levelData);
				SwitchState (State.BRIEFING);
				DevDebug.Log ("BRIEFING STARTED");
				briefingStarted.Dispatch();
			}
			break;
		case State.BRIEFING:
			break;
		case State.PLAYING:
			break;
            case State.PAUSED:
                break;
		case State.PLAYING_END_ANIMATIONS:
			ShowLevelEndAnimations ();
			break;
		case State.WAITING_FOR_REVIVE:
			break;
		case State.SHOWING_ENDSCREEN:
			break;
		}
	}

	/// <summary>
	/// A normal run goes INITIALIZING_LEVEL, BRIEFING, SHOWING_PRE_BOOSTER, PLAYING,
	/// PLAYING_END_ANIMATIONS, then WAITING_FOR_REVIVE or SHOWING_ENDSCREEN. Pausing through
	/// OnLevelTogglePause changes matchStatus and Time.timeScale rather than state.
	/// </summary>
	public enum State
	{
		INITIALIZING_LEVEL,
		BRIEFING,
		PLAYING,
		PAUSED,
		PLAYING_END_ANIMATIONS,
		WAITING_FOR_REVIVE,
		SHOWING_ENDSCREEN,
		SHOWING_PRE_BOOSTER
	}

	/// <summary>
	/// WIN leads to rewards or the end screen, and FAIL_ALL_PATRONS_LEFT fails at once. The other
	/// three FAIL causes may offer a revive. QUIT appears as the abandon reason in
	/// ReportQuitToAnalytics.
	/// </summary>
	public enum LevelEndCause
	{
		WIN,
		FAIL_CAUGHT,
		FAIL_TIME_OUT,
		FAIL_OBJECTIVE_UNFULFILLED,
		FAIL_ALL_PATRONS_LEFT,
		QUIT
	}

	public enum LevelProgress
	{
		LEVEL_STARS,
		LEVEL_SCORE
	}

	public delegate void Updater();

	/// <summary>
	/// Counts physics steps, not rendered frames, so randomForThisFrame's value stays fixed for a
	/// whole fixed step.
	/// </summary>
	void FixedUpdate()
	{
        frameCounter++;
	}

	/// <summary>
	/// Entered when the pre-level booster notification finishes. In C#, removing a delegate that is
	/// not subscribed does nothing, so the remove-then-add pair leaves exactly one GameplayUpdater
	/// entry.
	/// </summary>
	void StartGamePlay()
	{
		DevDebug.Log( "START GAME PLAY"  );

		SwitchState (State.PLAYING);
		SwitchMatchStatus (MatchStatus.Playing);
        
        // making sure the gameplayUpdater isn't subscribed more than once
        updater -= GameplayUpdater;

        updater += GameplayUpdater;

		// Restarting gameplayTimer here means patronDissapearancesStartTime is measured from the
		// moment play begins, not from level load.
		gameplayTimer = 0;

		gameplayStarted.Dispatch ();
	}

	/// <summary>
	/// A win gets the full levelEndAnimationDuration (5 s by default) and every fail cause gets
	/// half of it (2.5 s). The parameter shadows the field, so the field is written through this.
	/// </summary>
	void StartLevelEndAnimations(LevelEndCause levelEndCause)
	{
		DevDebug.Log ("START LEVEL END ANIMATIONS");
		DevDebug.Log ("CAUSE:" + levelEndCause);
		this.levelEndCause = levelEndCause;
		levelEndAnimationTimer = levelEndAnimationDuration;
		if (levelEndCause != LevelEndCause.WIN)
		{
			levelEndAnimationTimer = levelEndAnimationDuration / 2;
		}

		SwitchState (State.PLAYING_END_ANIMATIONS);
		levelAnimationsStarted.Dispatch ();
	}

	/// <summary>
	/// Time.deltaTime follows Time.timeScale, so a pause with timeScale 0 also freezes this
	/// countdown.
	/// </summary>
	void ShowLevelEndAnimations()
	{
		levelEndAnimationTimer -= Time.deltaTime;
		if (levelEndAnimationTimer < 0)
		{
			FinishLevelEndAnimations ();
		}
	}
		
	/// <summary>
	/// Restarts the looping level music, then branches. If all patrons left, the level fails with
	/// no revive. Caught, timeout and unfulfilled-objective causes first try an ad revive, then a
	/// free revive, and otherwise fail. A win goes on to rewards and the end screen.
	/// </summary>
	void FinishLevelEndAnimations()
	{
		DevDebug.Log ("FINISH LEVEL END ANIMATIONS");
		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.GameMusic, SoundLayer.Music, true);

		if (levelEndCause == LevelEndCause.FAIL_ALL_PATRONS_LEFT)
		{
			FailLevelIrrevocably (levelEndCause);
		}
		else if (levelEndCause == LevelEndCause.FAIL_CAUGHT ||
			levelEndCause == LevelEndCause.FAIL_TIME_OUT ||
		    levelEndCause == LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED)
		{
			if (TryOpenRevive())
			{
				var reasonForRevive = ConvertToReasonForRevive (levelEndCause);
				SwitchState (State.WAITING_FOR_REVIVE);
				reviveStart.Dispatch(reasonForRevive,reviveTime, showCacheButtonRevive);
			}
			else
			{
				// The free revive is granted only when mapStateModel reports none used for this
				// level id and CostumeKing is in use. It is then marked as used, and reviveSuccess
				// fires directly with the configured extra time, so no popup is shown.
				bool isFreeReviveUsedInLevel = mapStateModel.IsFreeReviveUsedInLevel(game.level.id);
				bool itemInUse = inventoryStateModel.ItemInUse("CostumeKing");
				if (!isFreeReviveUsedInLevel && itemInUse)
				{
					mapStateModel.UseFreeReviveOnLevel(game.level.id);
					reviveSuccess.Dispatch(generalParameterConfig.GetInt ("additionalTimeRevive", 0));
				}
				else
				{
					this.FailLevelIrrevocably(levelEndCause);
				}
			}
		}
		else
			 ShowMysteryBoxRewardsOrEndScreen ();
	}

	/// <summary>
	/// Translates the three revivable causes. Anything else becomes UNDEFINED, which OnReviveFailed
	/// does not turn into a fail.
	/// </summary>
	ModalPopupRevive.ReasonForRevive ConvertToReasonForRevive(LevelEndCause endCause)
	{
		switch (endCause) 
		{
		case LevelEndCause.FAIL_CAUGHT:
			return ModalPopupRevive.ReasonForRevive.CAUGHT;
		case LevelEndCause.FAIL_TIME_OUT:
			return ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT;
		case LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
			return ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED;
		default:
			break;

		}
		return ModalPopupRevive.ReasonForRevive.UNDEFINED;
	}

	void LevelEndCauseSpecificCleanupForRevive(LevelEndCause levelEndCause)
	{
	}

	/// <summary>
	/// GameplayUpdater stops early once the time has gone negative or the match is not Playing,
	/// which covers the paused, won and lost statuses.
	/// </summary>
	public bool shouldSkipUpdater()
	{
		if(levelTimeLeft < 0 || matchStatus != MatchStatus.Playing)
		    return true;
		return false;
	}

	void Empty()
	{
	}

    /// <summary>
    /// Finds an existing subscription by method name in the invocation list, so any subscribed
    /// method named GameplayUpdater counts. It is used where the updater may or may not have been
    /// removed: unpause, revive, level reload and the end of a tutorial step.
    /// </summary>
    void SubscribeGameplayUpdaterIfUnsubscribed()
    {
        // making sure the gameplayUpdater isn't subscribed more than once
        _isSubscribedGameplayUpdater = false;

        foreach (var singleUpdater in updater.GetInvocationList())
        {
            if (singleUpdater.Method.Name == "GameplayUpdater")
            {
                _isSubscribedGameplayUpdater = true;
            }
        }

        if (!_isSubscribedGameplayUpdater)
        {
            updater += GameplayUpdater;
        }
    }

	/// <summary>
	/// Order matters here. gameplayTimer and the blink cooldown advance before the powerup check,
	/// so TIMEFREEZE and TOM stop only the level clock. The PLAYING check also comes after them, so
	/// during fail animations and the revive wait (matchStatus still Playing), gameplayTimer keeps
	/// counting while levelTimeLeft stays put.
	/// </summary>
	void GameplayUpdater()
	{
		if (shouldSkipUpdater ())
			return;

		gameplayTimer += Time.deltaTime;

        // decrease time-until-next-patron-allowed-to-blink interval, just if doesn't have that much blinking patrons yet
        if (gameplayTimer > patronDissapearancesStartTime && timeUntilNextPatronAllowedToBlink > 0)
        {
            timeUntilNextPatronAllowedToBlink -= Time.deltaTime;

            if (timeUntilNextPatronAllowedToBlink <= 0)
            {
                timeUntilNextPatronAllowedToBlink = 0;
            }
        }

        // With an active TIMEFREEZE or TOM power, the level clock and the hunger signal pause for
        // that frame.
        if (game.powerupManager.activePower)
		{
			if (game.powerupManager.activePower.powerType == PowerupConfigData.Type.TIMEFREEZE ||
		     	game.powerupManager.activePower.powerType == PowerupConfigData.Type.TOM)
				return;
		}

		if (state != State.PLAYING)
			return;

		levelTimeLeft -= Time.deltaTime;
		// Example: 9.6 rounds to 10 and 9.4 to 9. The timer signal fires only when the rounded
		// value drops below the displayed currentTime, so at most about once per whole second, and
		// reaching 0 (levelTimeLeft at about 0.5 or less) triggers FailTimeOut.
		int seconds = Mathf.RoundToInt(levelTimeLeft);

		// In the hunger modes, the fractional clock is sent every frame as the hunger value,
		// alongside the whole-second timer below.
		if(level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || 
		   level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			hungerChanged.Dispatch(levelTimeLeft);
		}

		if (seconds < levelData.currentTime)
		{
			levelData.currentTime = seconds;
			levelTimerUpdated.Dispatch (levelData.currentTime);

			// FailTimeOut runs before the clock is set to 0, so a feeble win here works out its
			// remaining-time bonus from the small leftover value. GameplayUpdater then removes
			// itself, and only a revive or unpause subscribes it again.
			if (levelData.currentTime <= 0)
			{
				FailTimeOut ();
				levelTimeLeft = 0;
				updater -= GameplayUpdater;
			}
		}
	}

	/// <summary>
	/// In EVENT_MODE, the remaining hunger is truncated to a whole number and multiplied by
	/// scoreByRemainingHungerFraction, and the bonus is dispatched only when that whole number is
	/// positive. Other modes add a remaining-time bonus unless OnSetupTutorialInLevel flagged a
	/// MAIN or ANGER tutorial.
	/// </summary>
	void IncreaseBonusScoreOnEnd()
    {
		if(level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			int fraction = (int)currentHungerAmmount;
			int bonusScore = fraction * generalParameterConfig.GetInt("scoreByRemainingHungerFraction", 0);

			if(fraction > 0)
				increaseBonusScore.Dispatch(bonusScore);
		}
		else 
		{
	        if (!ignoreIncreaseBonusScoreForRemainingTime)
	        {
	            IncreaseBonusScoreForRemainingTime();
	        }
		}
    }

    /// <summary>
    /// The multiplication is done in float before the cast. For example, 12.7 s at 10 points per
    /// second gives 127, not 120.
    /// </summary>
    void IncreaseBonusScoreForRemainingTime()
    {
        int remainingTimeBonus = (int)(levelTimeLeft * generalParameterConfig.GetInt("scoreByRemainingSecond", 0));
        increaseBonusScore.Dispatch(remainingTimeBonus);
    }

	/// <summary>
	/// Full win, reached when meals hit maxScore with the mode's requirements met. The PLAYING
	/// guard blocks a second win and any win during end animations. matchStatus becomes Won before
	/// the bonus is added, which also stops GameplayUpdater.
	/// </summary>
	void WinMassive()
	{
		if (state != State.PLAYING)
			return;
		DevDebug.Log ("Game.WinMassive: DISPATCH LevelWon");
		soundManager.StopSoundLayer (SoundLayer.Music);
		soundManager.PlaySound (CustomSoundMapping.Map.LevelWinBig, SoundLayer.Music, false);
		SwitchMatchStatus (MatchStatus.Won);
		StartLevelEndAnimations (LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();
		SetPatronTurnDelays ();

		DevDebug.Log("Before coroutine:" + Time.deltaTime);
        // StartCoroutine returns at the first yield, so the logs around it and the levelWon
        // dispatch all run in this same frame, 1.5 s before the win effect appears.
        StartCoroutine(PlayWinFX());
		DevDebug.Log("After coroutine:" + Time.deltaTime);

		DevDebug.Log("Dispatch");
		levelWon.Dispatch( true );
	}

	/// <summary>
	/// Partial win, reached from a timeout or from all patrons leaving with at least
	/// levelData.minScore meals. Unlike WinMassive, it has no state guard and shows no win effect.
	/// </summary>
	void WinFeeble()
	{
		DevDebug.Log ("Game.WinFeeble: DISPATCH LevelWon");
		soundManager.StopSoundLayer (SoundLayer.Music);
		soundManager.PlaySound (CustomSoundMapping.Map.LevelWinSmall, SoundLayer.Music, false);

		SetPatronTurnDelays ();
		SwitchMatchStatus (MatchStatus.Won);
		StartLevelEndAnimations (LevelEndCause.WIN);
        IncreaseBonusScoreOnEnd();
		levelWon.Dispatch( false );
	}

	/// <summary>
	/// Staggers each remaining patron's turnDelay across the end animation; with 5 s and 4 patrons,
	/// the delays are 0, 1.25, 2.5 and 3.75 s. With no patrons left, the float division gives
	/// infinity and the loop body does not run.
	/// </summary>
	void SetPatronTurnDelays()
	{
		patronTurnInterval = levelEndAnimationDuration / allPatrons.Count;
		for (int i = 0; i < allPatrons.Count; i++) 
		{
			Patron patron = allPatrons[i].GetComponent<Patron> ();
			patron.turnDelay = (float)i * patronTurnInterval;
		}
	}

	/// <summary>
	/// Forces the active powerup off and starts the shorter fail animation. It clears
	/// firstToFinishModeObjectiveMet in FIRST_TO_FINISH and bellyRumbleManagementModeObjectiveMet
	/// in BELLY_RUMBLE and EVENT_MODE; OnReviveSuccess and CheckObjectivesAndResetIfNecessary set
	/// those flags back after a revive.
	/// </summary>
	void FailCaught()
	{
        powerupManager.ForcePowerupQuitOnReviveStart();
		StartLevelEndAnimations (LevelEndCause.FAIL_CAUGHT);
		switch(level.gameMode)
		{
			case GameDefinitions.GameModes.BASIC: break;
			case GameDefinitions.GameModes.ANGER_MANAGEMENT: break;
		case GameDefinitions.GameModes.FIRST_TO_FINISH: 
			firstToFinishModeObjectiveMet = false;
			break;
			case GameDefinitions.GameModes.NOWHERE_TO_RUN: break;
			case GameDefinitions.GameModes.BELLY_RUMBLE: 
				bellyRumbleManagementModeObjectiveMet = false;
				break;
			case GameDefinitions.GameModes.RIOT: break;
			case GameDefinitions.GameModes.EVENT_MODE: 
				bellyRumbleManagementModeObjectiveMet = false;
				break;
		default: break;
		}

		levelFailed.Dispatch( LevelEndCause.FAIL_CAUGHT );

		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, SoundLayer.Main, false);
	}

	/// <summary>
	/// Called by the ANGER_MANAGEMENT and FIRST_TO_FINISH listeners through the static game
	/// instance; it leaves matchStatus as Playing so TryOpenRevive can still offer a revive.
	/// </summary>
	void FailObjectiveUnfulfilled()
	{
		DevDebug.Log ("FAIL OBJECTIVE UNFULLFILLED");
		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, SoundLayer.Music, false);
        powerupManager.ForcePowerupQuitOnReviveStart();
		StartLevelEndAnimations (LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
		levelFailed.Dispatch( LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED );
	}

    /// <summary>
    /// Example: with minScore 3, four meals give WinFeeble even though no patron remains, while two
    /// meals fail with FAIL_ALL_PATRONS_LEFT, which never gets a revive. Unlike FailTimeOut, this
    /// path does not consult levelRequirementsMet.
    /// </summary>
    void FinishLevelAllPatronsLeft()
    {
        if(mealsEaten >= levelData.minScore)
        {
            WinFeeble();
        }
        else
        {
            DevDebug.Log("FAIL ALL PATRONS LEFT");
            soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, SoundLayer.Music, false);
            powerupManager.ForcePowerupQuitOnReviveStart();
            StartLevelEndAnimations(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
            levelFailed.Dispatch(LevelEndCause.FAIL_ALL_PATRONS_LEFT);
        }
    }

    /// <summary>
    /// In BELLY_RUMBLE and EVENT_MODE, the objective flag is cleared first. BELLY_RUMBLE's
    /// requirement check reads that flag, so a timeout there always fails; other modes win feebly
    /// when meals reach minScore and their requirement holds.
    /// </summary>
    void FailTimeOut()
    {
			if(level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || 
		   level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			bellyRumbleManagementModeObjectiveMet = false;
		}
        powerupManager.ForcePowerupQuitOnReviveStart();
        if (mealsEaten >= levelData.minScore && levelRequirementsMet() == true)
        {
            WinFeeble();
        }
        else
        {
            soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound(CustomSoundMapping.Map.LevelBusted, SoundLayer.Music, false);

			StartLevelEndAnimations(LevelEndCause.FAIL_TIME_OUT);
			levelFailed.Dispatch(LevelEndCause.FAIL_TIME_OUT );
        }


	}

	/// <summary>
	/// Final loss: sets matchStatus to Lost, sends the mission-failed and powerup analytics with
	/// the reason as text, spends energy through ReduceEnergy, then moves on to rewards or the end
	/// screen.
	/// </summary>
	void FailLevelIrrevocably( LevelEndCause reason )
	{
		SwitchMatchStatus (MatchStatus.Lost);
		analytics.MissionFailedEvent(GetTotalCoinsEarnedInLevel(), 
		                             level.tutorialType != TutorialLevel.TutorialLevelType.NONE, 
		                             GameDefinitions.objectives[levelData.config.gameMode],
		                             level.id,
		                             levelData.config.id,
		                             level.oneStarScore,
		                             level.twoStarsScore,
		                             level.threeStarsScore,
		                             reason.ToString(),
                                     initialLevelNumberOfStarsOnStart
		                            );

		analytics.PowerupEvent(GameDefinitions.objectives[levelData.config.gameMode],
							   level.oneStarScore,
							   level.twoStarsScore,
							   level.threeStarsScore,
							   level.id,
							   levelData.config.id,
							   initialLevelNumberOfStarsOnStart,
							   "FAIL",
							   invisibilityLevel, invisibilitySpawn, invisibilityUsed,
							   timefreezeLevel, timefreezeSpawn, timefreezeUsed,
							   lasagnaLevel, lasagnaSpawn,lasagnaUsed,
							   pookieLevel, pookieSpawn, pookieUsed, odieLevel, odieSpawn, odieUsed);

    
		ReduceEnergy ();
		ShowMysteryBoxRewardsOrEndScreen ();
	}

	/// <summary>
	/// WaitForSeconds counts scaled time, so a pause with timeScale 0 delays the effect.
	/// </summary>
	IEnumerator PlayWinFX()
	{
		DevDebug.Log ("playWinFX timer: " + Time.deltaTime);
		yield return new WaitForSeconds(1.5f);
		PlayWinEffectOnEnd ();
		DevDebug.Log ("Coroutine playWinFX ended");
	}

    /// <summary>
    /// Called from OnReturnToMap on a win and from OnRestart. It sends the coin total, the reached
    /// star index, the stars held before the attempt and the whole seconds left, followed by the
    /// powerup counters.
    /// </summary>
    void ReportWinToAnalytics()
    {
        analytics.MissionCompletedEvent(GetTotalCoinsEarnedInLevel(), 
										level.tutorialType != TutorialLevel.TutorialLevelType.NONE, 
										GameDefinitions.objectives[levelData.config.gameMode],
										level.id, levelData.config.id, 
										level.oneStarScore, level.twoStarsScore, level.threeStarsScore, 
										levelData.currentStarIndex, initialLevelNumberOfStarsOnStart, 
										remainingTimeUntilEndLevel);
		analytics.PowerupEvent(GameDefinitions.objectives[levelData.config.gameMode],
							   level.oneStarScore,
							   level.twoStarsScore,
							   level.threeStarsScore,
							   level.id,
							   levelData.config.id,
							   initialLevelNumberOfStarsOnStart,
							   "COMPLETED",
							   invisibilityLevel, invisibilitySpawn, invisibilityUsed,
							   timefreezeLevel, timefreezeSpawn, timefreezeUsed,
							   lasagnaLevel, lasagnaSpawn,lasagnaUsed,
							   pookieLevel, pookieSpawn, pookieUsed, odieLevel, odieSpawn, odieUsed);
    }

	public void ReportQuitToAnalytics()
	{
		analytics.MissionAbandonedEvent(level.tutorialType != TutorialLevel.TutorialLevelType.NONE, 
		                                GameDefinitions.objectives[levelData.config.gameMode], 
		                                level.id, 
		                                levelData.config.id, 
		                                level.oneStarScore, 
		                                level.twoStarsScore, 
		                                level.threeStarsScore, 
		                                LevelEndCause.QUIT.ToString (),
                                        initialLevelNumberOfStarsOnStart
									   );
		analytics.PowerupEvent(GameDefinitions.objectives[levelData.config.gameMode],
							   level.oneStarScore,
							   level.twoStarsScore,
							   level.threeStarsScore,
							   level.id,
							   levelData.config.id,
							   initialLevelNumberOfStarsOnStart,
							   "ABANDONED",
							   invisibilityLevel, invisibilitySpawn, invisibilityUsed,
							   timefreezeLevel, timefreezeSpawn, timefreezeUsed,
							   lasagnaLevel, lasagnaSpawn,lasagnaUsed,
							   pookieLevel, pookieSpawn, pookieUsed, odieLevel, odieSpawn, odieUsed);
	}

	/// <summary>
	/// Finds the level's position in the 'Default' map's level list and passes it one-based to
	/// isEnergySystemEnabled, so the third entry gives 3. An id missing from the list makes IndexOf
	/// return -1, so the check receives 0. EVENT_MODE always spends one energy.
	/// </summary>
	public void ReduceEnergy()
	{
		MapConfigData mapConfigData = mapConfigModel.GetMapConfigById("Default");
		var levelIndex = mapConfigData.levelNames.IndexOf(game.level.id);
		if(mapStateModel.isEnergySystemEnabled(levelIndex + 1) || level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			energySystemService.ConsumeEnergy(1);
		}
	}

	/// <summary>
	/// Opens at most one box per call, plain boxes before premium ones. OnRewardOpened calls this
	/// again when the reward modal closes, so boxes open one after another while either quantity is
	/// above 0; with none left, the end screen is shown for levelEndCause.
	/// </summary>
	void ShowMysteryBoxRewardsOrEndScreen()
	{
		string itemIdSingle = "MysteryBox";
		string itemIdPremium = "MysteryBoxPremium";
		int quantitySingle = inventoryStateModel.GetQuantity(itemIdSingle);
		int quantityPremium = inventoryStateModel.GetQuantity(itemIdPremium);

		if(quantitySingle < 1 && quantityPremium < 1)
		{
			ShowEndScreen(levelEndCause);
			return;
		}

		if(quantitySingle > 0)
		{
			SwitchState(State.SHOWING_ENDSCREEN);
			ItemConfigData config = itemConfigModel.GetItem(itemIdSingle);
			openMysteryBoxSignal.Dispatch (config);
			return;
		}

		if(quantityPremium > 0)
		{
			SwitchState(State.SHOWING_ENDSCREEN);
			ItemConfigData config = itemConfigModel.GetItem(itemIdPremium);
			openMysteryBoxSignal.Dispatch (config);
			return;
		}
	}

	void OnRewardOpened()
	{
		ShowMysteryBoxRewardsOrEndScreen ();
	}

	/// <summary>
	/// In EVENT_MODE the combined event score is saved first. A powerup still active at this point
	/// is added to the used counters before the end screen is dispatched.
	/// </summary>
	void ShowEndScreen(LevelEndCause reason)
	{
		if(level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			SaveEventModeProgress();
		}

		if(powerupManager.activePower != null)
			game.CountNumberOfPowerUpsUsed(powerupManager.activePower.powerType.ToString());

		SwitchState(State.SHOWING_ENDSCREEN);
		showEndScreen.Dispatch(reason);
	}

	/// <summary>
	/// OnIncreaseScore checks this first, so getPointsUntilNextStar is read only while
	/// currentStarIndex is below maxStars.
	/// </summary>
	bool lastStarReached() {
		return levelData.currentStarIndex == levelData.maxStars;
	}

	int getPointsUntilNextStar() {
		return levelData.pointsUntilNextStar[levelData.currentStarIndex];
	}




    #region NEW PATRON BLINKING
    /// <summary>
    /// A patron may start blinking only when the cooldown has reached 0.001 s or less and fewer
    /// than maxPatronsBlinking patrons are blinking. The result is also stored in
    /// canNextPatronBlink.
    /// </summary>
    public bool canNextPatronStartBlinking() 
    {
        canNextPatronBlink = (timeUntilNextPatronAllowedToBlink <= 0.001f && numPatronsBlinking < levelData.config.maxPatronsBlinking);

        return canNextPatronBlink;
    }

    /// <summary>
    /// Called for each patron that leaves. Example: with a cap of 2 and 2 blinking, the first
    /// leaver brings the count to 1 and starts a new wait drawn from the config range. At a count
    /// of 0 it only logs an error and changes nothing.
    /// </summary>
    public void decreaseBlinkingPatrons()
    {
        if (numPatronsBlinking > 0)
        {
            numPatronsBlinking--;

            if (numPatronsBlinking < levelData.config.maxPatronsBlinking)
            {
                timeUntilNextPatronAllowedToBlink = GetRandomTimeBetweenPatronDisappearances();
				DevDebug.LogDralara("timeUntilNextPatronAllowedToBlink: " + timeUntilNextPatronAllowedToBlink);
            }
        }
        else
        {
            Debug.LogError("ERROR: number of blinking patrons less than 0!");
        }
    }
    #endregion

    /// <summary>
    /// An ad revive needs an ad to be ready and reviveCounter at 0. The counter is raised right
    /// away, so a second failure in the same level skips this path. matchStatus must still be
    /// Playing, which holds on the fail paths because they do not change it before
    /// FinishLevelEndAnimations.
    /// </summary>
    bool TryOpenRevive()
	{
		if(rewardedAds.IsAdReady() && levelData.reviveCounter == 0 )
		{
			if(matchStatus == MatchStatus.Playing)
			{
				levelData.reviveCounter++;
				return true;
			}
			else
			{
				Debug.LogError("Revive tried while MatchStatus is not Playing");
			}
		}
		return false;
    }


	void MakeSpaghetti()
	{
	}

	public void AddAnimationGroupOptimizer(AnimationGroupOptimizer optimizer)
    {
        animationGroupOptimizers.Add(optimizer);
    }

    #region EVENTS
	/// <summary>
	/// Shows the pre-level booster popup through the modality manager; play starts only when
	/// boosterNotificationAnimOutFinished reaches OnPreBoosterOutFinished.
	/// </summary>
	void OnBriefingFinished()
	{
		SwitchState (State.SHOWING_PRE_BOOSTER);
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/PrelevelBooster", IModalMaskType.Masked), true, true);
		modalPrelevelBoosterStarted.Dispatch();
	}

	void OnPreBoosterOutFinished()
	{
		StartGamePlay();
	}

	/// <summary>
	/// amount is a meal count: mealsEaten rises by it, and score rises by it times scoreByMeal.
	/// EVENT_MODE skips the cap and the stars and checks the event goal instead. Elsewhere
	/// mealsEaten is capped at maxScore while score is not, and reaching maxScore with the
	/// requirements met wins.
	/// </summary>
	void OnIncreaseScore(int amount)
	{
		mealsEaten += amount;
        score += amount * generalParameterConfig.GetInt("scoreByMeal", 0);

		if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			//Endless mode does not depends on a full level mechanic.
			CheckScoreInEndlessMode ();
			return;
		}

		//for safety
		if (mealsEaten > levelData.maxScore)
		{
			mealsEaten = levelData.maxScore;
		}

		scoreChanged.Dispatch (score, levelData.maxScore);
	
		// Example with thresholds 3, 6, 9 and maxStars 3: reaching 3 meals makes starsEarned 1 and
		// currentStarIndex 1, so the next check compares with 6; after 9, both are 3 and
		// lastStarReached stops further reads. An amount that jumps past two thresholds still
		// earns only one star in that call.
		if (!lastStarReached () && mealsEaten >= getPointsUntilNextStar ())
		{
			levelData.starsEarned++;

			if (!lastStarReached())
			{
				levelData.currentStarIndex++;
			}

			starEarned.Dispatch ();
		}
		if (levelRequirementsMet () == true && mealsEaten >= levelData.maxScore)
		{
			WinMassive ();
		}
	}

	/// <summary>
	/// This run's meal count is the run's event score; the UI shows it against eventMaxPrize, and
	/// the level is won once banked score plus new score reaches that prize.
	/// </summary>
	void CheckScoreInEndlessMode()
	{
		eventScoreEarnedInLevel = mealsEaten;
		scoreChanged.Dispatch(eventScoreEarnedInLevel, eventMaxPrize);
		if (levelRequirementsMet () == true)
		{
			WinMassive ();
		}
	}

	void OnCaught()
	{
		FailCaught ();
	}

	/// <summary>
	/// Only a WON exit saves score, stars and coins and reports completion; QUIT and every other
	/// reason end the match as Lost. Winning the level whose id is the string '100' plays the outro
	/// instead of loading the map.
	/// </summary>
	void OnReturnToMap(GoToMap.ReasonForLeavingLevel reason)
	{
		bool isTheLastLvl = false;
		if (reason == GoToMap.ReasonForLeavingLevel.WON)
		{
			UpdateMatchScoreAndProgress();
			ReportWinToAnalytics ();
            if (level.id == LASTLEVEL_WIN_OUTRO.ToString())
            {
                isTheLastLvl = true;
            }
		}
		else if (reason == GoToMap.ReasonForLeavingLevel.QUIT)
		{
			SwitchMatchStatus (MatchStatus.Lost);
		}
		else
		{ 
			if( matchStatus != MatchStatus.Playing )
				Debug.Log("SUSPISIOS CASE, INVESTIGATE " + matchStatus.ToString() +  " reason: " + reason.ToString()); 
			SwitchMatchStatus (MatchStatus.Lost);
		}

		// Time.timeScale is global and stays as it is across scene loads, so a level left while
		// paused would otherwise leave the map frozen.
		if(Time.timeScale == 0)
		{
			Time.timeScale = 1;
		}

		matchStateModel.EndMatch (matchStatus);

		if (isTheLastLvl == false)
		{
			LevelLoader.LoadMap ();
		}
		else
		{
			outroIn.Dispatch ();
		}
	}

	/// <summary>
	/// Coins are paid only for stars beyond those already stored, plus the drops collected this
	/// run. With bonuses 10, 20 and 40, going from 1 stored star to 3 gives 70 − 10 = 60, plus 15
	/// dropped makes 75. Replaying for fewer stars adds only the drops.
	/// </summary>
	public void UpdateMatchScoreAndProgress()
	{
		matchStateModel.SetScore (score);
		matchStateModel.SetProgress (LevelProgress.LEVEL_SCORE, score, true);
		progressStateModel.SetProgress (LevelProgress.LEVEL_SCORE.ToString(), score);

		int starsAlreadyEarned = levelStateModel.GetLevelProgress (level.id, LevelProgress.LEVEL_STARS).value;
		int newStarCount 	   = levelData.currentStarIndex;
		int earnedSoftOld 	   = CalculateEarnedSoftCurrency (starsAlreadyEarned);
		int earnedSoft 		   = CalculateEarnedSoftCurrency (newStarCount);
		int softToAdd 		   = Mathf.Max(0, earnedSoft - earnedSoftOld) + softCurrencyCollectedInLevel;

		matchStateModel.SetProgress (LevelProgress.LEVEL_STARS, levelData.currentStarIndex, true);
		currencyStateModel.IncreaseCurrency (Currency.SOFT, softToAdd);

		currencyStateChanged.Dispatch ();
	}

	/// <summary>
	/// Only a completed feed plays the eating sound, may drop coins and, in the hunger modes,
	/// refills the clock.
	/// </summary>
	void OnFeedingEnded(Patron patron, bool feedCycleFinished)
	{
		if(feedCycleFinished)
		{ 
			soundManager.PlaySound (CustomSoundMapping.Map.GarfieldEats, SoundLayer.Main, false);
			//Drop soft currency if finished feeding
			const int SuccessPercent = 100;
			int randomNumberFromHundred = UnityEngine.Random.Range(1, 101);

			int amountSoftToBeDropped = 0;

			// A roll from 1 to 100 is split into bands from the top. With chances 25 and 5, the
			// bounds are 70, 95 and 95: rolls 71–95 (25 values) drop the first amount, 96–100 (5
			// values) drop the second, and rolls up to 70 drop nothing. Chances of 0 leave both
			// bands empty.
			int valueForCashDropFirst   	  = SuccessPercent - cahnceForSoftDropInLevelFirst - cahnceForSoftDropInLevelSecond;
			int valueForCashDropFirstSecond   = valueForCashDropFirst + cahnceForSoftDropInLevelFirst;
			int valueForCashDropSecond   	  = SuccessPercent - cahnceForSoftDropInLevelSecond;

			if(randomNumberFromHundred > valueForCashDropFirst && randomNumberFromHundred <= valueForCashDropFirstSecond)
			{
				amountSoftToBeDropped = softDropInLevelFirst;
			}
			if(randomNumberFromHundred > valueForCashDropSecond && randomNumberFromHundred <= SuccessPercent)
			{
				amountSoftToBeDropped = softDropInLevelSecond;
			}

			if(amountSoftToBeDropped > 0)
			{

				// Each bonus doubles on its own, so a 10-coin drop with a pirate outfit and
				// CoinDoubler becomes 40. The doubled amount is what is stored and shown.
				if(inventoryStateModel.ItemInUse("PirateOutfit") || inventoryStateModel.ItemInUse("PirateOutfitFemale"))
				{
					amountSoftToBeDropped = amountSoftToBeDropped * 2;
				}
				if(inventoryStateModel.HasItem("CoinDoubler"))
				{
					amountSoftToBeDropped = amountSoftToBeDropped * 2;
				}

				softCurrencyCollectedInLevel += amountSoftToBeDropped;
				levelDropSoftCurrency.Dispatch(patron, amountSoftToBeDropped);
			}

			// A doublePoints patron refills twice hungerDecreasePerMeal; the result is clamped at
			// levelTotalTime.
			if(level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || 
			   level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
			{
				float multiplier = (patron.config.doublePoints)? 2 : 1;
				levelTimeLeft += levelData.config.hungerDecreasePerMeal * multiplier;
				
				if(levelTimeLeft>levelTotalTime)
				{
					levelTimeLeft = levelTotalTime;
				}
			}
		}
	}

	/// <summary>
	/// Restart from a finished level: stores the result, ends the match as Won, starts a new match
	/// on the same level and reports a win before reloading. The interstitial listener is
	/// registered first so RequestAd can either keep it or drop it.
	/// </summary>
	void OnRestart()
	{
		interstitialDoneSignal.AddListener (LoadLevelAfterAd);
		UpdateMatchScoreAndProgress();
        matchStateModel.EndMatch(MatchStatus.Won);
        matchStateModel.StartMatchInLevel(level.id);
		ReportWinToAnalytics ();
        coughtBy = CaughtBy.NONE;
        LevelLoader.LoadLevel();
		RequestAd ();
	}

	/// <summary>
	/// Like OnRestart but saves nothing, ends the match as Lost and sends no completion analytics.
	/// </summary>
	void OnLevelRetry()
	{
		interstitialDoneSignal.AddListener (LoadLevelAfterAd);
		matchStateModel.EndMatch (MatchStatus.Lost);
		matchStateModel.StartMatchInLevel(level.id);
		coughtBy = CaughtBy.NONE;
		LevelLoader.LoadLevel();
		RequestAd ();
	}

	/// <summary>
	/// When no interstitial is due, the listener added by OnRestart or OnLevelRetry is dropped at
	/// once; otherwise LoadLevelAfterAd removes it when interstitialDoneSignal fires.
	/// </summary>
	void RequestAd()
	{
		DevDebug.LogDralara("+++ RequestAd requestInterstitialSignal");
		if (interstitialChecker.ShouldDisplayInterstitial ())
		{
			requestInterstitialSignal.Dispatch ();
		}
		else
		{
			interstitialDoneSignal.RemoveListener (LoadLevelAfterAd);
		}
	}

	/// <summary>
	/// Unsubscribes first so a later interstitial does not run this again, then unpauses the level
	/// through levelTogglePause.
	/// </summary>
	void LoadLevelAfterAd(LocationResult result)
	{
		interstitialDoneSignal.RemoveListener(LoadLevelAfterAd);
        levelTogglePause.Dispatch( false );
	}

    /// <summary>
    /// Pausing removes GameplayUpdater and sets Time.timeScale to 0, which also freezes the
    /// end-animation countdown and scaled coroutines. Unpausing sets matchStatus back to Playing
    /// whatever it was before, and resubscribes GameplayUpdater only if it is missing.
    /// </summary>
    void OnLevelTogglePause(bool pause)
    {
        if(pause)
        {
            updater -= GameplayUpdater;

			SwitchMatchStatus (TabTale.MatchStatus.Pause);
            Time.timeScale = 0;
            isPaused = true;
        }
        else
        {
			SwitchMatchStatus (TabTale.MatchStatus.Playing);
            Time.timeScale = 1;
            isPaused = false;
            SubscribeGameplayUpdaterIfUnsubscribed();
        }
    }

	/// <summary>
	/// Restores the hunger-mode flag and adds the revive time to both the fractional and the
	/// displayed clock, clamping at levelTotalTime. For example, with a total of 60, 0 left and 15
	/// added, the clock shows 15; a value over 60 puts both back to 60. Objectives are then reset,
	/// GameplayUpdater is resubscribed and the state returns to PLAYING.
	/// </summary>
	void OnReviveSuccess(int additionalTimeRevive)
	{
        if((levelData.config.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE || 
			levelData.config.gameMode == GameDefinitions.GameModes.EVENT_MODE) && 
			!bellyRumbleManagementModeObjectiveMet)
        {
            bellyRumbleManagementModeObjectiveMet = true;
        }
        numberOfRevivesUsed++;
		levelTimeLeft +=  additionalTimeRevive; 
		levelData.currentTime += additionalTimeRevive;
		if (levelTimeLeft > levelTotalTime) 
		{
			levelTimeLeft = levelTotalTime;
			levelData.currentTime = (int)levelTotalTime;
		}
		soundManager.PlaySound (CustomSoundMapping.Map.Revive, SoundLayer.Main, false);
		CheckObjectivesAndResetIfNecessary ();
        SubscribeGameplayUpdaterIfUnsubscribed();
		SwitchState(State.PLAYING);
	}

	/// <summary>
	/// Maps the popup's reason back to a cause and fails for good; UNDEFINED fails nothing. Odie is
	/// destroyed in every case and is recreated only by LoadLevel.
	/// </summary>
	void OnReviveFailed(ModalPopupRevive.ReasonForRevive reason)
	{
		if (reason == ModalPopupRevive.ReasonForRevive.CAUGHT)
		{
			FailLevelIrrevocably (LevelEndCause.FAIL_CAUGHT);
		}
		else if (reason == ModalPopupRevive.ReasonForRevive.LEVEL_TIME_OUT)
		{
			FailLevelIrrevocably (LevelEndCause.FAIL_TIME_OUT);
		}
		else if (reason == ModalPopupRevive.ReasonForRevive.OBJECTIVE_FAILED)
		{
			FailLevelIrrevocably (LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED);
		}
        if(odie != null)
        {
            Destroy(odie.gameObject);
        }
	}

	void OnPowerUpStarted(Powerup pow)
	{
	}

	void OnPowerUpFinished(Powerup pow)
	{
	}

    /// <summary>
    /// Each blink start is counted here, and leaving patrons lower the count through
    /// decreaseBlinkingPatrons.
    /// </summary>
    void OnPatronStartedBlinking(Patron patron)
    {
        numPatronsBlinking++;
    }

	/// <summary>
	/// Removes the patron's transform, lowers the blink count, and ends the level through
	/// FinishLevelAllPatronsLeft once the list is empty.
	/// </summary>
	void OnPatronLeft(Patron patron)
	{
		allPatrons.Remove(patron.transform);

        decreaseBlinkingPatrons();

		if (allPatrons.Count < 1)
		{
			FinishLevelAllPatronsLeft ();
		}
	}

    void OnIncreaseBonusScore(int bonus)
    {
        colectedBonusScore += bonus;
    }

    /// <summary>
    /// Only a switch to ANGRY earns the scoreByAngeredPatron bonus, which goes through the same
    /// increaseBonusScore signal as the end-of-level bonus.
    /// </summary>
    void OnPatronSwitchMood(PatronConfigData.Mood mood, Patron patron)
	{
        if(mood == PatronConfigData.Mood.ANGRY)
        {
            increaseBonusScore.Dispatch(generalParameterConfig.GetInt("scoreByAngeredPatron", 0));
        }
	}

    /// <summary>
    /// Runs during LoadLevel. MAIN and ANGER tutorials skip the remaining-time bonus, and
    /// SUMMON_TOM grants one SummonTom only when the player has none, so replays do not stack them.
    /// </summary>
    void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        ignoreIncreaseBonusScoreForRemainingTime = false;
        switch (levelConfData.tutorialType)
        {
            case TutorialLevel.TutorialLevelType.MAIN:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;
            case TutorialLevel.TutorialLevelType.ANGER:
                ignoreIncreaseBonusScoreForRemainingTime = true;
                break;
			case TutorialLevel.TutorialLevelType.SUMMON_TOM:
				if(itemServices.GetQuantityForItem("SummonTom") == 0)
				{
				itemServices.AddSummonTom(1);
				}
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns a value from 1 to numberOfVariations inclusive (integer Random.Range excludes its
    /// upper bound, hence the + 1). Every caller within one FixedUpdate step gets the same value,
    /// even when it asks with a different numberOfVariations.
    /// </summary>
    public int randomForThisFrame(int numberOfVariations)
    {
        if(frameCounter != lastRandomFrame)
        {
            lastRandom = Random.Range(1, numberOfVariations + 1);
            lastRandomFrame = frameCounter;
            return lastRandom;
        }
        else
        {
            return lastRandom;
        }
    }

	/// <summary>
	/// Uses the same star difference as UpdateMatchScoreAndProgress, never below 0, plus the coins
	/// dropped, and doubles the whole sum when CoinDoubler is held. Example: 0 stored stars, 2 new
	/// stars with bonuses 10 and 20, and 15 dropped give 45, or 90 with CoinDoubler.
	/// </summary>
	public int GetTotalCoinsEarnedInLevel()
	{
		var alreadyStarsGot    = levelStateModel.GetLevelProgress (level.id, LevelProgress.LEVEL_STARS);
		int starsAlreadyEarned = alreadyStarsGot.value;
		int newStarCount 	   = levelData.currentStarIndex;

		int earnedSoftOld 	   = CalculateEarnedSoftCurrency (starsAlreadyEarned);
		int earnedSoft 		   = CalculateEarnedSoftCurrency (newStarCount);
		int earnedSoftDiff 	   = earnedSoft - earnedSoftOld;

		if(earnedSoftDiff < 0)
			earnedSoftDiff = 0;

		int totalCoins 		   = softCurrencyCollectedInLevel + earnedSoftDiff;

		if (inventoryStateModel.HasItem ("CoinDoubler"))
		{
			totalCoins = 2 * totalCoins;
		}
		return totalCoins;
	}

	/// <summary>
	/// eventScoreEarnedTillNow is the score banked in the event before this run and
	/// eventScoreEarnedInLevel is this run's meals; SaveEventModeProgress writes their sum.
	/// </summary>
	int eventMaxPrize;
	EventStateData currentEventData;
	public int eventScoreEarnedInLevel;
	public int eventScoreEarnedTillNow;

	/// <summary>
	/// Writes the banked score plus this run's score as the event's new total, so each run adds to
	/// the event rather than replacing it.
	/// </summary>
	void SaveEventModeProgress()
	{
		int eventScore = eventScoreEarnedInLevel + eventScoreEarnedTillNow;

		DevDebug.Log("<color=yello>Old event Score: " + eventScoreEarnedTillNow + "</color>");
		DevDebug.Log("<color=yello>New Event Score: " + eventScore + "</color>");
		eventSystemService.UpdateEventScore(currentEventData.id, eventScore);
	}

	#region Dynamic FUUU window
	string interventionLabel = "";
	GUIStyle _guiStyleLabel = new GUIStyle();
	GUIStyle _guiStyleImage = new GUIStyle();
	GUIContent _guiContent = new GUIContent();
	Texture2D _targetTexture;
	RectOffset _onGuiLabelPadding;
	bool _dynamicFUUUDeviceConsoleEnabled = false;

	/// <summary>
	/// Fills an 850 × 130 texture pixel by pixel with a 60 % opaque dark grey and uploads it with
	/// Apply; OnGUI draws the overlay rectangles at the same size.
	/// </summary>
	void CreateOnGUITexture()
	{
		Color bottomClr = new Color(0.3f, 0.3f, 0.3f, 0.6f);
		_targetTexture = new Texture2D(850, 130, TextureFormat.ARGB32, false);
		for (int i = 0; i < _targetTexture.height; i++) 
		{
			for (int j = 0; j < _targetTexture.width; j++) 
			{
				_targetTexture.SetPixel(j, i, bottomClr);
			}
		}
		_targetTexture.Apply();

		_onGuiLabelPadding = new RectOffset ();
		_onGuiLabelPadding.top = 10;
		_onGuiLabelPadding.left = 10;
	}

	/// <summary>
	/// Draws the intervention log only when the config flag, the level's dynamicFuuuEnabled and at
	/// least one intervention point are all present.
	/// </summary>
	void OnGUI () 
	{
		if(_dynamicFUUUDeviceConsoleEnabled)
		{
			if(level.dynamicFuuuEnabled)
			{
				if(level.interventionPoints.Count > 0)
				{
					_guiStyleLabel.alignment = TextAnchor.UpperLeft;
					_guiStyleLabel.normal.textColor = Color.yellow;
					_guiStyleLabel.fontSize = 22;
					// GUIStyle is a class, so this makes both names refer to one style; the
					// background label and the text label share font, colour and padding.
					_guiStyleImage = _guiStyleLabel;
					_guiStyleLabel.padding = _onGuiLabelPadding;
					interventionLabel = InterventionManager.GetLogString();
					_guiContent.image = _targetTexture;

					GUI.Label (new Rect(10, 100, 850, 130), _guiContent, _guiStyleImage);
					GUI.Label (new Rect(10, 100, 850, 130), interventionLabel, _guiStyleLabel);
				}
			}
		}
	}
	#endregion

	#endregion

	#endregion

	#region MODELS
	[Inject]
	public LayoutConfigModel layoutModel { get; set; }

	[Inject]
	public VisualStyleConfigModel visualStyleModel { get; set; }

	[Inject]
	public PatronConfigModel patronModel { get; set; }

	[Inject]
	public WatcherConfigModel watcherModel { get; set; }

	[Inject]
	public WatcherBeamConfigModel watcherBeamModel { get; set; }
	#endregion 

	#region TUTORIAL
	[Inject]
	public SetupTutorialInLevel setupTutorialInLevel { get; set; }
	#endregion

    #region LEVEL_LOADING
    /// <summary>
    /// Created once from the visual style's background prefab and kept across reloads; LoadLevel
    /// parents the watcher and principal to its markers.
    /// </summary>
    [HideInInspector]
	public Room room;
    Transform safeZoneTransform;
    LocatorDescription safeZoneDescription;
    Transform watcherTransform;
    Transform principalTransform;
	public LevelConfigData level;
	Transform _backgroundTransform;
	Transform disgustingFood;

    [HeaderAttribute("Safe Zone Offset")]
    /// <summary>
	/// the  y axis offset from chair, where managed patron should sit in.
    /// </summary>
    public float safeZoneYOffset = -1.37f;

	/// <summary>
	/// the  z axis offset from chair, where managed patron should sit in, for knowing who is in front and who is behind.
	/// default value is -0.9. the less the value, it will be in front.
	/// </summary>
	public float safeZoneZOffset = -0.9f;

	[HideInInspector]
	public float levelTotalTime;

	[HideInInspector]
	public WatcherBeamConfigData principalBeamConfig;
	[HideInInspector]
	public WatcherBeam watcherBeam;

	[HideInInspector]
	public Odie odie;

	bool referencesValid;
	bool firstFramePassed;

	string selectedHeroPrefabName = "";

	/// <summary>
	/// Rebuilds the level from config. The room, obstacles, seats and decorations are created only
	/// when their lists are empty, so a reload in the same scene keeps them; patrons, hero,
	/// watcher, principal and Odie are destroyed and spawned fresh. Each visual is picked at random
	/// from the style's choices for its item name, and levelData is built only after every object
	/// exists.
	/// </summary>
	void LoadLevel () 
	{
		Canvas canvas = GameObject.Find ("Canvas").GetComponent<Canvas>();

		level = levelConfigModel.GetConfig (matchStateModel.GetLevel());

		LayoutConfigData layout = layoutModel.GetConfig (level.layout);
		VisualStyleConfigData style = visualStyleModel.GetConfig (level.visualStyle);

		GameObject goPrefab;
		GameObject go;
		Transform goTransform;

		// Background
		if(this.room == null)
		{
			goPrefab = Resources.Load("Prefabs/"+style.background) as GameObject;
			go = GameObject.Instantiate(goPrefab, new Vector3(0f, 0f, 100f), Quaternion.identity);
			goTransform = go.transform;

			room = go.GetComponent<Room>();
			_backgroundTransform = room.principalPosition;
		}
		// For level id '1', and only when LoadMapAfterFirstLevel returns false, each build step
		// sends a loading-progress analytics event; the same check follows every step below.
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create background");
        }

		// Obstacles(Tables)
		if(allObstacles.Count == 0)
		{
			foreach(LocatorDescription ld in layout.obstacleDescriptions)
			{
				List<string> availableObstacles = style.obstaclesToChoices[ld.itemName];
				string selectedVisualName = availableObstacles[UnityEngine.Random.Range(0, availableObstacles.Count)];
					
				goPrefab = Resources.Load("Prefabs/" + selectedVisualName) as GameObject;
				go = GameObject.Instantiate(goPrefab, ld.localPosition, Quaternion.identity);
				goTransform = go.transform;

                Vector3 posZVisual = ld.localPosition.GameZOffset();

                //Instead of locator description, now we get the local position of the desired marker.
                Table table = go.GetComponent<Table>();
                // Tables take their visual offset from the highest marker's world position when
                // one exists; other obstacles apply the locator offset to their first child.
                if (table != null)
                {
                    Transform bestMarker = table.GetHighestMarker();
                    if (bestMarker != null)
                    {
                        posZVisual = bestMarker.position.GameZOffset();
                    }
                    table.visual.localPosition = posZVisual;
                }
                else
                {
				goTransform.GetChild(0).transform.localPosition = posZVisual;
                }

                goTransform.localRotation = ld.localRotation;
				allObstacles.Add(goTransform);
			}
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create obstacles");
        }

		// Seats
		if(allTouchAreas.Count == 0)
		{
			// The safe zone's locator is kept for the safe-zone block instead of getting a seat.
			// Every other touch area is indexed by id and by description for placing patrons
			// below. touchAreaIdToDescription is not cleared here; entries are overwritten by id.
			touchAreaDescriptionToSeat.Clear();
			allSeats.Clear();
			foreach(LocatorDescription ld in layout.touchAreaDescriptions)
			{
				if(ld.id == level.safeZoneDescription.id)
				{
					safeZoneDescription = ld;
					continue;
				}

				touchAreaIdToDescription[ld.id] = ld;

				List<string> availableTouchAreaVisuals = style.touchPositionsToChoices[ld.itemName];
				string selectedSeatVisuals = availableTouchAreaVisuals[UnityEngine.Random.Range(0, availableTouchAreaVisuals.Count)];

				goPrefab = Resources.Load("Prefabs/" + selectedSeatVisuals) as GameObject;
				go = GameObject.Instantiate(goPrefab, ld.localPosition, Quaternion.identity);
				goTransform = go.transform;
				goTransform.localRotation = ld.localRotation;

				Seat seat = go.GetComponent<Seat>();

				var posZVisual = ld.localPosition.GameZOffset();
				seat.visual.localPosition = posZVisual;
				// The sitting spot is shifted by the same offset as the visual, so a patron placed
				// on it lines up with the seat.
				if (seat.sittingSpot != null)
				{
					seat.sittingSpot.localPosition += posZVisual;
				}

                //set the hotspot position the same as visual position but on the proper Z shifted
                foreach (var hotSpot in seat.hotSpots)
                {
                    var newPosition = hotSpot.position;
                    newPosition.z = seat.visual.position.z;
                    hotSpot.position = newPosition;
                }

				touchAreaDescriptionToSeat[ld] = seat;

				allTouchAreas.Add(goTransform);
				allSeats.Add(seat);
			}
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create touch areas");
        }

		// Decorations
		if(allDecorations.Count == 0)
		{
			foreach(LocatorDescription ld in layout.decorationDescriptions)
			{
				List<string> availableDecorationVisuals = style.decorationToChoices[ld.itemName];
				string selectedDecorationVisuals = availableDecorationVisuals[UnityEngine.Random.Range(0, availableDecorationVisuals.Count)];

				goPrefab = Resources.Load("Prefabs/" + selectedDecorationVisuals) as GameObject;
				go = GameObject.Instantiate(goPrefab, ld.localPosition, Quaternion.identity);
				goTransform = go.transform;

				var posZVisual = ld.localPosition.GameZOffset();

				goTransform.GetChild(0).transform.localPosition = posZVisual;
				goTransform.localRotation = ld.localRotation;
				
				allDecorations.Add(goTransform);
			}
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create decorations");
        }

		// patrons
		foreach(Transform patronTransform in allPatrons)
		{
			Destroy(patronTransform.gameObject);
		}
		// Destroy takes effect at the end of the frame, but clearing the list now leaves only the
		// new patrons in it.
		allPatrons.Clear();

		foreach(PatronDescription pd in level.patrons)
		{
			LocatorDescription ld = null;
			// Patrons linked to an unknown locator, including the safe zone's, or to a touch area
			// without a seat, are skipped with a warning instead of stopping the load.
			if(!touchAreaIdToDescription.TryGetValue(pd.location.id, out ld))
			{
				Debug.LogWarning("Patron: " + pd.patronName + " is connected to an unexisting chair or a safe zone. " +
					"Maybe layout was changed?");
				continue;
			}

			Seat seat = null;
			if(!touchAreaDescriptionToSeat.TryGetValue(ld, out seat))
			{
				Debug.LogWarning("seat not found for touch area " + ld.id);
				continue;
			}

			PatronConfigData patronData = patronModel.GetConfig (pd.patronName);
			List<string> availablePatronVisuals = style.patronToChoices[patronData.visual];
			string selectedPatronVisuals = availablePatronVisuals[UnityEngine.Random.Range(0, availablePatronVisuals.Count)];

			goPrefab = Resources.Load("Prefabs/" + selectedPatronVisuals) as GameObject;
			go = GameObject.Instantiate(goPrefab, ld.localPosition, Quaternion.identity);
			goTransform = go.transform;

			Patron patron = go.GetComponent<Patron>();

			// The 0.5 forward shift places the patron in front of the seat or sitting spot.
			if (seat.sittingSpot != null)
			{
				//sit patron exactly in sittingSpot but a bit shifted in forward so we can see the eating spot
				patron.visual.localPosition = seat.sittingSpot.localPosition + Vector3.forward * 0.5f;
			}
			else
			{
				//sit patron exactly in seat but a bit shifted in forward so we can see the eating spot
				patron.visual.localPosition = seat.visual.localPosition + Vector3.forward * 0.5f;
			}

			// Links seat and patron both ways and attaches the patron's config, which
			// OnFeedingEnded reads for doublePoints.
			seat.patron = patron;
			patron.seat = seat;
			patron.config = patronData;

			allPatrons.Add(goTransform);

            // Checkmark - Cross sign when patron is fed
			goPrefab = Resources.Load("Prefabs/Checkmark") as GameObject;
            // The checkmark, X mark and leaving glow are each parented to the patron's visual,
            // moved onto it and hidden. RIOT later shows checkMark and ANGER_MANAGEMENT shows
            // xMark.
            go = GameObject.Instantiate(goPrefab, patron.transform.position, Quaternion.identity);
            go.transform.parent = patron.visual;
            go.transform.position = patron.visual.transform.position;
            patron.checkMark = go.transform;
            patron.checkMark.gameObject.SetActive(false);

            goPrefab = Resources.Load("Prefabs/XMark") as GameObject;
            go = GameObject.Instantiate(goPrefab, patron.transform.position, Quaternion.identity);
            go.transform.parent = patron.visual;
            go.transform.position = patron.visual.transform.position;
            patron.xMark = go.transform;
            patron.xMark.gameObject.SetActive(false);

			goPrefab = Resources.Load("Prefabs/glow_red_patron_leaving") as GameObject;
			go = GameObject.Instantiate(goPrefab, patron.transform.position, Quaternion.identity);
			go.transform.parent = patron.visual;
			go.transform.position = patron.visual.transform.position;
			patron.redGlowWhenLeaving = go.transform;
			patron.redGlowWhenLeaving.gameObject.SetActive(false);
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create patrons");
        }

		// safe zone
		Seat safeZoneSeat = null;
		// An existing safe zone is reused as it is. safeZoneDescription is filled only while the
		// seats are built, which happens on the same first load that creates the safe zone.
		if(this.safeZoneTransform !=null)
		{
			safeZoneSeat = this.safeZoneTransform.gameObject.GetComponent<Seat>();
		}
		else
		{
            // The marker plane below is moved to the background's z so it sits on the room's
            // plane.
            string selectedSafeZoneVisual = style.safeZoneChoices[UnityEngine.Random.Range(0, style.safeZoneChoices.Count)];

			goPrefab = Resources.Load("Prefabs/" + selectedSafeZoneVisual) as GameObject;
			go = GameObject.Instantiate(goPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
			go.name = "SafeZone"; // patrons will go to this object

			safeZoneSeat = go.GetComponent<Seat>();
			this.safeZoneTransform = go.transform;
			this.safeZoneTransform.localPosition = this.safeZoneDescription.localPosition;

			var posZVisual = safeZoneSeat.visual.localPosition;
			posZVisual = posZVisual.GameZOffset();
			safeZoneSeat.visual.localPosition = posZVisual;

			//set proper position of the SafeZoneMarkerPlan according to the background position on the Z axis
			var safeZoneMarkerPlane = go.transform.Find("SafeZoneMarkerPlane");
			var newPos = safeZoneMarkerPlane.position;
			newPos.z = _backgroundTransform.position.z;
			safeZoneMarkerPlane.position = newPos;
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create safe zone");
        }

		/// HERO - BEGIN ///
		if (hero != null)
			Destroy(hero.gameObject);

		// hero_male is used for any selection other than TAMMY; chosenOutfit is set only for TOM
		// and TAMMY.
		selectedHeroPrefabName = "hero_male";

		if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
		{
            selectedHeroPrefabName = "hero_male";
			chosenOutfit = "CostumeClassicTom";
		}
		else if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
		{
            selectedHeroPrefabName = "hero_female";
			chosenOutfit = "CostumeTaffyClassic";
		}

        goPrefab = Resources.Load("Prefabs/" + selectedHeroPrefabName) as GameObject;
        // The hero is spawned 1000 units up, then moved to the safe zone's sitting spot with its
        // visual reset to the root.
        go = GameObject.Instantiate(goPrefab, new Vector3(0f, 1000f, 0f), Quaternion.identity);

		hero = go.GetComponent<Hero>();
        hero.startMarker = this.safeZoneTransform.gameObject;
        hero.gameObject.transform.position = safeZoneSeat.sittingSpot.position;
		hero.visual.localPosition = Vector3.zero;
		/// HERO - END ///
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create hero");
        }

		// watcher
		if (watcherTransform != null)
			Destroy(watcherTransform.gameObject);

        // The watcher's visual is chosen by its config's visualName, and the watcher is parented
        // to the room's watcher marker at zero offset.
        WatcherConfigData watcherData = watcherModel.GetConfig(level.watcher);
        List<string> availableWatcherVisuals = style.watcherToChoices[watcherData.visualName];
		string selectedWatcherVisual = availableWatcherVisuals[UnityEngine.Random.Range(0, availableWatcherVisuals.Count)];

        goPrefab = Resources.Load("Prefabs/" + selectedWatcherVisual) as GameObject;
        go = GameObject.Instantiate(goPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
        this.watcherTransform = go.transform;
		this.watcherTransform.parent = this.room.watcherPosition;
		this.watcherTransform.localPosition = Vector3.zero;

		var watcher = go.GetComponent<Watcher>();
		watcherBeam = watcher.watcherBeam;
		// The beam's start position is stored before the beam is pushed 1000 units along z; the
		// normal and alert lists are then filled with weighted beam configs from the watcher's
		// data.
		watcherBeam.originalPosition = watcherBeam.transform.position;
		watcherBeam.transform.position += new Vector3(0f, 0f, 1000f);

		foreach (WeightedItem beamIdAndWeight in watcherData.normalBeams)
		{
			var beamDescription = new WatcherBeamDescription();
			beamDescription.weight = beamIdAndWeight.weight;
			beamDescription.config = watcherBeamModel.GetConfig(beamIdAndWeight.itemId);
			watcherBeam.beams.Add(beamDescription);
		}
		foreach (WeightedItem beamIdAndWeight in watcherData.alertBeams)
		{
			var beamDescription = new WatcherBeamDescription();
			beamDescription.weight = beamIdAndWeight.weight;
			beamDescription.config = watcherBeamModel.GetConfig(beamIdAndWeight.itemId);
			watcherBeam.alertBeams.Add(beamDescription);
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create watcher");
        }

		// Principals
		if (principalTransform != null)
			Destroy(principalTransform.gameObject);

		// Only levels that allow principal appearances get a principal; its beams come from the
		// same level.watcher config as the watcher's.
		if(level.principalMaxAppearances > 0)
		{
			WatcherConfigData principalData = watcherModel.GetConfig(level.watcher);
			List<string> availablePrincipalVisuals = style.principaChoices;
			string selectedPrincipalVisual = availablePrincipalVisuals[UnityEngine.Random.Range(0, availablePrincipalVisuals.Count)];
			
			goPrefab = Resources.Load("Prefabs/" + selectedPrincipalVisual) as GameObject;
			go = GameObject.Instantiate(goPrefab, new Vector3(0f, 0f, 0f), Quaternion.identity);
			this.principalTransform = go.transform;
			principalTransform.parent = this.room.transform;
			principalTransform.position = this.room.principalPosition.transform.position;
			
			var principal = go.GetComponent<Watcher>();
			var principalBeam = principal.watcherBeam;
			principalBeam.originalPosition = principalBeam.transform.position;
			principalBeam.transform.position += new Vector3(0f, 0f, 1000f);
			
			foreach (WeightedItem beamIdAndWeight in principalData.normalBeams)
			{
				var beamDescription = new WatcherBeamDescription();
				beamDescription.weight = beamIdAndWeight.weight;
				beamDescription.config = watcherBeamModel.GetConfig(beamIdAndWeight.itemId);
				principalBeam.beams.Add(beamDescription);
			}
			foreach (WeightedItem beamIdAndWeight in principalData.alertBeams)
			{
				var beamDescription = new WatcherBeamDescription();
				beamDescription.weight = beamIdAndWeight.weight;
				beamDescription.config = watcherBeamModel.GetConfig(beamIdAndWeight.itemId);
				principalBeam.alertBeams.Add(beamDescription);
			}
		}
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create principal");
        }

		// Odie
		if (odie != null)
			Destroy(odie.gameObject);

		goPrefab = Resources.Load("Prefabs/Odie") as GameObject;
		// Odie is spawned at x = -13, and OnReviveFailed destroys it.
		go = GameObject.Instantiate(goPrefab, new Vector3(-13, 0, 0), Quaternion.identity);
		odie = go.transform.GetComponent<Odie>();
		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("create distraction");
        }

        // build desired data
        levelData = new LevelData(level);

		// Dispatched after levelData exists; OnSetupTutorialInLevel, subscribed in Start before
		// InitializeLevel, sets the remaining-time bonus flag here.
		setupTutorialInLevel.Dispatch (this.level);

		if(game.level.id == "1")
        {
            if (!LevelLoader.Loader.LoadMapAfterFirstLevel())
                analytics.LevelLoadedEvent("load level data");
        }

        principalBeamConfig = watcherBeamModel.GetWatcherBeamConfigById("Nermal beam");

        // Only logs an error when the config range starts earlier than
        // LeavingAnnouncementDuration; loading continues either way.
        if(levelData.config.patronDisappearanceStartTime.min < generalParameterConfig.GetFloat("LeavingAnnouncementDuration", 0))
        {
            Debug.LogError("ERROR: Patron DisappearanceStartTime cannot be less than LeavingAnnouncementDuration in GeneralEditor!");
        }
	}
	#endregion

	#region GAME MODES
	[Inject]
	public PatronAngered patronAngeredSignal { get; set; }

	[Inject]
	public AngryPatronsNewCount angryPatronsNewCount { get; set; }

	[Inject]
	public PatronLeft patronLeftSignal { get; set; }

	[Inject]
	public HungerChanged hungerChanged {get; set;}

	/// <summary>
	/// Picks levelRequirementsMet for the level's mode and resets that mode's state. Each listener
	/// is removed before being added, so a reload does not leave two subscriptions. A mode not
	/// listed keeps whatever delegate was already assigned.
	/// </summary>
	void SetGameMode()
	{
		if (level.gameMode == GameDefinitions.GameModes.BASIC)
		{
			levelRequirementsMet = LevelRequirementsMetInBasicMode;
		}
		else if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
			patronAngeredSignal.AddListener(OnPatronAngeredInAngerManagementMode);
			levelRequirementsMet = LevelRequirementsMetInAngerManagementMode;
			angerManagementModeObjectiveMet = true;
			patronLeftXMark.gameObject.SetActive(false);
		}
		else if (level.gameMode == GameDefinitions.GameModes.RIOT)
		{
			patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
			patronAngeredSignal.AddListener(OnPatronAngeredInRiotMode);
			levelRequirementsMet = LevelRequirementsMetInRiotMode;
			angeredPatrons.Clear();
		}
		else if (level.gameMode == GameDefinitions.GameModes.NOWHERE_TO_RUN)
		{
			levelRequirementsMet = LevelRequirementsMetInNowhereToRunMode;
		}
		else if (level.gameMode == GameDefinitions.GameModes.BELLY_RUMBLE)
		{
			levelRequirementsMet = LevelRequirementsMetInBellyRumbleMode;
		}
		else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
		{
			firstToFinishModeObjectiveMet = true;
			levelRequirementsMet = LevelRequirementsMetInFirstToFinishMode;
			patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
			patronLeftSignal.AddListener(OnPatronLeftInFirstToFinishMode);
			patronLeftXMark.gameObject.SetActive(false);
		}
		else if (level.gameMode == GameDefinitions.GameModes.EVENT_MODE)
		{
			eventScoreEarnedInLevel = 0;
			levelRequirementsMet = LevelRequirementsMetInEndless;
		}
	}

	/// <summary>
	/// Undoes only the listener SetGameMode added for the current level.gameMode.
	/// </summary>
	void RemoveGameModesListeners()
	{
		if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			patronAngeredSignal.RemoveListener(OnPatronAngeredInAngerManagementMode);
		}
		else if (level.gameMode == GameDefinitions.GameModes.RIOT)
		{
			patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
		}
		else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
		{
			patronLeftSignal.RemoveListener(OnPatronLeftInFirstToFinishMode);
		}
	}

	/// <summary>
	/// Called after a revive. ANGER_MANAGEMENT listens again, because its listener removed itself
	/// on the first angry patron, and both flag-based modes pass again with the shared X mark
	/// hidden.
	/// </summary>
	void CheckObjectivesAndResetIfNecessary()
	{
		if (level.gameMode == GameDefinitions.GameModes.ANGER_MANAGEMENT)
		{
			angerManagementModeObjectiveMet = true;
			patronAngeredSignal.AddListener(OnPatronAngeredInAngerManagementMode);
			patronLeftXMark.gameObject.SetActive(false);
		}
		else if (level.gameMode == GameDefinitions.GameModes.FIRST_TO_FINISH)
		{
			firstToFinishModeObjectiveMet = true;
			patronLeftXMark.gameObject.SetActive(false);
		}
	}

	bool LevelRequirementsMetInBasicMode()
	{
		return true;
	}
	bool LevelRequirementsMetInNowhereToRunMode()
	{
		return true;
	}
	/// <summary>
	/// Example: 300 banked plus 250 this run against a top prize of 500 meets the goal.
	/// </summary>
	bool LevelRequirementsMetInEndless()
	{
		return eventScoreEarnedTillNow + eventScoreEarnedInLevel >= eventMaxPrize ? true : false;
	}

    #region FIRST_TO_FINISH
    bool firstToFinishModeObjectiveMet = true;
	bool LevelRequirementsMetInFirstToFinishMode()
	{
        return firstToFinishModeObjectiveMet;
	}

	/// <summary>
	/// In this mode, any patron leaving fails the objective at once and marks where that patron
	/// sat.
	/// </summary>
	void OnPatronLeftInFirstToFinishMode(Patron patron)
	{
		firstToFinishModeObjectiveMet = false;
		ShowPatronLeftXMark(patron);
		game.FailObjectiveUnfulfilled();
	}
    #endregion


    #region RIOT
    /// <summary>
    /// A patron angered twice counts once: Add returns false for a repeat, which skips the check
    /// mark and the count signal.
    /// </summary>
    HashSet<Patron> angeredPatrons = new HashSet<Patron>();

    /// <summary>
    /// Drops itself when the current level is no longer RIOT. Each new ANGRY patron shows its check
    /// mark and updates the count signal and numberAngryPatrons.
    /// </summary>
    void OnPatronAngeredInRiotMode(Patron patron)
    {
        if(game.level.gameMode != GameDefinitions.GameModes.RIOT)
        {
            patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
            return;
        }

		if(patron.data.mood == PatronConfigData.Mood.ANGRY)
		{
			if(angeredPatrons.Add(patron))
			{
				patron.checkMark.gameObject.SetActive(true);
				angryPatronsNewCount.Dispatch(angeredPatrons.Count);
				game.numberAngryPatrons = angeredPatrons.Count;
			}

			// Compared with level.patrons, the configured list. With 4 configured patrons all
			// angry and meals at maxScore, the level wins; once all are angry, the listener is
			// dropped whether or not the level was won.
			if(angeredPatrons.Count == game.level.patrons.Count)
			{
				if(levelRequirementsMet() == true && this.mealsEaten >= game.levelData.maxScore)
				{
					this.WinMassive();
				}
				patronAngeredSignal.RemoveListener(OnPatronAngeredInRiotMode);
			}
		}
	}

	bool LevelRequirementsMetInRiotMode()
	{
		return angeredPatrons.Count == level.patrons.Count;
	}

	#endregion

	#region ANGER_MANAGEMENT
	bool angerManagementModeObjectiveMet = true;
	void OnPatronAngeredInAngerManagementMode(Patron patron)
	{
		if(patron.data.mood == PatronConfigData.Mood.ANGRY)
		{
			patron.xMark.gameObject.SetActive (true);
			// The first angry patron fails the objective; the listener is dropped so later anger
			// events cannot fail it again until a revive listens again.
			patronAngeredSignal.RemoveListener (OnPatronAngeredInAngerManagementMode);
			angerManagementModeObjectiveMet = false;
			game.FailObjectiveUnfulfilled ();
		}
	}

	bool LevelRequirementsMetInAngerManagementMode()
	{
		return angerManagementModeObjectiveMet;
	}
	#endregion


    /// <summary>
    /// One shared X mark object is moved to the patron's visual and shown;
    /// CheckObjectivesAndResetIfNecessary and SetGameMode hide it again.
    /// </summary>
    void ShowPatronLeftXMark(Patron patron)
    {
        patronLeftXMark.position = patron.visual.transform.position;
        patronLeftXMark.gameObject.SetActive(true);
    }

	#region BELLY_RUMBLE
    float startHungerAmmount = 100;
    float hungerIncreasePerSecond = 10;
    float hungerDecreasePerMeal = 12;
    float currentHungerAmmount;
    /// <summary>
    /// Read by LevelRequirementsMetInBellyRumbleMode; FailCaught and FailTimeOut clear it, and
    /// OnReviveSuccess sets it again.
    /// </summary>
    bool bellyRumbleManagementModeObjectiveMet = true;
    bool LevelRequirementsMetInBellyRumbleMode()
    {
        return bellyRumbleManagementModeObjectiveMet;
    }
	#endregion
	#endregion

	#region TUTORIAL
	/// <summary>
	/// TIMER_STEP_1 and HUNGER_STEP_1 stop the level clock by removing GameplayUpdater, which also
	/// stops gameplayTimer and the blink cooldown. Finishing either step resubscribes it only if it
	/// is missing.
	/// </summary>
	void OnTutorialStepStarted(TutorialLevel.TutorialStep currentStep)
	{
		if(currentStep == TutorialLevel.TutorialStep.TIMER_STEP_1 || 
			currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
		{
            updater -= GameplayUpdater;
		}
	}

	void OnTutorialStepFinished(TutorialLevel.TutorialStep currentStep)
	{
		if(currentStep == TutorialLevel.TutorialStep.TIMER_STEP_1 || 
			currentStep == TutorialLevel.TutorialStep.HUNGER_STEP_1)
		{
            SubscribeGameplayUpdaterIfUnsubscribed();
		}
	}
	#endregion


	#region Spaghetti
    /// <summary>
    /// Lookups filled while seats are built: description to seat and id to description, which
    /// patron placement uses to find each patron's seat.
    /// </summary>
    private Dictionary<LocatorDescription, Seat> touchAreaDescriptionToSeat = new Dictionary<LocatorDescription, Seat>(10);
    private Dictionary<int, LocatorDescription> touchAreaIdToDescription = new Dictionary<int, LocatorDescription>(10);
    private List<Transform> allObstacles = new List<Transform>(30);
    private List<Transform> allTouchAreas = new List<Transform>(30);
    /// <summary>
    /// Transforms of the patrons still in the level; OnPatronLeft removes entries and
    /// SetPatronTurnDelays divides by the count.
    /// </summary>
    [HideInInspector]
    public List<Transform> allPatrons = new List<Transform>(30);
    private List<Transform> allDecorations = new List<Transform>(30);
    public List<Seat> allSeats = new List<Seat>(30);
	public List<Transform> foodSplatFXPrefabs = new List<Transform>();

    /// <summary>
    /// Frame number and value of the last draw in randomForThisFrame.
    /// </summary>
    int lastRandomFrame;
    int lastRandom;

    // Display currency
    [HideInInspector]
    public int hardCurrencyCollectedInLevel;
    [HideInInspector]
    public int softCurrencyCollectedInLevel;
    [HideInInspector]
    public int mysteryBoxesCollectedInLevel;
    [HideInInspector]
	public int mysteryBoxesPremiumCollectedInLevel;
    [HideInInspector]
    public int colectedBonusScore;

	public Transform FXendlevelWinHeroMale;
	public Transform FXendlevelWinHeroFemale;

	public Transform patronLeftXMark;

    /// <summary>
    /// Assigned by SetGameMode for the level's mode. OnIncreaseScore, CheckScoreInEndlessMode,
    /// FailTimeOut and the RIOT listener all call it, so it must be set before play.
    /// </summary>
    public BoolDelegate levelRequirementsMet;
    bool canNextPatronBlink = false;
	#endregion
}
