/*
 * Plays single levels and checks each game mode's end, mostly through the LevelFailed and LevelWon
 * signals, which Play records in order in failed and won. Play also makes ads unready, so an ended
 * level does not stop at a revive; a test that wants the revive sets ads ready again. Cheat gives
 * a student a number of meals, and long waits use the Fast step to run a level to its time out.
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
    /// Playing a level, and each game mode's rule. The watcher's beams are BeamTests' subject, so
    /// here the hero is left unseen by them.
    /// </summary>
    public class LevelTests : GameTest
    {
        private const float Fast = 0.1f;

        /// <summary>
        /// One entry per signal, so a second failure after a revive shows as a second element; won
        /// holds the signal's flag, which is false for a feeble win at time out.
        /// </summary>
        private readonly List<Game.LevelEndCause> failed = new List<Game.LevelEndCause>();
        private readonly List<bool> won = new List<bool>();

        private static Game Level
        {
            get { return Game.game; }
        }

        private void Play(string levelId)
        {
            PlayLevel(levelId);
            Level.hero.invisible = true;
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = false;
            // The listeners are added after PlayLevel, so they record only the ends of this play;
            // after a Restart, Play must be called again to add them.
            Get<LevelFailed>().AddListener(failed.Add);
            Get<LevelWon>().AddListener(won.Add);
        }

        [Fact]
        public void HoldingOnAStudentTakesMealsUntilReleasedAndTheTimerRunsDown()
        {
            Play("2");
            Assert.Equal(4, Students().Count);
            Patron student = Student("Nerd");
            int stars = 0;
            Get<StarEarned>().AddListener(() => stars++);

            // Three meals earn one star and leave the hero exposed until it is back at the safe
            // zone within 2 seconds, with meals stopping at 3.
            Cheat(student, 3);
            Assert.Equal(3, Level.mealsEaten);
            Assert.Equal(1, stars);
            Assert.True(Level.hero.IsExposed);
            RunUntil(() => Level.hero.IsAtSafeZone, 2f);
            Assert.Equal(3, student.mealsTaken);
            // Some seconds have gone by, so time left is below the full minute but still above 50.
            Assert.InRange(Level.levelTimeLeft, 50f, 59f);
        }

        [Fact]
        public void AllMealsWinWithAllStarsAndTheEndScreenFollows()
        {
            Play("2");
            Game.LevelEndCause shown = Game.LevelEndCause.QUIT;
            Get<ShowEndScreen>().AddListener(cause => shown = cause);
            Cheat(Student("Nerd"), 10);
            // won holds true once, and a star index of 3 means all three stars.
            Assert.Equal(new[] { true }, won);
            Assert.Equal(3, Level.levelData.currentStarIndex);
            RunUntil(() => Level.state == Game.State.SHOWING_ENDSCREEN, 6f);
            Assert.Equal(Game.LevelEndCause.WIN, shown);
        }

        [Fact]
        public void TimeOutIsAFeebleWinWithTheFirstStarAndALossWithout()
        {
            Play("2");
            Cheat(Student("Nerd"), 3);
            // Reaching the first star and then running out of time counts as a feeble win, so won
            // gets false.
            RunUntil(() => won.Count > 0, 70f, Fast);
            Assert.Equal(new[] { false }, won);

            Restart();
            Play("2");
            Game.LevelEndCause shown = Game.LevelEndCause.WIN;
            Get<ShowEndScreen>().AddListener(cause => shown = cause);
            // Without a star, the time out is a failure.
            RunUntil(() => Level.state == Game.State.SHOWING_ENDSCREEN, 70f, Fast);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_TIME_OUT }, failed);
            Assert.Equal(Game.LevelEndCause.FAIL_TIME_OUT, shown);
        }

        [Fact]
        public void AngerManagementFailsAtTheFirstAngryStudent()
        {
            Play("3");
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = true;
            Patron student = Student("Cheerleader");
            Cheat(student, 3);
            // Three meals anger the Cheerleader, who is marked with an X, and the level fails at
            // once.
            Assert.Equal(PatronConfigData.Mood.ANGRY, student.data.mood);
            Assert.True(student.xMark.gameObject.activeSelf);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED }, failed);

            // Watching the ad revives the level.
            RunUntil(() => GameObject.Find("WatchAdButton") != null, 3f);
            Tap(Find<UnityEngine.UI.Button>("WatchAdButton"));
            RunUntil(() => Level.state == Game.State.PLAYING, 1f);
            // Four Nerd meals fail the objective a second time, after the revive.
            Cheat(Student("Nerd"), 4);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED, Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED }, failed);
        }

        [Fact]
        public void FirstToFinishFailsWhenAStudentLeaves()
        {
            Play("4");
            // Level 4 fails as soon as one student leaves: three of four remain, and the level
            // shows its X mark.
            RunUntil(() => failed.Count > 0, 50f, Fast);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_OBJECTIVE_UNFULFILLED }, failed);
            Assert.Equal(3, Students().FindAll(p => !p.left).Count);
            Assert.True(Level.patronLeftXMark.gameObject.activeSelf);
        }

        [Fact]
        public void NowhereToRunKeepsTheHeroOutOfItsSeat()
        {
            Play("5");
            Cheat(Student("Nerd"), 1);
            Engine.RunFor(2f);
            // Two seconds after a meal, the hero is still exposed in level 5.
            Assert.True(Level.hero.IsExposed);
        }

        [Fact]
        public void BellyRumbleMealsFillTheHungerAndItsTimeOutNeverWins()
        {
            Play("6");
            Cheat(Student("Cheerleader"), 1);
            // After one meal, time left is between 29 and 30 seconds.
            Assert.InRange(Level.levelTimeLeft, 29f, 30f);
            Cheat(Student("Nerd"), 3);
            // Even with three more meals the level runs out of time, which is a failure and never
            // a win.
            RunUntil(() => failed.Count > 0, 40f, Fast);
            Assert.Empty(won);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_TIME_OUT }, failed);
        }

        [Fact]
        public void RiotIsWonWhenEveryStudentIsAngry()
        {
            Play("7");
            int angry = 0;
            Get<AngryPatronsNewCount>().AddListener(count => angry = count);
            foreach (Patron student in Students())
            {
                // Each student is fed exactly enough to anger them, which marks them with a check;
                // on failure the message names the student, meals, mood and state.
                Cheat(student, student.config.mealsUntilAngry);
                Assert.True(student.checkMark.gameObject.activeSelf, student.config.id + " " + student.mealsTaken + " " + student.data.mood + " " + Level.state);
            }
            // All four angry students are counted, and the level is won.
            Assert.Equal(4, angry);
            Assert.Equal(new[] { true }, won);
        }

        [Fact]
        public void EventModeCountsMealsAsItsScoreAndWinsAtTheTopPrize()
        {
            Play("SpringEvent");
            int shownScore = 0;
            Get<ScoreChanged>().AddListener((score, max) => shownScore = score);
            // Eight meals give a score of 8 and a win, while the star index stays at 0.
            Cheat(Student("Nerd"), 8);
            Assert.Equal(8, shownScore);
            Assert.Equal(new[] { true }, won);
            Assert.Equal(0, Level.levelData.currentStarIndex);
        }

        [Fact]
        public void EveryLevelOnTheMapLoadsAndPlays()
        {
            Launch();
            // Loads every level of the Default map one after another in one launched game, without
            // Restart; none of them may be in event mode.
            foreach (string levelId in Get<MapConfigModel>().GetMapConfigById("Default").levelNames)
            {
                Get<MatchStateModel>().StartMatchInLevel(levelId);
                LevelLoader.LoadLevel();
                PlayLoadedLevel();
                Assert.Equal(levelId, Level.level.id);
                Assert.NotEqual(GameDefinitions.GameModes.EVENT_MODE, Level.level.gameMode);
            }
        }

        [Fact]
        public void BlinkingStudentsLeaveUnlessTappedAndAllGoneEndsTheLevel()
        {
            Play("9");
            Patron first = null;
            // AddOnce keeps only the first student to blink.
            Get<PatronStartedBlinking>().AddOnce(p => first = p);
            RunUntil(() => first != null, 5f);
            Assert.True(first.redGlowWhenLeaving.gameObject.activeSelf);
            // A press and release on that student stop the blinking.
            first.OnPointerDown(null);
            first.OnPointerUp(null);
            Assert.False(first.blinking);

            // The others leave untapped until all are gone, which fails the level with
            // FAIL_ALL_PATRONS_LEFT.
            RunUntil(() => failed.Count > 0, 40f, Fast);
            Assert.Equal(new[] { Game.LevelEndCause.FAIL_ALL_PATRONS_LEFT }, failed);
            Assert.True(Students().TrueForAll(p => p.left));
        }

        [Fact]
        public void TheCostumeInUseAddsItsTimeOrHungerAndDressesTheHero()
        {
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();
            inventory.IncreaseQuantity("CostumeTomRocker", 1);
            inventory.SetItemInUse("CostumeTomRocker");
            // The costume bought and worn before Restart carries into the next play: level 2
            // starts with 66 to 67 seconds rather than 60.
            Restart();
            Play("2");
            Assert.InRange(Level.levelTimeLeft, 66f, 67f);
            Assert.Equal("CostumeTomRocker", Level.chosenOutfit);
            Assert.False(Level.hero.defaultHero.activeSelf);
            // The hero's animator is the one on the outfit's first child, so animations play on
            // the costume.
            Assert.Same(Level.hero.visual.Find("Outfit").GetChild(0).GetComponent<Animator>(), Level.hero.heroAnimator);

            inventory = Get<InventoryStateModel>();
            // The first costume is taken off before Studious is worn; Studious gives hunger level
            // 6 between 39 and 40 seconds.
            inventory.SetItemUnUsed("CostumeTomRocker");
            inventory.IncreaseQuantity("CostumeStudious", 1);
            inventory.SetItemInUse("CostumeStudious");
            Restart();
            Play("6");
            Assert.InRange(Level.levelTimeLeft, 39f, 40f);

            Restart();
            Play("31");
            float left = 0f;
            Get<PowerUpTimerUpdated>().AddListener((power, seconds) => left = seconds);
            // Level 31 spawns an invisibility pickup within 12 seconds; tapping it starts a
            // power-up whose timer reports close to 15 seconds.
            RunUntil(() => GameObject.Find("Invisibility") != null, 12f, Fast);
            Find<Pickup>("Invisibility").OnPointerClick(null);
            Engine.Frame();
            Assert.InRange(left, 14.9f, 15f);
        }
    }
}
