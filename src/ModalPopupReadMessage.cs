/*
 * A message popup whose start signal plays the intro. The close button plays the out animation and
 * a tap sound, and the out-finished signal closes the modal. Both signals are bound for the
 * component's lifetime and released in OnDestroy.
 */
using UnityEngine;
using TabTale;

public class ModalPopupReadMessage : GameView {

    Animator animator;

    [Inject]
    public ReadMessagePopupAnimationOutFinished readMessagePopupAnimationOutFinished { set; get; }

    [Inject]
    public ReadMessagePopupModalStarted readMessagePopupModalStarted { set; get; }

    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void Awake () {
    
        base.Awake ();

        readMessagePopupModalStarted.AddListener(OnReadMessagePopupModalStarted);
    }
    
    protected override void Start () {

        readMessagePopupAnimationOutFinished.AddListener(OnReadMessagePopupAnimationOutFinished);
    }

     /// <summary>
     /// These empty overrides replace the base class's listener hooks, so the signals here are
     /// managed only in Awake, Start and OnDestroy.
     /// </summary>
     protected override void AddListeners () {

    }

    protected override void RemoveListeners () {

    }

    protected override void OnDestroy () {

        base.OnDestroy ();

        readMessagePopupAnimationOutFinished.RemoveListener(OnReadMessagePopupAnimationOutFinished);

        readMessagePopupModalStarted.RemoveListener(OnReadMessagePopupModalStarted);
    }

    public void OnClickHandlerClose () {

        animator.SetTrigger("AnimationOut");

        soundManager.PlaySound(CustomSoundMapping.Map.MenuTap,SoundLayer.Main,false);
    }

    void OnReadMessagePopupModalStarted () {

        // The animator is cached on first show, which OnClickHandlerClose relies on.
        if (animator == null)
            animator = gameObject.GetComponent<Animator>();
        
        animator.SetTrigger("AnimationIn");
    }

    void OnReadMessagePopupAnimationOutFinished () {

        gameObject.GetComponent<AppModalView>().Close();
    }
}
