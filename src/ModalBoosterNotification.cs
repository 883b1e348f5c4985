/*
 * Shows a booster notice whose icon depends on the selected cheater, driven by the start signal's
 * show flag. OnStartNotification activates or deactivates the object. When shown, it resets the
 * icon's position and opacity and fires the animator's "AnimationOut" trigger; AnimaOutFinish then
 * fades the icon and dispatches the out-finished signal. When hidden, that signal is dispatched at
 * once instead.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;

public class ModalBoosterNotification : BaseModalView {
   
    #region Injections
    [Inject]
    public BoosterNotificationAnimStarted boosterNotificationAnimStarted { get; set; }

    [Inject]
    public BoosterNotificationAnimOutFinished boosterNotificationAnimOutFinished { get; set; }

    [Inject]
    public PrelevelBoosterAnimationOutFinished prelevelBoosterAnimationOutFinished { get; set; }
    #endregion

    #region Serialize Fields
    public Sprite iconTom;
    public Sprite iconToffy;
    public Image iconImage;
    #endregion

    #region Private variables   
    private delegate void Updater();
    private Updater updater;
    private Animator anim;
    private float fadeOutSpeed = 1f;
    #endregion

    #region MonoBehaviour implementation
    protected override void Start() {
        base.Start();
        // Idle is the only method this class attaches, so Update does no per-frame work here.
        updater += Idle;
        if (anim == null) {
            anim = gameObject.GetComponent<Animator>();
        }
    }

    /// <summary>
    /// The listener stays attached from Start until the object is destroyed, so a start event
    /// still reaches it after a hide request has disabled it.
    /// </summary>
    protected override void AddListeners() {
        base.AddListeners();
        boosterNotificationAnimStarted.AddListener(OnStartNotification);
    }
    protected override void RemoveListeners() {
        base.RemoveListeners();
        boosterNotificationAnimStarted.RemoveListener(OnStartNotification);
    }
    #endregion
 
    private void Update() {
        updater();
    }

    public void AnimaOutFinish() {
        AlphaOut();
    }

    #region Listeners
    private void OnStartNotification(bool show) {
        gameObject.SetActive(show);

        if (show) {
            // Any cheater other than TAMMY gets iconToffy.
            if (GameDefinitions.selectedCheater == GameDefinitions.Cheaters.TAMMY) {
                iconImage.sprite = iconTom;
            }
            else {
                iconImage.sprite = iconToffy;
            }
            gameObject.transform.localPosition = Vector3.zero;
            // The icon was faded out at the end of the previous notice.
            iconImage.CrossFadeAlpha(1, 0, true);

            StartAnim();
        }
        else {
            boosterNotificationAnimOutFinished.Dispatch();
        }        
    }
    #endregion

    private void Idle() { }
    #region Animation
   
    private void StartAnim() {
        anim.SetTrigger("AnimationOut");
    }


    private void AlphaOut() {
        // The fade takes 0.8 seconds of scaled time, but the out-finished signal is dispatched
        // immediately, before the fade ends.
        iconImage.CrossFadeAlpha(0, 0.8f, false);

        boosterNotificationAnimOutFinished.Dispatch();
    }

    #endregion
}
