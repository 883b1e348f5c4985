/*
 * Each test starts a level through the GameTest harness and records every beam sweep in sweeps. An
 * entry is the sweep's signal plus the beam looks active at that moment. The test then advances
 * the engine with RunUntil and checks the log, the beam's position, the watcher's animator
 * triggers and how the level ends. Play must come first in each test, because it adds the sweep
 * listeners only after PlayLevel.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The watcher's beams: the warning, the sweep and the catch, the alert beam and the pick by
    /// weight. The invisible hero and the distractions are PowerupTests' subject. Each sweep is
    /// listed by its signal and the beam's look shown, e.g. "alert RedBeam".
    /// </summary>
    public class BeamTests : GameTest
    {
        /// <summary>
        /// Passed as the last argument of every RunUntil and Engine.RunFor call in this class, so
        /// all tests advance the engine in the same steps.
        /// </summary>
        private const float Fast = 0.1f;

        /// <summary>
        /// Filled only by the two listeners that Play adds, one entry per sweep in dispatch order;
        /// each test asserts on its count and contents.
        /// </summary>
        private readonly List<string> sweeps = new List<string>();

        private static WatcherBeam Beam
        {
            get { return Game.game.watcherBeam; }
        }

        private void Play(string levelId)
        {
            PlayLevel(levelId);
            // The look is read when the signal fires, not when the test checks, so each entry
            // shows what the beam displayed as that sweep began.
            Get<WatcherSpreadingNormalBeam>().AddListener(() => sweeps.Add("normal " + Shown()));
            Get<WatcherSpreadingAlertBeam>().AddListener(() => sweeps.Add("alert " + Shown()));
        }

        /// <summary>
        /// Joins the names of the beam's active children in child order. With only NormalBeam
        /// active this gives "NormalBeam", and with every look hidden it gives "", which the first
        /// test uses to detect the end of a sweep.
        /// </summary>
        private static string Shown()
        {
            string shown = "";
            for (int i = 0; i < Beam.transform.childCount; i++)
            {
                Transform look = Beam.transform.GetChild(i);
                shown += look.gameObject.activeSelf ? look.name : "";
            }
            return shown;
        }

        /// <summary>
        /// Warning and sweep last 0.5 each, and the pause has min and max both 1, so it never
        /// varies; only the weight differs between the beams built here.
        /// </summary>
        private static WatcherBeamDescription QuickBeam(string look, float weight)
        {
            WatcherBeamConfigData config = new WatcherBeamConfigData() { visual = look, warningDuration = 0.5f, sweepDuration = 0.5f };
            config.pause = new MinMaxRange() { min = 1f, max = 1f };
            return new WatcherBeamDescription() { config = config, weight = weight };
        }

        [Fact]
        public void TheWatcherWarnsThenSweepsAndCatchesTheHeroOnlyAwayFromHisSeat()
        {
            Play("30");
            Animator watcher = Beam.GetComponentInParent<Watcher>().animator;
            int warnings = 0;
            int caught = 0;
            List<Game.LevelEndCause> failed = new List<Game.LevelEndCause>();
            Get<WatcherWarningShown>().AddListener(() => warnings++);
            Get<Caught>().AddListener(() => caught++);
            Get<LevelFailed>().AddListener(failed.Add);

            // The first warning must come within 13 with nothing logged before it, and the first
            // sweep must follow it within 2.
            RunUntil(() => warnings == 1, 13f, Fast);
            Assert.Empty(sweeps);
            RunUntil(() => sweeps.Count == 1, 2f, Fast);
            Assert.Equal("normal NormalBeam", sweeps[0]);
            Assert.Equal(Beam.originalPosition, Beam.transform.position);
            // Shown() turning empty marks the sweep's end. By then the beam must sit 1000 along z
            // from its original position and no catch may have happened.
            RunUntil(() => Shown() == "", 4f, Fast);
            Assert.Equal(Beam.originalPosition + new Vector3(0f, 0f, 1000f), Beam.transform.position);
            Assert.Equal(0, caught);

            // The press on the Nerd, with no event data, is the only change before the next cycle,
            // and that cycle must catch the hero.
            Student("Nerd").OnPointerDown(null);
            RunUntil(() => caught > 0, 16f, Fast);
            // One more second shows the catch is counted once and the level fails once, with
            // FAIL_CAUGHT.
            Engine.RunFor(1f, Fast);
            Assert.Equal(1, caught);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_CAUGHT }, failed);
            // Two warn and watch cycles follow the reset: the first ends with stop watching, the
            // second with caught.
            Assert.Equal(new[] { "reset", "warn", "watch", "stop watching", "warn", "watch", "caught" }, watcher.triggers);
        }

        [Fact]
        public void AnAngryStudentBringsTheRedBeamForTheNextSweepUnlessAlertsAreSuppressed()
        {
            Play("30");
            // The Cheerleader's cheat before the first sweep must make that sweep the alert one,
            // showing RedBeam, and the second sweep normal again.
            Game.game.hero.invisible = true;
            Cheat(Student("Cheerleader"), 3);
            RunUntil(() => sweeps.Count == 2, 30f, Fast);
            // After two sweeps the alert is suppressed, so the Nerd, ANGRY after this cheat, still
            // leaves the third sweep normal.
            Get<SuppressedWatcherAlert>().Dispatch();
            Cheat(Student("Nerd"), 4);
            Assert.Equal(PatronConfigData.Mood.ANGRY, Student("Nerd").data.mood);
            RunUntil(() => sweeps.Count == 3, 20f, Fast);
            Assert.Equal(new[] { "alert RedBeam", "normal NormalBeam", "normal NormalBeam" }, sweeps);
        }

        [Fact]
        public void BeamsArePickedByWeight()
        {
            Play("30");
            // Only the middle entry has any weight, so all six sweeps must show NormalBeam; the
            // zero-weight RedBeam entries at both ends of the list are never picked.
            Beam.beams = new List<WatcherBeamDescription> { QuickBeam("RedBeam", 0f), QuickBeam("NormalBeam", 1f), QuickBeam("RedBeam", 0f) };
            RunUntil(() => sweeps.Count == 6, 30f, Fast);
            Assert.All(sweeps, sweep => Assert.Equal("normal NormalBeam", sweep));
        }
    }
}
