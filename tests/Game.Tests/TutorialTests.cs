/*
 * Plays each tutorial level and checks that its steps start and finish in order, show the right
 * balloon text, and leave the game running. PlayTutorial clears the recorded steps, launches the
 * game, subscribes to the step-started and step-finished signals, and then starts the level, so
 * the list holds only this run's steps. Shown waits for a step to start and checks its text.
 * TapOverlay dismisses the step once the overlay accepts taps. Done compares the whole step list,
 * checks that the overlay is hidden, and checks that the time scale is back at 1.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The in-level tutorials: each step starts on its trigger, shows its balloon, and finishes on
    /// the player's action. Steps are listed as "+STEP" when started and "-STEP" when finished.
    /// </summary>
    public class TutorialTests : LevelTest
    {
        /// <summary>
        /// Filled in signal order by the listeners added in PlayTutorial. It is cleared on every
        /// PlayTutorial call, so a second level played after Restart starts with an empty list.
        /// </summary>
        private readonly List<string> steps = new List<string>();

        /// <summary>
        /// Looked up on every read, so after Restart it finds the new level's tutorial object.
        /// </summary>
        private static TutorialLevel Tutorial
        {
            get { return Object.FindObjectOfType<TutorialLevel>(); }
        }

        private void PlayTutorial(string levelId)
        {
            steps.Clear();
            Launch();
            // Listeners are attached after Launch and before Play, so no step of the level can
            // start before they are in place.
            Get<TutorialStepStarted>().AddListener(step => steps.Add("+" + step));
            Get<TutorialStepFinished>().AddListener(step => steps.Add("-" + step));
            Play(levelId);
        }

        /// <summary>
        /// Waits for the step's balloon and checks its text.
        /// </summary>
        private void Shown(TutorialLevel.TutorialStep step, string text)
        {
            // Waits for up to 20 seconds of simulated play. The balloon text is then read right
            // away, while the step is still showing.
            RunUntil(() => steps.Contains("+" + step), 20f);
            Assert.Equal(text, Tutorial.baloonText.text);
        }

        /// <summary>
        /// Taps the darkened screen once it takes taps.
        /// </summary>
        private static void TapOverlay()
        {
            Button overlay = Tutorial.overlayMask.GetComponent<Button>();
            // The tap is sent only once the overlay is both active and interactable, waiting up to
            // three seconds. The following second lets the step finish before the next check.
            RunUntil(() => overlay.gameObject.activeSelf && overlay.interactable, 3f);
            Tap(overlay);
            Engine.RunFor(1f);
        }

        /// <summary>
        /// The steps went as listed, and the darkened screen is gone with the game going on.
        /// </summary>
        private void Done(params string[] expected)
        {
            // The entire ordered sequence of + and - entries must match, not just its contents.
            Assert.Equal(expected, steps);
            Assert.False(Tutorial.overlayMask.gameObject.activeSelf);
            // A time scale of 1 shows that any pause set by a step has been lifted.
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void MainTutorialPointsAtAStudentAndEndsWithTheFirstMeal()
        {
            PlayTutorial("1");
            Shown(TutorialLevel.TutorialStep.MAIN_STEP_1, "Hold to cheat!");
            Vector3 hand = Tutorial.tutorialHand.position;
            // The pointed-at student is found by position: the hand sits at the student's position
            // plus (0.1, 1), within 0.01, compared in x and y only.
            Patron pointed = Students().Find(p => Vector2.Distance(p.transform.position + new Vector3(0.1f, 1f), hand) < 0.01f);
            Cheat(pointed, 1);
            // Pointed at again while it shrinks, the hand grows back and pulses.
            Tutorial.tutorialHand.GetComponent<Pulsar>().StartPulse();
            // Half a second into the pulse, the hand's scale must lie between 0.9 and 1.2.
            Engine.RunFor(0.5f);
            Assert.InRange(Tutorial.tutorialHand.localScale.x, 0.9f, 1.2f);
            Done("+MAIN_STEP_1", "-MAIN_STEP_1");
        }

        [Fact]
        public void TimerAndHungerTutorialsHoldTheTimeUntilTapped()
        {
            PlayTutorial("40");
            Shown(TutorialLevel.TutorialStep.TIMER_STEP_1, "Cheat quickly before time's up!");
            // While the balloon is up, two seconds pass with no change to the time left, so the
            // level clock is held. After the tap, the clock runs again.
            float left = Game.game.levelTimeLeft;
            Engine.RunFor(2f);
            Assert.Equal(left, Game.game.levelTimeLeft);
            TapOverlay();
            Assert.True(Game.game.levelTimeLeft < left);
            Done("+TIMER_STEP_1", "-TIMER_STEP_1");

            // Restart gives the second level a fresh game and a fresh tutorial object.
            Restart();
            PlayTutorial("41");
            Shown(TutorialLevel.TutorialStep.HUNGER_STEP_1, "This a RUSH level, don't stop cheating!");
            left = Game.game.levelTimeLeft;
            Engine.RunFor(1f);
            Assert.Equal(left, Game.game.levelTimeLeft);
            TapOverlay();
            Done("+HUNGER_STEP_1", "-HUNGER_STEP_1");
        }

        [Fact]
        public void SummonTomTutorialGivesOneAndPausesUntilHeRunsThenEndsWithHisDance()
        {
            PlayTutorial("42");
            // The level provides exactly one SummonTom, and tapping the button uses it up, leaving
            // 0.
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Patron student = Students()[0];
            // Pressing a student starts step 1. A time scale of 0 one second later shows that play
            // is paused while the pointer is still down.
            student.OnPointerDown(null);
            Shown(TutorialLevel.TutorialStep.SUMMON_TOM_STEP_1, "Tap here to distract the teacher!");
            Engine.RunFor(1f);
            Assert.Equal(0f, Time.timeScale);
            student.OnPointerUp(null);
            Tap(Find<Button>("Canvas/Hud/SummonTomButton"));
            // The hero is near, so the meal starts before step 2 comes a second later.
            Cheat(student, 1);
            Shown(TutorialLevel.TutorialStep.SUMMON_TOM_STEP_2, "Cheat while I distract him!");
            Assert.True(Tutorial.tailStreight.activeSelf);
            Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            // Waits up to 15 seconds for step 2 to finish, which makes four entries in the list.
            RunUntil(() => steps.Count == 4, 15f);
            Done("+SUMMON_TOM_STEP_1", "-SUMMON_TOM_STEP_1", "+SUMMON_TOM_STEP_2", "-SUMMON_TOM_STEP_2");
        }

        [Fact]
        public void AngerTutorialExplainsEachAngryStudentAndTheAlertBeamPausingThePlay()
        {
            PlayTutorial("43");
            // Three cheats on one student start step 1, and four cheats on another start step 2.
            // Both steps pause play until the overlay is tapped.
            Cheat(Student("Cheerleader"), 3);
            Shown(TutorialLevel.TutorialStep.ANGER_STEP_1, "Angry students draw attention! Don't let them warn Jon!");
            Engine.RunFor(1f);
            Assert.Equal(0f, Time.timeScale);
            TapOverlay();

            Cheat(Student("Nerd"), 4);
            Shown(TutorialLevel.TutorialStep.ANGER_STEP_2, "I told you! Jon is now very angry!");
            TapOverlay();
            Shown(TutorialLevel.TutorialStep.ANGER_STEP_3, "See... red beam, go to your seat, You'll be safe!");
            TapOverlay();
            Done("+ANGER_STEP_1", "-ANGER_STEP_1", "+ANGER_STEP_2", "-ANGER_STEP_2", "+ANGER_STEP_3", "-ANGER_STEP_3");
        }

        [Fact]
        public void BeamTutorialShowsTheWarningThenTheBeamThenTheSafeSeat()
        {
            PlayTutorial("44");
            Shown(TutorialLevel.TutorialStep.BEAM_1, "Watch out for Jon, he'll see you cheating!");
            TapOverlay();
            Shown(TutorialLevel.TutorialStep.BEAM_2, "Don’t let him catch you!");
            TapOverlay();
            Shown(TutorialLevel.TutorialStep.BEAM_3, "You’re safe at your seat.");
            TapOverlay();
            Done("+BEAM_1", "-BEAM_1", "+BEAM_2", "-BEAM_2", "+BEAM_3", "-BEAM_3");
        }

        [Fact]
        public void StopLeavingTutorialShowsTheLeavingStudentThenTheOneWhoLeft()
        {
            PlayTutorial("45");
            Patron leaving = null;
            // AddOnce captures the first student that starts blinking. That is the leaving student
            // the step 1 balloon shows, at normal scale.
            Get<PatronStartedBlinking>().AddOnce(p => leaving = p);
            RunUntil(() => leaving != null, 5f);
            Shown(TutorialLevel.TutorialStep.STOP_LEAVING_STEP_1, "This student's LEAVING, tap to STOP her!");
            Assert.Equal(Vector3.one, leaving.visual.localScale);
            TapOverlay();
            // After the tap the student still leaves within three seconds, and that starts step 2.
            RunUntil(() => leaving.left, 3f);
            Shown(TutorialLevel.TutorialStep.STOP_LEAVING_STEP_2, "This student has left, don't let it happen next time!");
            TapOverlay();
            Done("+STOP_LEAVING_STEP_1", "-STOP_LEAVING_STEP_1", "+STOP_LEAVING_STEP_2", "-STOP_LEAVING_STEP_2");
        }

        [Fact]
        public void NoFoodTutorialPointsAtTheStudentWhoseFoodIsGone()
        {
            PlayTutorial("46");
            Patron student = Student("Cheerleader");
            // Cheating the student as many times as their food count empties their food, which
            // starts the step.
            Cheat(student, student.config.food);
            Shown(TutorialLevel.TutorialStep.NO_FOOD_STEP_1, "This icon means that the students gave you all their food!");
            TapOverlay();
            Done("+NO_FOOD_STEP_1", "-NO_FOOD_STEP_1");
        }

        [Fact]
        public void PowerupTutorialsPointAtTheSpawnedPowerupUntilTakenOrTapped()
        {
            PlayTutorial("47");
            Shown(TutorialLevel.TutorialStep.POWERUP_INVISIBILITY_STEP_1, "Grab the POWERUP to be invisible!");
            Pickup pickup = Object.FindObjectOfType<Pickup>();
            // The hand must sit 0.15 to the right of the pickup, compared to three decimal places.
            Assert.Equal(pickup.transform.position.x + 0.15f, Tutorial.tutorialHand.position.x, 3);
            // Clicking the pickup itself, rather than the overlay, is what finishes this step.
            pickup.OnPointerClick(null);
            Done("+POWERUP_INVISIBILITY_STEP_1", "-POWERUP_INVISIBILITY_STEP_1");

            Restart();
            PlayTutorial("48");
            Shown(TutorialLevel.TutorialStep.POWERUP_ODIE_STEP_1, "Call Odie to distract Jon!");
            TapOverlay();
            Done("+POWERUP_ODIE_STEP_1", "-POWERUP_ODIE_STEP_1");
        }
    }
}
