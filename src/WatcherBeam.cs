/*
 * Runs the watcher's beam as a three-phase cycle driven from Update: PAUSE waits a random time,
 * WARNING shows the watcher's warning for a fixed time, and SWEEP shows the beam's visual child
 * and checks the hero every frame until its time runs out. The cycle then starts again. timeLeft
 * holds the countdown, and current holds the beam chosen when the pause began, so all three phases
 * take their timings from one description. Injected signals start and end distraction, reset the
 * cycle after a revive and stop the beam on a win.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;

/// <summary>
/// The watcher's beam, sweeping the class for an exposed hero. After a pause the watcher warns,
/// then sweeps with a beam picked by weight: an alert beam after a student alerted him, else a
/// normal one. Runs only while the level is played and not paused, and not while the watcher is
/// distracted.
/// </summary>
public class WatcherBeam : GameView
{
    [Inject]
    public AlertWatcher alertWatcher { get; set; }

    [Inject]
    public SuppressedWatcherAlert suppressedWatcherAlert { get; set; }

    [Inject]
    public WatcherWarningShown watcherWarningShown { get; set; }

    [Inject]
    public WatcherSpreadingNormalBeam watcherSpreadingNormalBeam { get; set; }

    [Inject]
    public WatcherSpreadingAlertBeam watcherSpreadingAlertBeam { get; set; }

    [Inject]
    public Caught caught { get; set; }

    [Inject]
    public HeroSavedFromBeam heroSavedFromBeam { get; set; }

    [Inject]
    public OdieArrived odieArrived { get; set; }

    [Inject]
    public PowerUpFinished powerUpFinished { get; set; }

    [Inject]
    public TomDanceStarted tomDanceStarted { get; set; }

    [Inject]
    public TomDanceEnded tomDanceEnded { get; set; }

    [Inject]
    public ReviveSuccess reviveSuccess { get; set; }

    [Inject]
    public LevelWon levelWon { get; set; }

    /// <summary>
    /// Where the beam stands while sweeping; EndSweep parks it 1000 units further along z and Sweep
    /// brings it back here.
    /// </summary>
    public Vector3 originalPosition;
    /// <summary>
    /// beams feeds the pick at every pause, and alertBeams replaces that pick at warning time after
    /// an alert. An empty list makes Pick throw, because it then indexes from[-1].
    /// </summary>
    public List<WatcherBeamDescription> beams = new List<WatcherBeamDescription>();
    public List<WatcherBeamDescription> alertBeams = new List<WatcherBeamDescription>();

    private enum Phase
    {
        PAUSE,
        WARNING,
        SWEEP
    }

    private Watcher watcher;
    private Phase phase;
    /// <summary>
    /// Seconds left in the current phase; Update only subtracts frame time while play runs, so
    /// pausing or distraction freezes it.
    /// </summary>
    private float timeLeft;
    private WatcherBeamDescription current;
    private bool alerted;
    /// <summary>
    /// Once set it is never cleared in this class, so every later alert is ignored for the life of
    /// this beam.
    /// </summary>
    private bool alertSuppressed;
    private bool distracted;
    /// <summary>
    /// Makes heroSavedFromBeam fire only once per sweep; Sweep clears it.
    /// </summary>
    private bool heroSaved;

    protected override void Start()
    {
        base.Start();
        watcher = GetComponentInParent<Watcher>();
        alertWatcher.AddListener(OnAlertWatcher);
        suppressedWatcherAlert.AddListener(OnSuppressedWatcherAlert);
        odieArrived.AddListener(OnOdieArrived);
        powerUpFinished.AddListener(OnPowerUpFinished);
        tomDanceStarted.AddListener(OnTomDanceStarted);
        tomDanceEnded.AddListener(OnTomDanceEnded);
        caught.AddListener(OnCaught);
        reviveSuccess.AddListener(OnReviveSuccess);
        levelWon.AddListener(OnLevelWon);
        // StartPause picks the first beam here, so beams must already be filled when Start runs.
        StartPause();
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        // The same listeners added in Start are removed, so the signals no longer call a destroyed
        // beam.
        alertWatcher.RemoveListener(OnAlertWatcher);
        suppressedWatcherAlert.RemoveListener(OnSuppressedWatcherAlert);
        odieArrived.RemoveListener(OnOdieArrived);
        powerUpFinished.RemoveListener(OnPowerUpFinished);
        tomDanceStarted.RemoveListener(OnTomDanceStarted);
        tomDanceEnded.RemoveListener(OnTomDanceEnded);
        caught.RemoveListener(OnCaught);
        reviveSuccess.RemoveListener(OnReviveSuccess);
        levelWon.RemoveListener(OnLevelWon);
    }

    void Update()
    {
        // Nothing counts down while there is no game, it is not PLAYING, it is paused or the
        // watcher is distracted, so timeLeft resumes where it stopped.
        if (Game.game == null || Game.game.state != Game.State.PLAYING || Game.game.isPaused || distracted)
        {
            return;
        }
        timeLeft -= Time.deltaTime;
        // Example: 0.05 s left and a 0.02 s frame leaves 0.03, and the phase goes on. The frame
        // that reaches 0 or less switches phase and drops the overshoot, because each phase sets
        // timeLeft afresh; the hero is not checked on that frame.
        if (timeLeft > 0f)
        {
            if (phase == Phase.SWEEP)
            {
                LookForHero();
            }
            return;
        }
        switch (phase)
        {
            case Phase.PAUSE:
                Warn();
                break;
            case Phase.WARNING:
                Sweep();
                break;
            case Phase.SWEEP:
                // EndSweep must run before StartPause, because it hides current's visual and
                // StartPause replaces current.
                EndSweep();
                watcher.StopWatching();
                StartPause();
                break;
        }
    }

    /// <summary>
    /// One of the beams, each as likely as its weight.
    /// </summary>
    private static WatcherBeamDescription Pick(List<WatcherBeamDescription> from)
    {
        // Example: weights 1 and 3 give a total of 4, and a roll of 2.5 leaves 1.5 after the
        // first, so the second is returned; it wins 3 times in 4. Unity's float Random.Range can
        // return total itself, which leaves roll at exactly 0, so the last entry is the fallback.
        // A weight-0 beam is chosen only as that fallback.
        float total = 0f;
        foreach (WatcherBeamDescription beam in from)
        {
            total += beam.weight;
        }
        float roll = Random.Range(0f, total);
        foreach (WatcherBeamDescription beam in from)
        {
            roll -= beam.weight;
            if (roll < 0f)
            {
                return beam;
            }
        }
        return from[from.Count - 1];
    }

    private void StartPause()
    {
        phase = Phase.PAUSE;
        // The beam is picked when the pause starts because the pause length comes from that beam's
        // own min and max.
        current = Pick(beams);
        timeLeft = Random.Range(current.config.pause.min, current.config.pause.max);
    }

    private void Warn()
    {
        // An alert that came during the pause swaps in an alert beam and is used up; alerts
        // arriving after this wait for the next warning.
        if (alerted)
        {
            alerted = false;
            current = Pick(alertBeams);
        }
        phase = Phase.WARNING;
        timeLeft = current.config.warningDuration;
        watcher.StartWarning();
        watcherWarningShown.Dispatch();
    }

    private void Sweep()
    {
        phase = Phase.SWEEP;
        timeLeft = current.config.sweepDuration;
        heroSaved = false;
        transform.position = originalPosition;
        // The config's visual must name a child of this object, since Transform.Find returns null
        // when nothing matches.
        transform.Find(current.config.visual).gameObject.SetActive(true);
        watcher.StartWatching();
        // The signal depends on list membership: a description that is also in alertBeams counts
        // as alert even when it was picked from beams.
        if (alertBeams.Contains(current))
        {
            watcherSpreadingAlertBeam.Dispatch();
        }
        else
        {
            watcherSpreadingNormalBeam.Dispatch();
        }
    }

    /// <summary>
    /// The beam goes back out of view.
    /// </summary>
    private void EndSweep()
    {
        transform.position = originalPosition + new Vector3(0f, 0f, 1000f);
        transform.Find(current.config.visual).gameObject.SetActive(false);
    }

    private void LookForHero()
    {
        Hero hero = Game.game.hero;
        // While a sweep runs, caught is dispatched on every frame that finds the hero exposed and
        // visible; an invisible hero only triggers heroSavedFromBeam once per sweep.
        if (!hero.IsExposed)
        {
            return;
        }
        if (!hero.invisible)
        {
            caught.Dispatch();
        }
        else if (!heroSaved)
        {
            heroSaved = true;
            heroSavedFromBeam.Dispatch();
        }
    }

    /// <summary>
    /// A warning or a sweep under way stops, and the watcher waits for the distraction to end.
    /// </summary>
    private void StartDistraction()
    {
        // In PAUSE nothing is shown yet, so only a warning or a sweep needs the watcher reset, and
        // a sweep also hides its beam first.
        if (phase != Phase.PAUSE)
        {
            if (phase == Phase.SWEEP)
            {
                EndSweep();
            }
            watcher.ResetWatcher();
        }
        // timeLeft and current are left as they are, but both end handlers call StartPause, which
        // replaces them.
        distracted = true;
    }

    private void OnAlertWatcher(Patron patron)
    {
        // The patron argument is not used; once alerts are suppressed this never sets the flag
        // again.
        alerted = !alertSuppressed;
    }

    private void OnSuppressedWatcherAlert()
    {
        // A pending alert is dropped as well, so the next warning uses the normal beam.
        alertSuppressed = true;
        alerted = false;
    }

    private void OnOdieArrived()
    {
        StartDistraction();
        watcher.Distract();
    }

    private void OnPowerUpFinished(Powerup power)
    {
        // Only the end of the ODIE power-up ends the distraction, and only while one is under way;
        // other power-ups finishing change nothing.
        if (power.powerType == PowerupConfigData.Type.ODIE && distracted)
        {
            distracted = false;
            watcher.EndDistraction();
            StartPause();
        }
    }

    private void OnTomDanceStarted()
    {
        StartDistraction();
        watcher.StartDancing();
    }

    private void OnTomDanceEnded()
    {
        if (distracted)
        {
            distracted = false;
            watcher.EndDancing();
            StartPause();
        }
    }

    private void OnCaught()
    {
        watcher.StartFailAnimation();
    }

    /// <summary>
    /// After a revive the watcher starts over from a pause.
    /// </summary>
    private void OnReviveSuccess(int additionalTime)
    {
        // additionalTime is not used. Unlike StartDistraction, the watcher is reset even from
        // PAUSE, and the cycle restarts with a new pick.
        if (phase == Phase.SWEEP)
        {
            EndSweep();
        }
        watcher.ResetWatcher();
        StartPause();
    }

    private void OnLevelWon(bool massiveWin)
    {
        // massiveWin makes no difference here; a running sweep is hidden before the win animation.
        if (phase == Phase.SWEEP)
        {
            EndSweep();
        }
        watcher.StartWinAnimation();
    }
}
