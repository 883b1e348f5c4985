/*
 * A restoring-purchases popup that only ever closes: from its close button, from the close signal,
 * from the back button or on any change of application focus. Both signals are subscribed in Awake
 * and unsubscribed in the RemoveListeners override.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

public class ModalPopupRestoringPurchases : BaseModalView,IBackButtonListener {

    Animator animator;

    #region injects

	[Inject]
	public RestoringPurchasesPopupModalStarted restoringPurchasesPopupModalStarted{get;set;}

    [Inject]
    public RestoringPurchasesCloseModal restoringPurchasesCloseModal{get;set;}

    [Inject]
    public SoundManager soundManager { get; set; }

    #endregion

    protected override void Awake(){

        base.Awake ();

		restoringPurchasesPopupModalStarted.AddListener(OnRestoringPurchasesPopupModalStarted);

        restoringPurchasesCloseModal.AddListener(ClosePopup);
    }
	
    protected override void Start () {
    }

    protected override void AddListeners () {

    }

    protected override void RemoveListeners () {
        
		restoringPurchasesPopupModalStarted.RemoveListener(OnRestoringPurchasesPopupModalStarted);

        restoringPurchasesCloseModal.RemoveListener(ClosePopup);
    }

    protected override void OnDestroy () {

        base.OnDestroy ();
    }

    public void OnClickHandlerClose(){

        soundManager.PlaySound(CustomSoundMapping.Map.MenuClose,SoundLayer.Main,false);

        ClosePopup();
    }

    /// <summary>
    /// Opening needs no setup, so the handler is empty.
    /// </summary>
    public void OnRestoringPurchasesPopupModalStarted(){
    }

    public void ClosePopup(){

        gameObject.GetComponent<AppModalView>().Close();
    }

    #region back button handling

    //Handling back button press
    public void SubscribeToBackButtonEvent(){}
    public void UnSubscribeFromBackButtonEvent(){}

    public bool HandleBackButtonPress()
    {
        ClosePopup();
        
        return true;
    }

    //Closing whenever the focus changes
    void OnApplicationFocus(bool inFocus)
    {
        ClosePopup();
    }

    #endregion

}
