/*
 * A pre-level booster offer that, when its start signal fires, randomly decides whether to appear.
 * If it appears, it counts down six unscaled seconds. During that time the player can get one
 * "SummonTom" booster for soft currency, buying a coin pack first if short, or by watching a
 * rewarded ad. Per-frame work runs through the `updater` delegate, where the countdown is added
 * and removed as the offer pauses and resumes. Once shown, the offer ends in
 * ClosePanelAndStartGame, which logs analytics and starts the out animation; the out-finished
 * signal then closes the modal and reports whether to show a booster notification.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;
using strange.extensions.context.api;

public class ModalPopupPrelevelBooster : BaseModalView,IBackButtonListener {

    public Text Titletext;
    public Image Fill;
    public Text Counter;
    public Button WatchVideo;
    public Text coinBoxAmount;
    public Text coinButtonPriceAmount;

    /// <summary>
    /// Read in OnEnable from the first cost entry of "SummonTom". It is both the affordability
    /// threshold and the amount deducted on purchase.
    /// </summary>
    int coinCost=0;
    bool buySuccessful=false;
    Animator animator;
    /// <summary>
    /// Chain of per-frame callbacks run by Update. Start seeds it with Empty, and
    /// TickingReviveTimer is added only while the countdown should run.
    /// </summary>
    delegate void Updater();
    Updater updater;

    public Sprite tom_icon;
    public Sprite tammy_icon;
    public Image IconHolder;

    /// <summary>
    /// Passed to boosterNotificationAnimStarted after closing. It is set true only when a booster
    /// was actually granted, by coins or by ad.
    /// </summary>
    bool showNotification=false;

    /// <summary>
    /// Only incremented in this class, never reset, so the sums sent on close cover every offer
    /// handled by this instance.
    /// </summary>
    private int numberBoostersForCoins;
    private int numberBoostersForRV;

    [Inject]
    public SoundManager soundManager{get;set;}
	
	[Inject]
	public TabTale.Publishing.IRewardedAds iRewaredAds{get;set;}

	[Inject]
	public StoreManager storeManager{get;set;}

	[Inject]
	public NetworkCheck networkCheck{get;set;}

    [Inject]
    public MapStateModel mapStateModel {set;get;}

    [Inject]
    public ItemConfigModel itemConfigModel {set;get;}

    [Inject]
    public LevelTogglePause levelTogglePause { set; get; }

    [Inject]
    public CurrencyStateModel currencyStateModel { set; get; }

    [Inject]
    public ProgressStateModel progressStateModel { set; get; }

    [Inject]
    public InterstitialChecker interstitialChecker { set; get; }

    [Inject]
    public InventoryStateModel inventory { set; get; }

    [Inject]
    public OpenMysteryBoxSignal openMysteryBoxSignal { set; get; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { set; get; }

    [Inject]
    public DeltaDNAEventsService analytics { set; get; }
    
    [Inject]
    public RewardedAdResultSignal rewardedAdResultSignal { set; get; }

    [Inject]
    public RequestRewardedAdsSignal requestRewardedAdsSignal { set; get; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { set; get; }

    [Inject]
    public ModalPrelevelBoosterStarted prelevelBoosterStarted { set; get; }

    [Inject]
    public BoosterNotificationAnimStarted boosterNotificationAnimStarted { set; get; }

    [Inject]
    public PrelevelBoosterAnimationInFinished prelevelBoosterAnimationInFinished { set; get; }

    [Inject]
    public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { set; get; }

    protected override void Awake(){

        base.Awake ();

        // Bound in Awake and released in OnDestroy, so the start signal is handled for the
        // component's whole life, even while disabled.
        prelevelBoosterStarted.AddListener (OnPreBoosterStarted);
    }
   
    protected override void Start () {

        base.Start ();

        // Keeps the delegate non-null; invoking a null `updater` in Update would throw a
        // NullReferenceException.
        updater += Empty;

        prelevelBoosterAnimationInFinished.AddListener (OnPrelevelBoosterAnimationInFinished);
    }

    protected override void OnDestroy () {

        base.OnDestroy ();

        prelevelBoosterStarted.RemoveListener (OnPreBoosterStarted);

        prelevelBoosterAnimationInFinished.RemoveListener (OnPrelevelBoosterAnimationInFinished);
    }

    protected override void OnDisable () {

        base.OnDisable();

        // Pairs with AddListener in OnEnable, so ad results, animation-out and currency changes
        // reach only an active popup.
        RemoveListener ();
    }

    private void RemoveListener(){

        rewardedAdResultSignal.RemoveListener(OnRewardedAdResultSignal);

        prelevelBoosterAnimationOutFinished.RemoveListener (OnPreLevelBoosterAnimationFinished);

        currencyStateChanged.RemoveListener (ReloadCoins);
    }

    protected override void OnEnable(){

        base.OnEnable();

        ItemConfigData tomItemconfigData = itemConfigModel.GetItem("SummonTom");

        coinCost = tomItemconfigData.costs[0].value;

        // "N00" formats with no decimals and group separators, e.g. 1500 becomes "1,500" under an
        // English culture.
        coinButtonPriceAmount.text = coinCost.ToString("N00");

        AddListener();
    }

    void AddListener(){

        rewardedAdResultSignal.AddListener(OnRewardedAdResultSignal);

        prelevelBoosterAnimationOutFinished.AddListener (OnPreLevelBoosterAnimationFinished);

        currencyStateChanged.AddListener (ReloadCoins);
    }

    void Update(){

        updater ();
    }

    void Empty(){
    }

    #region buttons handling

    public void OnClickClose(){

        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose,SoundLayer.Main,false);

        ClosePanelAndStartGame ();
    }

    public void OnClickBackground(){

        // Tapping the background cuts a second off the countdown but can never end it. For
        // example, 4.3 becomes 3.3 and 1.2 becomes 0.2, while 0.9 is left alone.
        if(currentEndTime>1)
            currentEndTime--;
    }

    public void OnClickHandlerWatch(){

        // Offline taps only show the popup, and the countdown keeps running.
        if (!networkCheck.HasInternetConnection()) {

            networkCheck.ShowNoConnectionPopup();
            return;
        }

        // The countdown pauses only if an ad is ready. OnRewardedAdResultSignal later either
        // closes or re-adds the timer.
        if(iRewaredAds.IsAdReady())
            updater -= TickingReviveTimer;

        GameElementData gameElement = new GameElementData(GameElementType.Item,"SummonTom",1);

        requestRewardedAdsSignal.Dispatch(gameElement);

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);
    }

    public void OnClickHandlerBuyForCoins(){

        if (!networkCheck.HasInternetConnection()) {

            networkCheck.ShowNoConnectionPopup();
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);

        // Short on coins: the timer pauses while the store buys the coin pack. On success the
        // booster is then paid for from the new balance; on failure the countdown resumes.
        if(currencyStateModel.GetCurrency(Currency.SOFT).value<coinCost)
        {
            updater -= TickingReviveTimer;

            storeManager.BuyItem("StackOfCoins",CurrencyType.AutoDetect).Done(result => {

                if(result.resultCode==BuyItemResultCode.Success)
                {
                    currencyStateChanged.Dispatch();

                    AddTokenAfterBuy();
                }
                else
                {
                    // Removing before adding keeps a single copy in the delegate. A duplicate
                    // would tick twice per frame and halve the countdown.
                    updater -= TickingReviveTimer;

                    updater += TickingReviveTimer;
                }
            });
        }
        else
        {
            // Enough coins: the booster is paid for directly.
            numberBoostersForCoins++;

            AddTokenAfterBuy();
        }
       
    }

    /// <summary>
    /// Deducts coinCost, grants one "SummonTom" and dispatches the currency change, which refreshes
    /// coinBoxAmount through ReloadCoins. It then closes.
    /// </summary>
    private void AddTokenAfterBuy()
    {
        showNotification=true;

        currencyStateModel.DecreaseCurrency(Currency.SOFT,coinCost);

        inventory.IncreaseQuantity("SummonTom",1);

        currencyStateChanged.Dispatch();

        ClosePanelAndStartGame ();
    }

    void ReloadCoins(){

        coinBoxAmount.text = currencyStateModel.GetCurrency(Currency.SOFT).value.ToString("N00");
    }

    #endregion

    /// <summary>
    /// currentEndTime is the remaining seconds, buyTime the full length used for the fill ratio,
    /// and currentIntTime the whole second last shown.
    /// </summary>
    float currentEndTime = 6f;
    float buyTime = 6f;
    int currentIntTime=6;

    void TickingReviveTimer(){


        // Unscaled time keeps the countdown running even when Time.timeScale is zero.
        currentEndTime -= Time.unscaledDeltaTime;

        if(currentEndTime>=0)
        {
            // For example, 4.5 seconds left out of 6 gives a fill of 0.75.
            float ratio = currentEndTime/buyTime;

            Fill.fillAmount = ratio;

            int secondsLeft = Mathf.RoundToInt(currentEndTime);

            // The label changes only when the rounded value drops, so "6" stays until the
            // remaining time falls below about 5.5.
            if(secondsLeft<currentIntTime)
            {
                currentIntTime=secondsLeft;

                Counter.text = currentIntTime.ToString();
            }
        }
        else
        {
            // Once time goes negative, the offer closes as if dismissed.
            ClosePanelAndStartGame ();
        }
    }

    /// <summary>
    /// Accumulator that throttles AvailableVideoToWatch to one check per 0.15 seconds of scaled
    /// time.
    /// </summary>
    float timeroll;

    private void AvailableVideoToWatchOnce(){

        // A one-off check, run when the offer opens and again when its intro animation finishes.
        if (networkCheck.HasInternetConnection() && iRewaredAds.IsAdReady()) {

            WatchVideo.interactable = true;
        } else {

            WatchVideo.interactable = false;
        }
    }

    private void AvailableVideoToWatch(){

        timeroll += Time.deltaTime;

        if(timeroll>0.15f)
        {
            timeroll = 0;

            if(iRewaredAds.IsAdReady()&&networkCheck.HasInternetConnection())
            {
                WatchVideo.interactable = true;
            }
            else
            {
                WatchVideo.interactable = false;
            }
        }
    }

    #region panel opening and closing

    private void ClosePanelAndStartGame(){

        // Zeroing the timer and fill leaves the bar empty while the out animation plays.
        currentEndTime = 0;

        Fill.fillAmount = 0;

        buySuccessful = false;

        // Without this, the next tick would push currentEndTime below zero and call this method
        // again on every frame.
        updater -= TickingReviveTimer;
     
        // The total is coin purchases plus ad rewards, and it is reported along with the level's
        // score thresholds and star index.
        Game.game.numberBoughtBoosters = numberBoostersForCoins + numberBoostersForRV;

        analytics.BoosterScreenEvent(
            Game.game.numberBoughtBoosters,
            numberBoostersForCoins,
            numberBoostersForRV,
            Game.game.level.id, 
            Game.game.levelData.config.id, 
            GameDefinitions.objectives[Game.game.levelData.config.gameMode], 
            Game.game.level.oneStarScore, 
            Game.game.level.twoStarsScore, 
            Game.game.level.threeStarsScore,
            Game.game.levelData.currentStarIndex);

        animator.SetTrigger("AnimationOut");
    }

    /// <summary>
    /// `watch` true grants the booster and closes. False resumes the countdown paused in
    /// OnClickHandlerWatch.
    /// </summary>
    private void OnRewardedAdResultSignal(bool watch, GameElementData reward){

        if (watch) {

            buySuccessful = true;

            showNotification = true;

            numberBoostersForRV++;

            inventory.IncreaseQuantity("SummonTom",1);

            analytics.RVWatchedEvent("FREE BOOSTER");

            ClosePanelAndStartGame ();
        } else {

            updater -= TickingReviveTimer;

            updater += TickingReviveTimer;
        }
    }

    void OnPreBoosterStarted(){

        // Yields an integer from 0 to 100 inclusive, so "> 50" passes for 50 of 101 values, just
        // under half the time.
        int randomNumber = Random.Range(0,101);

        // The offer needs a max level of at least 5 (5 + 1 >= 6), a connection and the random
        // pass.
        if (progressStateModel.GetMaxLevel() + 1 >= 6 && networkCheck.HasInternetConnection() && randomNumber > 50) 
        {
            ReloadCoins();

            // Each showing restarts the countdown from six seconds with a full bar.
            currentEndTime = 6f;

            buyTime = 6f;

            currentIntTime = 6;

            Counter.text = currentIntTime.ToString();

            Fill.fillAmount = 1;

            showNotification = false;

            updater -= TickingReviveTimer;

            updater += TickingReviveTimer;

            AvailableVideoToWatchOnce();

            // The icon shown is tom_icon when TAMMY is selected, and tammy_icon otherwise.
            if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY)
                IconHolder.sprite = tom_icon;
            else
                IconHolder.sprite = tammy_icon;

            // Fetched once and cached; ClosePanelAndStartGame relies on it.
            if (animator == null)
                animator = gameObject.GetComponent<Animator>();
		
            animator.SetTrigger ("AnimationIn");

        } else {

            showNotification = false;

            // Skipping the offer dispatches out-finished directly, so the modal closes and reports
            // no notification without ever animating. Listeners are removed only afterwards, so
            // this dispatch still reaches OnPreLevelBoosterAnimationFinished.
            prelevelBoosterAnimationOutFinished.Dispatch ();

            RemoveListener ();
        }
    }

    void OnPreLevelBoosterAnimationFinished(){

        // The modal is closed first, and then showNotification from the finished offer is sent on.
        gameObject.GetComponent<AppModalView>().Close();

        boosterNotificationAnimStarted.Dispatch (showNotification);
    }

    void OnPrelevelBoosterAnimationInFinished(){

        AvailableVideoToWatchOnce ();
    }

    #endregion

    //Handling back button press
    public void SubscribeToBackButtonEvent(){}
    public void UnSubscribeFromBackButtonEvent(){}

    public bool HandleBackButtonPress()
    {
        // The back button acts like the close button and returns true.
        ClosePanelAndStartGame();
        return true;
    }

}
