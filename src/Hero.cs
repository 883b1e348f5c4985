using TabTale;
using UnityEngine;

/// <summary>
/// The player's hero. Holding on a student sends it from its seat, the safe zone, to that
/// student, where it takes a meal every mealDuration seconds while held; on release it goes back.
/// Away from the safe zone it is exposed to the watcher's beams. In NOWHERE_TO_RUN it never sits
/// back down.
/// </summary>
public class Hero : GameView
{
    [Inject]
    public FeedingStarted feedingStarted { get; set; }

    [Inject]
    public FeedingEnded feedingEnded { get; set; }

    [Inject]
    public IncreaseScore increaseScore { get; set; }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }

    public GameObject startMarker;
    public Transform visual;
    public GameObject defaultHero;
    public Animator heroAnimator;
    public Animator outfitAnimator;

    public float speed = 10f;
    public float mealDuration = 1f;

    /// <summary>
    /// Set while the invisibility power-up runs: the beams don't see the hero.
    /// </summary>
    public bool invisible;

    public Patron target { get; private set; }

    private bool holding;
    private bool feeding;
    private float mealTimer;

    protected override void Start()
    {
        base.Start();
        reviveSuccess.AddListener(OnReviveSuccess);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        reviveSuccess.RemoveListener(OnReviveSuccess);
    }

    private Vector3 SafeSpot
    {
        get { return startMarker.GetComponent<Seat>().sittingSpot.position; }
    }

    public bool IsAtSafeZone
    {
        get { return Vector3.Distance(transform.position, SafeSpot) < 0.01f; }
    }

    public bool IsExposed
    {
        get { return !IsAtSafeZone; }
    }

    /// <summary>
    /// The player presses on a student.
    /// </summary>
    public void Hold(Patron patron)
    {
        if (!patron.HasFood)
        {
            return;
        }
        if (target != patron)
        {
            StopFeeding(false);
        }
        target = patron;
        holding = true;
    }

    /// <summary>
    /// The player lifts the finger.
    /// </summary>
    public void Release()
    {
        holding = false;
        StopFeeding(false);
        if (Game.game.level.gameMode != GameDefinitions.GameModes.NOWHERE_TO_RUN)
        {
            target = null;
        }
    }

    void Update()
    {
        if (Game.game == null || Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        if (target != null && !target.HasFood)
        {
            Release();
        }
        Vector3 destination = target != null ? target.seat.hotSpots[0].position : SafeSpot;
        transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        heroAnimator.SetBool("walking", transform.position != destination);
        if (!holding || transform.position != destination)
        {
            return;
        }
        if (!feeding)
        {
            feeding = true;
            mealTimer = 0f;
            heroAnimator.SetBool("eating", true);
            feedingStarted.Dispatch(target);
        }
        mealTimer += Time.deltaTime;
        if (mealTimer >= mealDuration)
        {
            Patron fed = target;
            fed.TakeMeal();
            increaseScore.Dispatch(1);
            feeding = false;
            heroAnimator.SetBool("eating", false);
            feedingEnded.Dispatch(fed, true);
        }
    }

    private void StopFeeding(bool cycleFinished)
    {
        if (feeding)
        {
            feeding = false;
            heroAnimator.SetBool("eating", false);
            feedingEnded.Dispatch(target, cycleFinished);
        }
    }

    /// <summary>
    /// After a revive the hero is back in its seat.
    /// </summary>
    private void OnReviveSuccess(int additionalTime)
    {
        holding = false;
        StopFeeding(false);
        target = null;
        transform.position = SafeSpot;
    }
}
