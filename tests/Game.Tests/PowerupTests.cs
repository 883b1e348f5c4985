/*
 * Plays real levels and follows power-ups from the moment they appear at a seat, through the tap
 * that takes them and their effect, until they end. Play starts a level and connects the finished
 * list and the sweeps counter to the game's signals, so every test measures progress through those
 * two fields. Time only moves forward in RunUntil and Engine.RunFor, in steps of Fast seconds and
 * each with a time limit. Every assertion is made between those runs, against the live Game.game
 * objects and the watcher's animator triggers.
 */
using System.Collections.Generic;
using TabTale;
using TabTale.Plugins.Ads;
using TabTale.Publishing;
using UnityEngine;
using Xunit;

namespace GameTests
{
    /// <summary>
    /// The power-ups: each appears at a seat, is taken with a tap, has its effect and ends.
    /// </summary>
    public class PowerupTests : GameTest
    {
        /// <summary>
        /// This is the simulated time step for every wait here. At 0.1 seconds the timer values the
        /// listeners record are accurate to one step, and the 2.8 to 3 second blink range depends
        /// on that.
        /// </summary>
        private const float Fast = 0.1f;

        /// <summary>
        /// Filled in order by PowerUpFinished, so its length is the number of power-ups that have
        /// ended so far in the level.
        /// </summary>
        private readonly List<Powerup> finished = new List<Powerup>();
        /// <summary>
        /// Both normal and alert beam spreads add to this counter, so it goes up once for each
        /// sweep of the watcher, of either kind.
        /// </summary>
        private int sweeps;

        private static PowerupManager Manager
        {
            get { return Game.game.powerupManager; }
        }

        private static Animator Watcher
        {
            // Reaches the Watcher through the beam's parents and returns its animator, whose
            // recorded triggers LastTrigger reads.
            get { return Game.game.watcherBeam.GetComponentInParent<Watcher>().animator; }
        }

        private void Play(string levelId)
        {
            PlayLevel(levelId);
            Get<PowerUpFinished>().AddListener(finished.Add);
            Get<WatcherSpreadingNormalBeam>().AddListener(() => sweeps++);
            Get<WatcherSpreadingAlertBeam>().AddListener(() => sweeps++);
        }

        /// <summary>
        /// Waits for the power-up to lie at a seat.
        /// </summary>
        private static Pickup Lying(string id)
        {
            // Waits up to 12 seconds for an object with this name to appear before reading its
            // Pickup.
            RunUntil(() => GameObject.Find(id) != null, 12f, Fast);
            return Find<Pickup>(id);
        }

        private static string LastTrigger(Animator animator)
        {
            // The watcher's current behaviour is judged only by its latest trigger, not by the
            // whole list of triggers.
            return animator.triggers[animator.triggers.Count - 1];
        }

        [Fact]
        public void InvisibilityAppearsAtASeatIsTakenAndHidesTheHeroFromTheBeamUntilItEnds()
        {
            Play("31");
            Hero hero = Game.game.hero;
            Pickup pickup = Lying("Invisibility");
            Seat seat = pickup.seat;
            Assert.Same(pickup, seat.pickup);
            Assert.Equal(seat.visual.position, pickup.transform.position);
            Powerup started = null;
            float left = 0f;
            float blinkedAt = 0f;
            int saved = 0;
            int caught = 0;
            Get<PowerUpStarted>().AddListener(p => started = p);
            Get<PowerUpTimerUpdated>().AddListener((p, seconds) => left = seconds);
            // Stores the timer value at the moment of the blink, so the range check below places
            // the blink 2.8 to 3 seconds before the end.
            Get<PowerUpBlink>().AddListener(p => blinkedAt = left);
            Get<HeroSavedFromBeam>().AddListener(() => saved++);
            Get<Caught>().AddListener(() => caught++);

            // The tap is made by calling the click handler directly, with no event data.
            pickup.OnPointerClick(null);
            Assert.Equal(PowerupConfigData.Type.INVISIBILITY, started.powerType);
            Assert.Same(started, Manager.activePower);
            Assert.True(hero.invisible);
            Assert.False(pickup.gameObject.activeSelf);
            Assert.False(seat.hasPickup);

            // While the hero is invisible, the watcher's sweep counts as a save (saved goes to 1)
            // and not as a catch (caught stays at 0).
            Student("Nerd").OnPointerDown(null);
            RunUntil(() => sweeps == 1, 12f, Fast);
            RunUntil(() => finished.Count == 1, 10f, Fast);
            Assert.Equal(1, saved);
            Assert.Equal(0, caught);
            Assert.InRange(blinkedAt, 2.8f, 3f);
            Assert.False(hero.invisible);
            Assert.False(Manager.activePower);
            // A destroyed Unity object only compares as false after the end of the frame, so the
            // pickup check needs this frame first.
            Engine.Frame();
            Assert.False(pickup);
        }

        [Fact]
        public void TimeFreezeHoldsTheTimerLasagnaQuickensMealsAndPookieTheRunUntilTheyEnd()
        {
            Play("32");
            Hero hero = Game.game.hero;
            Pickup lasagna = Lying("Lasagna");
            Find<Pickup>("Timefreeze").OnPointerClick(null);
            float left = Game.game.levelTimeLeft;
            // Over 5 simulated seconds of time freeze the level timer must not move. It ends
            // within 2 more seconds, and one second after that the timer is lower.
            Engine.RunFor(5f, Fast);
            Assert.Equal(left, Game.game.levelTimeLeft);
            RunUntil(() => finished.Count == 1, 2f, Fast);
            Engine.RunFor(1f, Fast);
            Assert.True(Game.game.levelTimeLeft < left);

            lasagna.OnPointerClick(null);
            // Lasagna halves meal duration, from 1 to 0.5.
            Assert.Equal(0.5f, hero.mealDuration);
            Lying("Pookie").OnPointerClick(null);
            // Taking Pookie ends the Lasagna at once. finished reaches 2 at the same moment, meal
            // duration returns to 1, and speed doubles from 10 to 20 until Pookie ends.
            Assert.Equal(2, finished.Count);
            Assert.Equal(1f, hero.mealDuration);
            Assert.Equal(20f, hero.speed);
            RunUntil(() => finished.Count == 3, 9f, Fast);
            Assert.Equal(10f, hero.speed);
        }

        [Fact]
        public void OdieAndSummonTomDistractTheWatcherWhileTheyLast()
        {
            Play("33");
            bool arrived = false;
            Get<OdieArrived>().AddListener(() => arrived = true);
            Lying("Odie").OnPointerClick(null);
            RunUntil(() => arrived, 8f, Fast);
            // Odie's arrival sets the distract trigger. The sweep count stays the same until he
            // finishes, and sweeps start again within 14 seconds after that.
            Assert.Equal("distract", LastTrigger(Watcher));
            int before = sweeps;
            RunUntil(() => finished.Count == 1, 9f, Fast);
            Assert.Equal(before, sweeps);
            Assert.Equal("end distraction", LastTrigger(Watcher));
            RunUntil(() => sweeps > before, 14f, Fast);

            InventoryStateModel inventory = Get<InventoryStateModel>();
            // Summon Tom is used from the inventory rather than picked up, so the one unit given
            // here is used up, leaving 0.
            inventory.IncreaseQuantity("SummonTom", 1);
            bool ran = false;
            bool danced = false;
            float leftAtEnd = 0f;
            Get<TomRunStarted>().AddListener(() => ran = true);
            Get<TomDanceStarted>().AddListener(() => danced = true);
            Get<TomDanceEnded>().AddListener(() => leftAtEnd = Game.game.levelTimeLeft);
            Manager.UseSummonTom();
            Assert.True(ran);
            Assert.Equal(0, inventory.GetQuantity("SummonTom"));
            float left = Game.game.levelTimeLeft;
            RunUntil(() => danced, 10f, Fast);
            Assert.Equal("dance start", LastTrigger(Watcher));
            before = sweeps;
            RunUntil(() => finished.Count == 2, 9f, Fast);
            Assert.Equal(before, sweeps);
            Assert.Equal("dance end", LastTrigger(Watcher));
            // The time left when the dance ends equals the time left when Tom was summoned, so the
            // level timer is held for the whole run and dance.
            Assert.Equal(left, leftAtEnd);
        }

        [Fact]
        public void ACatchEndsThePowerupAtOnceAndTheLevelsSpawnsAndUsesAreReported()
        {
            Play("32");
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = false;
            bool warned = false;
            Get<WatcherWarningShown>().AddListener(() => warned = true);
            RunUntil(() => warned, 13f, Fast);
            Find<Pickup>("Timefreeze").OnPointerClick(null);
            int finishedAtCatch = -1;
            // Reads finished at the moment of the catch. A value of 1 shows the active Timefreeze
            // has already ended by the time Caught is sent.
            Get<Caught>().AddListener(() => finishedAtCatch = finished.Count);
            Student("Nerd").OnPointerDown(null);
            RunUntil(() => Game.game.state == Game.State.SHOWING_ENDSCREEN, 8f, Fast);
            Assert.Equal(1, finishedAtCatch);
            // The level's last powerup event counts, for each type, how often it appeared and how
            // often it was used. Timefreeze appeared and was used once; Lasagna appeared but was
            // never taken.
            Dictionary<string, object> report = LastEvent("powerup").parameters;
            Assert.Equal(1, report["timefreezeSpawn"]);
            Assert.Equal(1, report["timefreezeUsed"]);
            Assert.Equal(1, report["lasagnaSpawn"]);
            Assert.Equal(0, report["lasagnaUsed"]);
        }

        [Fact]
        public void ThePowerupTutorialIsToldWhenItsPowerupAppears()
        {
            Play("34");
            Powerup spawned = null;
            Get<TutorialInvisibilityPowerupSpawned>().AddListener(p => spawned = p);
            Pickup pickup = Lying("Invisibility");
            Assert.Same(pickup.GetComponent<Powerup>(), spawned);
            // The tutorial balloon's text is checked exactly, so any change to the wording breaks
            // this test.
            Assert.Equal("Grab the POWERUP to be invisible!", Object.FindObjectOfType<TutorialLevel>().baloonText.text);
        }
    }
}
