/*
 * Checks the popups around a level by driving the game itself: the pre-level popup, the booster
 * offer, the pause panel with its countdown, the quit popup, the end screen and the mystery box
 * reward. Helpers set the player's state first. SaveStars writes a won level with its star count,
 * OpenBoosterOffer marks five levels as won and seeds the offer's roll, and PlayFromTheFirstDoor
 * plays with a door chosen, ads not ready and the hero hidden, so that a win leads to the end
 * screen. Where an animation's end gates the next step, the test dispatches the matching Finished
 * signal itself, and the order of those dispatches matters. Tests that cover two scenarios call
 * Restart between them.
 */
using System.Collections.Generic;
using TabTale;
using TabTale.Plugins.Ads;
using TabTale.Publishing;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The popups around a level: the pre-level popup, the booster offer, the pause panel and its
    /// countdown, the quit popup, the end screen and the mystery boxes.
    /// </summary>
    public class LevelPopupTests : GameTest
    {
        /// <summary>
        /// Step passed to RunUntil for waits that run a whole level to its time out.
        /// </summary>
        private const float Fast = 0.1f;

        /// <summary>
        /// A seed whose first roll offers the booster (77 of 0..100).
        /// </summary>
        private const int OfferSeed = 2;

        /// <summary>
        /// FindObjectOfType returns only active objects, so this gives null once a popup is gone,
        /// which tests use to prove it closed.
        /// </summary>
        private static T Popup<T>() where T : Component
        {
            return Object.FindObjectOfType<T>();
        }

        /// <summary>
        /// Gives null for an image with no sprite instead of throwing, so such an image simply
        /// fails the comparison.
        /// </summary>
        private static string SpriteName(UnityEngine.UI.Image image)
        {
            return image.sprite == null ? null : image.sprite.name;
        }

        private void SaveStars(string levelId, int stars)
        {
            // Records the level as won, with its star count stored as a LEVEL_STARS state element;
            // other levels' progress is left alone.
            LevelStateData level = new LevelStateData() { id = levelId, status = MatchStatus.Won };
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars));
            Get<LevelStateModel>().SetLevel(level);
        }

        private int Stars(string levelId)
        {
            // Reads back the value stored under LEVEL_STARS by SaveStars or by the end screen.
            return Get<LevelStateModel>().GetLevelProgress(levelId, Game.LevelProgress.LEVEL_STARS).value;
        }

        private int Coins
        {
            get { return Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value; }
        }

        private static ModalBoosterNotification Notice()
        {
            // GameObject.Find skips inactive objects, so the notification, which stays hidden
            // until it is shown, is reached through the Canvas's transform; this lets tests assert
            // that it is still inactive.
            return GameObject.Find("Canvas").transform.Find("BoosterNotification").GetComponent<ModalBoosterNotification>();
        }

        private void WaitForLoaded(string scene)
        {
            // Both must hold: the scene name alone can change while the loading panel still covers
            // the screen.
            RunUntil(() => Application.loadedLevelName == scene && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
        }

        [Fact]
        public void PreLevelShowsTheLevelItsGradeAndGoalAndStartPlaysIt()
        {
            Launch();
            SaveStars("3", 2);
            // The popup is opened through the modality manager, and the start signal carries a
            // zero-based index: 2 stands for level 3, as the title shows.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked), true, true);
            Get<PreLevelPopupModalStarted>().Dispatch(2);
            ModalPopupPreLevel popup = Popup<ModalPopupPreLevel>();

            Assert.Equal("Level 3", popup.title.text);
            // Two saved stars give grade A, with the red circle and two lit stars, while the
            // lights stay off.
            Assert.Equal("A", popup.gradeText.text);
            Assert.True(popup.redCircleGrade.activeSelf);
            Assert.Equal(new[] { "starOn", "starOn", "starOff" }, new[] { SpriteName(popup.star1), SpriteName(popup.star2), SpriteName(popup.star3) });
            Assert.False(popup.lights.gameObject.activeSelf);
            Assert.Equal("Get at least a B!", popup.goalScore.text);
            Assert.Equal("Don’t anger anyone", popup.objective1Text.text);
            Assert.Equal("modeAngerManagment", SpriteName(popup.objective1Image));
            Assert.True(popup.objective1Text.gameObject.activeSelf);
            Assert.False(popup.bottomPart.gameObject.activeSelf);
            // The animator's trigger list shows which animation was asked for, without the
            // animation having to play.
            Assert.Contains("AnimationIn", popup.animator.triggers);

            // The start button becomes usable only after the in-animation's end signal.
            Engine.Frame();
            Get<PreLevelPopupAnimationInFinished>().Dispatch();
            Assert.True(popup.startButton.interactable);
            popup.startButton.onClick.Invoke();
            Assert.Contains("AnimationOut", popup.animator.triggers);
            // The level is chosen only when the out-animation ends, and the Game scene then loads
            // with it.
            Get<PreLevelPopupAnimationOutFinished>().Dispatch();
            Assert.Equal("3", Get<MatchStateModel>().GetLevel());
            // The uiInteraction event carries the chosen level as its UILocation.
            Assert.Equal("3", LastEvent("uiInteraction").parameters["UILocation"]);
            WaitForLoaded("Game");
            Assert.Equal("3", Game.game.level.id);
            Assert.Null(Popup<ModalPopupPreLevel>());
        }

        [Fact]
        public void PreLevelOfTheTutorialAsksForAnAPlusAndCloseOnlyCloses()
        {
            Launch();
            // Social is allowed but nobody is logged in, so the bottom part shows the
            // not-logged-in view instead of the leaderboard.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/PreLevelPopup", IModalMaskType.Masked), true, true);
            // Index 0 opens level 1, the tutorial, which has no grade yet and asks for an A+.
            Get<PreLevelPopupModalStarted>().Dispatch(0);
            ModalPopupPreLevel popup = Popup<ModalPopupPreLevel>();

            Assert.Equal("Level 1", popup.title.text);
            Assert.False(popup.redCircleGrade.activeSelf);
            Assert.Equal("starOff", SpriteName(popup.star1));
            Assert.Equal("Get an A+!", popup.goalScore.text);
            Assert.Equal("A+", popup.goalScorePrefix.text);
            Assert.False(popup.objective1Text.gameObject.activeSelf);
            Assert.True(popup.bottomPart.gameObject.activeSelf);
            Assert.True(popup.levelFriendsLeaderboardView.notLoggedIn.activeSelf);
            Assert.False(popup.levelFriendsLeaderboardView.leaderboard.activeSelf);

            Engine.Frame();
            Get<PreLevelPopupAnimationInFinished>().Dispatch();
            popup.closeButton.onClick.Invoke();
            Get<PreLevelPopupAnimationOutFinished>().Dispatch();
            // A few frames let the popup be removed before the test checks that it is gone.
            Engine.Frames(3);
            Assert.Null(Popup<ModalPopupPreLevel>());
            // Close chooses no level, and the scene stays TapToPlay.
            Assert.True(string.IsNullOrEmpty(Get<MatchStateModel>().GetLevel()));
            Assert.Equal("TapToPlay", Application.loadedLevelName);
        }

        /// <summary>
        /// Loads the level as a player who has finished five levels, up to the booster offer.
        /// </summary>
        private ModalPopupPrelevelBooster OpenBoosterOffer(string levelId)
        {
            Launch();
            // Five won levels, one star each.
            for (int i = 1; i <= 5; i++)
            {
                SaveStars(i.ToString(), 1);
            }
            // Reseeding when the offer starts makes its roll repeatable, so the offer is shown.
            Get<ModalPrelevelBoosterStarted>().AddListener(() => Random.InitState(OfferSeed));
            Get<MatchStateModel>().StartMatchInLevel(levelId);
            LevelLoader.LoadLevel();
            // Waits until the level exists and is in its briefing.
            RunUntil(() => Game.game != null && Game.game.state == Game.State.BRIEFING);
            // The briefing is given up to 3 seconds to end by itself; if it has not, its end is
            // sent, so the helper works either way.
            Wait(() => Game.game.state != Game.State.BRIEFING, 3f);
            if (Game.game.state == Game.State.BRIEFING)
            {
                Get<BriefingFinished>().Dispatch();
            }
            Assert.Equal(Game.State.SHOWING_PRE_BOOSTER, Game.game.state);
            return Popup<ModalPopupPrelevelBooster>();
        }

        [Fact]
        public void BoosterOfferCountsDownAndWatchingAnAdGrantsSummonTomWithTheNotice()
        {
            // Tom was chosen.
            PlayerPrefs.SetString("mapState", "{\"selectedChar\":1}");
            ModalPopupPrelevelBooster booster = OpenBoosterOffer("2");
            // The counter starts at 6, and after 1.2 seconds it reads 5. The fill has then lost
            // 1.2 of 6 seconds, a fifth, so it sits near 0.8.
            Assert.Equal("6", booster.Counter.text);
            Assert.Equal("tammy_icon", SpriteName(booster.IconHolder));
            Assert.True(booster.WatchVideo.interactable);
            Engine.RunFor(1.2f);
            Assert.Equal("5", booster.Counter.text);
            Assert.InRange(booster.Fill.fillAmount, 0.78f, 0.82f);

            booster.WatchVideo.onClick.Invoke();
            Engine.RunFor(2f);
            // Watching the ad grants SummonTom and logs both the watch, with its origin, and the
            // booster screen result.
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Assert.Equal("FREE BOOSTER", LastEvent("rvWatched").parameters["rvOrigin"]);
            Assert.Equal(1, LastEvent("boosterScreen").parameters["boosterReceivedRV"]);
            Assert.Contains("AnimationOut", booster.GetComponent<Animator>().triggers);

            // The notice appears only when the offer's out-animation ends.
            Get<PrelevelBoosterAnimationOutFinished>().Dispatch();
            ModalBoosterNotification notice = Notice();
            Assert.True(notice.gameObject.activeSelf);
            Assert.Equal("iconToffy", SpriteName(notice.iconImage));
            Assert.Contains("AnimationOut", notice.GetComponent<Animator>().triggers);
            // The game stays in SHOWING_PRE_BOOSTER until the notice's out-animation finishes;
            // only AnimaOutFinish moves it to PLAYING and clears the modal.
            Assert.Equal(Game.State.SHOWING_PRE_BOOSTER, Game.game.state);
            notice.AnimaOutFinish();
            Assert.Equal(Game.State.PLAYING, Game.game.state);
            Assert.False(Get<IModalityManager>().IsModalPresent);
            Get<BoosterNotificationAnimStarted>().Dispatch(true);
            // Starting the notice's animation with true leaves its icon fully opaque.
            Assert.Equal(1f, notice.iconImage.alpha);
        }

        [Fact]
        public void BoosterOfferTakesCoinsOrSendsTooFewToTheStoreAndItsEndStartsTheGame()
        {
            ModalPopupPrelevelBooster booster = OpenBoosterOffer("2");
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 100);
            // The changed signal is sent so the offer redraws the coin amount.
            Get<CurrencyStateChanged>().Dispatch();
            // At 100 coins against a price of 150, buying sends the player to the store: the
            // billing service is asked for StackOfCoins, and neither coins nor inventory change.
            Assert.Equal("150", booster.coinButtonPriceAmount.text);
            Assert.Equal("100", booster.coinBoxAmount.text);
            booster.OnClickHandlerBuyForCoins();
            Assert.Equal(new[] { "StackOfCoins" }, ((BillingService)Get<IBillingService>()).asked);
            Assert.Equal(100, Coins);
            Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("SummonTom"));

            // Once the 6-second counter has run out, the offer closes by itself.
            Engine.RunFor(6.5f);
            Assert.Contains("AnimationOut", booster.GetComponent<Animator>().triggers);
            Get<PrelevelBoosterAnimationOutFinished>().Dispatch();
            Assert.Equal(Game.State.PLAYING, Game.game.state);
            // Nothing was bought, so the notice stays hidden until its start signal is dispatched.
            Assert.False(Notice().gameObject.activeSelf);
            Get<BoosterNotificationAnimStarted>().Dispatch(true);
            Assert.True(Notice().gameObject.activeSelf);

            Restart();
            booster = OpenBoosterOffer("2");
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 50);
            // The purchase on the second offer spends the 50 coins, grants SummonTom and logs
            // boosterReceivedCoin.
            booster.OnClickHandlerBuyForCoins();
            Assert.Equal(0, Coins);
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Assert.Equal(1, LastEvent("boosterScreen").parameters["boosterReceivedCoin"]);
            Get<PrelevelBoosterAnimationOutFinished>().Dispatch();
            // After a purchase, the notice shows as soon as the offer's out-animation ends.
            Assert.True(Notice().gameObject.activeSelf);
        }

        [Fact]
        public void BackKeyPausesTheLevelAndResumeCountsDownBeforePlayGoesOn()
        {
            // Tom was chosen.
            PlayerPrefs.SetString("mapState", "{\"selectedChar\":1}");
            PlayLevel("2");
            // Back during play opens the pause panel: time scale drops to 0 and the game is
            // paused.
            PressBack();
            ModalPopupPausePanel panel = Popup<ModalPopupPausePanel>();
            Assert.Equal(0f, Time.timeScale);
            Assert.True(Game.game.isPaused);
            Assert.Contains("AnimationIn", panel.GetComponent<Animator>().triggers);
            // Tom's pause image is shown because the saved map state selects Tom.
            Assert.True(panel.tomPauseImage.activeSelf);
            Assert.False(panel.tammyPauseImage.activeSelf);
            Assert.Equal("musicOn", SpriteName(panel.musicButtonIcon));
            Engine.Frame();
            Get<PausePanelAnimationInFinished>().Dispatch();
            Assert.True(panel.transform.Find("ResumeButton").GetComponent<UnityEngine.UI.Button>().interactable);
            float timeLeft = Game.game.levelTimeLeft;
            // At time scale 0 the level timer does not move, even over a full second.
            Engine.RunFor(1f);
            Assert.Equal(timeLeft, Game.game.levelTimeLeft);

            int energy = Get<EnergySystemService>().Energy;
            // A single tap on Quit followed by Back resumes instead of quitting; quitting needs
            // the second tap made in the next test.
            Tap(panel, "QuitButton");
            PressBack();
            Assert.Contains("AnimationOut", panel.GetComponent<Animator>().triggers);
            Get<PausePanelAnimationOutFinished>().Dispatch();
            ModalBigCountdown countdown = Popup<ModalBigCountdown>();
            List<string> shown = new List<string>();
            List<float> shownAt = new List<float>();
            // Each poll adds a digit only when it is active and differs from the last one added,
            // so a digit shown for many frames is recorded once, with the real time it appeared.
            // Polling stops once time scale is back to 1.
            Wait(() =>
            {
                foreach (GameObject digit in new[] { countdown.countdownThree, countdown.countdownTwo, countdown.countdownOne })
                {
                    if (digit.activeSelf && (shown.Count == 0 || shown[shown.Count - 1] != digit.name))
                    {
                        shown.Add(digit.name);
                        shownAt.Add(Time.realtimeSinceStartup);
                    }
                }
                return Time.timeScale == 1f;
            }, 4f);
            Assert.Equal(new[] { "Three", "Two", "One" }, shown);
            // Adding the resume time lets the loop check every gap, including One to resumed play:
            // each must be one real second within 0.02. realtimeSinceStartup is unaffected by the
            // zero time scale.
            shownAt.Add(Time.realtimeSinceStartup);
            for (int i = 1; i < shownAt.Count; i++)
            {
                Assert.InRange(shownAt[i] - shownAt[i - 1], 0.98f, 1.02f);
            }
            Assert.Equal(Game.State.PLAYING, Game.game.state);
            Assert.False(Game.game.isPaused);
            // Resuming takes no energy and logs no abandonment.
            Assert.Equal(energy, Get<EnergySystemService>().Energy);
            Assert.Null(LastEvent("missionAbandoned"));
            Engine.Frame();
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }

        [Fact]
        public void PausePanelTogglesMusicAndSoundAndQuitTakesALifeAndLeavesToTheMap()
        {
            PlayLevel("2");
            // This time the panel is opened by its signal rather than by the back key.
            Get<PausePanelModalOpen>().Dispatch();
            ModalPopupPausePanel panel = Popup<ModalPopupPausePanel>();
            Engine.Frame();
            Get<PausePanelAnimationInFinished>().Dispatch();
            SoundManager sound = Get<SoundManager>();
            // Muting music swaps both the icon and the button background; muting again restores
            // both.
            panel.OnClickHandlerToggleMusic();
            Assert.True(sound.IsLayerMuted(SoundLayer.Music));
            Assert.Equal("musicOff", SpriteName(panel.musicButtonIcon));
            Assert.Equal("darkBlueButton", SpriteName(panel.musicButtonBg));
            panel.OnClickHandlerToggleSound();
            Assert.True(sound.IsLayerMuted(SoundLayer.Main));
            Assert.Equal("soundOff", SpriteName(panel.soundButtonIcon));
            panel.OnClickHandlerToggleMusic();
            Assert.False(sound.IsLayerMuted(SoundLayer.Music));
            Assert.Equal("musicOn", SpriteName(panel.musicButtonIcon));
            Assert.Equal("normalBlueButton", SpriteName(panel.musicButtonBg));

            int energy = Get<EnergySystemService>().Energy;
            // The first tap only asks for confirmation, and the second confirms. Energy is taken
            // only when the out-animation ends, not on the tap.
            Tap(panel, "QuitButton");
            Tap(panel, "QuitButton");
            Assert.Equal(energy, Get<EnergySystemService>().Energy);
            Get<PausePanelAnimationOutFinished>().Dispatch();
            Assert.Equal(energy - 1, Get<EnergySystemService>().Energy);
            // Exactly one abandonment is logged, with reason QUIT and the full 60 seconds left,
            // since the timer was stopped during the pause.
            Assert.Single(Events().FindAll(e => e.name == "missionAbandoned"));
            Assert.Equal("QUIT", LastEvent("missionAbandoned").parameters["terminationReason"]);
            Assert.Equal(60, LastEvent("missionAbandoned").parameters["timeLeft"]);
            Assert.Equal(1f, Time.timeScale);
            // Time scale is restored and the saved match state records the level as lost.
            Assert.Contains("\"status\":" + (int)MatchStatus.Lost, PlayerPrefs.GetString("matchState"));
            WaitForLoaded("Map");
        }

        [Fact]
        public void BackKeyOnTheFirstLevelAsksToQuitTheAppAndNoClosesIt()
        {
            // On level 1, back offers to quit the app instead of pausing.
            PlayLevel("1");
            PressBack();
            ModalPopupQuitApp popup = Popup<ModalPopupQuitApp>();
            Assert.Null(Popup<ModalPopupPausePanel>());
            Assert.Contains("AnimationIn", popup.GetComponent<Animator>().triggers);
            // No closes the popup once its short animation has run, without quitting.
            popup.OnClickHandlerNoButton();
            Engine.RunFor(0.2f);
            Assert.Null(Popup<ModalPopupQuitApp>());
            Assert.False(Application.quitRequested);

            // A second back press opens the popup again, and OK asks the app to quit.
            PressBack();
            Popup<ModalPopupQuitApp>().OnClickHandlerOkButton();
            Assert.True(Application.quitRequested);
        }

        /// <summary>
        /// Plays the level as a player who entered the first door, with the level's popups joined.
        /// </summary>
        private void PlayFromTheFirstDoor(string levelId)
        {
            PlayLevel(levelId);
            // The chosen door decides where Next leads after a win: to the Corridor scene after
            // level 20, to the Map otherwise.
            LevelLoader.doorConfigData = Get<ItemConfigModel>().GetItem("CorridorDoor_Biology");
            ((RewardedAds)Get<TabTale.Publishing.IRewardedAds>()).ready = false;
            Game.game.hero.invisible = true;
        }

        private ModalPopupEndScreen WinWithAllStars()
        {
            // Ten Nerd meals win with all stars. The end screen must appear within 6 seconds, and
            // its in-animation end is sent before it is returned.
            Cheat(Student("Nerd"), 10);
            RunUntil(() => Game.game.state == Game.State.SHOWING_ENDSCREEN, 6f);
            Engine.Frame();
            Get<EndScreenAnimationInFinished>().Dispatch();
            return Popup<ModalPopupEndScreen>();
        }

        [Fact]
        public void EndScreenOfAWinCountsUpItsCoinsAndNextSavesItAndGoesToTheMap()
        {
            PlayFromTheFirstDoor("2");
            ModalPopupEndScreen screen = WinWithAllStars();
            Assert.True(screen.winTopPart.activeSelf);
            Assert.False(screen.loseTopPart.activeSelf);
            Assert.Equal("A+", screen.winGrade.text);
            Assert.Equal("win_three_stars", SpriteName(screen.mainWinImage));
            Assert.True(screen.tomWinImage.activeSelf);
            Assert.True(screen.GetComponent<Animator>().bools["isWin"]);
            // Stars and coins start hidden and are revealed over time.
            Assert.Equal("starOff", SpriteName(screen.winStar3));
            Assert.False(screen.earnedCoinsText.transform.parent.gameObject.activeSelf);

            // After 1.6 seconds all three stars are lit, the lights are on and the coin line
            // shows.
            Engine.RunFor(1.6f);
            Assert.Equal(new[] { "starOn", "starOn", "starOn" }, new[] { SpriteName(screen.winStar1), SpriteName(screen.winStar2), SpriteName(screen.winStar3) });
            Assert.True(screen.winLights.gameObject.activeSelf);
            Assert.True(screen.earnedCoinsText.transform.parent.gameObject.activeSelf);
            Engine.RunFor(0.4f);
            // Substring drops the leading plus; 0.4 seconds later the count is part way between 0
            // and 60.
            Assert.InRange(int.Parse(screen.earnedCoinsText.text.Substring(1)), 1, 59);
            Engine.RunFor(1f);
            // One more second and the count reaches the full +60.
            Assert.Equal("+60", screen.earnedCoinsText.text);

            screen.OnClickHandlerNextLevel();
            Assert.Equal("NEXT_LEVEL", LastEvent("uiInteraction").parameters["UIName"]);
            Get<EndScreenAnimationOutFinished>().Dispatch();
            // Stars, coins and a score of 100 are saved only once the out-animation ends.
            Assert.Equal(3, Stars("2"));
            Assert.Equal(60, Coins);
            Assert.Equal(100, Get<LevelStateModel>().GetLevel("2").score);
            // The HUD timer matches the timeLeft logged with missionCompleted.
            Assert.Equal("0:" + LastEvent("missionCompleted").parameters["timeLeft"], Find<UnityEngine.UI.Text>("Canvas/Hud/TimerHolder/TimerText").text);
            WaitForLoaded("Map");
        }

        [Fact]
        public void LeavingAWinByTheCloseButtonSavesItAsNextDoes()
        {
            PlayFromTheFirstDoor("2");
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            ((List<ItemConfigData>)Get<ItemConfigModel>().GetAllConfigs()).Add(new ItemConfigData() { id = "CrossPromotionDataAndroid" });
            ModalPopupEndScreen screen = WinWithAllStars();
            // Cross-promotion is off, so the plain part shows, with the rewards.
            Assert.Equal("x100", screen.notConnectedPart.rewardSoftCurrencyNumberText.text);
            // Close saves the same 3 stars and 60 coins as Next does, then goes to the Map.
            screen.OnClickHandlerCloseButton();
            Get<EndScreenAnimationOutFinished>().Dispatch();
            Assert.Equal(3, Stars("2"));
            Assert.Equal(60, Coins);
            WaitForLoaded("Map");
        }

        [Fact]
        public void EndScreenOfALossShowsItsCauseAndExitLeavesWhileRetryReplays()
        {
            PlayFromTheFirstDoor("3");
            // Three meals anger the Cheerleader in level 3 and fail its don't-anger objective.
            Cheat(Student("Cheerleader"), 3);
            RunUntil(() => Game.game.state == Game.State.SHOWING_ENDSCREEN, 4f);
            ModalPopupEndScreen screen = Popup<ModalPopupEndScreen>();
            Assert.False(screen.winTopPart.activeSelf);
            Assert.True(screen.loseTopPart.activeSelf);
            Assert.False(screen.GetComponent<Animator>().bools["isWin"]);
            Assert.Equal("Level Failed!", screen.loseTitle.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("lose_objective", SpriteName(screen.mainLoseImage));
            // The first objective gets a tick and the anger objective a cross.
            Assert.Equal("yesCheckmark", SpriteName(screen.loseObjective1CheckmarkImage));
            Assert.Equal("Don’t anger anyone", screen.loseObjective2Text.text);
            Assert.Equal("noCheckmark", SpriteName(screen.loseObjective2CheckmarkImage));
            Assert.True(screen.loseObjective2Text.transform.parent.gameObject.activeSelf);
            Engine.Frame();
            screen.OnClickHandlerExit();
            Get<EndScreenAnimationOutFinished>().Dispatch();
            // Exit submits a score under level_score and saves no stars for the lost level.
            Assert.Equal("level_score", ((SocialService)Get<ISocialService>()).scores[0].Key);
            Assert.Equal(0, Stars("3"));
            WaitForLoaded("Map");

            Restart();
            PlayFromTheFirstDoor("2");
            SaveStars("2", 3);
            // One meal earns no star, so running out the clock is a loss, shown as a time out with
            // the first objective unmet.
            Cheat(Student("Nerd"), 1);
            RunUntil(() => Game.game.state == Game.State.SHOWING_ENDSCREEN, 70f, Fast);
            screen = Popup<ModalPopupEndScreen>();
            Assert.Equal("Time out!", screen.loseTitle.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("lose_time_out", SpriteName(screen.mainLoseImage));
            Assert.Equal("noCheckmark", SpriteName(screen.loseObjective1CheckmarkImage));
            Assert.False(screen.loseObjective2Text.transform.parent.gameObject.activeSelf);
            Engine.Frame();
            // Retry reloads level 2 from scratch: no meals eaten and normal time scale.
            screen.OnClickHandlerRetry();
            Get<EndScreenAnimationOutFinished>().Dispatch();
            PlayLoadedLevel();
            Assert.Equal("2", Game.game.level.id);
            Assert.Equal(0, Game.game.mealsEaten);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void ReplaysNeverLoseStarsOrCoinsAndNextAfterTheDoorsLastLevelGoesToTheCorridor()
        {
            PlayFromTheFirstDoor("20");
            SaveStars("19", 1);
            ModalPopupEndScreen screen = WinWithAllStars();
            // Restart on the end screen still saves the win: 3 stars, 60 coins and a social score
            // of 100.
            Engine.RunFor(3f);
            screen.OnClickHandlerRestart();
            Get<EndScreenAnimationOutFinished>().Dispatch();
            Assert.Equal(3, Stars("20"));
            Assert.Equal(60, Coins);
            Assert.Equal(100, ((SocialService)Get<ISocialService>()).scores[0].Value);

            // The replay loads a new game, so the hero is hidden again.
            PlayLoadedLevel();
            Game.game.hero.invisible = true;
            // Three meals earn the first star only, and at time out the end screen shows a plain
            // win graded B.
            Cheat(Student("Nerd"), 3);
            RunUntil(() => Game.game.state == Game.State.SHOWING_ENDSCREEN, 70f, Fast);
            screen = Popup<ModalPopupEndScreen>();
            Assert.True(screen.winTopPart.activeSelf);
            Assert.Equal("B", screen.winGrade.text);
            Assert.Equal("win", SpriteName(screen.mainWinImage));
            Engine.Frame();
            Get<EndScreenAnimationInFinished>().Dispatch();
            Engine.RunFor(3f);
            // The weaker replay earns +0 coins and keeps the 3 stars and 60 coins already saved.
            Assert.Equal("+0", screen.earnedCoinsText.text);
            screen.OnClickHandlerNextLevel();
            Get<EndScreenAnimationOutFinished>().Dispatch();
            Assert.Equal(3, Stars("20"));
            Assert.Equal(60, Coins);
            // Level 20 is the last level behind the first door, so Next leads to the Corridor.
            WaitForLoaded("Corridor");
        }

        [Fact]
        public void MysteryBoxOwnedAtTheLevelsEndOpensItsRewardBeforeTheEndScreen()
        {
            PlayFromTheFirstDoor("2");
            // Owning a box when the level is won opens its reward before the end screen.
            Get<InventoryStateModel>().IncreaseQuantity("MysteryBox", 1);
            Cheat(Student("Nerd"), 10);
            RunUntil(() => Popup<MysteryBoxRewardView>() != null, 6f);
            Engine.Frame();
            MysteryBoxRewardView reward = Popup<MysteryBoxRewardView>();
            Assert.Null(Popup<ModalPopupEndScreen>());
            // The reward is granted as it shows: 50 coins and a SummonTom, and the box is spent.
            Assert.Equal("+50 SOFT\n+1 SummonTom", reward.rewardText.text);
            Assert.Equal(0, Get<InventoryStateModel>().GetQuantity("MysteryBox"));
            Assert.Equal(50, Coins);
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));

            reward.OnClickHandlerClose();
            // Closing the reward brings up the win's end screen.
            Assert.True(Popup<ModalPopupEndScreen>().winTopPart.activeSelf);
        }
    }
}
