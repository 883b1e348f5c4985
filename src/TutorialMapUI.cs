/*
 * Runs the one-time tips on the map screen. ManageTutorialUI takes the current level index, checks
 * flags stored in mapStateModel, and picks which tip to raise. Every tip goes through
 * ShowTutorialMessage. That method opens the balloon popup only while allowFadeInPopup is true.
 * The flag is cleared on open and set again only when the out-animation signal arrives, so a
 * second message sent while a popup is open or fading out is dropped. The popup closes through the
 * close button, a mystery-box or first-upgrade signal, or a finish-step signal, and each of these
 * ends in OnClosePopup.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using System.Collections.Generic;

public class TutorialMapUI : GameView
{
    /// <summary>
    /// Below this level index the event button stays disabled in non-debug builds; at exactly this
    /// index the events tip may appear.
    /// </summary>
    public static int EVENT_LEVEL_HIDE = 10;
    public static int DAILY_REWARD_LEVEL_HIDE = 3;
    /// <summary>
    /// Only used as the level number quoted in the "Complete level N to unlock" message.
    /// </summary>
    public static int UNLOCK_ME_SHOP_BUTTONS = 3;
	
	/// <summary>
	/// Compared with the index passed to ManageTutorialUI: the shop-upgrade tip fires at 4 and the
	/// outfit tip at 7.
	/// </summary>
	[HideInInspector]
	public static int MapShopTutorialLevelIndex = 4;
	[HideInInspector]
	public static int MapCharSelTutorialLevelIndex = 7;
	[HideInInspector]
	public static int MapGoToCorridorTutorialLevelIndex = 10;
	[HideInInspector]
	public static int MapShowSelectHeroPopupIndex = 5;

    [Inject]
    public GameObjectReferencesValid gameObjectReferencesValid { get; set; }
    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }
    [Inject]
    public MapStateModel mapStateModel { get; set; }
    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }
    [Inject]
    public TutorialPowerupActivated tutorialPowerupActivated { get; set; }
    [Inject]
    public GeneralParameterConfigModel generalParameters { get; set; }
    [Inject]
    public EventSystemService eventSystemService { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    [Inject]
    public MysteryBoxTutorialBought mysteryBoxTutorialBought { get; set; }
    [Inject]
    public PowerupUpgradedFirstTimeInShop powerupUpgradedFirstTimeInShop { get; set; }


    [Inject]
    public TutorialMapAnimInFinised tutorialMapAnimInFinised { get; set; }
    [Inject]
    public TutorialMapAnimOutFinised tutorialMapAnimOutFinised { get; set; }
    [Inject]
    public FinishTutorialMapStep finishTutorialMapStep { get; set; }


    public GameObject EnergyObject;
    public GameObject MessageButton;
    public GameObject SettingsButton;
    public GameObject EventButton;
    public GameObject DailyRewardButton;
    public GameObject MeButton;
    public GameObject ShopButton;
    public GameObject GoToCorridorButton;

    public GameObject RemovePopupButton;
    public Text baloonText;

    public GameObject tutorialHand;
    public GameObject tutorialArrowShop;
    public GameObject tutorialArrowEvents;
    public GameObject tutorialArrowLifes;

    public Transform headAndBaloon;
    /// <summary>
    /// Searched by GameObject name in SetHeadAndBaloonPosOnHolder; the first holder with a matching
    /// name wins.
    /// </summary>
    public List<Transform> tutorialPostionHolders = new List<Transform>();

    public Animator TutorialMapAnimator;
    public Animator TutorialTomAnimator;
    public TutorialBaloon tutorialBaloon;
    public GameObject tutorialDarkOverlay;
    public GameObject shopTutorialPosHolder;
	public GameObject characterSelTutorialPosHolder;
	public GameObject goToCorridorTutorialPosHolder;

    /// <summary>
    /// Every Pulsar listed here is stopped by FadeOutTutorialPointers whenever the popup closes.
    /// </summary>
    public List<Pulsar> allTutorialosArrows = new List<Pulsar>();

    /// <summary>
    /// When true, closing the popup dispatches tutorialPowerupActivated(false) and clears this
    /// flag.
    /// </summary>
    private bool tutorialPowerupIsActive;
    private bool isMysteryBoxTutShown;
    private bool isShopUpgradeTutShown;
    private bool isLifesOnMapTutShown;

    /// <summary>
    /// Starts true, so DisplayEventButton changes nothing until ManageTutorialUI has run and
    /// cleared it.
    /// </summary>
    private bool eventsAreDisabled = true;
    /// <summary>
    /// Gate that keeps only one tutorial popup open at a time; see ShowTutorialMessage and
    /// OnTutorialMapAnimOutFinised.
    /// </summary>
    private bool allowFadeInPopup = true;

    private int tutorialLevelIndex;

    /// <summary>
    /// Each listener added here is removed in OnDestroy. Keep the two lists in step, or a destroyed
    /// view would still get signals.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        tutorialPowerupIsActive = false;
        newStuffUnlocked.AddListener(OnNewStuffUnlocked);

        mysteryBoxTutorialBought.AddListener(OnClosePopup);
        powerupUpgradedFirstTimeInShop.AddListener(OnClosePopup);
        gameObjectReferencesValid.AddListener(OnGameObjectReferencesValid);
        tutorialMapAnimInFinised.AddListener(OnTutorialMapAnimInFinised);
        tutorialMapAnimOutFinised.AddListener(OnTutorialMapAnimOutFinised);
        finishTutorialMapStep.AddListener(OnFinishTutorialMapStep);
        
        MessageButton.SetActive(false);
        DailyRewardButton.SetActive(false);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        newStuffUnlocked.RemoveListener(OnNewStuffUnlocked);
        mysteryBoxTutorialBought.RemoveListener(OnClosePopup);
        powerupUpgradedFirstTimeInShop.RemoveListener(OnClosePopup);
        gameObjectReferencesValid.RemoveListener(OnGameObjectReferencesValid);
        tutorialMapAnimInFinised.RemoveListener(OnTutorialMapAnimInFinised);
        tutorialMapAnimOutFinised.RemoveListener(OnTutorialMapAnimOutFinised);
        finishTutorialMapStep.RemoveListener(OnFinishTutorialMapStep);
    }

    /// <summary>
    /// Clears eventsAreDisabled on every call and then sets it again below EVENT_LEVEL_HIDE outside
    /// debug builds. At level 9 in a release build events stay off; at level 9 in a debug build
    /// they are on but no tip shows. At level 10, with events available and the tip not yet shown,
    /// the tip shows and the shown flag is saved. The shop and outfit checks are separate ifs, so
    /// if both fired in one call the second message would be dropped by the popup gate.
    /// </summary>
    public void ManageTutorialUI(int levelIndex)
    {
        tutorialLevelIndex = levelIndex;
        eventsAreDisabled = false;

        if (levelIndex < EVENT_LEVEL_HIDE && !Debug.isDebugBuild)
        {
            eventsAreDisabled = true;
        }
        else if (levelIndex == EVENT_LEVEL_HIDE && eventSystemService.HaveAvailableEvents() && !mapStateModel.IsTutorialFirstEventShown())
        {
            ShowTutorialMessage("You unlocked EVENTS! Compete for rare PRIZES!");
            analytics.TutorialStepStartEvent("MAP_EVENTS");
            tutorialArrowEvents.GetComponent<Pulsar>().StartPulse();
            mapStateModel.SetTutorialFirstEventShown();
        }

        // This class only reads the upgrade-tip flag. It sets ModalPopupShop.showUpgradeTut so the
        // shop popup carries the tip on.
        isShopUpgradeTutShown = mapStateModel.IsTutorialFirstPowerupUpgradeShown();
        if (levelIndex == MapShopTutorialLevelIndex && !isShopUpgradeTutShown)
        {
			// Moving the button to the end of its parent's children draws it above its siblings,
			// so it stays visible over the dark overlay.
			ShopButton.gameObject.transform.SetAsLastSibling();
            SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
            ShowTutorialMessage("Don’t forget to UPGRADE your powerups!");
            ModalPopupShop.showUpgradeTut = true;
            analytics.TutorialStepStartEvent("MAP_SHOP_IS_OPEN");
            tutorialHand.transform.position = shopTutorialPosHolder.transform.position;
            // The hand's rotation for the shop target uses a Z offset of 210; the outfit and
            // corridor steps use 145 and 320.
            tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 210);
            // The Pulsar is optional. A hand without one is placed and rotated but does not pulse.
            Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
            if (pulsar != null)
            {
                pulsar.StartPulse();
            }
        }
		
		if (levelIndex == MapCharSelTutorialLevelIndex && !mapStateModel.IsTutorialFirstOpenCharacterSelectionShown())
		{
			MeButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("You have enough coins to buy a new outfit. It has special powers!");
			tutorialHand.transform.position = characterSelTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 145);
			Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if (pulsar != null)
			{
				pulsar.StartPulse();
			}
		}
	}
	
	/// <summary>
	/// Reads the corridor-tip flag but does not set it, so the tip shows again on each call until
	/// other code marks it shown.
	/// </summary>
	public void StartGoToCorridorTutorial()
	{
		if (!mapStateModel.IsTutorialGoToCorridorShown())
		{
			GoToCorridorButton.gameObject.transform.SetAsLastSibling();
			SetHeadAndBaloonPosOnHolder("CenterPointTutorialPosHolder");
			ShowTutorialMessage("Let’s check out the history class!");
			tutorialHand.transform.position = goToCorridorTutorialPosHolder.transform.position;
			tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
			Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
			if (pulsar != null)
			{
				pulsar.StartPulse();
			}
		}
	}
	
	/// <summary>
	/// Passes tutorialHand as the element to move, so the hand, not the head and balloon, goes to
	/// the corridor holder. No message is shown.
	/// </summary>
	public void StartTutorialCheckNextDoorInCorridor()
	{
		SetHeadAndBaloonPosOnHolder("CorridorFirstTutorialPosHolder", tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
		Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if (pulsar != null)
		{
			pulsar.StartPulse();
		}
	}
	
	/// <summary>
	/// Same steps as StartTutorialCheckNextDoorInCorridor: the hand goes to the same corridor
	/// holder with the same 320 rotation.
	/// </summary>
	public void StartTutorialClickOnFirstDoorInCorridor()
	{
		SetHeadAndBaloonPosOnHolder("CorridorFirstTutorialPosHolder", tutorialHand.transform);
		tutorialHand.transform.localRotation = Quaternion.Euler(tutorialHand.transform.localRotation.x, tutorialHand.transform.localRotation.y, tutorialHand.transform.localRotation.z + 320);
		Pulsar pulsar = tutorialHand.transform.GetComponent<Pulsar>();
		if (pulsar != null)
		{
			pulsar.StartPulse();
		}
	}

    /// <summary>
    /// Waits 1.5 seconds before raising the lives tip, then saves the lives-tip flag after the
    /// message call.
    /// </summary>
    IEnumerator ShowLivesOnMapTutorial()
    {
        yield return new WaitForSeconds(1.5f);
        EnergyObject.gameObject.transform.SetAsLastSibling();
        SetHeadAndBaloonPosOnHolder("LivesOnMapTutorialPosHolder");
        ShowTutorialMessage("From now you must carefully spend your lives!");
        Pulsar pulsar = tutorialArrowLifes.transform.GetComponent<Pulsar>();
        if (pulsar != null)
        {
            pulsar.StartPulse();
        }
        mapStateModel.SetLifesOnMapTutorial();
    }

    /// <summary>
    /// Moves headAndBaloon unless another transform is passed. If no holder has that name, nothing
    /// moves.
    /// </summary>
    void SetHeadAndBaloonPosOnHolder(string holderName, Transform elementForPositioning = null)
    {
        if(elementForPositioning == null) elementForPositioning = headAndBaloon;
        for (int i = 0; i < tutorialPostionHolders.Count; i++)
        {
            if (tutorialPostionHolders[i].gameObject.name == holderName)
            {
                elementForPositioning.position = tutorialPostionHolders[i].position;
                break;
            }
        }
    }

    /// <summary>
    /// When the event button is shown, the daily reward button moves down to (-4, -262.7); when it
    /// is hidden, it returns to (-24, -24). While events are disabled, neither button changes.
    /// </summary>
    public void DisplayEventButton(bool display)
    {
        if (!eventsAreDisabled)
        {
			EventButton.SetActive(display);
			RectTransform rectTransform = DailyRewardButton.GetComponent<RectTransform>();
	        if (display)
	        {
	            rectTransform.anchoredPosition = new Vector2(-4f, -262.7f);
	        }
	        else
	        {
	            rectTransform.anchoredPosition = new Vector2(-24f, -24.0f);
	        }
		}
    }

    public void TutorialMessageUnlockButtons()
    {
        ShowTutorialMessage("Complete level " + UNLOCK_ME_SHOP_BUTTONS + " to unlock!");
        analytics.TutorialStepStartEvent("MAP_UNLOCK_ME_SHOP_BUTTONS");
    }

    /// <summary>
    /// Only the close button plays the close sound; closes triggered by signals go straight to
    /// OnClosePopup.
    /// </summary>
    public void OnClickHandlerRemovePopup()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose, SoundLayer.Main);
        OnClosePopup();
    }

    /// <summary>
    /// Hides the close button first so it cannot be pressed twice. allowFadeInPopup is not reset
    /// here; it waits for the out-animation signal.
    /// </summary>
    private void OnClosePopup()
    {
        RemovePopupButton.SetActive(false);
        if (tutorialPowerupIsActive)
        {
            tutorialPowerupActivated.Dispatch(false);
            tutorialPowerupIsActive = false;
        }
        TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupOut");
        tutorialDarkOverlay.SetActive(false);
        FadeOutTutorialPointers();
    }

    public void FadeOutTutorialPointers()
    {
        foreach (Pulsar item in allTutorialosArrows)
        {
            item.KillPulse();
        }
    }

    private void OnNewStuffUnlocked(string giftGroupId)
    {
    }

    /// <summary>
    /// Leaves the close button non-interactable until the in-animation finishes. The balloon height
    /// is computed after the text is set, because it depends on the text.
    /// </summary>
    private void ShowTutorialMessage(string message)
    {
        if (allowFadeInPopup)
        {
            allowFadeInPopup = false;
            RemovePopupButton.GetComponent<Button>().interactable = false;
            RemovePopupButton.SetActive(true);
            baloonText.text = message;
            tutorialBaloon.CalculateAndSetHeight();
            tutorialDarkOverlay.SetActive(true);
            TutorialMapAnimator.SetTrigger("TriggerTutorialMapPopupIn");
            TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        }
    }

    void OnGameObjectReferencesValid()
    {
    }

    /// <summary>
    /// Lets the player close the popup only once the in-animation has finished.
    /// </summary>
    private void OnTutorialMapAnimInFinised()
    {
        RemovePopupButton.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Reopens the popup gate only after the out-animation ends, so a new message cannot restart
    /// the in-animation halfway through fading out.
    /// </summary>
    private void OnTutorialMapAnimOutFinised()
    {
        allowFadeInPopup = true;
    }

    /// <summary>
    /// Closes only while the overlay is active, so a finish signal with no popup open does not fire
    /// the out trigger or stop the pointers.
    /// </summary>
    private void OnFinishTutorialMapStep()
    {
        if (tutorialDarkOverlay.activeSelf == true)
        {
            OnClosePopup();
        }
    }

}
