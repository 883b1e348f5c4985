/*
 * Runs a modal popup that either presents a powerup unlock as a gift box the player taps open, or
 * shows a graduation-cap reward taken from a door item config. It grants the reward when the popup
 * animates out. The unlockPopupModalStarted signal starts each run: the popup type and data are
 * stored, and a coroutine lays out the view at the end of the frame. Taps or the back button then
 * drive the animators, the box-open signal reveals the item, and the animation-out signal grants
 * rewards, resets state and closes the modal. Per-frame work runs through a delegate chain that
 * Update invokes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class ModalUnlockPopup : BaseModalView, IBackButtonListener
{
    public Text topTitle;
    public Text descTitle;
    public Text description;
    public Text descriptionGradCap;
    public GameObject giftBox;
    public Image bigTap;
    public Text tapToContinue;
    public GameObject imageHolder;
    public ParticleSystem fxOnRewardShow;
    public Animator animatGiftHolder;
    public GameObject BoxHolder;
    public List<GameObject> graduatingCapElements;
    public List<GameObject> regularElements;

    /// <summary>
    /// Injected signals and models; the unlockPopupModalStarted handler is attached in Awake, the
    /// other signal handlers in Start, and all of them are detached in OnDestroy.
    /// </summary>
    [Inject]
    public UnlockPopupModalStarted unlockPopupModalStarted { get; set; }

    [Inject]
    public UnlockPopupAnimationOutFinished unlockPopupAnimationOutFinished { get; set; }

    [Inject]
    public OpenPreLevelPopup openPreLevelPopup { get; set; }

    [Inject]
    public TutorialPowerupActivated tutorialPowerupActivated { get; set; }

    [Inject]
    public MapStateModel mapStateModel { get; set; }

    [Inject]
    public ItemConfigModel itemConfigModel { get; set; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public NewStuffUnlocked newStuffUnlocked { get; set; }

    [Inject]
    public ItemServices itemServices { get; set; }

    [Inject]
    public UnlocGiftBoxAnimOpenFinished unlockGiftBoxAnimOpenFinished{ get; set; }

    [Inject]
    public SoundManager soundManager{ get; set; }

    [Inject]
    public PlaySoundInAnimation playSoundInAnimation{ get; set; }

    [Inject]
    public CurrencyStateModel currencyStateModel{ get; set; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged{ get; set; }

    [Inject]
    public DeltaDNAEventsService analytics { get; set; }

    private LevelStation levelStation;

    [HideInInspector]
    public bool openPreLevel;
    private Animator animator;
    private Animator animatorBox;
    private ItemGroupConfigData groupDataForUnlock;
    private ItemConfigData dataItemForUnlock;
    /// <summary>
    /// Counts accepted taps in the powerup flow; the first opens the box, and a later one closes
    /// the popup once enough time has passed.
    /// </summary>
    private int tapCounter;
    /// <summary>
    /// Last value sent by the tutorialPowerupActivated signal; while it is true the pre-level popup
    /// is not opened.
    /// </summary>
    private bool tutorialPowerupIsActive;

    // To avoid taping in modal that's coming
    private float timestampOnPopup;
    /// <summary>
    /// Unscaled time of the first accepted tap; set to -1 while the box is still closed.
    /// </summary>
    private float timestampRewardOpen;

    private enum UnlockType
    {
        NONE,
        POWERUP_UNLOCK,
        NEW_GRADUATION_CAP
    }

    /// <summary>
    /// Chosen for each popup in OnUnlockPopupModalStarted and set back to NONE after the popup
    /// animates out; it selects the branch used for layout, tap handling and reward granting.
    /// </summary>
    private UnlockType _unlockType = UnlockType.NONE;
    /// <summary>
    /// Door item config whose properties supply the graduation-cap texts, image and reward groups;
    /// cleared after a HARD currency reward is granted.
    /// </summary>
    private ItemConfigData _unlockDoorConfigData;
    private ItemConfigData _graduatingCapItemConfigData;
    
    /// <summary>
    /// Seconds accumulated by ShowTextTapToCon before the tap-to-continue text appears.
    /// </summary>
    private float waitTimeBeforeShow = 0f;

    private delegate void Updater();

    /// <summary>
    /// Per-frame work chain; Awake adds idle so Update never invokes a null delegate, and
    /// ShowTextTapToCon is added and removed as needed.
    /// </summary>
    private Updater updater;
    private string groupID = string.Empty;
    /// <summary>
    /// Scratch fields used only by CalculateQuantityForUnlockItem.
    /// </summary>
    private ItemConfigData _startingUnlockItemInCalculation = null;
    private ItemConfigData _tmpItemConfigDataInCalculation = null;

    private ItemGroupConfigData _unlockGroupItem;

    protected override void Awake()
    {    
        base.Awake();

        unlockPopupModalStarted.AddListener(OnUnlockPopupModalStarted);

        updater += idle;
    }

    protected override void Start()
    {
        base.Start();

        unlockPopupAnimationOutFinished.AddListener(OnUnlockPopupAnimationOutFinished);
        tutorialPowerupActivated.AddListener(OnTutorialPowerupChange);
        unlockGiftBoxAnimOpenFinished.AddListener(OnUnlockGiftBoxAnimOpenFinished);
        playSoundInAnimation.AddListener(PlayFX);
    }
    
    protected override void OnDestroy()
    {
        base.OnDestroy();

        unlockPopupModalStarted.RemoveListener(OnUnlockPopupModalStarted);
        unlockPopupAnimationOutFinished.RemoveListener(OnUnlockPopupAnimationOutFinished);
        tutorialPowerupActivated.RemoveListener(OnTutorialPowerupChange);
        unlockGiftBoxAnimOpenFinished.RemoveListener(OnUnlockGiftBoxAnimOpenFinished);
        playSoundInAnimation.RemoveListener(PlayFX);

        // Stops the shake loop so it does not keep playing after the popup is destroyed.
        soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);        
    }

    private void Update()
    {
        updater();
    }

    /// <summary>
    /// Shows or hides the item title and description; they are hidden again after each popup
    /// closes.
    /// </summary>
    private void EnableUnlockElements(bool enable)
    {
        descTitle.gameObject.SetActive(enable);
        description.gameObject.SetActive(enable);
    }

    public void SubscribeToBackButtonEvent()
    {
    }

    public void UnSubscribeFromBackButtonEvent()
    {
    }

    /// <summary>
    /// The back button acts as a tap and always reports the press as handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        OnTapHandler();
        return true;
    }

    /// <summary>
    /// Graduation-cap popups close on any tap. Powerup popups ignore taps for 0.6 s after layout,
    /// open the box on the first accepted tap, and close only on a tap more than 1.6 s after that.
    /// For example, if the popup is laid out at t=10.0, a tap at 10.4 is ignored, 10.7 opens the
    /// box, 11.5 counts but does nothing, and 12.4 closes it.
    /// </summary>
    public void OnTapHandler()
    {
        if (_unlockType == UnlockType.NEW_GRADUATION_CAP)
        {
            animator.SetTrigger("AnimationOut");
        }
        else
        {
           
            // Unscaled time keeps these gates working even when Time.timeScale is changed or zero.
            if (Time.unscaledTime > timestampOnPopup + 0.6f)
            {
                tapCounter++;

                if (tapCounter == 1)
                {
                    timestampRewardOpen = Time.unscaledTime;
                    soundManager.StopSound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
                    soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen, SoundLayer.Main);
                    animatorBox.SetTrigger("AnimationOut");
                    bigTap.gameObject.SetActive(false);
                }
                else if (Time.unscaledTime > timestampRewardOpen + 1.6f)
                {
                    animator.SetTrigger("AnimationOut");
                    if (levelStation != null)
                    {
                        // Hides the level station's unlockGiftBox object as the popup closes.
                        levelStation.unlockGiftBox.SetActive(false);
                    }
                }
            }            
        }       
    }

    /// <summary>
    /// Called when the box-open animation signals completion. It looks up the group by groupID,
    /// lets itemServices pick the item, fills the title, description and image, and then plays the
    /// reveal effects.
    /// </summary>
    private void RevealUnlockedStuff()
    {
        EnableUnlockElements(true);
       
        groupDataForUnlock = itemGroupConfigModel.GetConfig(groupID);
        imageHolder.transform.localScale = Vector3.zero;

        dataItemForUnlock = itemServices.GetItemForRefreshOrUnlock(groupDataForUnlock);

        // The default heading is built from the group category, so category "Powerup" gives "NEW
        // POWERUP!" after ToUpper; a non-empty bigTitle property on the item replaces it and is
        // uppercased too.
        string topTitleText = "NEW " + groupDataForUnlock.category + "!";

        string bigTitleProperty = itemServices.GetPropertyFromItemDataById(dataItemForUnlock, "bigTitle");
        if (bigTitleProperty != string.Empty)
        {
            topTitleText = bigTitleProperty;
        }

        topTitleText = topTitleText.ToUpper();

        topTitle.text = topTitleText;

        descTitle.text = itemServices.GetPropertyFromItemDataById(dataItemForUnlock, "title"); 

        itemServices.SetImageOnItemHolder(imageHolder, itemServices.GetAssetFromItemGroupDataById(groupDataForUnlock, "unlockImage"));

        description.text = itemServices.GetPropertyFromItemGroupDataById(groupDataForUnlock, "unlockDescription");

        fxOnRewardShow.Play();
        fxOnRewardShow.startLifetime = fxOnRewardShow.startLifetime;
        animatGiftHolder.gameObject.SetActive(true);
        animatGiftHolder.SetTrigger("AnimationIn");

        // Removing before adding keeps a single ShowTextTapToCon in the chain if the reveal runs
        // more than once.
        updater -= ShowTextTapToCon;
        updater += ShowTextTapToCon;
    }

    /// <summary>
    /// Swaps between the graduation-cap layout and the regular layout: each cap element gets enable
    /// and each regular element gets its opposite.
    /// </summary>
    private void EnableGraduatingCapElements(bool enable)
    {
        int i = 0;
        for (i = 0; i < graduatingCapElements.Count; i++)
        {
            graduatingCapElements[i].SetActive(enable);
        }

        for (i = 0; i < regularElements.Count; i++)
        {
            regularElements[i].SetActive(!enable);
        }
    }   

    /// <summary>
    /// Runs each frame after a reveal. It uses scaled Time.deltaTime, so the 2 s delay stretches if
    /// the time scale is lowered; it then shows the tap text once and removes itself from the
    /// chain.
    /// </summary>
    private void ShowTextTapToCon()
    {
        waitTimeBeforeShow += Time.deltaTime;

        if (waitTimeBeforeShow >= 2f)
        {
            waitTimeBeforeShow = 0f;
            updater -= ShowTextTapToCon;
            tapToContinue.gameObject.SetActive(true);
        }
    }

    private void idle()
    {

    }

    /// <summary>
    /// Waits until the end of the frame before laying out, then configures the view for the current
    /// type and triggers the popup's AnimationIn.
    /// </summary>
    private IEnumerator PreparePopupForShow()
    {
        yield return new WaitForEndOfFrame();

        if (_unlockType == UnlockType.NEW_GRADUATION_CAP)
        {
            EnableGraduatingCapElements(true);
            BoxHolder.SetActive(false);

            // Scans every property of the door config; if an id appears more than once, the last
            // value wins.
            for (int i = 0; i < _unlockDoorConfigData.properties.Count; i++)
            {
                if (_unlockDoorConfigData.properties[i].id == "unlockTopTitle")
                {
                    topTitle.text = _unlockDoorConfigData.properties[i].value;
                }
                
                if (_unlockDoorConfigData.properties[i].id == "unlockTitle")
                {
                    descTitle.text = _unlockDoorConfigData.properties[i].value;
                }

                if (_unlockDoorConfigData.properties[i].id == "unlockDescription")
                {
                    descriptionGradCap.text = _unlockDoorConfigData.properties[i].value;
					description.text = _unlockDoorConfigData.properties[i].value;
                }

                if (_unlockDoorConfigData.properties[i].id == "unlockImage")
                {
                    itemServices.SetImageOnItemHolder(imageHolder, _unlockDoorConfigData.properties[i].value);
                }
            }

            // The title text is filled above, but its object stays hidden in this layout.
            descTitle.gameObject.SetActive(false);

            fxOnRewardShow.Play();
            fxOnRewardShow.startLifetime = fxOnRewardShow.startLifetime;
            animatGiftHolder.gameObject.SetActive(true);

            soundManager.PlaySound(CustomSoundMapping.Map.GiftOpen, SoundLayer.Main);
        }
        else if (_unlockType == UnlockType.POWERUP_UNLOCK)
        {
            EnableGraduatingCapElements(false);
            description.gameObject.SetActive(false);
            BoxHolder.SetActive(true);
            animatorBox.SetTrigger("AnimationIn");
            tapToContinue.gameObject.SetActive(false);
            bigTap.gameObject.SetActive(true);

            // Resets the tap gate for this popup: taps are timed from here and the counter starts
            // at zero.
            timestampOnPopup = Time.unscaledTime;
            timestampRewardOpen = -1;
            tapCounter = 0;
        }
            
        animator.SetTrigger("AnimationIn");
    }

    /// <summary>
    /// Entry point for each popup. It caches the animators on first use, stores the request, and
    /// picks the type: any unlockItemId other than the empty string selects the graduation-cap flow
    /// with that item as the door config.
    /// </summary>
    private void OnUnlockPopupModalStarted(bool openPreLevel, string groupID, LevelStation levelStation, string unlockItemId)
    {
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();
        }

        if (animatorBox == null)
        {
            animatorBox = (giftBox.gameObject.GetComponent("Animator") as Animator);
        }

        itemServices.Init();        

        // A null levelStation leaves the station from an earlier popup in place.
        if (levelStation != null)
        {
            this.levelStation = levelStation;
        }        

        this.groupID = groupID;
        this.openPreLevel = openPreLevel;   
        
        _unlockType = UnlockType.POWERUP_UNLOCK;

        if (unlockItemId != string.Empty)
        {
            _unlockType = UnlockType.NEW_GRADUATION_CAP;
            _unlockDoorConfigData = itemConfigModel.GetItem(unlockItemId);
        }
                
        StartCoroutine(PreparePopupForShow());
    }

    /// <summary>
    /// Runs after the close animation. It resets shared view state and grants the reward for the
    /// current type, then clears triggers, the reveal timer and the type before closing the modal.
    /// </summary>
    private void OnUnlockPopupAnimationOutFinished()
    {
        tapCounter = 0;
        EnableUnlockElements(false);
        topTitle.text = "NEW STUFF!";

        if (levelStation != null)
        {
            levelStation.unlockSeen = true;
        }

        itemServices.mapImagesHolder.ReturnImageFromHolderToReturnPoint(imageHolder);

        // Powerup: records the group as unlocked and announces it. For a non-upgradable group the
        // item is granted: SummonTom as tutorial tokens with an analytics event for 3 tokens, and
        // any other item as one inventory unit.
        if (_unlockType == UnlockType.POWERUP_UNLOCK)
        {
            mapStateModel.AddToUnlocked(groupID);

            newStuffUnlocked.Dispatch(groupID);

            if (!itemServices.isUpgradebale(groupDataForUnlock))
            {
                if ("SummonTom" == dataItemForUnlock.id)
                {
                    var transactionItemData = new TransactionItemData(3, "SummonTom", "TomToken");
                    var itemsArray = new[] {transactionItemData};
                    var currenciesArray = new VirtualCurrencyData[] {};

                    analytics.RewardCollectedEvent("UNLOCK_3_TOKENS_SUMMON_TOM", itemsArray, currenciesArray);

                    itemServices.AddTomTokensForTutorial();
                }
                else
                {
                    inventoryStateModel.IncreaseQuantity(dataItemForUnlock.id, 1);
                }
            }

            // The pre-level popup opens only when requested, no tutorial powerup is active and a
            // level station is known; otherwise an error is logged.
            if (openPreLevel)
            {
                if (tutorialPowerupIsActive == false && levelStation != null)
                {
                    openPreLevelPopup.Dispatch(levelStation);
                }
                else
                {
                    Debug.LogError("Logic error! Trying open PreLevelPopup with levelStation = null (levelStation: " +
                                   levelStation + ")");
                }
            }
        }
        else if (_unlockType == UnlockType.NEW_GRADUATION_CAP)
        {
            // Graduation cap: the reward is the GraduationCap config, with its quantity summed
            // from the door's reward groups.
            _graduatingCapItemConfigData = CalculateQuantityForUnlockItem("GraduationCap");
            if (_graduatingCapItemConfigData.itemType == ItemType.Currency)
            {
                // Enum.Parse throws for a key that names no Currency member, so only a valid
                // non-HARD key reaches the error log below.
                if ((Currency) Enum.Parse(typeof(Currency), _graduatingCapItemConfigData.itemTypeKey) == Currency.HARD)
                {
                    inventoryStateModel.IncreaseQuantity(_graduatingCapItemConfigData.id, _graduatingCapItemConfigData.quantity);
                    currencyStateModel.IncreaseCurrency(Currency.HARD, _graduatingCapItemConfigData.quantity);
                    currencyStateChanged.Dispatch();
                    // Records the door in map state as having had its HARD currency picked up.
                    mapStateModel.AddToPickedHardCurrenciesForDoors(_unlockDoorConfigData.id);
                    
                    var transactionItemData = new TransactionItemData(_graduatingCapItemConfigData.quantity, "GraduationCap", "HARD");
                    var itemsArray = new[] { transactionItemData };
                    var currenciesArray = new VirtualCurrencyData[] { };


                    analytics.RewardCollectedEvent("RECEIVE_GRADUATION_CAP", itemsArray, currenciesArray);

                    _unlockDoorConfigData = null;
                }
                else
                {
                    Debug.LogError("Item config with id: " + _graduatingCapItemConfigData.id + " have a wrong currency key! Check in GLD editor for items!");
                }
            }
        }

        // Clears pending triggers so a stale one does not fire on the next popup.
        animatorBox.ResetTrigger("AnimationIn");
        animatorBox.ResetTrigger("AnimationOut");
        animatGiftHolder.gameObject.SetActive(false);
        animatGiftHolder.ResetTrigger("AnimationIn");
        updater -= ShowTextTapToCon;

        _unlockType = UnlockType.NONE;

        gameObject.GetComponent<AppModalView>().Close();
    }

    /// <summary>
    /// Returns a clone of the named item whose quantity is the total over every occurrence of that
    /// id in every unlockGroupItem group of the door config; an empty id returns null. For example,
    /// one group listing GraduationCap twice, with a config quantity of 5, gives 10, and no match
    /// gives 0. It reads _unlockDoorConfigData, which must still be set.
    /// </summary>
    private ItemConfigData CalculateQuantityForUnlockItem(string unlockItemId = "")
    {
        if (unlockItemId == string.Empty)
        {
            return null;
        }

        _startingUnlockItemInCalculation = (ItemConfigData)itemConfigModel.GetItem(unlockItemId).Clone();
        // Resets quantity on a copy of the config item before summing; each entry adds the config's own.
        _startingUnlockItemInCalculation.quantity = 0;

        for (int i = 0; i < _unlockDoorConfigData.properties.Count; i++)
        {
            if (_unlockDoorConfigData.properties[i].id == "unlockGroupItem")
            {
                _unlockGroupItem = itemGroupConfigModel.GetGroup(_unlockDoorConfigData.properties[i].value);

                for (int j = 0; j < _unlockGroupItem.items.Count; j++)
                {
                    if (_unlockGroupItem.items[j] == unlockItemId)
                    {
                        _tmpItemConfigDataInCalculation = itemConfigModel.GetItem(_unlockGroupItem.items[j]);
                        _startingUnlockItemInCalculation.quantity += _tmpItemConfigDataInCalculation.quantity;
                    }
                }
            }
        }
            

        return _startingUnlockItemInCalculation;
    }
    
    private void OnTutorialPowerupChange(bool activated)
    {
        tutorialPowerupIsActive = activated;
    }

    private void OnUnlockGiftBoxAnimOpenFinished()
    {
        RevealUnlockedStuff();
    }

    /// <summary>
    /// Starts the gift shake loop when an animation fires the sound signal; the loop is stopped on
    /// the first accepted tap or on destroy.
    /// </summary>
    private void PlayFX()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.GiftShakeLoop, SoundLayer.Main);
    }
}
