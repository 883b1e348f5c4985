/*
 * Drives the end-of-level modal. When the start signal arrives with a level end cause, it sets up
 * the win or lose layout, the cross-promotion and leaderboard parts, and triggers the Animator's
 * in animation. Once the slide-in signal arrives after a win, a per-frame chain runs through the
 * updater delegate: a timed score phase, then the stars revealed one at a time, then a coin
 * count-up. Buttons and the back button record an ActionAfterAnimOut and trigger the out
 * animation. That action is carried out only when the out-finished signal arrives, which closes
 * the modal and dispatches the map, restart or retry signals.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using TabTale;
using strange.extensions.context.api;
using strange.extensions.signal.impl;
using System.Collections.Generic;

public class ModalPopupEndScreen : BaseModalView, IBackButtonListener
{
	/// <summary>
	/// Update invokes this multicast delegate every frame, and each animation phase hands off to
	/// the next by removing itself and adding its successor.
	/// </summary>
	private delegate void Updater();

	public GameObject winTopPart;
	public UnityEngine.UI.Image winStar1;
	public ParticleSystem fxStar1;
	public UnityEngine.UI.Image winStar2;
	public ParticleSystem fxStar2;
	public UnityEngine.UI.Image winStar3;
	public ParticleSystem fxStar3;
	public UnityEngine.UI.Image winLights;
	public Text winScore;
	public Sprite starOn;
	public Sprite starOff;
	public GameObject loseTopPart;

	public GameObject loseTitle;
	public Text loseObjective1Text;
	public Image loseObjective1CheckmarkImage;
	public Text loseObjective2Text;
	public Image loseObjective2CheckmarkImage;
	public Sprite yesCheckmark;
	public Sprite noCheckmark;

	public Text earnedCoinsText;

	public Image mainWinImage;
	public GameObject tomWinImage;
	public GameObject tammyWinImage;

	public Image mainLoseImage;
	public GameObject tomLoseImage;
	public GameObject tammyLoseImage;

	public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
	public NotConnectedPart notConnectedPart;
	public NotConnectedPart notConnectedPartWithCrossPromotion;

	public RectTransform bottomPart;

	public Text winGrade;

	public RawImage crossPromotionImage;
	public RawImage crossPromotionImageWide;

	public RectTransform connectedPart;
	public RectTransform inviteFriendsButton;
	/// <summary>
	/// Scale given to a star slot when it is earned in WaitToEnableStar; localDefaultScale is used
	/// for unearned slots and when ResetVictoryScreen runs.
	/// </summary>
	private Vector3 scaleUpFiftyPct = new Vector3(1.5f, 1.5f, 1.5f);
	private Vector3 localDefaultScale = new Vector3(1.8f, 1.8f, 1.8f);

	private ItemConfigData _crossPromotionConfig;
	/// <summary>
	/// Set in OnEndScreenModalStarted from the cross-promotion item, using a different property
	/// depending on the isSocialNetworkAllowed pref, and opened by OnClickHandlerGetCheatingTom4.
	/// </summary>
	private string _crossPromotionUrl = string.Empty;
	private string _crossPromotionImageUrl = string.Empty;
	/// <summary>
	/// Whichever of the two not-connected parts is active for this showing; it receives the reward
	/// UI at start, and its image holders are returned when the out animation finishes.
	/// </summary>
	private NotConnectedPart _notConnectedPart;
	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	[Inject]
	public EndScreenAnimationOutFinished endScreenAnimationOutFinished { get; set; }
	[Inject]
	public EndScreenAnimationInFinished endScreenAnimationInFinished { get; set; }
	[Inject]
	public EndScreenModalStarted endScreenModalStarted { get; set; }

	[Inject]
	public GoToMap goToMap { get; set; }

	[Inject]
	public LevelRestart levelRestart { get; set; }

	[Inject]
	public LevelRetry levelRetry { get; set; }

	[Inject]
	public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

	[Inject]
	public LevelStateModel levelStateModel { get; set; }

	[Inject]
	public MatchStateModel matchStateModel { get; set; }

	[Inject]
	public MapConfigModel mapConfigModel { get; set; }
	
	[Inject]
	public EnergySystemService energySystemService { get; set; }
	
	[Inject]
	public IModalityManager modalityManager { get; set; }
	
	[Inject]
	public OutOfLivesPopupModalStarted outOfLivesPopupModalStarted { get; set; }
	
	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }
	
	[Inject]
	public SoundManager soundManager { get; set; }
	
	[Inject]
	public ModelSyncCompletedSignal completeModalSyncSignal { get; set; }

	[Inject]
	public GeneralServices generalServices { get; set; }

	[Inject]
	public ItemServices itemServices { get; set; }

	[Inject]
	public ISocialService socialService { get; set; }

	[Inject]
	public ProgressStateModel progressState { get; set; }

	[Inject]
	public LeaderboardConfigModel leaderboardConfigModel { get; set; }

	[Inject]
	public RemoteImageService remoteImageService { get; set; }

	[Inject]
	public ItemConfigModel itemConfigModel { get; set; }

	[Inject]
    public LevelTogglePause levelTogglePause { get; set; }

	private bool isWin;
	private float currentScoreCounter = 1f;
	/// <summary>
	/// Length in seconds shared by the score phase and the coin count-up.
	/// </summary>
	private float scoreCounterDuration = 1f;
	/// <summary>
	/// Countdown before the next star is revealed; QuicklyCountUpScore sets it to 0.1 before the
	/// star phase, and each reveal sets it to 0.2 while more stars remain.
	/// </summary>
	private float delayBetweenEnablingStars = 1f;
	private float popupHeight;
	bool isTomSelected = false;
	private Animator animator;

	/// <summary>
	/// Chosen when a button or back is pressed, and read only in OnEndScreenAnimationOutFinished;
	/// NONE falls to the switch's default and does nothing.
	/// </summary>
	private ActionAfterAnimOut action;

	private Updater updater;
	
	private int localScore;

	private int scoreCounter;
	private float scoreCounterCurrentTime;
	/// <summary>
	/// Extra coins for improving the level's stored star count, never negative.
	/// </summary>
	private int bonusWinCoinsByStars;

	private int coinsCounter;
	/// <summary>
	/// Elapsed seconds of the coin count-up, not a coin amount.
	/// </summary>
	private float currentCoinsCounter = 0;

	[HideInInspector]
	public float totalSoftCurrencyCollected = 0;
	private int totalEarnedStars;
	private int counterEnabledStars;

	/// <summary>
	/// What to do once the out animation has finished playing.
	/// </summary>
	public enum ActionAfterAnimOut
	{
		NONE,
		NEXT_LEVEL,
		RESTART,
		RETRY,
		EXIT,
		CLOSE_BUTTON
	}
	
	//Awake is only called once when an object is first introduced
	protected override void Awake () {
		base.Awake();
		// Subscribed in Awake, while the other listeners wait for Start; the handler fetches the
		// Animator itself if it is still null.
		endScreenModalStarted.AddListener(OnEndScreenModalStarted);
	}

	protected override void Start() {
		base.Start();
		// Empty is never removed, so updater stays non-null and Update can invoke it without a
		// check.
		updater += Empty;
		endScreenAnimationInFinished.AddListener(OnEndScreenSlideInFinished);
		endScreenAnimationOutFinished.AddListener(OnEndScreenAnimationOutFinished);
		completeModalSyncSignal.AddListener(OnCompleteModalSyncSignal);
		// With social features off and cross-promotion disabled, the bottom part is hidden and the
		// popup shrinks by 480 units, for example from 1400 to 920.
		if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0 && !generalServices.CrossPromotionIsEnabled()){
			bottomPart.gameObject.SetActive(false);
			popupHeight = gameObject.GetComponent<RectTransform>().GetHeight();
			popupHeight -= 480;
			gameObject.GetComponent<RectTransform>().SetHeight(popupHeight);
		}
	}

	protected override void OnDestroy () {
		// Stops the looping coin sound in case the object is destroyed during the count-up.
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);

		endScreenAnimationInFinished.RemoveListener(OnEndScreenSlideInFinished);
		endScreenModalStarted.RemoveListener(OnEndScreenModalStarted);
		endScreenAnimationOutFinished.RemoveListener(OnEndScreenAnimationOutFinished);
		completeModalSyncSignal.RemoveListener(OnCompleteModalSyncSignal);

		base.OnDestroy();
	}
	
	//SUBSCRIBE TO BACK BUTTON PRESS
	public void SubscribeToBackButtonEvent()
	{
	}
	
	//UNSUBSCRIBE FROM BACK BUTTON PRESS
	public void UnSubscribeFromBackButtonEvent()
	{
	}

	//HANDLE BACK BUTTON PRESS
	public bool HandleBackButtonPress()
	{
		// Back acts like Next Level after a win and like Exit otherwise; returning true reports
		// the press as handled.
		if(isWin)
			action = ActionAfterAnimOut.NEXT_LEVEL;
		else
			action = ActionAfterAnimOut.EXIT;

		animator.SetTrigger("AnimationOut");
		return true;
	}

	/// <summary>
	/// Fills in the titles, images, objective rows and win values from the end cause and Game.game
	/// before the in animation plays.
	/// </summary>
	private void PrepareEndScreenForSlide(Game.LevelEndCause levelEndCause) {
		isWin = (levelEndCause == Game.LevelEndCause.WIN);
		
		Sprite mainImageSprite = null;
		string mainImageName = string.Empty;
		
		MapConfigData mapConfig = mapConfigModel.GetMapConfigById("Default");
		
		switch(levelEndCause) {
			case Game.LevelEndCause.FAIL_CAUGHT:
			loseTitle.GetComponent<UnityEngine.UI.Text>().text = "Busted!";
			// The int overload of Random.Range excludes its max, so the index falls in 0..Count-1
			// of the configured names.
			mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.loseOnBustedImageNames[Random.Range(0, mapConfig.loseOnBustedImageNames.Count)]);
			break;
			
			case Game.LevelEndCause.FAIL_TIME_OUT:
			loseTitle.GetComponent<UnityEngine.UI.Text>().text = "Time out!";
			mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.loseOnTimeOutImageNames[Random.Range(0, mapConfig.loseOnTimeOutImageNames.Count)]);
			break;
			
			case Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT:
			loseTitle.GetComponent<UnityEngine.UI.Text>().text = "All Students Left!";
			mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.loseOnAllPatronsLeftImageNames[Random.Range(0, mapConfig.loseOnAllPatronsLeftImageNames.Count)]);
			break;
			
			case Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED:
			loseTitle.GetComponent<UnityEngine.UI.Text>().text = "Level Failed!";
			mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.loseOnObjectiveFailedImageNames[Random.Range(0, mapConfig.loseOnObjectiveFailedImageNames.Count)]);
			break;

			// QUIT loads no sprite, so mainLoseImage is later given null.
			case Game.LevelEndCause.QUIT:
			loseTitle.GetComponent<UnityEngine.UI.Text>().text = "Level quit!";
			break;
		}
		
		LevelData levelData = Game.game.levelData;
		LevelConfigData levelConfigData = Game.game.level;
		
		// The requirement depends on the stars already stored for this level: 0 needs
		// oneStarScore, 1 needs twoStarsScore, 2 needs threeStarsScore, 3 needs
		// levelData.maxScore. Any other value leaves 0, which always ticks the first objective.
		GameElementData starData = levelStateModel.GetLevelProgress (levelConfigData.id, Game.LevelProgress.LEVEL_STARS);
		int localLevelProgress = starData.value;
		int gradeRequirement = 0;
		switch(localLevelProgress) {
			case 0:
				gradeRequirement = levelConfigData.oneStarScore;
				break;
			case 1:
				gradeRequirement = levelConfigData.twoStarsScore;
				break;
			case 2:
				gradeRequirement = levelConfigData.threeStarsScore;
				break;
			case 3:
				gradeRequirement = levelData.maxScore;
				break;
		}
		
		// Image Loading.
		if(isWin) {
			// The win picture comes from the three-star list only when all three stars were earned
			// this play.
			if(levelData.currentStarIndex == 3) {
				mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.threeStarWinsImageNames[Random.Range(0, mapConfig.threeStarWinsImageNames.Count)]);
			}
			else {
				mainImageSprite = Resources.Load<Sprite>("Sprites/" + mapConfig.lessThanThreeStarWinsImageNames[Random.Range(0, mapConfig.lessThanThreeStarWinsImageNames.Count)]);
			}
		}
		
		loseObjective1Text.text = "Get at least a B!";
		loseObjective1CheckmarkImage.sprite = Game.game.mealsEaten >= gradeRequirement ? yesCheckmark : noCheckmark;

		// Event mode hides both objective rows.
		if(Game.game.level.gameMode == GameDefinitions.GameModes.EVENT_MODE){
			loseObjective1Text.transform.parent.gameObject.SetActive(false);
		}

		string objectiveString = string.Empty;
		if(Game.game.level.gameMode != GameDefinitions.GameModes.EVENT_MODE){
			if(GameDefinitions.objectives.TryGetValue(levelConfigData.gameMode, out objectiveString)) {
				loseObjective2Text.text = objectiveString;
				loseObjective2CheckmarkImage.sprite = Game.game.levelRequirementsMet() ? yesCheckmark : noCheckmark;
				// The second row stays hidden in BASIC mode even when its string is found.
				loseObjective2Text.gameObject.transform.parent.gameObject.SetActive(!(levelConfigData.gameMode == GameDefinitions.GameModes.BASIC));
			} else {
				Debug.LogError("Objective string for given enum is not found!");
			}
		} else {
			loseObjective2Text.gameObject.transform.parent.gameObject.SetActive(false);
		}

		// Any selected cheater other than TAMMY counts as the Tom variant.
		isTomSelected = GameDefinitions.selectedCheater != GameDefinitions.Cheaters.TAMMY ? true : false;
		
		if(isWin) {
			winTopPart.SetActive(true);
			loseTopPart.SetActive(false);
			earnedCoinsText.gameObject.transform.parent.gameObject.SetActive(false);
			
			totalEarnedStars = levelData.currentStarIndex;
			localScore = Game.game.score + Game.game.colectedBonusScore;

			// The bonus is the coins for the new star count minus the coins for the stored count.
			// For example, going from a stored 1 star to 3 gives the three-star amount minus the
			// one-star amount; a replay with fewer stars would go negative and is clamped to 0.
			int localCoinEarned = Game.game.CalculateEarnedSoftCurrency(localLevelProgress);
			int winCoinEarned = Game.game.CalculateEarnedSoftCurrency(totalEarnedStars);
			// The grade text is indexed directly by the star count.
			winGrade.text = GameDefinitions.votes[totalEarnedStars];

			bonusWinCoinsByStars = winCoinEarned - localCoinEarned;
			if(bonusWinCoinsByStars < 0) {
				bonusWinCoinsByStars = 0;
			}

			mainWinImage.sprite = mainImageSprite;

			tomWinImage.SetActive(isTomSelected);
			tammyWinImage.SetActive(!isTomSelected);
		}
		else {
			winTopPart.SetActive(false);
			loseTopPart.SetActive(true);
			
			mainLoseImage.sprite = mainImageSprite;
			
			tomLoseImage.SetActive(isTomSelected);
			tammyLoseImage.SetActive(!isTomSelected);
		}
	}

	private void StartAnimationOut(ActionAfterAnimOut action)
	{
		// The out animation only records intent here; the action runs when the out-finished signal
		// fires.
		animator.SetTrigger("AnimationOut");
		this.action = action;
	}


	private void Empty()
	{
	}

	void Update()
	{
		updater();
	}

	/// <summary>
	/// Returns the win counters, star sprites, scales and particles to their starting state, so the
	/// next win showing starts with every star off.
	/// </summary>
	private void ResetVictoryScreen() {
		currentScoreCounter = 1f;
		scoreCounterCurrentTime = 0f;
		counterEnabledStars = 0;
		currentCoinsCounter = 0;
		totalSoftCurrencyCollected = 0;
		bonusWinCoinsByStars = 0;

		winStar1.sprite = starOff;
		winStar2.sprite = starOff;
		winStar3.sprite = starOff;
		fxStar1.Stop();
		fxStar2.Stop();
		fxStar3.Stop();

		winStar1.gameObject.transform.localScale = localDefaultScale;
		winStar2.gameObject.transform.localScale = localDefaultScale;
		winStar3.gameObject.transform.localScale = localDefaultScale;
	}

	/// <summary>
	/// Counts the delay down each frame and reveals the next slot when it reaches zero. With 2
	/// stars: after 0.1 s slot 1 turns on, after 0.2 s more slot 2 turns on, and since 2 is not
	/// below 2 the coin phase starts. Slot 3 is left as reset. With 0 stars, slot 1 is shown off
	/// and the coin phase starts right away.
	/// </summary>
	private void WaitToEnableStar() {
		delayBetweenEnablingStars -= Time.deltaTime;
		//enable next star
		if(delayBetweenEnablingStars <= 0) {
			counterEnabledStars ++;
			switch(counterEnabledStars) {
				case 1:
					winStar1.sprite = totalEarnedStars >= 1 ? starOn : starOff;
					winStar1.gameObject.transform.localScale = totalEarnedStars >= 1 ? scaleUpFiftyPct : localDefaultScale;
					if (totalEarnedStars >= 1) {
						fxStar1.Play();
						fxStar1.startLifetime = fxStar1.startLifetime;
					}
					break;
				case 2:
					winStar2.sprite = totalEarnedStars >= 2 ? starOn : starOff;
					winStar2.gameObject.transform.localScale = totalEarnedStars >= 2 ? scaleUpFiftyPct : localDefaultScale;
					if (totalEarnedStars >= 2)
					{
						fxStar2.Play();
						fxStar2.startLifetime = fxStar2.startLifetime;
					}
					break;
				case 3:
					winStar3.sprite = totalEarnedStars >= 3 ? starOn : starOff;
					winStar3.gameObject.transform.localScale = totalEarnedStars >= 3 ? scaleUpFiftyPct : localDefaultScale;
					// This case is reached only when the two earlier reveals saw more stars
					// remaining, so the lights turn on only for three stars.
					winLights.gameObject.SetActive(totalEarnedStars == 3 ? true : false);
					if (totalEarnedStars >= 3)
					{
						fxStar3.Play();
						fxStar3.startLifetime = fxStar3.startLifetime;
					}
					break;
			}

			// make an animation delay between the stars
			if(counterEnabledStars < totalEarnedStars) {
				delayBetweenEnablingStars = 0.2f;
			} 
			//enable the animation for the counter
			else {
				earnedCoinsText.gameObject.transform.parent.gameObject.SetActive(true);
				// The coins shown are those picked up in the level plus the star bonus.
				totalSoftCurrencyCollected = Game.game.softCurrencyCollectedInLevel + bonusWinCoinsByStars;
				// Removing before adding keeps the handler from being subscribed twice; removing a
				// method that is absent does nothing.
				updater -= QuicklyCountUpCoins;
				updater += QuicklyCountUpCoins;
				// Delegates are immutable, so removing this handler during the call does not
				// disturb the frame's current invocation.
				updater -= WaitToEnableStar;

				soundManager.PlaySound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main, true);
			}
		}
	}

	/// <summary>
	/// Waits scoreCounterDuration seconds of frame time, then plays the star sound that matches the
	/// count (none for 0 stars) and starts the star reveals 0.1 s later.
	/// </summary>
	private void QuicklyCountUpScore() {
		if(scoreCounterCurrentTime < scoreCounterDuration) {
			scoreCounterCurrentTime += Time.deltaTime;
			float progress = scoreCounterCurrentTime/scoreCounterDuration;
		}
		else {
			updater -= QuicklyCountUpScore;
			delayBetweenEnablingStars = 0.1f;

			if (totalEarnedStars == 1) {
				soundManager.PlaySound(CustomSoundMapping.Map.Star1, SoundLayer.Main, false);
			} else if (totalEarnedStars == 2) {
				soundManager.PlaySound(CustomSoundMapping.Map.Star2, SoundLayer.Main, false);
			} else if (totalEarnedStars == 3) {
				soundManager.PlaySound(CustomSoundMapping.Map.Star3, SoundLayer.Main, false);
			}
			updater -= WaitToEnableStar;
			updater += WaitToEnableStar;
		}
	}

	/// <summary>
	/// Raises the shown coins linearly over scoreCounterDuration. For example, with 250 coins, 0.4
	/// s in shows +100; at the end it stops the loop sound and shows the exact total with group
	/// separators and no decimals.
	/// </summary>
	private void QuicklyCountUpCoins() {
		if(currentCoinsCounter < scoreCounterDuration) {
			currentCoinsCounter += Time.deltaTime;
			float progress = currentCoinsCounter/scoreCounterDuration;
			earnedCoinsText.text = "+" + Mathf.RoundToInt(totalSoftCurrencyCollected * progress).ToString();
		}
		else {
			soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
			earnedCoinsText.text = "+" + totalSoftCurrencyCollected.ToString("N00");
			updater -=  QuicklyCountUpCoins;
		}
	}

	private void OpenOutOfLivesPopup()
	{
		// Pushes the out-of-lives popup through the modality manager as a masked modal, then
		// signals that it has started.
		modalityManager.Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true , true);
		outOfLivesPopupModalStarted.Dispatch();
	}

	private void ReportProgressToSocialService()
	{
		var leaderboardId = leaderboardConfigModel.GetLeaderboardId("Garfield");
		// A missing LEVEL_SCORE progress entry reports 0 rather than failing.
		long myScore = (null == progressState.GetProgress("LEVEL_SCORE")) ? 0 : progressState.GetProgress("LEVEL_SCORE").value;

		socialService.SetPlayerScore(leaderboardId, myScore);
	}

	public void OnClickHandlerNextLevel ()
	{
		// Logs the button press with the current level id before the exit animation starts.
		analytics.UIInteractionEvent("NEXT_LEVEL", Game.game.level.id);
		StartAnimationOut(ActionAfterAnimOut.NEXT_LEVEL);
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}
	
	public void OnClickHandlerRestart ()
	{
		StartAnimationOut(ActionAfterAnimOut.RESTART);
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}
	
	public void OnClickHandlerRetry ()
	{
		StartAnimationOut(ActionAfterAnimOut.RETRY);
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
	}
	
	public void OnClickHandlerExit ()
	{
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		StartAnimationOut(ActionAfterAnimOut.EXIT);
		// Exit reports the score at click time, whereas Restart reports it after the out
		// animation.
		ReportProgressToSocialService();
	}
	public void OnClickHandlerCloseButton ()
	{
		// At a time scale of zero, Time.deltaTime is zero and the deltaTime-driven counters stall,
		// so the time scale is logged and put back to 1 before leaving.
		if (Time.timeScale == 0f)
		{
			Debug.LogError("+++ Time.timeScale = 0f in OnClickHandlerCloseButton");
			Time.timeScale = 1f;
		}
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, SoundLayer.Main, false);
		StartAnimationOut(ActionAfterAnimOut.CLOSE_BUTTON);
	}

	/// <summary>
	/// Sets up each showing: the cross-promotion layout, the win or lose content, the in animation,
	/// and finally the rewards and friends leaderboard.
	/// </summary>
	private void OnEndScreenModalStarted (Game.LevelEndCause levelEndCause) {
		if(animator == null) {
			animator = gameObject.GetComponent<Animator>();
		}

		itemServices.Init();
		_crossPromotionConfig = itemConfigModel.GetItem("CrossPromotionDataAndroid");
		// The cross-promotion version of the part is used only when the item exists and
		// cross-promotion is enabled.
		_notConnectedPart = _crossPromotionConfig != null && generalServices.CrossPromotionIsEnabled() ? notConnectedPartWithCrossPromotion : notConnectedPart;

		// With cross-promotion available, a pref of 1 shows the square image with its matching
		// part, and a pref of 0 shows the wide image instead.
		crossPromotionImage.transform.parent.gameObject.SetActive(_crossPromotionConfig != null &&
			generalServices.CrossPromotionIsEnabled() && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1);
		crossPromotionImageWide.transform.parent.gameObject.SetActive(_crossPromotionConfig != null && 
			generalServices.CrossPromotionIsEnabled() && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0);
		notConnectedPartWithCrossPromotion.gameObject.SetActive(_crossPromotionConfig != null &&
			generalServices.CrossPromotionIsEnabled() && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1);
		notConnectedPart.gameObject.SetActive(_crossPromotionConfig == null || !generalServices.CrossPromotionIsEnabled() && PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1);

		if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1 && generalServices.CrossPromotionIsEnabled())
		{
			// Narrows the connected part and the invite button when it has to share space with the
			// cross-promotion image.
			connectedPart.SetWidth(500);
			inviteFriendsButton.SetWidth(505);
		}
	
		if (_crossPromotionConfig != null && generalServices.CrossPromotionIsEnabled()) {
			DevDebug.LogDralara("SetCrossPromotionImage");
			if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) {
				_crossPromotionUrl = itemServices.GetPropertyFromItemDataById(_crossPromotionConfig, "urlSocialNetworkAllowed");
			} else if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) {
				_crossPromotionUrl = itemServices.GetPropertyFromItemDataById(_crossPromotionConfig, "urlSocialNetworkNotAllowed");
			}
			// The image loads in a coroutine on this object while the rest of the setup continues.
			StartCoroutine(SetCrossPromotionImage());
			
		}

		PrepareEndScreenForSlide(levelEndCause);
		// isWin is set before the trigger so the Animator can choose the win or lose branch of the
		// in animation.
		animator.SetBool("isWin", levelEndCause == Game.LevelEndCause.WIN);
		animator.SetTrigger("AnimationIn");

		MapConfigData mapConfig = mapConfigModel.GetMapConfigById("Default");
		// IndexOf gives -1 when the level id is not among the map's level names.
		int levelIndex = mapConfig.levelNames.IndexOf(Game.game.level.id);
		generalServices.SetFbRewardsOnNotconnectedPart(_notConnectedPart.rewardSoftCurrencyNumberText, _notConnectedPart.rewardHardCurrencyNumberText, _notConnectedPart.rewardTokenImgHolder, _notConnectedPart.rewardTokenNumberText, _notConnectedPart.rewardUnlockItemImageHolder, _notConnectedPart.rewardUnlockItemText);
		levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);
	}

	/// <summary>
	/// Builds the image URL from the last crossPromotionPath asset plus the last square or wide
	/// image asset, chosen by the pref, and scans backward so later entries win. It then waits for
	/// the cached download and assigns the texture to the matching image. With a pref other than 0
	/// or 1, no texture is assigned.
	/// </summary>
	public IEnumerator SetCrossPromotionImage() {
		DevDebug.LogDralara("SetCrossPromotionImage start");
		_crossPromotionImageUrl = string.Empty;
		for (int i = _crossPromotionConfig.assets.Count - 1; i >= 0; i--) {
			if (_crossPromotionConfig.assets[i].id == "crossPromotionPath") {
				_crossPromotionImageUrl += _crossPromotionConfig.assets[i].value;
				break;
			}
		}
		for (int i = _crossPromotionConfig.assets.Count - 1; i >= 0; i--) {
			if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) {
				if (_crossPromotionConfig.assets[i].id == "crossPromotionImage") {
					_crossPromotionImageUrl += _crossPromotionConfig.assets[i].value;
					break;
				}
			} else if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) {
				if (_crossPromotionConfig.assets[i].id == "crossPromotionImageWide") {
					_crossPromotionImageUrl += _crossPromotionConfig.assets[i].value;
					break;
				}
			}
		}
		WWW imageWWW = remoteImageService.getCachedWWW(_crossPromotionImageUrl);
		yield return imageWWW;
		DevDebug.LogDralara("SetCrossPromotionImage set");
		Texture2D tex = imageWWW.texture;
		if(tex != null) {
			Rect visibleDatesRect = new Rect( 0, 0, tex.width, tex.height );
			if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 1) {
				crossPromotionImage.texture = tex;
			} else if (PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0) {
				crossPromotionImageWide.texture = tex;
			}
		}
	}
	/// <summary>
	/// Only a win starts the counting chain; the lose screen has no animated phases.
	/// </summary>
	private void OnEndScreenSlideInFinished() {
		if(isWin) {
			updater -= QuicklyCountUpScore;
			updater += QuicklyCountUpScore;
		}
	}
	
	private void OnEndScreenAnimationOutFinished() {
		// Returns the reward images that were placed in this part's holders to their return points
		// before the modal closes.
		itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(_notConnectedPart.rewardTokenImgHolder);
		itemServices.levelImagesHolder.ReturnImageFromHolderToReturnPoint(_notConnectedPart.rewardUnlockItemImageHolder);
		
		// Allows cross-promotion after a win.
		if(!LevelLoader.Loader.allowCrossPromotion && isWin) {
			LevelLoader.Loader.allowCrossPromotion = true;
		}

		gameObject.GetComponent<AppModalView>().Close();
		soundManager.StopSound(CustomSoundMapping.Map.CoinCounterLoop, SoundLayer.Main);
		
		if(isWin) {
			// The win visuals are reset only after a win, since only the win path changes them.
			ResetVictoryScreen();
		}
		
		switch(action) {
			case ActionAfterAnimOut.NEXT_LEVEL:
				LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen = false;
				
				// Both branches go to the map as a win; the corridor is also loaded when the
				// loader asks for it.
				if(LevelLoader.Loader.LoadCorridorAfterWinOnLevel()) {
					goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.WON);
					LevelLoader.LoadCorridor();
				}
				else {
					goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.WON);
				}
				break;
			case ActionAfterAnimOut.RESTART:
				// The level is paused before the restart or retry signal is dispatched.
				levelTogglePause.Dispatch(true);
				levelRestart.Dispatch();
				ReportProgressToSocialService();
				break;
				
			case ActionAfterAnimOut.RETRY:
				levelTogglePause.Dispatch(true);
				levelRetry.Dispatch();
				break;
			case ActionAfterAnimOut.EXIT:
				goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.EXIT_FROM_FAIL);
				break;
			case ActionAfterAnimOut.CLOSE_BUTTON:
				if(isWin) {
					// Closing after a win sets this flag, while Next Level clears it, so the
					// loader can tell the two apart even though both go to the map as WON.
					LevelLoader.Loader.isClickedOnCloseButtonOnEndScreen = true;

					goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.WON);	
				} else {
					goToMap.Dispatch(GoToMap.ReasonForLeavingLevel.EXIT_FROM_FAIL);
				}
				break;
			default:
				break;
		}
	}
	
	private void OnCompleteModalSyncSignal()
	{
		// A completed model sync closes the modal right away, with no out animation and no pending
		// action run.
		gameObject.GetComponent<AppModalView>().Close();
	}

	public void OnClickHandlerGetCheatingTom4()
	{
		DevDebug.LogDralara("+++ OnClickHandlerGetCheatingTom4");
		// Opens the URL chosen for the current pref in OnEndScreenModalStarted.
		Application.OpenURL(_crossPromotionUrl);
	}
}
