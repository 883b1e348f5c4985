/*
 * On the gameplay-started signal it queues the level's power-up configs, and Update counts down
 * each spawnDelay before placing a pickup at a random free seat. Take and UseSummonTom both go
 * through StartPower, which keeps at most one activePower, changes the hero and sets timeLeft.
 * Finish undoes that change, counts the use, dispatches the finished signal and destroys the
 * power-up's object. The ticking flag, set by the arrival signals, decides whether the timer runs.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

/// <summary>
/// Brings the level's power-ups into play and runs them. The level's power-ups appear one after
/// another at free seats; a tapped one runs for its duration (plus the outfit's bonus), one at a
/// time. Odie's and Tom's time runs from their arrival at the watcher. Summon Tom is used from the
/// inventory.
/// </summary>
public class PowerupManager : GameView
{
    [Inject]
    public PowerUpStarted powerUpStarted { get; set; }

    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }

    [Inject]
    public PowerUpTimerUpdated powerUpTimerUpdated { get; set; }

    [Inject]
    public PowerUpBlink powerUpBlink { get; set; }

    [Inject]
    public OdieArrived odieArrived { get; set; }

    [Inject]
    public TomRunStarted tomRunStarted { get; set; }

    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }

    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }

    [Inject]
    public TutorialInvisibilityPowerupSpawned tutorialInvisibilityPowerupSpawned { get; set; }

    [Inject]
    public TutorialOdiePowerupSpawned tutorialOdiePowerupSpawned { get; set; }

    [Inject]
    public GameplayStarted gameplayStarted { get; set; }

    [Inject]
    public PowerupConfigModel powerupConfigModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public OutfitService outfitService { get; set; }

    /// <summary>
    /// The power-up in effect, or null; StartPower sets it and Finish clears it.
    /// </summary>
    public Powerup activePower;

    /// <summary>
    /// Configs still to appear, in level order; only the head's delay is being counted down.
    /// </summary>
    private readonly List<PowerupConfigData> toSpawn = new List<PowerupConfigData>();
    /// <summary>
    /// Seconds until the head of toSpawn appears; after each spawn it is reset from the next
    /// config's spawnDelay.
    /// </summary>
    private float spawnIn;
    /// <summary>
    /// Seconds left on activePower. It can dip below zero on the last frame; the timer signal
    /// clamps it to zero.
    /// </summary>
    private float timeLeft;
    /// <summary>
    /// False while an ODIE or TOM power waits for its arrival signal; Update skips the countdown
    /// then.
    /// </summary>
    private bool ticking;
    /// <summary>
    /// Makes the blink signal fire once per power-up; StartPower resets it.
    /// </summary>
    private bool blinked;

    protected override void Start()
    {
        base.Start();
        // Listeners are added in Start and removed in OnDestroy, so signals dispatched before
        // Start are not seen.
        gameplayStarted.AddListener(OnGameplayStarted);
        odieArrived.AddListener(StartTicking);
        tomDanceStarted.AddListener(StartTicking);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        gameplayStarted.RemoveListener(OnGameplayStarted);
        odieArrived.RemoveListener(StartTicking);
        tomDanceStarted.RemoveListener(StartTicking);
    }

    void Update()
    {
        // The spawn delay and the power-up timer both freeze while there is no game or it is not
        // PLAYING; no time is subtracted for those frames.
        if (Game.game == null || Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        if (toSpawn.Count > 0)
        {
            spawnIn -= Time.deltaTime;
            // Delays chain from the previous spawn: spawnDelay values 5 and 3 place pickups after
            // 5 and 8 seconds of playing time.
            if (spawnIn <= 0f)
            {
                Spawn(toSpawn[0]);
                toSpawn.RemoveAt(0);
                if (toSpawn.Count > 0)
                {
                    spawnIn = toSpawn[0].spawnDelay;
                }
            }
        }
        // Unity's object test also treats a destroyed Powerup as absent.
        if (!activePower || !ticking)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        powerUpTimerUpdated.Dispatch(activePower, Mathf.Max(timeLeft, 0f));
        // blinkTime is measured in remaining seconds: with duration 10 and blinkTime 3, the blink
        // fires on the first frame timeLeft is 3 or less.
        if (!blinked && timeLeft <= activePower.config.blinkTime)
        {
            blinked = true;
            powerUpBlink.Dispatch(activePower);
        }
        // Finish runs on the same frame that already dispatched a timer update of 0.
        if (timeLeft <= 0f)
        {
            Finish();
        }
    }

    /// <summary>
    /// The player takes the power-up lying at a seat.
    /// </summary>
    public void Take(Pickup pickup)
    {
        // Outside PLAYING the take is ignored and the pickup stays at its seat.
        if (Game.game.state != Game.State.PLAYING)
        {
            return;
        }
        // Freeing the seat makes it a candidate again for later spawns.
        pickup.seat.hasPickup = false;
        pickup.seat.pickup = null;
        // The pickup is only deactivated here; Finish destroys this same object when the power
        // ends.
        pickup.gameObject.SetActive(false);
        StartPower(pickup.GetComponent<Powerup>());
    }

    /// <summary>
    /// The player uses one SummonTom from the inventory: Tom runs in and dances before the watcher.
    /// </summary>
    public void UseSummonTom()
    {
        // Nothing is spent unless the game is PLAYING and at least one SummonTom is held.
        if (Game.game.state != Game.State.PLAYING || !inventoryStateModel.HasItem("SummonTom"))
        {
            return;
        }
        // A negative increase spends one SummonTom and also saves the inventory.
        inventoryStateModel.IncreaseQuantity("SummonTom", -1);
        // Tom has no pickup, so a bare GameObject carries the Powerup; Finish destroys it like a
        // spawned one.
        Powerup tom = new GameObject("SummonTom").AddComponent<Powerup>();
        tom.powerType = PowerupConfigData.Type.TOM;
        tom.config = powerupConfigModel.GetConfig("SummonTom");
        StartPower(tom);
        // Sent after StartPower, so Tom's timer is already set but stays paused until
        // tomDanceStarted.
        tomRunStarted.Dispatch();
    }

    /// <summary>
    /// Ends the active power-up at once.
    /// </summary>
    public void ForcePowerupQuitOnReviveStart()
    {
        if (activePower)
        {
            Finish();
        }
    }

    private void OnGameplayStarted()
    {
        // Every id in the level's list is queued in order, duplicates included.
        foreach (string id in Game.game.level.powerups)
        {
            toSpawn.Add(powerupConfigModel.GetConfig(id));
        }
        if (toSpawn.Count > 0)
        {
            // Only the first delay is armed here; Update arms each next one after a spawn.
            spawnIn = toSpawn[0].spawnDelay;
        }
    }

    /// <summary>
    /// The power-up appears at a random seat that has none.
    /// </summary>
    private void Spawn(PowerupConfigData config)
    {
        // Only seats without a pickup are candidates. The int overload of Random.Range excludes
        // its upper bound, so the index always falls within the list.
        List<Seat> free = Game.game.allSeats.FindAll(s => !s.hasPickup);
        Seat seat = free[Random.Range(0, free.Count)];
        GameObject go = Instantiate(Resources.Load("Prefabs/Pickup") as GameObject, seat.visual.position, Quaternion.identity);
        go.name = config.id;
        Pickup pickup = go.GetComponent<Pickup>();
        pickup.seat = seat;
        // Marking the seat keeps later spawns off it until Take frees it.
        seat.hasPickup = true;
        seat.pickup = pickup;
        Powerup power = go.GetComponent<Powerup>();
        power.powerType = config.type;
        power.config = config;

        // Both analytics calls receive the power type as its enum name.
        Game.game.CountNumberOfPowerUpsSpawn(config.type.ToString());
        Game.game.PowerLevelForAnalytic(config.type.ToString(), config.id);
        TutorialLevel.TutorialLevelType tutorialType = Game.game.level.tutorialType;
        // A tutorial signal fires only when the level's tutorial type matches the spawned power's
        // type.
        if (tutorialType == TutorialLevel.TutorialLevelType.POWERUP_INVISIBILITY && config.type == PowerupConfigData.Type.INVISIBILITY)
        {
            tutorialInvisibilityPowerupSpawned.Dispatch(power);
        }
        else if (tutorialType == TutorialLevel.TutorialLevelType.POWERUP_ODIE && config.type == PowerupConfigData.Type.ODIE)
        {
            tutorialOdiePowerupSpawned.Dispatch(power);
        }
    }

    /// <summary>
    /// A power-up taken while another runs ends that one first.
    /// </summary>
    private void StartPower(Powerup power)
    {
        // Ending the running power first undoes its effect before the new one changes the hero, so
        // effects never stack.
        if (activePower)
        {
            Finish();
        }
        activePower = power;
        // The outfit bonus is added to the configured duration: duration 8 with a bonus of 2 gives
        // 10 seconds.
        timeLeft = power.config.duration + outfitService.GetModedPowerDuration(power.powerType);
        blinked = false;
        // ODIE and TOM start paused; StartTicking, on odieArrived or tomDanceStarted, begins their
        // countdown.
        ticking = power.powerType != PowerupConfigData.Type.ODIE && power.powerType != PowerupConfigData.Type.TOM;
        Hero hero = Game.game.hero;
        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                hero.invisible = true;
                break;
            case PowerupConfigData.Type.LASAGNA:
                // LASAGNA divides mealDuration and POOKIE multiplies speed by config.value, and
                // Finish applies the inverse: with value 2, a meal duration of 4 becomes 2 and
                // later returns to 4.
                hero.mealDuration /= power.config.value;
                break;
            case PowerupConfigData.Type.POOKIE:
                hero.speed *= power.config.value;
                break;
        }
        powerUpStarted.Dispatch(power);
    }

    /// <summary>
    /// Either arrival signal resumes the countdown of whichever power is active, whatever its type.
    /// </summary>
    private void StartTicking()
    {
        ticking = true;
    }

    /// <summary>
    /// The active power-up ends: its effect is undone, it counts as used, and it goes.
    /// </summary>
    private void Finish()
    {
        Powerup power = activePower;
        // activePower is cleared before any signal goes out, so handlers of tomDanceEnded or
        // powerUpFinished see no active power.
        activePower = null;
        Hero hero = Game.game.hero;
        switch (power.powerType)
        {
            case PowerupConfigData.Type.INVISIBILITY:
                hero.invisible = false;
                break;
            case PowerupConfigData.Type.LASAGNA:
                // Multiplying by the same config.value reverses the division made in StartPower.
                hero.mealDuration *= power.config.value;
                break;
            case PowerupConfigData.Type.POOKIE:
                hero.speed /= power.config.value;
                break;
            case PowerupConfigData.Type.TOM:
                // Only TOM announces its end here; ODIE has no undo step.
                tomDanceEnded.Dispatch();
                break;
        }
        Game.game.CountNumberOfPowerUpsUsed(power.powerType.ToString());
        powerUpFinished.Dispatch(power);
        // Removes the pickup, or the bare SummonTom object, together with its Powerup.
        Destroy(power.gameObject);
    }
}
