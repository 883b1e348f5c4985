/*
 * Fills and runs the popup shown before a level starts: title, earned grade and stars, goal text,
 * game-mode objective, Facebook reward info and a friends leaderboard. The started signal carries
 * a level index, which becomes a level name through the "Default" map config and then
 * LevelConfigData for FillPopup. The start and close buttons both fire "AnimationOut" and set
 * needStartMatch. When the out-finished signal arrives, the popup returns the reward images,
 * closes its AppModalView and, only if needStartMatch is true, starts the match and loads the
 * level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupPreLevel : GameView
{
	public Image star1;
	public Image star2;
	public Image star3;
	public Image lights;

	public Text goalScorePrefix;
	public Text goalScore;

	public Text objective1Text;
	public Image objective1Image;

	public Sprite modeBasicSprite;
	public Sprite modeAngerManagmentSprite;
	public Sprite modeBellyRumbleSpriteMale;
	public Sprite modeBellyRumbleSpriteFemale;
	public Sprite modeFirstToFinishSprite;
	public Sprite modeNoWhereToRunSprite;
	public Sprite modeRiotSprite;
	public Sprite starOn;
	public Sprite starOff;

	public Text title;
	public Animator animator;
	public Button startButton;
	public Button closeButton;
	public RectTransform bottomPart;
	public LevelFriendsLeaderboardView levelFriendsLeaderboardView;
	public NotConnectedPart notConnectedPart;

    public GameObject redCircleGrade;
    public Text gradeText;

    private MapConfigData mapConfigData;
	private LevelConfigData levelConfigData;
	/// <summary>
	/// Set true by the start button and false by Start and by the close button.
	/// OnPopupAnimationOutFinished reads it to decide whether to load the level.
	/// </summary>
	private bool needStartMatch;
	private Vector3 scaleUpVectorStars = new Vector3(1.7f, 1.7f, 1.7f);
	private Vector3 scaleUpVectorStarsGrey = new Vector3(1.8f, 1.8f, 1.8f);
	private int levelIndex;
	private string levelName;
	private float popupHeight;
	private float _startingHeight;
	private float _goalAreaHeight;
	private Vector3 _startButtonPosition = Vector3.zero;

	#region Injected Properties

	[Inject]
	public PreLevelPopupModalStarted preLevelPopupModalStarted { get; set; }
	[Inject]
	public PreLevelPopupAnimationInFinished preLevelPopupAnimationInFinished { get; set; }
	[Inject]
	public PreLevelPopupAnimationOutFinished preLevelPopupAnimationOutFinished { get; set; }
	[Inject]
	public MapConfigModel mapConfigModel { get; set; }
	[Inject]
	public LevelConfigModel levelConfigModel { get; set; }
	[Inject]
	public MatchStateModel matchStateModel { get; set; }
    [Inject]
    public LevelStateModel levelStateModel { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameterConfig { get; set; }
	[Inject]
	public SoundManager soundManager { get; set; }
	[Inject]
	public GeneralServices generalServices {get; set;}
	[Inject]
	public ItemServices itemServices {get; set;}
	[Inject]
	public DeltaDNAEventsService analytics { get; set; }

	#endregion
	#region Unity Methods
	protected override void Awake()
	{
		base.Awake();
		// Subscribed in Awake rather than Start, since Unity runs Start later and a started signal
		// dispatched in the creation frame would otherwise be missed.
		preLevelPopupModalStarted.AddListener(OnPreLevelPopupModalStarted);
	}

	protected override void Start()
	{
		needStartMatch = false;
		preLevelPopupAnimationInFinished.AddListener(OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.AddListener(OnPopupAnimationOutFinished);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		preLevelPopupAnimationInFinished.RemoveListener(OnPopupAnimationInFinished);
		preLevelPopupAnimationOutFinished.RemoveListener(OnPopupAnimationOutFinished);
		preLevelPopupModalStarted.RemoveListener(OnPreLevelPopupModalStarted);
	}

	#endregion

	#region helper methods


	private void FillPopup(LevelConfigData levelData)
	{
		if (levelData != null)
		{
            title.text = "Level " + levelData.id;
            // The level's stars progress is the grade. It indexes GameDefinitions.votes and
            // decides which stars light up. For grade 2, the first two stars get starOn at scale
            // 1.7 and the third gets starOff at 1.8; lights stay hidden, since they show only at
            // grade 3.
            GameElementData starData = levelStateModel.GetLevelProgress(levelData.id, Game.LevelProgress.LEVEL_STARS);
            int grade = starData.value;

            gradeText.text = GameDefinitions.votes[grade];
            redCircleGrade.SetActive(grade > 0);
            // With any grade above 0 the red circle appears and the title moves to x = -116; with
            // grade 0 the circle is hidden and the title sits at x = 0.
            Vector3 position = title.transform.localPosition;
            position.x = grade > 0 ? -116:0;
            title.transform.localPosition = position;

            star1.sprite = grade >= 1 ? starOn : starOff;
            star2.sprite = grade >= 2 ? starOn : starOff;
            star3.sprite = grade >= 3 ? starOn : starOff;

            star1.gameObject.transform.localScale = grade >= 1 ? scaleUpVectorStars : scaleUpVectorStarsGrey;
            star2.gameObject.transform.localScale = grade >= 2 ? scaleUpVectorStars : scaleUpVectorStarsGrey;
            star3.gameObject.transform.localScale = grade >= 3 ? scaleUpVectorStars : scaleUpVectorStarsGrey;


            lights.gameObject.SetActive(grade==3 ?true:false);
            int neededMeals = generalParameterConfig.GetInt("scoreByMeal");

			string objectiveString = string.Empty;
			// Event levels show "Eat !" and leave goalScorePrefix as it was. Other levels default
			// to a B goal, raised to A+ on MAIN tutorial levels.
			if(levelData.gameMode == GameDefinitions.GameModes.EVENT_MODE){
				goalScore.text = "Eat !";
			}else{

						goalScore.text = "Get at least a B!";
						goalScorePrefix.text = "B";

				// levelConfigData is the same object as levelData here, since
				// OnPreLevelPopupModalStarted assigns the field before calling FillPopup.
				if (levelConfigData.tutorialType == TutorialLevel.TutorialLevelType.MAIN)
				{
							goalScore.text = "Get an A+!";
							goalScorePrefix.text = "A+";
				}
			}

			// A mode string containing "Get a" takes the else branch, which hides the objective
			// and uses the shorter layout. Otherwise the string is looked up again. If it is
			// found, the objective text, mode sprite and taller layout are shown; if it is
			// missing, an error is logged and the sizes are left unchanged.
			GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveString);
			if (objectiveString == null || !objectiveString.Contains ("Get a")) {
			if (GameDefinitions.objectives.TryGetValue(levelData.gameMode, out objectiveString))
			{
				objective1Text.text = objectiveString;
				switch (levelData.gameMode)
				{
					case GameDefinitions.GameModes.BASIC:
						objective1Image.sprite = modeBasicSprite;
						break;
					case GameDefinitions.GameModes.ANGER_MANAGEMENT:
						objective1Image.sprite = modeAngerManagmentSprite;
						break;
					case GameDefinitions.GameModes.BELLY_RUMBLE:
                        if(GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TOM)
                        {
                            objective1Image.sprite = modeBellyRumbleSpriteMale;
                        }
                        else
                        {
                            objective1Image.sprite = modeBellyRumbleSpriteFemale;
                        }
						break;
					case GameDefinitions.GameModes.FIRST_TO_FINISH:
						objective1Image.sprite = modeFirstToFinishSprite;
						break;
					case GameDefinitions.GameModes.NOWHERE_TO_RUN:
						objective1Image.sprite = modeNoWhereToRunSprite;
						break;
					case GameDefinitions.GameModes.RIOT:
						objective1Image.sprite = modeRiotSprite;
						break;
					case GameDefinitions.GameModes.EVENT_MODE:
						objective1Image.sprite = modeRiotSprite;
						break;

				}

                    // Taller layout: with social networking off (PlayerPrefs value 0, which is
                    // also the value when the key is unset) the popup is 1444 high, otherwise
                    // 1860, with a 378 goal area. The shorter layout below uses 1330 or 1710 and a
                    // 228 goal area.
                    _startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0 ? 1444f :1860f;
                    _goalAreaHeight = 378;

                    objective1Text.gameObject.SetActive(true);
                    objective1Image.gameObject.SetActive(true);

                    goalScore.transform.parent.gameObject.GetComponent<RectTransform>().SetHeight(_goalAreaHeight);
                    gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);
            }
			else
			{
				Debug.LogError("Objective string for given enum is not found!");
			}
		}
		else{
					_startingHeight = PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0 ? 1330f :1710f;
					_goalAreaHeight = 228f;

					objective1Text.gameObject.SetActive(false);
					objective1Image.gameObject.SetActive(false);

					goalScore.transform.parent.gameObject.GetComponent<RectTransform>().SetHeight(_goalAreaHeight);
					gameObject.GetComponent<RectTransform>().SetHeight(_startingHeight);
				}
}
		else
		{
			// A null level config only logs an error; the popup keeps its previous content and
			// _goalAreaHeight keeps its previous value.
			Debug.LogError("Not exist level data for current id !");
		}
	}

	private string addPlural(int numMeals)
	{
		return numMeals > 1 ? "s" : string.Empty;
	}
	#endregion
	#region UIEvents
	public void OnClickHandlerStart()
	{
		needStartMatch = true;
		animator.SetTrigger("AnimationOut");
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap, TabTale.SoundLayer.Main);
    }

	public void OnClickHandlerClosePreLevel()
	{
		needStartMatch = false;
		animator.SetTrigger("AnimationOut");
		soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, TabTale.SoundLayer.Main);
    }
	#endregion
	#region Callback signals methods

	private void OnPopupAnimationInFinished()
	{
		startButton.interactable = true;
		closeButton.interactable = true;
	}

	private void OnPopupAnimationOutFinished()
	{
		// Moves the reward images held by notConnectedPart back to their return points in
		// itemServices.mapImagesHolder before the popup closes.
		itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardTokenImgHolder);
		itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(notConnectedPart.rewardUnlockItemImageHolder);
		gameObject.GetComponent<AppModalView>().Close();
		if (needStartMatch)
		{
            analytics.UIInteractionEvent("PLAY_LEVEL", levelName);
            matchStateModel.StartMatchInLevel(levelName);
			LevelLoader.LoadLevel();
		}
	}

	private void OnPreLevelPopupModalStarted(int levelIndex)
	{
        itemServices.Init();
		mapConfigData = mapConfigModel.GetMapConfigById("Default");

		// levelIndex must be a valid position in the "Default" map's levelNames. The name found is
		// kept in levelName and used later to start the match.
		levelName = mapConfigData.levelNames[levelIndex];

		levelConfigData = levelConfigModel.GetLevelConfigById(levelName);

		FillPopup(levelConfigData);
		generalServices.SetFbRewardsOnNotconnectedPart(notConnectedPart.rewardSoftCurrencyNumberText, notConnectedPart.rewardHardCurrencyNumberText, notConnectedPart.rewardTokenImgHolder, notConnectedPart.rewardTokenNumberText, notConnectedPart.rewardUnlockItemImageHolder, notConnectedPart.rewardUnlockItemText);
		levelFriendsLeaderboardView.CheckLoginAndShowleaderboard(levelIndex);
		// This must run after FillPopup, which sets _goalAreaHeight. With the objective layout
		// (378 > 300) the start button moves to y = -600; with the 228 layout it moves to y =
		// -500.
		if(PlayerPrefs.GetInt("isSocialNetworkAllowed") == 0)
		{
			bottomPart.gameObject.SetActive(false);
			_startButtonPosition = startButton.gameObject.GetComponent<RectTransform>().localPosition;
			_startButtonPosition.y = _goalAreaHeight > 300 ? -600 : -500;
			startButton.gameObject.GetComponent<RectTransform>().localPosition = _startButtonPosition;
		}
        animator.SetTrigger("AnimationIn");
    }
	#endregion
}
