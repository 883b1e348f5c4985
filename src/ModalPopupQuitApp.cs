/*
 * A quit-app confirmation. Its start signal plays the intro, OK quits the application, No closes
 * the modal after 0.1 seconds and the back button closes it at once. All three signal listeners
 * are added in Awake and removed in OnDestroy, so they stay bound while the object is disabled.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using strange.extensions.mediation.impl;
using strange.extensions.signal.impl;

public class ModalPopupQuitApp : BaseModalView,IBackButtonListener {

    Animator animator;

    #region injects

	[Inject]
	public QuitPanelAnimationInFinished quitPanelAnimationInFinished{get;set;}

    [Inject]
    public QuitPanelAnimationOutFinished quitPanelAnimationOutFinished{get;set;}

	[Inject]
	public QuitAppModalStarted quitAppModalStarted{get;set;}

    #endregion

    protected override void Awake(){

        base.Awake ();

        quitPanelAnimationInFinished.AddListener (OnPanelAnimationInFinished);

        quitPanelAnimationOutFinished.AddListener (OnPanelAnimationOutFinished);

		quitAppModalStarted.AddListener (OnQuitAppModalStarted);
    }
	
    protected override void Start () {

        base.Start ();
    }

    public void OnDestroy () {

        base.OnDestroy ();

        quitPanelAnimationInFinished.RemoveListener (OnPanelAnimationInFinished);

        quitPanelAnimationOutFinished.RemoveListener (OnPanelAnimationOutFinished);

		quitAppModalStarted.RemoveListener (OnQuitAppModalStarted);
    }

    void OnQuitAppModalStarted(){

        if (animator == null)
            animator = gameObject.GetComponent<Animator>();

        // Clearing any pending AnimationIn first means a repeated show does not leave a stale
        // trigger set.
        animator.ResetTrigger("AnimationIn");

        animator.SetTrigger ("AnimationIn");
    }

    void OnPanelAnimationInFinished(){

        Debug.Log("ANIM IN DONE");
    }

    void OnPanelAnimationOutFinished(){
    }

    void CloseModalPanel(){

        gameObject.GetComponent<AppModalView>().Close ();

        // Cancels further queued calls, so repeated No taps close the modal only once.
        CancelInvoke ("CloseModalPanel");
    }

	public void OnClickHandlerOkButton(){

		// Application.Quit has no effect in the Unity editor.
		Application.Quit ();
	}

	public void OnClickHandlerNoButton(){

        // The close is delayed by 0.1 seconds.
        Invoke ("CloseModalPanel",0.1f);
	}

    #region back button handling

    //Handling back button press
    public void SubscribeToBackButtonEvent(){}
    public void UnSubscribeFromBackButtonEvent(){}

    public bool HandleBackButtonPress()
    {
        gameObject.GetComponent<AppModalView>().Close();
        
        return true;
    }

    #endregion

}
