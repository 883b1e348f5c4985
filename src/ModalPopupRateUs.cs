/*
 * A rate-us prompt with three outcomes: close, later and rate. Each outcome saves the "NeverShow"
 * preference, reports to the rate-us service and plays the out animation. When that animation
 * finishes, the level index where the prompt appeared is recorded and the modal closes.
 */
using UnityEngine;
using TabTale;
using strange.extensions.mediation.impl;
using UnityEngine.UI;

public class ModalPopupRateUs : GameView {

    [Inject]
    public DeltaDNAEventsService analytics { set; get; }

    [Inject]
    public MapStateModel mapStateModel { set; get; }

	[Inject]
	public IRateUsService rateUsService{get;set;}

    [Inject]
    public RateUsStateModel rateUsState { get; set; }
    
    [Inject]
    public RateUsModalStarted rateUsModalStarted { set; get; }

    [Inject]
    public RateUsAnimationOutFinished rateUsAnimationOutFinished { set; get; }

	[Inject] 
	public NetworkCheck networkCheck {set;get;}

	[Inject]
	public SoundManager soundManager { set; get; }

    Animator animator;

    public Toggle NeverShowToggle;


    protected override void Awake () {

        base.Awake ();
        
        rateUsModalStarted.AddListener(OnRateUsPopUpStarted);
    }

    protected override void Start () {

        base.Start ();

        rateUsAnimationOutFinished.AddListener(OnRateUsAnimationFinished);
    }

    public void OnClickHandlerClose(){
		
		// Close and Later store the "never show" choice from the toggle; a player who rated is not asked again.
		PlayerPrefs.SetInt ("NeverShow", NeverShowToggle.isOn?1:0);

		// The service receives the same toggle state that was just saved.
		rateUsService.DialogResultEvent (RateUsDialogResult.Close, NeverShowToggle.isOn);

        BackAnimation();

		soundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);
    }

	public void OnLaterClicked(){

		PlayerPrefs.SetInt ("NeverShow", NeverShowToggle.isOn?1:0);

		rateUsService.DialogResultEvent (RateUsDialogResult.Later, NeverShowToggle.isOn);

        // Analytics tell a plain cancel from a cancel with "don't ask again" ticked.
        analytics.RateGameEvent(NeverShowToggle.isOn==true?"CANCELDONTASK":"CANCEL");

		BackAnimation();
	}

	public void OnRateUsClicked(){

		// The rate action needs a connection; offline it only shows the no-connection popup and
		// saves nothing.
		if (!networkCheck.HasInternetConnection()) {

			networkCheck.ShowNoConnectionPopup();
			return;
		}

		// Rating always stores 1, whatever the toggle, although the service still gets the
		// toggle's value.
		PlayerPrefs.SetInt ("NeverShow", 1);

		rateUsService.DialogResultEvent (RateUsDialogResult.Rate, NeverShowToggle.isOn);

        analytics.RateGameEvent("RATE");

        BackAnimation();
	}

    void OnRateUsPopUpStarted(){

        // Cached on first show; BackAnimation relies on it.
        if (animator == null)
            animator = gameObject.GetComponent<Animator>();

        animator.SetTrigger ("AnimationIn");
    }

    void OnRateUsAnimationFinished(){

		// Records the level via RateUsManager.GetRateUsLevelIndex before closing.
		mapStateModel.AddLevelIndexWhereRateUsShowed (RateUsManager.GetRateUsLevelIndex);

		gameObject.GetComponent<AppModalView>().Close();
    }

    protected override void OnDestroy () {

        base.OnDestroy ();

        rateUsModalStarted.RemoveListener(OnRateUsPopUpStarted);

        rateUsAnimationOutFinished.RemoveListener(OnRateUsAnimationFinished);
    }

	void BackAnimation(){

		animator.SetTrigger("AnimationOut");
	}
}
