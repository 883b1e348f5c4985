/*
 * Shows a three-second 3-2-1 countdown when its start signal arrives, then unpauses the level and
 * closes the modal. OnBigCountdownModalStarted attaches Count to the per-frame updater, and Count
 * uses timeLeft to pick which digit object is active. At zero, Count detaches itself, resets
 * timeLeft and timer for the next use, dispatches levelTogglePause with false and closes the view.
 * A back-button press sets timeLeft to zero, so the next Count call ends the countdown.
 */
using UnityEngine;
using TabTale;

public class ModalBigCountdown : BaseModalView, IBackButtonListener {

    public GameObject countdownOne;
    public GameObject countdownTwo;
    public GameObject countdownThree;

    private delegate void Updater();
    private Updater updater;

    private float countdownDuration = 3f;
    private float timeLeft = 3f;
    private int timer = 3;

    public enum OpenedFrom { PAUSE, REVIVE};

    [Inject]
    public BigCountdownModalStarted bigCountdownModalStarted { get; set; }

    [Inject]
    public LevelTogglePause levelTogglePause { get; set; }

    protected override void Awake() {
        base.Awake();
        // Empty keeps updater non-null after Count is removed.
        updater += Empty;
        bigCountdownModalStarted.AddListener(OnBigCountdownModalStarted);
    }

    private void Start() {

    }

    public void OnDestroy() {
        bigCountdownModalStarted.RemoveListener(OnBigCountdownModalStarted);
    }

    public void SubscribeToBackButtonEvent() {}
    
    public void UnSubscribeFromBackButtonEvent() {  }

    public bool HandleBackButtonPress() {
        timeLeft = 0;
        return true;
    }


    private void Empty() { }
    private void Update() {
        updater();
    }


    /// <summary>
    /// Uses unscaled time so it still runs while the game is paused. Rounding up shows each digit
    /// for one second: "3" from 3.0 down to 2.0, and "1" down to 0.
    /// </summary>
    private void Count() {
        timeLeft -= Time.unscaledDeltaTime;
        timer = Mathf.CeilToInt(timeLeft);

        if (timeLeft <= 0) {
            updater -= Count;
            timeLeft = countdownDuration;
            timer = (int)countdownDuration;

            countdownOne.SetActive(false);
            levelTogglePause.Dispatch(false);
            gameObject.GetComponent<AppModalView>().Close();
        }
        else {
            countdownOne.SetActive((timer == 1) ? true : false);
            countdownTwo.SetActive((timer == 2) ? true : false);
            countdownThree.SetActive((timer == 3) ? true : false);
        }
    }

    private void OnBigCountdownModalStarted(int openedFrom) {
        // Removing before adding keeps one copy of Count. Two copies would subtract the frame time
        // twice each frame and halve the countdown.
        updater -= Count;
        updater += Count;
    }
}
