/*
 * Drives the start flow through the GameTest harness, covering the loading screen, the sound
 * toggle, the age gate, the intro video, the privacy button and character select. Most tests first
 * call ReachTapToPlay, which launches the game and steps the engine until the tap-to-play button
 * is active. The StartScreen and Picker lookups are made only after that point. Persistent state
 * lives in PlayerPrefs, and calling Restart then ReachTapToPlay checks what survives a relaunch:
 * the mute setting, the age answer and whether the intro already played. Analytics events are
 * checked by name through LastEvent.
 */
using System;
using System.IO;
using Example;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class StartTests : GameTest
    {
        /// <summary>
        /// Find runs on every read, so after Restart this returns the new launch's loader rather
        /// than the one from before.
        /// </summary>
        private StartingLoader StartScreen
        {
            get { return Find<StartingLoader>("CanvasTapToPlay"); }
        }

        /// <summary>
        /// Found by path under UnderAgeScreen on every read, so it always refers to the picker of
        /// the current launch.
        /// </summary>
        private ModalUnderAgeScrollControl Picker
        {
            get { return Find<ModalUnderAgeScrollControl>("CanvasTapToPlay/UnderAgeScreen/AgePicker"); }
        }

        /// <summary>
        /// Drags the age picker so that the given age is near its centre, then lets it snap.
        /// </summary>
        private void PickAge(int age)
        {
            // The position write is wrapped in begin and end drag so the picker handles it like a
            // finished drag and snaps on release.
            Picker.OnBeginDrag(null);
            // The position grows by 100 units per year: age 20 gives 10180 + 2000 + 30 = 12210,
            // and age 10 gives 11210.
            Picker.ParentAnch.localPosition = new Vector3(0f, 10180f + 100f * age + 30f, 0f);
            Picker.OnEndDrag(null);
            // Three seconds of simulated time let the snap settle before SelectedYear or the OK
            // button is used.
            Engine.RunFor(3f);
        }

        private void ReachTapToPlay()
        {
            Launch();
            // RunUntil keeps stepping the engine until the button is active, and the five extra
            // frames let the screen's later updates run before a test clicks anything.
            RunUntil(() => StartScreen.tapToPlayButton.gameObject.activeSelf);
            Engine.Frames(5);
        }

        [Fact]
        public void StartCommandPrintsTheLoadingAndThenTheTapToPlayScreen()
        {
            // Output is captured by swapping Console.Out, and the finally block restores it even
            // if Main throws.
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(console);
            }
            string screens = output.ToString();
            // The tip must print before the tap button, and the age screen after it. InRange from
            // 0 also fails when the tip is missing (IndexOf gives -1) or when the button text is
            // missing.
            int tapToPlay = screens.IndexOf("TapToPlayButton: button");
            Assert.InRange(screens.IndexOf("LoadingTip: \""), 0, tapToPlay);
            Assert.Contains("UnderAgeScreen", screens.Substring(tapToPlay));
            Assert.Contains("playing MusicStartScreen on Music", screens);
        }

        [Fact]
        public void LoadingBarFillsWithATipThenTheAgeGateAndTapToPlayShow()
        {
            Launch();
            StartingLoader start = StartScreen;
            Assert.Contains(start.loadingTip.text, LevelLoader.Tips);
            Assert.True(start.loadingBar.activeSelf);
            float width = 0f;
            // The widest fill is recorded while waiting, because the bar is hidden once the button
            // appears. The fill must have reached exactly 672 on some frame.
            RunUntil(() =>
            {
                width = Math.Max(width, start.loadingFill.rectTransform.sizeDelta.x);
                return start.tapToPlayButton.gameObject.activeSelf;
            });
            Assert.Equal(672f, width);
            Assert.False(start.loadingBar.activeSelf);
            Assert.True(start.underAgeScreen.activeSelf);
            Assert.Equal("TapToPlay", Application.loadedLevelName);
            // playingLoops holds (sound, layer) pairs, so the start music must be looping on the
            // Music layer specifically.
            Assert.Contains(new System.Collections.Generic.KeyValuePair<CustomSoundMapping.Map, SoundLayer>(CustomSoundMapping.Map.MusicStartScreen, SoundLayer.Music), Get<SoundManager>().playingLoops);
            Assert.NotNull(LastEvent("tapToPlayStarted"));
            Assert.NotNull(LastEvent("parentalGateStart"));
        }

        [Fact]
        public void SoundButtonFlipsBothLayersAndItsIcon()
        {
            ReachTapToPlay();
            Button sound = StartScreen.soundButton.GetComponent<Button>();
            SoundManager soundManager = Get<SoundManager>();

            // A single click mutes both the Main and Music layers and switches the icon sprite.
            // The mute is stored in PlayerPrefs so that it survives Restart.
            sound.onClick.Invoke();
            Assert.True(soundManager.IsLayerMuted(SoundLayer.Main));
            Assert.True(soundManager.IsLayerMuted(SoundLayer.Music));
            Assert.Equal("musicOff", sound.transform.GetChild(0).GetComponent<Image>().sprite.name);
            Assert.Equal(1, PlayerPrefs.GetInt("soundMute/Music"));

            // A relaunch builds new objects, so the button and manager are fetched again. The
            // stored mute must already be applied before any click.
            Restart();
            ReachTapToPlay();
            sound = StartScreen.soundButton.GetComponent<Button>();
            soundManager = Get<SoundManager>();
            Assert.True(soundManager.IsLayerMuted(SoundLayer.Main));
            Assert.True(soundManager.IsLayerMuted(SoundLayer.Music));
            Assert.Equal("musicOff", sound.transform.GetChild(0).GetComponent<Image>().sprite.name);

            // A second click unmutes both layers together and switches the icon back.
            sound.onClick.Invoke();
            Assert.False(soundManager.IsLayerMuted(SoundLayer.Main));
            Assert.False(soundManager.IsLayerMuted(SoundLayer.Music));
            Assert.Equal("musicOn", sound.transform.GetChild(0).GetComponent<Image>().sprite.name);
        }

        [Fact]
        public void AgeGateSavesTheAnswerAndStartsSocialSignInFromThirteen()
        {
            ReachTapToPlay();
            ModalUnderAgeScreenPopup gate = Find<ModalUnderAgeScreenPopup>("CanvasTapToPlay/UnderAgeScreen");
            Button ok = gate.transform.Find("OkButton").GetComponent<Button>();

            // Pressing OK before any age is picked leaves the gate open and stores no answer.
            ok.onClick.Invoke();
            Assert.True(gate.gameObject.activeSelf);
            Assert.False(PlayerPrefs.HasKey("isAgePromptAnswered"));

            // Twenty is at least thirteen, so the answer turns social sign-in on and records the
            // birth year as the current year minus 20.
            PickAge(20);
            Assert.Equal(20, Picker.SelectedYear());
            ok.onClick.Invoke();
            Assert.False(gate.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("isAgePromptAnswered"));
            Assert.Equal(1, PlayerPrefs.GetInt("isSocialNetworkAllowed"));
            Assert.True(((SocialService)Get<ISocialService>()).initialized);
            Assert.Equal(DateTime.Now.Year - 20, ((Audience)Get<IAudience>()).birthYear);
            Assert.Equal(20, Convert.ToInt32(LastEvent("parentalGateComplete").parameters["age"]));
        }

        [Fact]
        public void AgeGateUnderThirteenDisallowsSocialAndIsNotAskedAgain()
        {
            ReachTapToPlay();
            // Ten is under thirteen, so social stays off and the social service is never
            // initialized.
            PickAge(10);
            Find<ModalUnderAgeScreenPopup>("CanvasTapToPlay/UnderAgeScreen").OnClickAgeOkButton();
            Assert.Equal(0, PlayerPrefs.GetInt("isSocialNetworkAllowed"));
            Assert.False(((SocialService)Get<ISocialService>()).initialized);

            // isAgePromptAnswered persists across Restart, so the gate stays hidden on the next
            // launch.
            Restart();
            ReachTapToPlay();
            Assert.False(StartScreen.underAgeScreen.activeSelf);
        }

        [Fact]
        public void TapToPlayPlaysTheIntroOnceAndLoadsTheCorridor()
        {
            // Pre-answering the gate in PlayerPrefs is required here, because a tap made before
            // the gate is answered is ignored.
            PlayerPrefs.SetInt("isAgePromptAnswered", 1);
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            ReachTapToPlay();
            StartScreen.tapToPlayButton.onClick.Invoke();
            Assert.NotNull(LastEvent("tapToPlayCompleted"));
            // The scene passes through Load before Corridor. The second wait also requires the
            // start canvas to be gone.
            RunUntil(() => Application.loadedLevelName == "Load");
            RunUntil(() => Application.loadedLevelName == "Corridor" && GameObject.Find("CanvasTapToPlay") == null);
            Engine.RunFor(2f);
            // The intro movie must have played exactly once, and the event must report that it was
            // not skipped.
            Assert.Equal(new[] { "IntroVideo/tomcomp.mp4" }, Handheld.playedMovies);
            Assert.Equal("False", LastEvent("introComplete").parameters["skipIntro"].ToString());

            // On the second launch the intro is not replayed: no movie is recorded, and Corridor
            // is loaded within two seconds.
            Restart();
            ReachTapToPlay();
            StartScreen.tapToPlayButton.onClick.Invoke();
            Engine.RunFor(2f);
            Assert.Empty(Handheld.playedMovies);
            Assert.Equal("Corridor", Application.loadedLevelName);
        }

        [Fact]
        public void TapBeforeTheAgeGateIsAnsweredDoesNothing()
        {
            ReachTapToPlay();
            // With the age gate unanswered, the tap changes nothing: the level stays TapToPlay and
            // no completion event is logged.
            StartScreen.tapToPlayButton.onClick.Invoke();
            Engine.RunFor(1f);
            Assert.Equal("TapToPlay", Application.loadedLevelName);
            Assert.Null(LastEvent("tapToPlayCompleted"));
        }

        [Fact]
        public void PrivacyButtonFollowsTheConsentServiceAndOpensTheSettings()
        {
            ConsentService consent = PSDKMgr.Instance.GetConsentService();
            // Set before launch so that the privacy button starts out visible.
            consent.showPrivacyPolicyOption = true;
            ReachTapToPlay();
            Button button = Find<Button>("PrivacySettingsCanvas/PrivacySettingsButton");
            Assert.True(button.gameObject.activeSelf);

            int shown = consent.privacySettingsShown;
            button.onClick.Invoke();
            Assert.Equal(shown + 1, consent.privacySettingsShown);

            consent.showPrivacyPolicyOption = false;
            // Raising the ready event makes the button read the flag again, which hides it. The
            // flag is set back to true afterwards.
            PsdkSingleton<PsdkEventSystem>.Instance.RaiseReady();
            Assert.False(button.gameObject.activeSelf);
            consent.showPrivacyPolicyOption = true;
        }

        [Fact]
        public void SelectScreenPutsTheChosenCharactersClassicCostumeInUseOnce()
        {
            ReachTapToPlay();
            StartingSelectScreen select = Find<StartingSelectScreen>("StartingSelectScreen");
            InventoryStateModel inventory = Get<InventoryStateModel>();

            // Picking a character puts that character's classic costume in use.
            select.OnClickHandlerTammy();
            Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
            Assert.True(inventory.ItemInUse("CostumeTaffyClassic"));

            // Switching characters releases the previous costume. Clicking twice must still leave
            // a quantity of 1, and the select screen must end up hidden.
            select.OnClickHandlerTom();
            select.OnClickHandlerTom();
            Assert.Equal(GameDefinitions.Cheaters.TOM, GameDefinitions.selectedCheater);
            Assert.True(inventory.ItemInUse("CostumeClassicTom"));
            Assert.False(inventory.ItemInUse("CostumeTaffyClassic"));
            Assert.Equal(1, inventory.GetQuantity("CostumeClassicTom"));
            Assert.False(select.selectScreen.activeSelf);
        }
    }
}
