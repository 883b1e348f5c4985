/*
 * Drives whole levels through the running game to check the in-level HUD and the revive popup that
 * opens after a catch or a time out. LevelTest's Play chooses the level on the match state, loads
 * it, plays it, then caches the HUD and hides the hero, so a test must call Play before reading
 * hud or Game.game. Each test then advances time, dispatches the game's signals itself and reads
 * the HUD, the popup and the level state back. A test that plays twice calls Restart before its
 * second Play, so both plays start from a newly launched game.
 */
using strange.extensions.context.impl;
using TabTale;
using TabTale.Plugins.Ads;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// A level played with its HUD, which ends the briefing by itself; the booster offer's end is
    /// sent as its clip would. The beams don't see the hero: a catch is sent as a beam would.
    /// </summary>
    public abstract class LevelTest : GameTest
    {
        /// <summary>
        /// Step passed to RunUntil and Engine.RunFor for long waits that run through most of a
        /// minute-long level; shorter waits keep the default step.
        /// </summary>
        protected const float Fast = 0.1f;

        /// <summary>
        /// Set by Play once the level is playing, and null before that, so tests read it only after
        /// Play.
        /// </summary>
        protected LevelHud hud;

        /// <summary>
        /// Plays the level, launching the game first unless the test has.
        /// </summary>
        protected void Play(string levelId)
        {
            // A null first context means nothing has launched the game in this test yet. A test
            // that launched first, for example to fill the inventory, keeps that setup instead of
            // being launched again.
            if (Context.firstContext == null)
            {
                Launch();
            }
            Get<MatchStateModel>().StartMatchInLevel(levelId);
            LevelLoader.LoadLevel();
            PlayLoadedLevel();
            // Looked up only after PlayLoadedLevel, because the HUD is part of the loaded level's
            // scene.
            hud = Object.FindObjectOfType<LevelHud>();
            Game.game.hero.invisible = true;
        }

        /// <summary>
        /// Taps the button, which must be shown and enabled.
        /// </summary>
        protected static void Tap(Button button)
        {
            // The button's name is the failure message, so a hidden or disabled button fails the
            // test by name instead of running a listener the player could not reach.
            Assert.True(button.gameObject.activeInHierarchy && button.interactable, button.name);
            // Calls the click listeners directly, so no pointer, event system or raycast is
            // involved.
            button.onClick.Invoke();
        }
    }

    /// <summary>
    /// Plays levels 2, 6 and 7 and compares what the HUD and the revive popup show with the level's
    /// live values.
    /// </summary>
    public class HudAndReviveTests : LevelTest
    {
        /// <summary>
        /// Null while no revive popup is active, which the tests use both to wait for it to open
        /// and to prove it closed.
        /// </summary>
        private static ModalPopupRevive Revive
        {
            get { return Object.FindObjectOfType<ModalPopupRevive>(); }
        }

        private static Game Level
        {
            get { return Game.game; }
        }

        [Fact]
        public void TheHudShowsTheObjectiveThenTheTimerScoreStarsAndCoins()
        {
            Play("2");
            // Level 2 asks for at least a B. The briefing is already closed, and neither the
            // hunger bar nor the angry count is shown, unlike levels 6 and 7 below.
            Assert.Equal("Get at least a B!", hud.objectiveText.text);
            Assert.False(hud.briefing.activeSelf);
            Assert.False(hud.hungerBar.activeSelf);
            Assert.False(hud.angryPatrons.activeSelf);
            // The whole minute shows as 1:00 before any time passes.
            Assert.Equal("1:00", hud.timerText.text);

            Patron student = Students().Find(p => p.config.id == "Nerd");
            Cheat(student, 3);
            Assert.Equal(Level.score.ToString(), hud.scoreText.text);
            // Three meals light only the first of the three stars.
            Assert.Equal(new[] { true, false, false }, hud.stars.ConvertAll(star => star.activeSelf));
            // The timer puts two digits after "0:", so 42.3 seconds shows as 0:42; this format
            // only fits while less than a minute is left.
            Assert.Equal(string.Format("0:{0:00}", Level.levelData.currentTime), hud.timerText.text);
            Get<LevelDropSoftCurrency>().Dispatch(student, 10);
            Get<LevelDropSoftCurrency>().Dispatch(student, 50);
            // The two drops of 10 and 50 add up on the HUD to 60.
            Assert.Equal("60", hud.coinsText.text);

            bool pause = false;
            // The listener only records that the pause signal fired, which is all the pause button
            // is checked for here.
            Get<PausePanelModalOpen>().AddListener(() => pause = true);
            Tap(Find<Button>("Canvas/Hud/PauseButton"));
            Assert.True(pause);
        }

        [Fact]
        public void HungerModesShowTheHungerBarAndRiotTheAngryStudents()
        {
            Play("6");
            Assert.True(hud.hungerBar.activeSelf);
            // Three seconds of level 6 are played with the fast step before the hunger fill is
            // read.
            Engine.RunFor(3f, Fast);
            // The fill is the share of time still left, compared to three decimal places, so it
            // falls as the level runs.
            Assert.Equal(Level.levelTimeLeft / Level.levelTotalTime, hud.hungerBarFill.fillAmount, 3);
            Assert.InRange(hud.hungerBarFill.fillAmount, 0.8f, 0.95f);

            // Restart clears the first game so that level 7 starts fresh.
            Restart();
            Play("7");
            Assert.False(hud.hungerBar.activeSelf);
            Assert.True(hud.angryPatrons.activeSelf);
            Patron student = Students().Find(p => p.config.id == "Cheerleader");
            // Feeding exactly mealsUntilAngry meals makes this student angry, which the HUD counts
            // as 1.
            Cheat(student, student.config.mealsUntilAngry);
            Assert.Equal("1", hud.angryPatronsText.text);
        }

        [Fact]
        public void AfterACatchTheAdReviveAddsTimeAndPlayGoesOn()
        {
            Play("2");
            // Twenty seconds in, so the time the revive adds can be told apart from the level's
            // starting time.
            Engine.RunFor(20f, Fast);
            Get<Caught>().Dispatch();
            // Read right after the catch, this is the base the revive adds 10 seconds to, e.g. 40
            // left becomes 49.9 to 50, the 0.1 allowing for frames.
            float left = Level.levelTimeLeft;
            RunUntil(() => Revive != null, 3f);
            Assert.Equal("Busted!", Revive.reasonText.text);
            // The revive's countdown starts at 5.
            Assert.Equal("5", Revive.countdownText.text);

            // The cast exposes the watched flag, which decides whether the next ad counts as
            // watched.
            RewardedAds ads = (RewardedAds)Get<TabTale.Publishing.IRewardedAds>();
            ads.watched = false;
            Tap(Find<Button>("WatchAdButton"));
            // An unwatched ad leaves the popup open and the game waiting for a revive, so the
            // player can try again.
            Engine.Frame();
            Assert.NotNull(Revive);
            Assert.Equal(Game.State.WAITING_FOR_REVIVE, Level.state);
            ads.watched = true;
            Tap(Find<Button>("WatchAdButton"));
            Engine.Frame();
            // A watched ad closes the popup and play resumes.
            Assert.Null(Revive);
            Assert.Equal(Game.State.PLAYING, Level.state);
            Assert.InRange(Level.levelTimeLeft, left + 9.9f, left + 10f);
            // Two more seconds pass without the fast step.
            Engine.RunFor(2f);
            // Here the HUD shows the rounded time left, e.g. 47.6 shows as 0:48.
            Assert.Equal(string.Format("0:{0:00}", Mathf.RoundToInt(Level.levelTimeLeft)), hud.timerText.text);
            // Two seconds used, so time left is now 8 seconds above the catch, with 0.01 to spare.
            Assert.InRange(Level.levelTimeLeft, left + 7.9f, left + 8.01f);
        }

        [Fact]
        public void DecliningOrLettingTheCountdownEndLosesTheLevel()
        {
            Play("2");
            // WIN is only the starting value, so the assertion proves the listener received the
            // fail cause.
            Game.LevelEndCause shown = Game.LevelEndCause.WIN;
            Get<ShowEndScreen>().AddListener(cause => shown = cause);
            Get<Caught>().Dispatch();
            RunUntil(() => Revive != null, 3f);
            // Closing the popup declines the revive and ends the level as caught.
            Tap(Find<Button>("CloseButton"));
            Engine.Frame();
            Assert.Null(Revive);
            Assert.Equal(Game.State.SHOWING_ENDSCREEN, Level.state);
            Assert.Equal(Game.LevelEndCause.FAIL_CAUGHT, shown);

            Restart();
            Play("2");
            Get<ShowEndScreen>().AddListener(cause => shown = cause);
            // No catch this time: running most of the minute with the fast step lets the timer run
            // out, and the revive opens with the time-out reason.
            RunUntil(() => Revive != null, 65f, Fast);
            Assert.Equal("Time out!", Revive.reasonText.text);
            Engine.RunFor(3f);
            // The countdown started at 5, so after 3 seconds it reads 2.
            Assert.Equal("2", Revive.countdownText.text);
            // About 2 more seconds end the countdown, close the popup and end the level as timed
            // out.
            RunUntil(() => Revive == null, 2.1f);
            Assert.Equal(Game.LevelEndCause.FAIL_TIME_OUT, shown);
        }

        [Fact]
        public void TheKingCostumeRevivesForFreeOncePerLevel()
        {
            // Launching before Play lets the costume be owned and worn when the level starts; Play
            // then skips its own launch.
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();
            inventory.IncreaseQuantity("CostumeKing", 1);
            inventory.SetItemInUse("CostumeKing");
            Play("2");
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = false;
            Engine.RunFor(20f, Fast);
            Get<Caught>().Dispatch();
            float left = Level.levelTimeLeft;
            // With ads not ready, the costume revives straight away: no popup opens and 10 seconds
            // are added.
            RunUntil(() => Level.state == Game.State.PLAYING, 3f);
            Assert.Null(Revive);
            Assert.InRange(Level.levelTimeLeft, left + 9.9f, left + 10f);

            // A second catch in the same level gets no free revive, and the level ends.
            Get<Caught>().Dispatch();
            RunUntil(() => Level.state == Game.State.SHOWING_ENDSCREEN, 3f);

            // After Restart, the first catch of a new play goes straight to the end screen.
            Restart();
            Play("2");
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = false;
            Get<Caught>().Dispatch();
            RunUntil(() => Level.state == Game.State.SHOWING_ENDSCREEN, 3f);
        }
    }
}
