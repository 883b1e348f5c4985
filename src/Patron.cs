/*
 * Keeps each student's state in its own fields (mealsTaken, blinking, left) and reads the shared
 * Game.game for the play state, the hero and the blinking limit. Touches hand the student to the
 * hero's Hold and Release, and TakeMeal counts each meal the hero takes from it. Update runs the
 * blinking and leaving only while the game is playing. Each change of state is announced through
 * the injected signals instead of calls to other objects.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A student at a seat. The player holds on it to cheat from it. Each meal taken annoys it: at its
/// config's patience it turns angry and alerts the watcher; with its food gone it blocks. When the
/// game allows, it starts blinking and, unless tapped, leaves after the announcement. At the
/// level's end it turns around after its turnDelay.
/// </summary>
public class Patron : GameView, IPointerDownHandler, IPointerUpHandler
{
    [Inject]
    public PatronSwitchMood patronSwitchMood { get; set; }

    [Inject]
    public PatronAngered patronAngered { get; set; }

    [Inject]
    public AlertWatcher alertWatcher { get; set; }

    [Inject]
    public PatronStartedBlinking patronStartedBlinking { get; set; }

    [Inject]
    public PatronLeft patronLeft { get; set; }

    [Inject]
    public PatronBlockingStarted patronBlockingStarted { get; set; }

    [Inject]
    public LevelEndAnimationsStarted levelEndAnimationsStarted { get; set; }

    [Inject]
    public GeneralParameterConfigModel generalParameterConfigModel { get; set; }

    public Seat seat;
    public PatronConfigData config;
    public PatronData data = new PatronData();
    public Transform visual;
    public Transform checkMark;
    public Transform xMark;
    public Transform redGlowWhenLeaving;
    public float turnDelay;

    public int mealsTaken;
    public bool blinking;
    public bool left;
    private float leavingIn;
    private float blinkTime;
    private bool eyesShut;

    public bool HasFood
    {
        // A config food of zero means the food never runs out; a student that has left never has
        // food.
        get { return !left && (config.food == 0 || mealsTaken < config.food); }
    }

    protected override void Start()
    {
        base.Start();
        // Paired with the removal in OnDestroy, so a destroyed student no longer schedules a turn.
        levelEndAnimationsStarted.AddListener(OnLevelEndAnimationsStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        levelEndAnimationsStarted.RemoveListener(OnLevelEndAnimationsStarted);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (left || Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        // A tap during the leaving announcement cancels the leaving before the hold begins.
        if (blinking)
        {
            StopBlinking();
        }
        Game.game.hero.Hold(this);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        Game.game.hero.Release();
    }

    /// <summary>
    /// The hero takes one of this student's meals.
    /// </summary>
    public void TakeMeal()
    {
        mealsTaken++;
        // The mood check makes the anger happen once, and a mealsUntilAngry of zero or less never
        // angers. With food 3 and mealsUntilAngry 2, the second meal angers and the third starts
        // blocking.
        if (data.mood != PatronConfigData.Mood.ANGRY && config.mealsUntilAngry > 0 && mealsTaken >= config.mealsUntilAngry)
        {
            data.mood = PatronConfigData.Mood.ANGRY;
            patronSwitchMood.Dispatch(data.mood, this);
            patronAngered.Dispatch(this);
            alertWatcher.Dispatch(this);
        }
        // Once the food is gone, every further meal taken dispatches blocking again.
        if (!HasFood)
        {
            patronBlockingStarted.Dispatch(this);
        }
    }

    void Update()
    {
        if (left || Game.game == null || Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        if (!blinking)
        {
            if (Game.game.canNextPatronStartBlinking())
            {
                blinking = true;
                blinkTime = 0f;
                eyesShut = false;
                leavingIn = generalParameterConfigModel.GetFloat("LeavingAnnouncementDuration", 3f);
                redGlowWhenLeaving.gameObject.SetActive(true);
                patronStartedBlinking.Dispatch(this);
            }
            // Starting to blink returns at once, so the countdown (3 seconds unless the config
            // says otherwise) begins on the next frame.
            return;
        }
        leavingIn -= Time.deltaTime;
        blinkTime += Time.deltaTime;
        // A blink every half second: the visual is squashed flat for its first tenth.
        bool shut = Mathf.Repeat(blinkTime, 0.5f) < 0.1f;
        // The height is set only when the eyes change, not on every frame.
        if (shut != eyesShut)
        {
            eyesShut = shut;
            SetVisualHeight(shut ? 0f : 1f);
        }
        if (leavingIn <= 0f)
        {
            Leave();
        }
    }

    private void SetVisualHeight(float height)
    {
        Vector3 scale = visual.localScale;
        visual.localScale = new Vector3(scale.x, height, scale.z);
    }

    private void StopBlinking()
    {
        blinking = false;
        SetVisualHeight(1f);
        redGlowWhenLeaving.gameObject.SetActive(false);
        Game.game.decreaseBlinkingPatrons();
    }

    private void Leave()
    {
        blinking = false;
        SetVisualHeight(1f);
        left = true;
        redGlowWhenLeaving.gameObject.SetActive(false);
        visual.gameObject.SetActive(false);
        // Clearing the seat's patron frees the seat; this object stays, with its visual hidden.
        seat.patron = null;
        patronLeft.Dispatch(this);
    }

    private void OnLevelEndAnimationsStarted()
    {
        // Invoke finds TurnAround by its name, so renaming that method silently stops the turn.
        Invoke("TurnAround", turnDelay);
    }

    private void TurnAround()
    {
        visual.Rotate(0f, 180f, 0f);
    }
}
