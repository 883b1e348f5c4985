/*
 * Drives a character through a single appearance tied to the ODIE power-up. When that power-up
 * starts, the character runs in to a watching spot and plays the distract animation and sound
 * while the power lasts. When it ends, the character packs up, runs off and sits. The state
 * property setter is the one place that changes behaviour: it rebuilds the updater delegate that
 * Update calls every frame and fires the matching animator triggers. Each per-state method moves
 * the character or advances the shared counter timer, then sets the next state itself, so the run
 * goes INTRO, UNPACK, IDLE, then PACK, OUTRO, NONE.
 */
using strange.extensions.injector.api;
using System;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Odie : GameView
{
    /// <summary>
    /// NONE leaves the character inert, and the other values follow each other in declaration order
    /// during one appearance.
    /// </summary>
    private enum State
    {
        NONE,

        INTRO,
        UNPACK,
        IDLE,
        PACK,
        OUTRO
    }

    delegate void VoidDelegate();

    public Animator    animator;
    public float       runSpeed = 1;

    /// <summary>
    /// step is the distance allowed this frame. counter accumulates seconds in UNPACK, IDLE and
    /// PACK and is zeroed on each timed transition.
    /// </summary>
    float step;
    float counter;

    /// <summary>
    /// All three points share y and z, so movement is purely along x: 10 to 4 on the way in (6
    /// units), then 4 to -10 on the way out (14 units).
    /// </summary>
    Vector3     startPosition       = new Vector3(10, 12.05f, 95.08f);
    Vector3     watcherPosition     = new Vector3(4, 12.05f, 95.08f);
    Vector3     endPosition         = new Vector3(-10, 12.05f, 95.08f);
    Vector3     desiredPosition;


    /// <summary>
    /// Holds the per-frame behaviour: DoNothing plus at most one state method, so Update never
    /// invokes an empty delegate once Start has run.
    /// </summary>
    VoidDelegate        updater;
    State               _state;


    //---------------------------------------------------------------------
    // INJECT
    //---------------------------------------------------------------------

    [Inject] public PowerUpStarted powerUpStarted { get; set; }
    [Inject] public PowerUpFinished powerUpFinished { get; set; }
    [Inject] public OdieArrived odieArrived { get; set; }
    [Inject] public SoundManager soundManager { get; set; }


    //---------------------------------------------------------------------
    // INIT
    //---------------------------------------------------------------------

    //---------------------------------------------------------------------
    protected override void Start()
    {
        base.Start();

        // Gives updater a target before any power-up arrives, because Update calls it without
        // checking.
        updater += DoNothing;

        powerUpStarted.AddListener(OnPowerStart);
        powerUpFinished.AddListener(OnPowerEnd);
    }

    //---------------------------------------------------------------------
    protected override void OnDestroy()
    {
        base.OnDestroy();

        updater -= DoNothing;

        // Unsubscribing stops the power-up signals from calling into a destroyed object.
        powerUpStarted.RemoveListener(OnPowerStart);
        powerUpFinished.RemoveListener(OnPowerEnd);
    }


    void OnPowerStart(Powerup power)
    {
        if (power.powerType == PowerupConfigData.Type.ODIE)
        {
            state = State.INTRO;
        }
    }

    void OnPowerEnd(Powerup power)
    {
        if (power.powerType == PowerupConfigData.Type.ODIE)
        {
            state = State.PACK;
            // The setter does not touch counter, so it is zeroed here to give Pack a full 0.53
            // seconds before OUTRO.
            counter = 0;
        }
    }

    //---------------------------------------------------------------------
    // UPDATE
    //---------------------------------------------------------------------
    void Update()
    {
        updater();
    }


    /// <summary>
    /// Setting the state first discards the previous updater, then applies the new state's one-off
    /// setup and attaches its per-frame method. NONE and any unlisted value fall to the default
    /// branch, which keeps only DoNothing.
    /// </summary>
    State state
    {
        get
        {
            return _state;
        }
        set
        {
            updater = null;
            updater += DoNothing;

            switch (value)
            {
                case State.INTRO:
                    transform.position = startPosition;
                    desiredPosition = watcherPosition;

                    animator.SetTrigger("run");

                    updater += Intro;
                    break;

                case State.UNPACK:
                    animator.SetTrigger("distract");
                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupOdieDistract, SoundLayer.Music, true);

                    updater += Unpack;
                    break;

                case State.IDLE:
                    soundManager.PlaySound(CustomSoundMapping.Map.PowerupOdieDistract, SoundLayer.Music, true);

                    updater += Idle;
                    break;

                case State.PACK:
                    animator.SetTrigger("nodistract");
                    updater += Pack;
                    break;

                case State.OUTRO:
                    desiredPosition = endPosition;
                    // Snaps to the watching spot before leaving, so the run-off always starts at x
                    // 4 and covers 14 units.
                    transform.position = watcherPosition;

                    updater += Outro;
                    break;

                default:
                    updater = null;
                    updater += DoNothing;
                    break;
            }

            _state = value;
        }
    }

    void DoNothing()
    {

    }

    void Intro()
    {
        step = runSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

        // MoveTowards returns the target exactly once it is within step, so the zero comparison is
        // reached; at runSpeed 1 the 6-unit approach takes about 6 seconds.
        if (Vector3.Distance(transform.position, desiredPosition) == 0)
        {
            state = State.UNPACK;
            counter = 0;

            // Arrival is signalled once, after the switch to UNPACK has already replaced the Intro
            // updater.
            odieArrived.Dispatch();
        }
    }

    void Unpack()
    {
        counter += Time.deltaTime;
        if (counter >= 0.53f)
        {
            state = State.IDLE;
            counter = 0;
        }
    }

    void Idle()
    {
        counter += Time.deltaTime;
        if (counter >= 0.93f)
        {
            counter = 0;
            // The int overload of Random.Range excludes its upper bound, so every 0.93 seconds
            // distractSelector receives 0, 1 or 2.
            animator.SetFloat("distractSelector", UnityEngine.Random.Range(0, 3));
        }
    }

    void Pack()
    {

        counter += Time.deltaTime;
        if (counter >= 0.53f)
        {
            state = State.OUTRO;
            counter = 0;
        }
    }

    void Outro()
    {
        step = runSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, desiredPosition, step);

        if (Vector3.Distance(transform.position, desiredPosition) == 0)
        {
            animator.SetTrigger("sit");
            // Ending in NONE restores the do-nothing updater until the next ODIE power-up starts.
            state = State.NONE;
        }
    }

}
