/*
 * A Facebook-connect prompt. When its start signal fires, it either closes at once or shows the
 * gift panel, marks rewards already received, fills reward labels and plays its intro. The login
 * button starts a Facebook login only when the device is online and the player is not already
 * logged in with the stored id. A successful login grants the rewards and plays the out animation.
 * When the out animation finishes, the level index where the prompt appeared is recorded and the
 * modal closes.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalPopupPrompt : GameView {

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public MapStateModel mapStateModel { set; get; }

    [Inject]
    public SocialStateModel socialStateModel { set; get; }
    
    [Inject]
    public PromptModalStarted promptStarted { set; get; }

    [Inject]
    public ISocialNetworkService facebookService { get; set; }

    [Inject]
    public PromptAnimationOutFinished promptAnimationOutFinished { set; get; }

    [Inject]
    public SocialNetworkLoginCompletedSignal socialLoginCompletedSignal { set; get; }

    [Inject]
    public InventoryStateModel inventoryStateModel { set; get; }

    [Inject]
    public CurrencyStateModel currencyStateModel { set; get; }

    [Inject]
    public ItemConfigModel itemConfigModel { set; get; }
    
    [Inject]
    public RewardItemConfigModel rewardItemConfigModel { set; get; }

    [Inject]
    public ItemServices itemServices { set; get; }
    
    [Inject]
    public GeneralServices generalServices { set; get; }

    [Inject]
    public IStoreManager storeManager { set; get; }

    [Inject]
    public ItemGroupConfigModel itemGroupConfigModel { set; get; }

    [Inject]
    public CurrencyStateChanged currencyStateChanged { set; get; }

    [Inject]
    public SoundManager soundManager { get; set; }

    Animator animator;

    public GameObject faceBookGift;
    public GameObject sale;
    public GameObject rewardUnlockItemImageHolder;
    public GameObject rewardUnlockItemImageHolder2;
    public Text rewardUnlockItemText;
    public Text rewardSoftCurrencyNumberText;
    public Text rewardHardCurrencyNumberText;
    public Text rewardTokenNumberText;
    public GameObject rewardTokenImgHolder;
    public Text bottomDescription;
    public GameObject fbButton;
    public GameObject[] checkMarks;
    private Vector3 scaleDownThirtyPct = new Vector3(0.7f, 0.7f, 0.7f);

    protected override void Awake () {

        base.Awake ();

        promptStarted.AddListener(OnPromptPopUpStarted);
    }

    protected override void Start () {

        base.Start ();

        promptAnimationOutFinished.AddListener(OnPromptAnimationFinished);
    }

    protected override void OnDestroy () {

        base.OnDestroy ();
     
        promptStarted.RemoveListener(OnPromptPopUpStarted);

        promptAnimationOutFinished.RemoveListener(OnPromptAnimationFinished);
    }

    protected override void OnEnable () {

        base.OnEnable();

        socialLoginCompletedSignal.AddListener(OnLogin);
    }

    protected override void OnDisable () {

        base.OnDisable();

        socialLoginCompletedSignal.RemoveListener(OnLogin);
    }

    /// <summary>
    /// Hiding both panels before enabling one leaves exactly one visible.
    /// </summary>
    public void ShowFacebookGiftPanel(){

        OffAllPanels();

        faceBookGift.SetActive(true);
    }

    public void ShowSalePanel(){

        OffAllPanels();

        sale.SetActive(true);
    }

    public void OnFacebookButtonClick(){
        
        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);
        
        // When offline or already verified, the tap only plays a sound.
        if(networkCheck.HasInternetConnection() && !IsLoggedInAndVerified())
            facebookService.Login();
    }

    public void OnCloseButtonClick(){

        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose,SoundLayer.Main,false);

        BackAnimation();
    }

    void OnPromptPopUpStarted(bool showFbprompt, bool fbRewardsAlreadyReceived){
       
        if(showFbprompt)
        {
            // The item is owned and in use but its rewards are not yet received: the modal closes
            // without animating.
            if (inventoryStateModel.HasItem ("FbConnect") 
                && inventoryStateModel.ItemInUse ("FbConnect") 
                && !fbRewardsAlreadyReceived) 
            {
                gameObject.GetComponent<AppModalView>().Close();

                return;
            }
                
            ShowFacebookGiftPanel ();
        }

        // Rewards already taken: all check marks are ticked and the login button is hidden.
        if(fbRewardsAlreadyReceived)
        {
            bottomDescription.text = "Facebook Rewards";

            for(int i = 0,size = checkMarks.Length; i < size; i++){

                checkMarks[i].SetActive(true);
            }

            fbButton.SetActive(false);
        }

        // The null animator marks the first showing. Reward labels from the "FbConnect" reward
        // config are filled only then and reused on later showings.
        if (animator == null)
        {
            animator = gameObject.GetComponent<Animator>();

            ItemConfigData connectFbItem = itemConfigModel.GetItem("FbConnect");
        
            RewardItemConfigData rewardItem = rewardItemConfigModel.GetItemById(connectFbItem.itemTypeKey);

            foreach (GameElementData reward in rewardItem.rewards) 
            {
                if (reward.type == GameElementType.Currency)
                {
                    // Enum.Parse throws if the reward key is not a Currency name.
                    Currency cur = (Currency)System.Enum.Parse(typeof(Currency), reward.key);

                    if (cur == Currency.SOFT) 
                    {
                        // PadLeft pads to two digits, e.g. 5 gives "x05" and 150 gives "x150".
                        rewardSoftCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                    } 
                    else if (cur == Currency.HARD) 
                    {
                        rewardHardCurrencyNumberText.text = "x" + reward.value.ToString().PadLeft(2, '0');
                    }
                }
                else
                { if(reward.type == GameElementType.Item)
                    {
                            ItemConfigData configData = itemConfigModel.GetItem(reward.key);                     
                            // Taffy costumes show only an image in the second holder, while Tom
                            // costumes also set the title text.
                            if(configData.category == "TaffyCostumes")
                            {
                                itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder2, itemServices.GetPropertyFromItemDataById(configData, "promptImage"));
                            }
                            if(configData.category == "TomCostumes")
                            {
                                itemServices.SetImageOnItemHolder(rewardUnlockItemImageHolder, itemServices.GetPropertyFromItemDataById(configData, "promptImage"));
                                rewardUnlockItemText.text =  itemServices.GetPropertyFromItemDataById(configData, "promptTitle");
                            }
                    }
                }
            }
        }

        // Runs on every showing after the first-show fill, so it has the last word on the labels
        // it receives.
        generalServices.SetFbRewardsOnPromptScreen(rewardSoftCurrencyNumberText, rewardTokenImgHolder, rewardTokenNumberText, rewardUnlockItemImageHolder, rewardUnlockItemText,"promptImage","image");

        animator.SetTrigger ("AnimationIn");
    }

    void BackAnimation(){

        animator.SetTrigger("AnimationOut");
    }

    void OffAllPanels(){

        faceBookGift.SetActive(false);

        sale.SetActive(false);
    }

    void OnPromptAnimationFinished(){

        // Records the level via PromptManager.GetPromptLevelIndex before closing.
        mapStateModel.AddLevelIndexWhereFBookShowed (PromptManager.GetPromptLevelIndex);

        gameObject.GetComponent<AppModalView>().Close();
    }

    void OnLogin (bool success,string message){

        if (success) {

            generalServices.GiveTheFbRewardsToPlayer ();

            BackAnimation ();

            // Unsubscribing after success stops later login results from granting rewards again. A
            // failure keeps listening, so the player can retry.
            socialLoginCompletedSignal.RemoveListener(OnLogin);
        }
    }

    bool IsLoggedInAndVerified(){
        // Verified means logged in and the service's current user id matches the facebookId stored
        // in social state.
        return facebookService.IsLoggedIn && socialStateModel.GetState().facebookId == facebookService.UserId;
    }

}
