/*
 * Runs the in-level tutorial: a setup signal supplies the level's ordered step list and tutorial
 * type, and gameplay signals then start and finish steps one at a time. StartNextStep takes
 * steps[currentStepIndex], sets the balloon text, locator, pointer target and overlay flags, and
 * starts a coroutine that waits, plays the popup animator triggers, places the pointer and
 * dispatches tutorialStepStarted. CurrentStepFinished undoes the step's depth change, dispatches
 * tutorialStepFinished and advances the index. The overlay fade and the wait for a patron's blink
 * run every frame through the updater delegate chain that Update invokes. Unsequenced steps and
 * reminders are one-off messages that start only while no step is current and never move the
 * index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One component holds all tutorial state for the level. Its signals are bound in Awake and Start
/// and released in OnDestroy, so a handler only runs while the object exists.
/// </summary>
public class TutorialLevel : GameView
{
    #region Classes/Enums
    /// <summary>
    /// Signature of the per-frame callbacks that are combined into updater and invoked from Update.
    /// </summary>
    private delegate void Updater();
    /// <summary>
    /// Set from the level config in OnSetupTutorialInLevel. Each handler compares it with
    /// currentLevelType to decide whether a gameplay signal belongs to this level's tutorial.
    /// </summary>
    public enum TutorialLevelType
    {
        NONE = 0,
        MAIN = 1,
        ANGER = 2,
        TIMER = 3,
        SUMMON_TOM = 4,
        POWERUP_INVISIBILITY = 5,
        STOP_LEAVING = 6,
        HUNGER = 7,
        HEARTS = 8,
        POWERUP_ODIE = 9,
        NO_FOOD = 10,
        BEAM = 11
    }

    /// <summary>
    /// Values up to HUNGER_STEP_1 are started by StartNextStep from the steps list. UNSEQUENCED_
    /// and REMINDER_ values go through StartUnsequencedStep. The order of play comes from the
    /// level's list, not from these integers.
    /// </summary>
    public enum TutorialStep
    {
        NONE = 0,
        MAIN_STEP_1 = 1,
        TIMER_STEP_1 = 2,
        BEAM_1 = 3,
        BEAM_2 = 4,
        BEAM_3 = 5,
        BEAM_4 = 6,
        ANGER_STEP_1 = 7,
        ANGER_STEP_2 = 8,
        ANGER_STEP_3 = 9,
        POWERUP_INVISIBILITY_STEP_1 = 10,
        POWERUP_INVISIBILITY_STEP_2 = 11,
        SUMMON_TOM_STEP_1 = 12,
        SUMMON_TOM_STEP_2 = 13,
        NO_FOOD_STEP_1 = 14,
        STOP_LEAVING_STEP_1 = 15,
        STOP_LEAVING_STEP_2 = 16,
        POWERUP_ODIE_STEP_1 = 17,
        HEARTS_1 = 18,
        HUNGER_STEP_1 = 19,
        UNSEQUENCED_STEP_WARNING = 20,
        UNSEQUENCED_STEP_RED_BEAM = 21,
        UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY = 22,
        UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY = 23,       
        UNSEQUENCED_STEP_NO_FOOD = 24,
        UNSEQUENCED_STEP_LEAVING = 25,
        REMINDER_TIME_BELOW_TUT_LIMIT = 26,
        REMINDER_LEVEL_FAILED_DUE_TIME_OUT = 27       
    }
    #endregion
    #region Members
    /// <summary>
    /// Empty is added in Awake and never removed, so Update's call never meets a null delegate,
    /// even after the fades and waits remove themselves.
    /// </summary>
    private Updater updater;
    /// <summary>
    /// Replaced on each setup signal. currentStepIndex points into it, and StartNextStep reads the
    /// entry at that index.
    /// </summary>
    List<TutorialStep> steps = new List<TutorialStep>();
    /// <summary>
    /// Searched by GameObject name in SetHeadAndBaloonPosOnHolder, and the first match wins.
    /// </summary>
    public List<Transform> tutorialPostionLocators = new List<Transform>();
    /// <summary>
    /// Searched by GameObject name in FindTutorialPointerLocator, so a step can aim its pointer at
    /// a fixed scene marker.
    /// </summary>
    public List<RectTransform> tutorialPointersPosHolders = new List<RectTransform>();
    /// <summary>
    /// Alpha change per second of unscaled time. At 0.5, a fade from 0 up to the 0.4 limit takes
    /// 0.8 seconds.
    /// </summary>
    float fadeStepOvelayAlpha = 0.5f;
    float fadeLimitOverlayAlpha = 0.4f;
    /// <summary>
    /// Seconds before the overlay button becomes clickable once the fade-in ends. Any value not
    /// above 0 enables it at once. CurrentStepFinished resets it to -1, so a delay set by one step
    /// never carries into the next.
    /// </summary>
    float delayForEnablingClickOnOverlay = -1;
    /// <summary>
    /// Steps that lowered featuredElement's z. When the finishing step is in this list,
    /// CurrentStepFinished puts memorizedZ back. Entries are added each time such a step starts and
    /// are never removed.
    /// </summary>
    List<TutorialStep> stepsForReturnFeaturedElemntInNormal = new List<TutorialStep>();
    #endregion

    #region Injections
    /// <summary>
    /// Signals supplied by injection. Each one is bound to a handler of matching name in Awake or
    /// Start and unbound in OnDestroy.
    /// </summary>
    [Inject] public FeedingStarted feedingStarted { get; set; }
    [Inject] public FeedingEnded feedingEnded { get; set; }
    [Inject] public SetupTutorialInLevel setupTutorialInLevel { get; set; }
    [Inject] public AlertWatcher alertWatcher { get; set; }
    [Inject] public GameplayStarted gameplayStarted { get; set; }
    [Inject] public TutorialStepStarted tutorialStepStarted { get; set; }
    [Inject] public TutorialStepFinished tutorialStepFinished { get; set; }
    [Inject] public SuppressedWatcherAlert suppressedWatcherAlert { get; set; }
    [Inject] public TomRunStarted tomRunStarted { get; set; }
    [Inject] public TomDanceEnded tomDanceEnded { get; set; }
    [Inject] public TutorialInvisibilityPowerupSpawned tutorialInvisibilityPowerupSpawned { get; set; }
    [Inject] public PowerUpStarted powerUpStarted { get; set; }
    [Inject] public LevelTogglePause levelTogglePause { get; set; }
    [Inject] public PatronStartedBlinking patronStartedBlinking { get; set; }
    [Inject] public PatronLeft patronLeft { get; set; }
    [Inject] public ShowEndScreen showEndScreen { get; set; }
    [Inject] public DeltaDNAEventsService analytics { get; set; }
    [Inject] public LevelWon levelWon { get; set; }
    [Inject] public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam { get; set; }
    [Inject] public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam { get; set; }
    [Inject] public WatcherWarningShown watcherWarningShown { get; set; }
    [Inject] public Caught caught { get; set; }
    [Inject] public PatronVisuallyAngeredAtTheBeginningLevel patronVisuallyAngeredAtTheBeginningLevel { get; set; }
    [Inject] public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned { get; set; }
    [Inject] public PowerUpBlink powerUpBlink { get; set; }
    [Inject] public HeroSavedFromBeam heroSavedFromBeam { get; set; }
    [Inject] public LevelTimeDroppedBelowTutorialLimit levelTimeDroppedBelowTutorialLimit { get; set; }
    [Inject] public LevelFailed levelFailed { get; set; }
    [Inject] public PatronBlockingStarted patronBlockingStarted { get; set; }
    [Inject] public TutorialLevelAnimInFinised tutorialLevelAnimInFinised { get; set; }
    [Inject] public TutorialLevelAnimOutFinised tutorialLevelAnimOutFinised { get; set; }
    #endregion

    #region MonoBehaviours
    // Use this for initialization
    protected override void Awake()
    {
        base.Awake();
        updater += Empty;
        // This binding is made in Awake, before Start binds the rest, so a setup dispatched
        // between Awake and Start still reaches this component.
        setupTutorialInLevel.AddListener(this.OnSetupTutorialInLevel);
    }

    protected override void Start()
    {
        base.Start();
        // One shared config, cleared and refilled before each secondBaloon tween in MAIN_STEP_1
        // and OnFeedingStarted.
        _tweenConfig = new GoTweenConfig();
        feedingStarted.AddListener(this.OnFeedingStarted);
        feedingEnded.AddListener(this.OnFeedingEnded);
        alertWatcher.AddListener(this.OnAlertWatcher);
        gameplayStarted.AddListener(this.OnGameplayStarted);
        tomRunStarted.AddListener(this.OnTomRunStarted);
        tomDanceEnded.AddListener(this.OnTomDanceEnded);
        tutorialInvisibilityPowerupSpawned.AddListener(this.OnTutorialInvisibilityPowerupSpawned);
        powerUpStarted.AddListener(this.OnPowerUpStarted);
        tutorialStepStarted.AddListener(this.OnTutorialStepStarted);
        tutorialStepFinished.AddListener(this.OnTutorialStepFinished);
        patronStartedBlinking.AddListener(this.OnPatronStartedBlinking);
        patronLeft.AddListener(this.OnPatronLeft);
        showEndScreen.AddListener(this.OnShowEndScreen);
        levelWon.AddListener(this.OnLevelWon);
        watcherSpreadingNormalBeam.AddListener(this.OnWatcherSpreadingNormalBeam);
        watcherSpreadingAlertBeam.AddListener(this.OnWatcherSpreadingAlertBeam);
        watcherWarningShown.AddListener(this.OnWatcherWarningShown);
        caught.AddListener(this.OnCaught);
        patronVisuallyAngeredAtTheBeginningLevel.AddListener(this.OnPatronVisuallyAngeredAtTheBeginningLevel);
        powerUpBlink.AddListener(this.OnPowerUpBlink);
        heroSavedFromBeam.AddListener(this.OnHeroSavedFromBeam);
        levelTimeDroppedBelowTutorialLimit.AddListener(this.OnLevelTimeDroppedBelowTutorialLimit);
        levelFailed.AddListener(this.OnLevelFailed);
        patronBlockingStarted.AddListener(this.OnPatronBlockingStarted);
        tutorialOdiePowerupSpawned.AddListener(this.OnTutorialOdiePowerupSpawned);
        tutorialLevelAnimInFinised.AddListener(this.OnTutorialLevelAnimInFinised);
        tutorialLevelAnimOutFinised.AddListener(this.OnTutorialLevelAnimOutFinised);
        powerupBlinkStarted = false;
        // The straight tail is shown only during SUMMON_TOM_STEP_2. OnTutorialLevelAnimOutFinised
        // hides it again.
        tailStreight.SetActive(false);
    }

    ///<summary>
    ///This function is called when the object is destroyed.
    ///</summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Mirrors each AddListener from Awake and Start, so no signal keeps a reference to a
        // destroyed view.
        feedingStarted.RemoveListener(this.OnFeedingStarted);
        feedingEnded.RemoveListener(this.OnFeedingEnded);
        setupTutorialInLevel.RemoveListener(this.OnSetupTutorialInLevel);
        alertWatcher.RemoveListener(this.OnAlertWatcher);
        gameplayStarted.RemoveListener(this.OnGameplayStarted);
        tomRunStarted.RemoveListener(this.OnTomRunStarted);
        tomDanceEnded.RemoveListener(this.OnTomDanceEnded);
        tutorialInvisibilityPowerupSpawned.RemoveListener(this.OnTutorialInvisibilityPowerupSpawned);
        powerUpStarted.RemoveListener(this.OnPowerUpStarted);
        tutorialStepStarted.RemoveListener(this.OnTutorialStepStarted);
        tutorialStepFinished.RemoveListener(this.OnTutorialStepFinished);
        patronStartedBlinking.RemoveListener(this.OnPatronStartedBlinking);
        patronLeft.RemoveListener(this.OnPatronLeft);
        showEndScreen.RemoveListener(this.OnShowEndScreen);
        levelWon.RemoveListener(this.OnLevelWon);
        watcherSpreadingNormalBeam.RemoveListener(this.OnWatcherSpreadingNormalBeam);
        watcherSpreadingAlertBeam.RemoveListener(this.OnWatcherSpreadingAlertBeam);
        watcherWarningShown.RemoveListener(this.OnWatcherWarningShown);
        caught.RemoveListener(this.OnCaught);
        patronVisuallyAngeredAtTheBeginningLevel.RemoveListener(this.OnPatronVisuallyAngeredAtTheBeginningLevel);
        powerUpBlink.RemoveListener(this.OnPowerUpBlink);
        heroSavedFromBeam.RemoveListener(this.OnHeroSavedFromBeam);
        levelTimeDroppedBelowTutorialLimit.RemoveListener(this.OnLevelTimeDroppedBelowTutorialLimit);
        levelFailed.RemoveListener(this.OnLevelFailed);
        patronBlockingStarted.RemoveListener(this.OnPatronBlockingStarted);
        tutorialOdiePowerupSpawned.RemoveListener(this.OnTutorialOdiePowerupSpawned);
        tutorialLevelAnimInFinised.RemoveListener(this.OnTutorialLevelAnimInFinised);
        tutorialLevelAnimOutFinised.RemoveListener(this.OnTutorialLevelAnimOutFinised);
    }

    void Empty()
    {
    }

    // Update is called once per frame
    void Update()
    {
        // Invokes every method currently combined into updater, in the order they were added.
        this.updater();
    }

    #endregion

    #region Utility Methods
    /// <summary>
    /// Returns the first holder whose GameObject name equals holderName, or null when none matches.
    /// </summary>
    Transform FindTutorialPointerLocator(string holderName)
    {
        for (int i = 0; i < tutorialPointersPosHolders.Count; i++)
        {
            if (tutorialPointersPosHolders[i].gameObject.name == holderName)
            {
                return tutorialPointersPosHolders[i].transform;
            }
        }
        return null;
    }
    /// <summary>
    /// With no matching locator, headAndBaloon stays where it was. Because StartNextStep first
    /// applies default_tut_locator, a step whose own locator is missing falls back to the default
    /// position.
    /// </summary>
    void SetHeadAndBaloonPosOnHolder(string holderName) 
    {
        for (int i = 0; i < tutorialPostionLocators.Count; i++)
        {
            if (tutorialPostionLocators[i].gameObject.name == holderName)
            {
                headAndBaloon.position = tutorialPostionLocators[i].position;
                break;
            }
        }
    }
    #endregion

    #region Events Methods
    /// <summary>
    /// Added to updater by OnPatronStartedBlinking and checked each frame. Once the leaving
    /// patron's visual y scale drops below 0.001, the scale is set back to one, the next listed
    /// step starts, and the method removes itself from the chain.
    /// </summary>
    void WaitToPatronReallyStartBlinking()
    {
        if (leavingPatron.visual.localScale.y < 0.001f)
        {
            leavingPatron.visual.localScale = Vector3.one;
            this.StartNextStep();
            updater -= this.WaitToPatronReallyStartBlinking;
        }
    }

    /// <summary>
    /// Uses Time.unscaledTime, which Time.timeScale does not affect, so the wait still ends when
    /// game time is stopped. It writes the shared start field.
    /// </summary>
    IEnumerator DelayToEnableClickOnBlackOverlay(float delay)
    {
        this.start = Time.unscaledTime;
        while (Time.unscaledTime < this.start + delay)
        {
            yield return null;
        }

        overlayMask.gameObject.GetComponent<Button>().interactable = true;
    }

    /// <summary>
    /// Runs every frame while it is in updater. It shows the mask, raises alpha by 0.5 per unscaled
    /// second, and at the 0.4 limit clamps, optionally pauses, enables clicks and removes itself.
    /// For example, at 60 fps each frame adds about 0.0083, so going from 0 to 0.4 takes about 48
    /// frames.
    /// </summary>
    void FadeInOverlay()
    {
        if (!overlayMask.gameObject.activeSelf)
        {
            overlayMask.gameObject.SetActive(true);
        }
        currentOverlayAlpha += fadeStepOvelayAlpha * Time.unscaledDeltaTime;

        if (currentOverlayAlpha >= fadeLimitOverlayAlpha)
        {
            currentOverlayAlpha = fadeLimitOverlayAlpha;
            // The isPaused check means that a step starting while the game is already paused does
            // not dispatch a second toggle.
            if (pauseGameInThisStep && !Game.game.isPaused)
            {
                this.levelTogglePause.Dispatch(true);
            }
            if (enableClickOnOverlay)
            {
                // The delay case hands off to a coroutine, and the button stays non-interactable
                // until it ends. Steps that set no delay leave the field at -1 and take the else
                // branch.
                if (delayForEnablingClickOnOverlay > 0)
                {
                    StartCoroutine(DelayToEnableClickOnBlackOverlay(delayForEnablingClickOnOverlay));
                }
                else
                {
                    overlayMask.gameObject.GetComponent<Button>().interactable = true;
                }
            }
            // The alpha is still written below after this removal, so the clamped value of 0.4 is
            // applied on the final frame.
            updater -= this.FadeInOverlay;
        }
        Color tempColor = new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, currentOverlayAlpha);
        overlayMask.color = tempColor;
    }

    /// <summary>
    /// Reverses FadeInOverlay. On its first frame it unpauses and disables clicks, and it resets
    /// both flags so that neither action repeats on later frames. It then lowers alpha each frame
    /// until 0, clears enableOverlayMask and deactivates the mask.
    /// </summary>
    void FadeOutOverlay()
    {
        if (pauseGameInThisStep && Game.game.isPaused)
        {
            this.levelTogglePause.Dispatch(false);
            pauseGameInThisStep = false;
        }
        if (enableClickOnOverlay)
        {
            overlayMask.gameObject.GetComponent<Button>().interactable = false;
            enableClickOnOverlay = false;
        }
        currentOverlayAlpha -= fadeStepOvelayAlpha * Time.unscaledDeltaTime;
        if (currentOverlayAlpha <= 0)
        {
            currentOverlayAlpha = 0;
            updater -= this.FadeOutOverlay;
            // enableOverlayMask stays true for the whole fade and is cleared only when alpha
            // reaches 0.
            enableOverlayMask = false;
        }
        Color tempColor = new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, currentOverlayAlpha);
        overlayMask.color = tempColor;
        // The exact comparison holds because alpha was clamped to 0 just above.
        if (overlayMask.gameObject.activeSelf && currentOverlayAlpha == 0)
        {
            overlayMask.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Places pointer at target plus offset and sets z to 0. Targets on the UI layer use
    /// localPosition, so the offset is in the parent's local units. Other targets use world
    /// position. Example: a world target at (2, 3, 5) with offsets 0.1 and 1 gives (2.1, 4, 0).
    /// Returns false without doing anything when pointer is null.
    /// </summary>
    bool SetPointerWithOffset(Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        if (pointer != null)
        {
            bool isUIObject = targetTransform.gameObject.layer == LayerMask.NameToLayer("UI") ? true : false;
            newPos = isUIObject ? targetTransform.localPosition : targetTransform.position;
            newPos.x += offsetX;
            newPos.y += offsetY;
            newPos.z = 0;
            if (isUIObject)
            {
                pointer.transform.localPosition = newPos;
            }
            else
            {
                pointer.transform.position = newPos;
            }
            return true;
        }
        return false;
    }
    /// <summary>
    /// Uses scaled WaitForSeconds, then ends the step through CurrentStepFinished as if the player
    /// had dismissed it.
    /// </summary>
    IEnumerator AutoDismiss(float autoDismissTime)
    {
        yield return new WaitForSeconds(autoDismissTime);
        CurrentStepFinished();
    }

    IEnumerator WaitToStartNextStepScaledTime(float delay)
    {
        yield return new WaitForSeconds(delay);
        StartNextStep();
    }

    /// <summary>
    /// Same wait as the scaled version, but counted with unscaled time, so it also ends while
    /// timeScale is 0.
    /// </summary>
    IEnumerator WaitToStartNextStepUnscaledTime(float delay)
    {
        start = Time.unscaledTime;
        while (Time.unscaledTime < start + delay)
        {
            yield return null;
        }
        StartNextStep();
    }

    /// <summary>
    /// Waits time unscaled seconds, then sizes the balloon, fires the popup-in and talking
    /// triggers, starts any auto-dismiss, places the pointer and dispatches tutorialStepStarted,
    /// which makes OnTutorialStepStarted begin the overlay fade-in. With time 0 the loop never
    /// yields, so all of this runs inside the StartCoroutine call.
    /// </summary>
    IEnumerator StartTutorialStepWithUnscaledTime(float time, float autoDismissTime = 0, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        start = Time.unscaledTime;
        while (Time.unscaledTime < start + time)
        {
            yield return null;
        }
        tutorialBaloon.CalculateAndSetHeight();
        TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        if (autoDismissTime > 0)
        {
            autoDismissCoroutine = AutoDismiss(autoDismissTime);
            StartCoroutine(autoDismissCoroutine);
        }

        SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);
        // Dispatches the current value of currentStep, so the step fields must be set before this
        // coroutine starts.
        tutorialStepStarted.Dispatch(currentStep);

        // The pointer is placed at once but starts pulsing only after one more unscaled second,
        // and it gets true where the scaled version passes false.
        if (pointer != null)
        {
            start = Time.unscaledTime;
            while (Time.unscaledTime < start + 1)
            {
                yield return null;
            }
            Pulsar pulsarScript = pointer.GetComponent<Pulsar>();
            pulsarScript.StartPulse(true);
        }
    }

    /// <summary>
    /// Same sequence as the unscaled version, but every wait uses WaitForSeconds, which follows
    /// Time.timeScale.
    /// </summary>
    IEnumerator StartTutorialStepWithScaledTime(float time, float autoDismissTime = 0, Transform targetTransform = null, GameObject pointer = null, float offsetX = 0, float offsetY = 0)
    {
        yield return new WaitForSeconds(time);
        tutorialBaloon.CalculateAndSetHeight();
        TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupIn");
        TutorialTomAnimator.SetTrigger("TriggerTutorialTomTalking");
        if (autoDismissTime > 0)
        {
            autoDismissCoroutine = AutoDismiss(autoDismissTime);
            StartCoroutine(autoDismissCoroutine);
        }

        SetPointerWithOffset(targetTransform, pointer, offsetX, offsetY);
        tutorialStepStarted.Dispatch(currentStep);

        if (pointer != null)
        {
            yield return new WaitForSeconds(1);
            Pulsar pulsarScript = pointer.GetComponent<Pulsar>();
            pulsarScript.StartPulse(false);
        }
    }

    /// <summary>
    /// Starts steps[currentStepIndex] only when no step is current, the level's steps are not all
    /// finished and that entry is not finished yet. Example: with steps [MAIN_STEP_1] and index 0,
    /// MAIN_STEP_1 starts. After it finishes, the index is 1 and allStepsInLevelFinished is true,
    /// so later calls return without logging.
    /// </summary>
    void StartNextStep()
    {
        // An index past the list end passes this test on purpose so the inner check can log and
        // return. A step that is already finished falls to the else branch.
        if (currentStep == TutorialStep.NONE && !allStepsInLevelFinished && (currentStepIndex >= steps.Count || !isFinishedStep(steps[currentStepIndex])))
        {
            if (currentStepIndex >= steps.Count)
            {
                Debug.LogError("Trying to StartNextStep in TutorialLevel with currentStepIndex which is higher of length of list steps ! Preventing OutOfRange exception.");
                return;
            }
            currentStep = steps[currentStepIndex];
            // A step chosen while the last one's overlay fades out takes the overlay over.
            updater -= FadeOutOverlay;
            // Every case starts at the default locator, and cases with their own locator override
            // it.
            SetHeadAndBaloonPosOnHolder("default_tut_locator");
            switch (currentStep)
            {
                case TutorialStep.MAIN_STEP_1:
                    baloonText.text = "Hold to cheat!";
                    int index = 0;
                    // Random.Range with int arguments excludes the maximum, so index stays within
                    // 0 to Count-1. With a single patron it stays 0 and the random draw is
                    // skipped.
                    if (Game.game.allPatrons.Count > 1)
                    {
                        index = UnityEngine.Random.Range(0, Game.game.allPatrons.Count);
                    }
                    patronPos = Game.game.allPatrons[index];
                    // The second balloon is placed on the hero, raised 434 local units, and then
                    // scaled to 1 over 0.7 seconds.
                    this.secondBaloon.position = Game.game.hero.transform.position;
                    tmpPos = this.secondBaloon.localPosition;
                    tmpPos.y += 434;
                    this.secondBaloon.localPosition = tmpPos;
                    _tweenConfig.clearProperties();
                    _tweenConfig.scale(1, false).setEaseType(GoEaseType.QuartInOut);
                    Go.to(this.secondBaloon, 0.7f, _tweenConfig);

                    suppressedWatcherAlert.Dispatch();
                    // No overlay flags are set for this step. It ends in OnFeedingEnded when a
                    // feeding cycle completes.
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0, 0, patronPos, tutorialHand.gameObject, 0.1f, 1.0f);
                    break;
                case TutorialStep.ANGER_STEP_1:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_1_tut_locator");
                    baloonText.text = "Angry students draw attention! Don't let them warn Jon!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -120));
                    // The element's original z is stored and the step is registered, so
                    // CurrentStepFinished can move it back after the 100-unit shift below.
                    memorizedZ = angredPatronVisualEffects.position.z;
                    featuredElement = angredPatronVisualEffects;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = angredPatronVisualEffects.position;
                    tmpPos.z -= 100;
                    angredPatronVisualEffects.position = tmpPos;

                    // patronPos is the angered student, stored by OnAlertWatcher.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0, patronPos, tutorialArrow.gameObject, 0.08f, 1);
                    // Setting these flags after the coroutine is created is fine, because an
                    // iterator runs none of its code until the StartCoroutine at the end of this
                    // method, and OnTutorialStepStarted reads the flags from there.
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.ANGER_STEP_2:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_2_tut_locator");
                    baloonText.text = "I told you! Jon is now very angry!";
                    // Passes no target or pointer, so SetPointerWithOffset returns false and the
                    // balloon and overlay are shown alone.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.ANGER_STEP_3:
                    SetHeadAndBaloonPosOnHolder("ANGER_STEP_3_tut_locator");
                    baloonText.text = "See... red beam, go to your seat, You'll be safe!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, 140));
                    // Only 1.4 units are shifted here, where BEAM_2 shifts the same beam by 100.
                    memorizedZ = beamTransform.position.z;
                    featuredElement = beamTransform;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = beamTransform.position;
                    tmpPos.z -= 1.4f;
                    beamTransform.position = tmpPos;

                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.1f, 0, FindTutorialPointerLocator("ANGER_STEP_3_pointer_locator"), tutorialArrow.gameObject);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.TIMER_STEP_1:
                    SetHeadAndBaloonPosOnHolder("TIMER_STEP_1_tut_locator");
                    baloonText.text = "Cheat quickly before time's up!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));
                    // Moving the timer to the last sibling draws it above the other UI elements,
                    // including the overlay if they share a parent.
                    timerRectTransform.gameObject.transform.SetAsLastSibling();
                    // Example: if GetWidth and GetHeight return 200 and 80, the offsets become 150
                    // and -30.
                    offsetX = timerRectTransform.GetWidth() - 50;
                    offsetY = -timerRectTransform.GetHeight() + 50;
                    // Waits one scaled second first. No pause is requested, so the click delay of
                    // 1 second set below counts from the end of the fade-in.
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(1, 0, timerRectTransform, tutorialArrow.gameObject, offsetX, offsetY);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    delayForEnablingClickOnOverlay = 1;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.SUMMON_TOM_STEP_1:
                    SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_1_tut_locator");
                    baloonText.text = "Tap here to distract the teacher!";
                    tutorialHand.localRotation = Quaternion.Euler(new Vector3(0, 0, 307));
                    offsetX = -summonTomButtonRectTransform.GetWidth();
                    offsetY = -summonTomButtonRectTransform.GetHeight();
                    // Sets an overlay and a pause but no click to finish, so the step ends from
                    // OnTomRunStarted or from a feeding, as handled in OnFeedingStarted.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0, summonTomButtonRectTransform, tutorialHand.gameObject, offsetX, offsetY);
                    enableOverlayMask = true;
                    pauseGameInThisStep = true;

                    break;
                case TutorialStep.SUMMON_TOM_STEP_2:
                    SetHeadAndBaloonPosOnHolder("SUMMON_TOM_STEP_2_tut_locator");
                    baloonText.text = "Cheat while I distract him!";
                    // Swaps the head and tail for this step only. OnTutorialLevelAnimOutFinised
                    // shows the head and curved tail again.
                    tomHead.SetActive(false);
                    tailCurved.SetActive(false);
                    tailStreight.SetActive(true);
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0);

                    break;
                case TutorialStep.POWERUP_INVISIBILITY_STEP_1:
                    SetHeadAndBaloonPosOnHolder("POWERUP_STEP_1_tut_locator");
                    baloonText.text = "Grab the POWERUP to be invisible!";
                    // spawnedTutorialPowerup was stored by OnTutorialInvisibilityPowerupSpawned
                    // just before this call. No overlay is used, and the step ends in
                    // OnPowerUpStarted.
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0, 0, spawnedTutorialPowerup, tutorialHand.gameObject, 0.15f, 1);
                    break;
                case TutorialStep.POWERUP_INVISIBILITY_STEP_2:
                    baloonText.text = "Your Ghost suit is waning! Be careful!";
                    // Sets no locator of its own, so the default position from above applies.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.POWERUP_ODIE_STEP_1:
                    SetHeadAndBaloonPosOnHolder("POWERUP_ODIE_STEP_1_tut_locator");
                    baloonText.text = "Call Odie to distract Jon!";
                    // Shifts the spawned powerup 100 units and registers the step, so its z is
                    // restored when the step finishes.
                    memorizedZ = spawnedTutorialPowerup.position.z;
                    featuredElement = spawnedTutorialPowerup;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = spawnedTutorialPowerup.position;
                    tmpPos.z -= 100;
                    spawnedTutorialPowerup.position = tmpPos;

                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0, spawnedTutorialPowerup, tutorialHand.gameObject, 0.15f);

                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.STOP_LEAVING_STEP_1:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "This student's LEAVING, tap to STOP her!";
                    // leavingPatron was stored by OnPatronStartedBlinking. The step also ends in
                    // OnFeedingStarted when that patron is fed.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0, leavingPatron.transform, tutorialHand.gameObject, 0.15f, 1);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.STOP_LEAVING_STEP_2:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "This student has left, don't let it happen next time!";
                    // leavingPatron has just been replaced in OnPatronLeft, but this step passes
                    // no pointer, so that patron is not targeted.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.HUNGER_STEP_1:
                    baloonText.text = "This a RUSH level, don't stop cheating!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -45));
                    offsetX = hungerBarRectTransform.GetWidth();
                    offsetY = -hungerBarRectTransform.GetHeight();
                    // No pause is set, so the game keeps running under the dimmed overlay after a
                    // 0.5 second scaled wait.
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f, 0, hungerBarRectTransform, tutorialArrow.gameObject, offsetX, offsetY);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.HEARTS_1:
                    baloonText.text = "You now have 9 lives. Use them wisely!";
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.BEAM_1:
                    // The helper sets the text, locator, depth change and coroutine. The flags are
                    // set here, because the reminder path through the same helper must not get
                    // them.
                    BeamTutorialStep1();
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.BEAM_2:
                    SetHeadAndBaloonPosOnHolder("BEAM_2_tut_locator");
                    baloonText.text = "Don’t let him catch you!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -113));
                    memorizedZ = beamTransform.position.z;
                    featuredElement = beamTransform;
                    stepsForReturnFeaturedElemntInNormal.Add(currentStep);
                    tmpPos = beamTransform.position;
                    tmpPos.z -= 100;
                    beamTransform.position = tmpPos;

                    // Waits 0.1 unscaled seconds before showing. After this step finishes,
                    // OnTutorialStepFinished clears the overlay at once and schedules the next
                    // step.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.1f, 0, FindTutorialPointerLocator("BEAM_2_pointer_locator"), tutorialArrow.gameObject);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    delayForEnablingClickOnOverlay = 0.5f;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.BEAM_3:
                    SetHeadAndBaloonPosOnHolder("BEAM_3_tut_locator");
                    baloonText.text = "You’re safe at your seat.";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, 90));

                    // The pointer target comes from a named scene holder, as in ANGER_STEP_3 and
                    // BEAM_2.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0.01f, 0, FindTutorialPointerLocator("BEAM_3_pointer_locator"), tutorialArrow.gameObject);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    delayForEnablingClickOnOverlay = 1;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.BEAM_4:
                    baloonText.text = "He caught you! Told you so!";
                    currentStepCoroutine = this.StartTutorialStepWithScaledTime(0.5f);
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;
                    break;
                case TutorialStep.NO_FOOD_STEP_1:
                    SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    baloonText.text = "This icon means that the students gave you all their food!";
                    tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -90));

                    // patronPos is the blocking patron stored by OnPatronBlockingStarted. The 3.2
                    // vertical offset places the arrow well above that patron.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 0, patronPos, tutorialArrow.gameObject, 0.08f, 3.2f);

                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                default:
                    break;
            }

            // The analytics start event is sent before the coroutine runs, so it is sent even when
            // the step's visuals appear after a delay.
            analytics.TutorialStepStartEvent(currentStep.ToString());
            StartCoroutine(this.currentStepCoroutine);
        }
        else if (!allStepsInLevelFinished)
        {
            Debug.LogError("Trying to StartNextStep in TutorialLevel with currentState who is NOT NONE ! currentState: " + currentStep.ToString());
        }
    }

    /// <summary>
    /// Shows a one-off message only while no step is current; at any other time the call is ignored
    /// without a log. The step is added to unsequencedSteps, so CurrentStepFinished treats it as
    /// outside the sequence and leaves currentStepIndex unchanged.
    /// </summary>
    void StartUnsequencedStep(TutorialStep step)
    {
        if (currentStep == TutorialStep.NONE)
        {
            switch (step)
            {
                case TutorialStep.UNSEQUENCED_STEP_WARNING:
                    // The reminder form skips the depth change and auto-dismisses after 2.5
                    // unscaled seconds.
                    BeamTutorialStep1(true);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_RED_BEAM:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "If you were on your seat, you wouldn't be caught!";
                    // The second argument is the auto-dismiss time. AutoDismiss counts it with
                    // scaled WaitForSeconds, although the display wait is unscaled.
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 3);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_TAKE_NEW_POWERUP_INVISIBILITY:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "Here is another one! Take it!";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 3);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_HERO_SAVED_BY_POWERUP_INVISIBILITY:
                    baloonText.text = "See?! He is looking at you but he can't see you!";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0);
                    // The only unsequenced step that dims and pauses. It ends on an overlay click
                    // instead of a timer.
                    enableOverlayMask = true;
                    enableClickOnOverlay = true;
                    pauseGameInThisStep = true;
                    finishStepOnClickOnOverlay = true;

                    break;
                case TutorialStep.REMINDER_TIME_BELOW_TUT_LIMIT:
                    SetHeadAndBaloonPosOnHolder("REMINDER_TIME_BELOW_TUT_LIMIT_tut_locator");
                    baloonText.text = "Watch the time!";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 3);
                    // Listed in reminders so CurrentStepFinished never adds it to
                    // finishedUnsequencedSteps, which lets it show again.
                    reminders.Add(step);
                    break;
                case TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT:
                    SetHeadAndBaloonPosOnHolder("default_tut_locator");
                    baloonText.text = "Woah, be careful! You should think about the time!";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 3);
                    reminders.Add(step);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_NO_FOOD:
                    SetHeadAndBaloonPosOnHolder("NO_FOOD_STEP_1_tut_locator");
                    baloonText.text = "Student gave you all the food.";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 2);
                    break;
                case TutorialStep.UNSEQUENCED_STEP_LEAVING:
                    SetHeadAndBaloonPosOnHolder("STOP_LEAVING_tut_locator");
                    baloonText.text = "Watch out, another student's leaving!";
                    currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, 4);
                    break;
                default:
                    break;
            }
            // currentStep is set only after the switch, so during BeamTutorialStep1(true) it is
            // still NONE. This is harmless because the reminder path skips the registration that
            // reads it.
            currentStep = step;
            unsequencedSteps.Add(currentStep);
            StartCoroutine(this.currentStepCoroutine);
        }
    }

    /// <summary>
    /// Ends the active step: stops its coroutine and auto-dismiss, restores any featured element's
    /// depth, notifies listeners, records the step, clears currentStep and hides the balloon. It
    /// can run while currentStep is NONE, for example from the end screen; then no analytics event
    /// is sent, but tutorialStepFinished still fires with NONE.
    /// </summary>
    void CurrentStepFinished()
    {
        if (this.currentStepCoroutine != null)
        {
            StopCoroutine(this.currentStepCoroutine);
        }
        if (this.autoDismissCoroutine != null)
        {
            StopCoroutine(this.autoDismissCoroutine);
        }
        if (currentStep != TutorialStep.NONE)
        {
            analytics.TutorialStepCompleteEvent(currentStep.ToString());
        }
        // Looks up the finishing step. A step that never shifted an element is not in the list, so
        // featuredElement is left alone.
        if (stepsForReturnFeaturedElemntInNormal.Contains(currentStep))
        {
            tmpPos = featuredElement.position;
            tmpPos.z = memorizedZ;
            featuredElement.position = tmpPos;
        }
        // Dispatched before currentStep is cleared, so listeners receive the finishing step.
        // OnTutorialStepFinished reacts by starting the overlay fade-out.
        tutorialStepFinished.Dispatch(currentStep);
        // A sequenced step advances the index and is recorded as finished. An unsequenced one is
        // recorded once, unless it is a reminder.
        if (!this.isUnsequencedStep(currentStep))
        {
            currentStepIndex++;
            finishedSteps.Add(currentStep);
        }
        else if (!finishedUnsequencedSteps.Contains(currentStep) && !reminders.Contains(currentStep))
        {
            finishedUnsequencedSteps.Add(currentStep);
        }

        currentStep = TutorialStep.NONE;
        // Also covers an empty steps list: the count is 0, so the level counts as finished after
        // any finish call.
        if (currentStepIndex >= steps.Count)
        {
            allStepsInLevelFinished = true;
        }

        this.TutorialGameAnimator.SetTrigger("TriggerTutorialMapPopupOut");

        if (this.relatedWithNextStep)
        {
            StartCoroutine(WaitToStartNextStepUnscaledTime(0.5f));
            this.relatedWithNextStep = false;
        }
        Pulsar pulsarScript;

        // Stops the pulse only on pointers that are active, whichever one the step used.
        if (tutorialHand.gameObject.activeSelf)
        {
            pulsarScript = tutorialHand.GetComponent<Pulsar>();
            pulsarScript.StopPulse();
        }

        if (tutorialArrow.gameObject.activeSelf)
        {
            pulsarScript = tutorialArrow.GetComponent<Pulsar>();
            pulsarScript.StopPulse();
        }

        delayForEnablingClickOnOverlay = -1;
    }

    /// <summary>
    /// Clears pending triggers so that a queued popup or talking trigger does not fire after the
    /// end screen appears.
    /// </summary>
    void ResetAllAnimationTriggers()
    {
        this.TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupOut");
        this.TutorialGameAnimator.ResetTrigger("TriggerTutorialMapPopupIn");
        this.TutorialTomAnimator.ResetTrigger("TriggerTutorialTomTalking");
    }

    /// <summary>
    /// Shared by BEAM_1 and the warning reminder. Only the sequenced form shifts the warning mark
    /// 150 units and registers it for restore. The reminder form sets a 2.5 second auto-dismiss
    /// instead.
    /// </summary>
    void BeamTutorialStep1(bool reminder = false)
    {
        SetHeadAndBaloonPosOnHolder("BEAM_1_tut_locator");
        baloonText.text = "Watch out for Jon, he'll see you cheating!";
        tutorialArrow.localRotation = Quaternion.Euler(new Vector3(0, 0, -54));
        if (!reminder)
        {
            featuredElement = warningMarkTransform;
            stepsForReturnFeaturedElemntInNormal.Add(currentStep);
            memorizedZ = warningMarkTransform.position.z;
            tmpPos = warningMarkTransform.position;
            tmpPos.z -= 150;
            warningMarkTransform.position = tmpPos;
        }
        float autoDismissTime = reminder ? 2.5f : 0;
        currentStepCoroutine = this.StartTutorialStepWithUnscaledTime(0, autoDismissTime, FindTutorialPointerLocator("BEAM_1_pointer_locator"), tutorialArrow.gameObject);
    }

    /// <summary>
    /// Step classes are looked up with List.Contains, a linear search that is small here.
    /// </summary>
    bool isUnsequencedStep(TutorialStep step)
    {
        return unsequencedSteps.Contains(step);
    }

    bool isFinishedStep(TutorialStep step)
    {
        return finishedSteps.Contains(step);
    }

    bool isFinishedUnsequencedStep(TutorialStep step)
    {
        return finishedUnsequencedSteps.Contains(step);
    }

    /// <summary>
    /// Counts the finished steps that come before the first occurrence of step in the list. The
    /// method returns true only when that count equals step's index. Example: with steps
    /// [STOP_LEAVING_STEP_1, STOP_LEAVING_STEP_2] and STEP_1 finished, the count is 1 and IndexOf
    /// is 1, so the result is true. A step that is not in the list gives an IndexOf of -1, so the
    /// result is false.
    /// </summary>
    bool allPreviousStepsFinished(TutorialStep step)
    {
        int finishedCount = 0;
        foreach (TutorialStep step_iteration in steps)
        {
            if (step_iteration == step)
            {
                break;
            }
            else
            {
                if (this.isFinishedStep(step_iteration))
                {
                    finishedCount++;
                }
            }
        }
        return finishedCount == steps.IndexOf(step);
    }
    #endregion

    #region UI Methods
    /// <summary>
    /// Public so a UI button can call it. It finishes the step only when the step asked for it, and
    /// it clears the flag so a repeated click does nothing.
    /// </summary>
    public void OnClickHandlerOverlay()
    {
        if (this.finishStepOnClickOnOverlay)
        {
            this.CurrentStepFinished();
            this.finishStepOnClickOnOverlay = false;
        }
    }
    #endregion

    #region Events

    /// <summary>
    /// Resets the progress fields. For these four types the first step starts at once; other types
    /// wait for the gameplay signal that starts their first step.
    /// </summary>
    void OnGameplayStarted()
    {
        this.allStepsInLevelFinished = false;
        this.currentStep = TutorialStep.NONE;
        this.currentStepIndex = 0;
        if (currentLevelType == TutorialLevelType.MAIN || currentLevelType == TutorialLevelType.TIMER ||
            currentLevelType == TutorialLevelType.SUMMON_TOM || currentLevelType == TutorialLevelType.HUNGER)
        {
            StartNextStep();
        }
        if (currentLevelType == TutorialLevelType.BEAM || currentLevelType == TutorialLevelType.ANGER)
        {
            // The warning mark and beam are found by scene object name, because BEAM_1, BEAM_2 and
            // ANGER_STEP_3 shift their depth.
            warningMarkTransform = GameObject.Find("Watcher_warning").transform;
            beamTransform = GameObject.Find("WatcherBeam").transform;
        }
    }

    void OnSetupTutorialInLevel(LevelConfigData levelConfData)
    {
        // Clears the old list before it is replaced by a copy of the config's list, so the config's
        // own list is never cleared.
        steps.Clear();
        steps = new List<TutorialStep>(levelConfData.tutorialSteps);
        // Stores the level type, which every handler compares against.
        this.currentLevelType = levelConfData.tutorialType;
    }

    void OnLevelWon(bool massiveWin)
    {
    }

    void OnFeedingStarted(Patron patron)//On all level types
    {
        // Feeding the patron that STOP_LEAVING_STEP_1 points at completes that step.
        if (this.currentLevelType == TutorialLevelType.STOP_LEAVING && this.currentStep == TutorialStep.STOP_LEAVING_STEP_1
            && patron == this.leavingPatron)
        {
            this.CurrentStepFinished();
        }
        // Any feeding in a SUMMON_TOM level ends whatever step is current, until SUMMON_TOM_STEP_2
        // has been finished. Between steps there is none to end.
        if (this.currentLevelType == TutorialLevelType.SUMMON_TOM && this.currentStep != TutorialStep.NONE && !this.isFinishedStep(TutorialStep.SUMMON_TOM_STEP_2))
        {
            this.CurrentStepFinished();
        }
        // Shrinks the second balloon over 0.3 seconds when a feeding begins during MAIN_STEP_1.
        // The step itself ends only in OnFeedingEnded.
        if (this.currentStep == TutorialStep.MAIN_STEP_1 && !this.isFinishedStep(TutorialStep.MAIN_STEP_1))
        {
            _tweenConfig.clearProperties();
            _tweenConfig.scale(0, false).setEaseType(GoEaseType.QuartInOut);
            Go.to(this.secondBaloon, 0.3f, _tweenConfig);
        }
    }

    void OnFeedingEnded(Patron patron, bool cycleFinished)//On all level types
    {
        // An interrupted feeding, where cycleFinished is false, leaves MAIN_STEP_1 running.
        if (cycleFinished && this.currentStep == TutorialStep.MAIN_STEP_1 && !this.isFinishedStep(TutorialStep.MAIN_STEP_1))
        {
            this.CurrentStepFinished();
        }
    }

    /// <summary>
    /// Until ANGER_STEP_2 is finished, each alert stores the patron and its visual and tries the
    /// next step. An alert that arrives while a step is current is rejected by StartNextStep with a
    /// logged error.
    /// </summary>
    void OnAlertWatcher(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.ANGER && !this.isFinishedStep(TutorialStep.ANGER_STEP_2))
        {
            patronPos = patron.transform;
            angredPatronVisualEffects = patron.visual;
            this.StartNextStep();
        }
    }

    void OnWatcherSpreadingNormalBeam()
    {
        // In BEAM levels a normal beam advances the steps until BEAM_2 is done. BEAM_3 is started
        // from OnTutorialStepFinished instead.
        if (currentLevelType == TutorialLevelType.BEAM && !this.isFinishedStep(TutorialStep.BEAM_2))
        {
            this.StartNextStep();
        }
    }

    void OnWatcherSpreadingAlertBeam()
    {
        // In ANGER levels an alert beam starts the next step only between ANGER_STEP_2 and
        // ANGER_STEP_3.
        if (currentLevelType == TutorialLevelType.ANGER && this.isFinishedStep(TutorialStep.ANGER_STEP_2) && !this.isFinishedStep(TutorialStep.ANGER_STEP_3))
        {
            this.StartNextStep();
        }
    }

    void OnTomRunStarted()
    {
        // Finishes the current step when the run starts, then starts the next step after one
        // scaled second.
        if (currentLevelType == TutorialLevelType.SUMMON_TOM && !this.isFinishedStep(TutorialStep.SUMMON_TOM_STEP_1))
        {
            this.CurrentStepFinished();
            StartCoroutine(WaitToStartNextStepScaledTime(1));
        }
    }

    void OnTomDanceEnded()
    {
        if (currentLevelType == TutorialLevelType.SUMMON_TOM && !this.isFinishedStep(TutorialStep.SUMMON_TOM_STEP_2))
        {
            this.CurrentStepFinished();
        }
    }

    void OnTutorialInvisibilityPowerupSpawned(Powerup powerup)
    {
        // Only an invisibility powerup counts, and its transform becomes the pointer target before
        // the step starts.
        if (currentLevelType == TutorialLevelType.POWERUP_INVISIBILITY && powerup.powerType == PowerupConfigData.Type.INVISIBILITY && !this.isFinishedStep(TutorialStep.POWERUP_INVISIBILITY_STEP_1))
        {
            spawnedTutorialPowerup = powerup.gameObject.transform;
            StartNextStep();
        }
    }

    void OnTutorialOdiePowerupSpawned(Powerup powerup)
    {
        // The same as the invisibility handler, but for the ODIE powerup type.
        if (currentLevelType == TutorialLevelType.POWERUP_ODIE && powerup.powerType == PowerupConfigData.Type.ODIE && !this.isFinishedStep(TutorialStep.POWERUP_ODIE_STEP_1))
        {
            spawnedTutorialPowerup = powerup.gameObject.transform;
            StartNextStep();
        }
    }

    void OnPowerUpStarted(Powerup powerup)
    {
        // Any powerup that starts before POWERUP_INVISIBILITY_STEP_1 is finished ends the current
        // step.
        if (currentLevelType == TutorialLevelType.POWERUP_INVISIBILITY && !this.isFinishedStep(TutorialStep.POWERUP_INVISIBILITY_STEP_1))
        {
            this.CurrentStepFinished();
        }
    }

    /// <summary>
    /// The method is removed before it is added, so the chain never holds two copies. The fade
    /// starts from the mask's current alpha, so an interrupted fade-out continues upward from where
    /// it stopped.
    /// </summary>
    void OnTutorialStepStarted(TutorialStep step)
    {
        if (enableOverlayMask)
        {
            currentOverlayAlpha = overlayMask.color.a;
            updater -= FadeInOverlay;
            updater += FadeInOverlay;
        }
    }

    void OnTutorialStepFinished(TutorialStep step)
    {
        // Starts a fade-out from the current alpha, using the same remove-then-add guard as the
        // fade-in.
        if (enableOverlayMask && !relatedWithNextStep)
        {
            currentOverlayAlpha = overlayMask.color.a;
            updater -= FadeOutOverlay;
            updater += FadeOutOverlay;
        }
        // After BEAM_2 the alpha is set to 0, so the fade-out ends on its next frame. The next
        // step starts 0.1 unscaled seconds later, after CurrentStepFinished has cleared
        // currentStep.
        if (step == TutorialStep.BEAM_2)
        {
            Color tempColor = new Color(overlayMask.color.r, overlayMask.color.g, overlayMask.color.b, 0);
            overlayMask.color = tempColor;
            currentOverlayAlpha = overlayMask.color.a;
            updater -= FadeOutOverlay;
            updater += FadeOutOverlay;
            StartCoroutine(WaitToStartNextStepUnscaledTime(0.1f));
        }
    }

    /// <summary>
    /// Before STOP_LEAVING_STEP_1 is done, the blinking patron is stored and the per-frame wait is
    /// started. After it is done, another patron that starts blinking gets the one-off leaving
    /// message.
    /// </summary>
    void OnPatronStartedBlinking(Patron patron)
    {
        if (currentLevelType == TutorialLevelType.STOP_LEAVING)
        {
            if (!this.isFinishedStep(TutorialStep.STOP_LEAVING_STEP_1))
            {
                this.leavingPatron = patron;
                updater -= this.WaitToPatronReallyStartBlinking;
                updater += this.WaitToPatronReallyStartBlinking;
            }
            else if (currentStep == TutorialStep.NONE && !this.isFinishedUnsequencedStep(TutorialStep.UNSEQUENCED_STEP_LEAVING) && patron != this.leavingPatron)
            {
                this.StartUnsequencedStep(TutorialStep.UNSEQUENCED_STEP_LEAVING);
            }
        }
    }

    void OnPatronLeft(Patron patron)
    {
        // Starts STOP_LEAVING_STEP_2 when a patron leaves, but only if every earlier listed step
        // is finished and STEP_2 is not.
        if (currentLevelType == TutorialLevelType.STOP_LEAVING && this.allPreviousStepsFinished(TutorialStep.STOP_LEAVING_STEP_2) && !this.isFinishedStep(TutorialStep.STOP_LEAVING_STEP_2))
        {
            this.leavingPatron = patron;
            this.StartNextStep();
        }
    }

    void OnShowEndScreen(Game.LevelEndCause reasonForLevelEnd)
    {
        // Ends whatever step is showing, even when currentStep is NONE, and clears the animator
        // triggers.
        this.CurrentStepFinished();
        ResetAllAnimationTriggers();
    }

    void OnWatcherWarningShown()
    {
    }

    void OnCaught()
    {
    }

    void OnPatronVisuallyAngeredAtTheBeginningLevel(Patron patron)
    {
    }

    void OnPowerUpBlink(Powerup powerup)
    {
    }

    void OnHeroSavedFromBeam()
    {
    }

    void OnLevelTimeDroppedBelowTutorialLimit()
    {
    }

    void OnLevelFailed(Game.LevelEndCause endCause)
    {
        // Only a time-out failure shows the reminder, and only if no step is current at that
        // moment.
        if (endCause == Game.LevelEndCause.FAIL_TIME_OUT)
        {
            this.StartUnsequencedStep(TutorialStep.REMINDER_LEVEL_FAILED_DUE_TIME_OUT);
        }
    }

    void OnPatronBlockingStarted(Patron patron)
    {
        // The first blocking patron becomes the NO_FOOD_STEP_1 target. Later blocks show the
        // unsequenced message until that message has been finished once.
        if (currentLevelType == TutorialLevelType.NO_FOOD)
        {
            if (!this.isFinishedStep(TutorialStep.NO_FOOD_STEP_1))
            {
                this.patronPos = patron.transform;
                StartNextStep();
            }
            else if (!this.isFinishedUnsequencedStep(TutorialStep.UNSEQUENCED_STEP_NO_FOOD))
            {
                this.StartUnsequencedStep(TutorialStep.UNSEQUENCED_STEP_NO_FOOD);
            }
        }
    }

    void OnTutorialLevelAnimInFinised()
    {
    }

    /// <summary>
    /// Restores the head and curved tail that SUMMON_TOM_STEP_2 swapped, so the next step shows Tom
    /// normally.
    /// </summary>
    void OnTutorialLevelAnimOutFinised()
    {
        if (tomHead.activeSelf == false)
        {
            tomHead.SetActive(true);
        }
        if (tailCurved.activeSelf == false)
        {
            tailCurved.SetActive(true);
        }
        if (tailStreight.activeSelf == true)
        {
            tailStreight.SetActive(false);
        }
    }
    #endregion
    #region Public Members

    //MainStep1
    public Text baloonText;
    /// <summary>
    /// Scaled up in MAIN_STEP_1 and scaled down when the first feeding starts.
    /// </summary>
    public Transform secondBaloon;
    public Transform tutorialHand;

    //AngerStep3,BeamStep2
    public Transform tutorialArrow;

    //TimerStep1
    public RectTransform timerRectTransform;

    //HungerStep1
    public RectTransform hungerBarRectTransform;

    //SummonTom, NoFood
    public RectTransform summonTomButtonRectTransform;
    /// <summary>
    /// Moved to a named locator at the start of every step.
    /// </summary>
    public Transform headAndBaloon;
    public Animator TutorialGameAnimator;
    public Animator TutorialTomAnimator;
    /// <summary>
    /// The same GameObject has a Button, whose interactable state the fade methods switch on and
    /// off.
    /// </summary>
    public Image overlayMask;
    /// <summary>
    /// Its CalculateAndSetHeight is called right before each popup-in trigger.
    /// </summary>
    public TutorialBaloon tutorialBaloon;
    public GameObject tomHead;
    public GameObject tailCurved;
    public GameObject tailStreight;
    #endregion

    #region Private Members
    /// <summary>
    /// Working alpha for the fades. It is copied from the mask colour whenever a fade starts.
    /// </summary>
    float currentOverlayAlpha;
    TutorialLevelType currentLevelType = TutorialLevelType.NONE;
    TutorialStep currentStep = TutorialStep.NONE;
    int currentStepIndex = 0;
    /// <summary>
    /// Set per step in StartNextStep or StartUnsequencedStep and read later by the fade methods and
    /// the click handler.
    /// </summary>
    bool enableOverlayMask = false;
    bool pauseGameInThisStep = false;
    bool enableClickOnOverlay = false;
    bool finishStepOnClickOnOverlay = false;
    bool relatedWithNextStep = false;
    bool allStepsInLevelFinished = false;
    /// <summary>
    /// Created in the step switch and started after it. CurrentStepFinished stops it.
    /// </summary>
    IEnumerator currentStepCoroutine = null;
    IEnumerator autoDismissCoroutine = null;
    /// <summary>
    /// Written by the TIMER, SUMMON_TOM and HUNGER cases just before they are passed on, so no
    /// value carries between steps.
    /// </summary>
    float offsetX = 0, offsetY = 0;
    /// <summary>
    /// Set by MAIN_STEP_1, OnAlertWatcher and OnPatronBlockingStarted, so it holds the target of
    /// the most recent of these.
    /// </summary>
    private Transform patronPos;
    private Transform angredPatronVisualEffects;
    /// <summary>
    /// A single slot, so it holds the original z of the last element shifted.
    /// </summary>
    private float memorizedZ;
    private Transform featuredElement;
    private Transform warningMarkTransform;
    private Transform beamTransform;
    private Transform spawnedTutorialPowerup;
    private Patron leavingPatron;
    private bool powerupBlinkStarted = false;
    /// <summary>
    /// Steps ever started through StartUnsequencedStep. It decides how CurrentStepFinished records
    /// a step.
    /// </summary>
    List<TutorialStep> unsequencedSteps = new List<TutorialStep>();
    List<TutorialStep> reminders = new List<TutorialStep>();
    List<TutorialStep> finishedSteps = new List<TutorialStep>();
    List<TutorialStep> finishedUnsequencedSteps = new List<TutorialStep>();
    GoTweenConfig _tweenConfig;
    /// <summary>
    /// Shared by every unscaled wait, so each one restarts from the value it last wrote.
    /// </summary>
    float start;//for saving unscaled time
    Vector3 tmpPos = new Vector3();
    Vector3 newPos = new Vector3();
    #endregion
}
