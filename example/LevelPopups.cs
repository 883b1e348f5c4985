/*
 * Registers the builders of the popups around a level and builds the booster notification directly
 * into a canvas. Two helpers build the social part that the pre-level popup and the end screen
 * share: AddLeaderboard and AddNotConnectedPart. Each helper returns its component so that the
 * caller can store it. Sprites are loaded from Resources by bare name and assigned whatever comes
 * back. Resources.Load returns null when no asset matches, so a wrong name shows up only when that
 * field is used. Several buttons are built non-interactable.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The popups around a level: the pre-level popup, the booster offer and its notification, the
    /// pause panel and its countdown, the quit popup, the end screen and the mystery box's reward.
    /// </summary>
    public static class LevelPopups
    {
        public static void Register()
        {
            // Each path gets one builder. The booster notification is left out of this list
            // because it is built directly into the level's canvas.
            Engine.RegisterPrefab("Prefabs/Popup/Map/PreLevelPopup", BuildPreLevel);
            Engine.RegisterPrefab("Prefabs/Popup/Level/PrelevelBooster", BuildBooster);
            Engine.RegisterPrefab("Prefabs/Popup/Level/PausePanel", BuildPausePanel);
            Engine.RegisterPrefab("Prefabs/Popup/Level/BigCountdown", BuildCountdown);
            Engine.RegisterPrefab("Prefabs/Popup/Map/QuitAppPopup", BuildQuitApp);
            Engine.RegisterPrefab("Prefabs/Popup/Level/EndScreen", BuildEndScreen);
            Engine.RegisterPrefab("Prefabs/MysteryBox/MysteryBoxRewardView", BuildMysteryBoxReward);
        }

        /// <summary>
        /// The notice of a bought booster, in the level's canvas.
        /// </summary>
        public static void BuildBoosterNotification(Transform canvas)
        {
            // The notification and its Animator share one object under the canvas. Both icons are
            // kept only as sprites, and the only image placed in the hierarchy is the single Icon.
            ModalBoosterNotification notification = Scenes.AddUI<ModalBoosterNotification>("BoosterNotification", canvas);
            notification.gameObject.AddComponent<Animator>();
            notification.iconTom = Resources.Load<Sprite>("iconTom");
            notification.iconToffy = Resources.Load<Sprite>("iconToffy");
            notification.iconImage = Scenes.AddUI<Image>("Icon", notification.transform);
        }

        /// <summary>
        /// The social part: the friends' leaderboard, or the invitation to log in with its rewards.
        /// </summary>
        private static LevelFriendsLeaderboardView AddLeaderboard(Transform parent)
        {
            // Leaderboard and NotLoggedIn are both created and left active. The view keeps both,
            // so it holds either of the two states.
            LevelFriendsLeaderboardView view = Scenes.AddUI<LevelFriendsLeaderboardView>("LevelFriendsLeaderboard", parent);
            view.leaderboard = Scenes.AddUI<RectTransform>("Leaderboard", view.transform).gameObject;
            view.notLoggedIn = Scenes.AddUI<RectTransform>("NotLoggedIn", view.transform).gameObject;
            return view;
        }

        /// <summary>
        /// Builds one reward panel under parent with the given name. It holds the soft and hard
        /// currency numbers, a token image and number, and an unlock item's image and text. The
        /// name is a parameter so that the end screen can add two such panels under distinct names.
        /// </summary>
        private static NotConnectedPart AddNotConnectedPart(string name, Transform parent)
        {
            NotConnectedPart part = Scenes.AddUI<NotConnectedPart>(name, parent);
            part.rewardSoftCurrencyNumberText = Scenes.AddUI<Text>("SoftCurrencyNumber", part.transform);
            part.rewardHardCurrencyNumberText = Scenes.AddUI<Text>("HardCurrencyNumber", part.transform);
            part.rewardTokenImgHolder = Scenes.AddUI<Image>("TokenImage", part.transform).gameObject;
            part.rewardTokenNumberText = Scenes.AddUI<Text>("TokenNumber", part.transform);
            part.rewardUnlockItemImageHolder = Scenes.AddUI<Image>("UnlockItemImage", part.transform).gameObject;
            part.rewardUnlockItemText = Scenes.AddUI<Text>("UnlockItemText", part.transform);
            return part;
        }

        private static void BuildPreLevel(GameObject root)
        {
            // The pre-level root is set to 1080 by 1860.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1080f, 1860f);
            ModalPopupPreLevel popup = root.AddComponent<ModalPopupPreLevel>();
            Transform t = root.transform;
            // The animator field is the root's own Animator.
            popup.animator = root.AddComponent<Animator>();
            popup.title = Scenes.AddUI<Text>("Title", t);
            popup.redCircleGrade = Scenes.AddUI<Image>("RedCircleGrade", t).gameObject;
            popup.gradeText = Scenes.AddUI<Text>("GradeText", popup.redCircleGrade.transform);
            popup.star1 = Scenes.AddUI<Image>("Star1", t);
            popup.star2 = Scenes.AddUI<Image>("Star2", t);
            popup.star3 = Scenes.AddUI<Image>("Star3", t);
            popup.lights = Scenes.AddUI<Image>("Lights", t);
            // The star images get no sprite here. The on and off sprites are kept so the popup can
            // assign them, whereas the end screen sets starOff at build time.
            popup.starOn = Resources.Load<Sprite>("starOn");
            popup.starOff = Resources.Load<Sprite>("starOff");

            // All goal texts and the objective image sit inside a 900 by 378 Goal holder.
            RectTransform goal = Scenes.AddUI<RectTransform>("Goal", t, 900f, 378f);
            popup.goalScorePrefix = Scenes.AddUI<Text>("GoalScorePrefix", goal);
            popup.goalScore = Scenes.AddUI<Text>("GoalScore", goal);
            popup.objective1Text = Scenes.AddUI<Text>("Objective1Text", goal);
            popup.objective1Image = Scenes.AddUI<Image>("Objective1Image", goal);
            // There is one sprite per mode, and belly rumble has a male and a female variant. None
            // of them is put on objective1Image here.
            popup.modeBasicSprite = Resources.Load<Sprite>("modeBasic");
            popup.modeAngerManagmentSprite = Resources.Load<Sprite>("modeAngerManagment");
            popup.modeBellyRumbleSpriteMale = Resources.Load<Sprite>("modeBellyRumbleMale");
            popup.modeBellyRumbleSpriteFemale = Resources.Load<Sprite>("modeBellyRumbleFemale");
            popup.modeFirstToFinishSprite = Resources.Load<Sprite>("modeFirstToFinish");
            popup.modeNoWhereToRunSprite = Resources.Load<Sprite>("modeNoWhereToRun");
            popup.modeRiotSprite = Resources.Load<Sprite>("modeRiot");

            popup.bottomPart = Scenes.AddUI<RectTransform>("BottomPart", t);
            // The leaderboard view and the not-connected panel are built side by side under
            // BottomPart, and both stay active.
            popup.levelFriendsLeaderboardView = AddLeaderboard(popup.bottomPart);
            popup.notConnectedPart = AddNotConnectedPart("NotConnectedPart", popup.bottomPart);

            popup.startButton = Scenes.AddButton("StartButton", t, popup.OnClickHandlerStart);
            popup.closeButton = Scenes.AddButton("CloseButton", t, popup.OnClickHandlerClosePreLevel);
            // Start and close are built non-interactable, so their handlers do not run on click
            // until interactable is set to true.
            popup.startButton.interactable = false;
            popup.closeButton.interactable = false;
        }

        private static void BuildBooster(GameObject root)
        {
            ModalPopupPrelevelBooster booster = root.AddComponent<ModalPopupPrelevelBooster>();
            Transform t = root.transform;
            root.AddComponent<Animator>();
            // Clicking the background is wired to OnClickBackground, which is separate from the
            // CloseButton's OnClickClose.
            Scenes.AddButton("Background", t, booster.OnClickBackground);
            booster.Titletext = Scenes.AddUI<Text>("Title", t);
            booster.IconHolder = Scenes.AddUI<Image>("Icon", t);
            booster.tom_icon = Resources.Load<Sprite>("tom_icon");
            booster.tammy_icon = Resources.Load<Sprite>("tammy_icon");
            booster.Fill = Scenes.AddUI<Image>("Fill", t);
            booster.Counter = Scenes.AddUI<Text>("Counter", t);
            booster.coinBoxAmount = Scenes.AddUI<Text>("CoinBoxAmount", t);
            booster.WatchVideo = Scenes.AddButton("WatchVideoButton", t, booster.OnClickHandlerWatch);
            // The buy button itself is not stored; only its Price text is. WatchVideo, by
            // contrast, is stored.
            Button buy = Scenes.AddButton("BuyForCoinsButton", t, booster.OnClickHandlerBuyForCoins);
            booster.coinButtonPriceAmount = Scenes.AddUI<Text>("Price", buy.transform);
            Scenes.AddButton("CloseButton", t, booster.OnClickClose);
        }

        private static void BuildPausePanel(GameObject root)
        {
            ModalPopupPausePanel panel = root.AddComponent<ModalPopupPausePanel>();
            Transform t = root.transform;
            root.AddComponent<Animator>();
            panel.tomPauseImage = Scenes.AddUI<Image>("TomPauseImage", t).gameObject;
            panel.tammyPauseImage = Scenes.AddUI<Image>("TammyPauseImage", t).gameObject;
            // All four pause buttons are built non-interactable. Resume and quit are not stored,
            // so only the music and sound buttons are reachable through fields.
            Scenes.AddButton("ResumeButton", t, panel.OnClickHandlerResume).interactable = false;
            Scenes.AddButton("QuitButton", t, panel.OnClickHandlerQuit).interactable = false;

            Button music = Scenes.AddButton("MusicButton", t, panel.OnClickHandlerToggleMusic);
            music.interactable = false;
            // Each toggle keeps a background Image on the button's own object and an Icon child.
            // Both are paired with the on, off, normal and dark sprites loaded below.
            panel.musicButtonBg = music.gameObject.AddComponent<Image>();
            panel.musicButtonIcon = Scenes.AddUI<Image>("Icon", music.transform);
            Button sound = Scenes.AddButton("SoundButton", t, panel.OnClickHandlerToggleSound);
            sound.interactable = false;
            panel.soundButtonBg = sound.gameObject.AddComponent<Image>();
            panel.soundButtonIcon = Scenes.AddUI<Image>("Icon", sound.transform);

            panel.musicOn = Resources.Load<Sprite>("musicOn");
            panel.musicOff = Resources.Load<Sprite>("musicOff");
            panel.soundOn = Resources.Load<Sprite>("soundOn");
            panel.soundOff = Resources.Load<Sprite>("soundOff");
            panel.normalBlueButton = Resources.Load<Sprite>("normalBlueButton");
            panel.darkBlueButton = Resources.Load<Sprite>("darkBlueButton");
        }

        private static void BuildCountdown(GameObject root)
        {
            // The three digits are separate sibling images, added in the order three, two, one,
            // and all of them are hidden when the build ends.
            ModalBigCountdown countdown = root.AddComponent<ModalBigCountdown>();
            countdown.countdownThree = Scenes.AddUI<Image>("Three", root.transform).gameObject;
            countdown.countdownTwo = Scenes.AddUI<Image>("Two", root.transform).gameObject;
            countdown.countdownOne = Scenes.AddUI<Image>("One", root.transform).gameObject;
            countdown.countdownThree.SetActive(false);
            countdown.countdownTwo.SetActive(false);
            countdown.countdownOne.SetActive(false);
        }

        private static void BuildQuitApp(GameObject root)
        {
            ModalPopupQuitApp popup = root.AddComponent<ModalPopupQuitApp>();
            root.AddComponent<Animator>();
            // The OK and No buttons are kept in no field. Their clicks go to the quit popup's two
            // handlers.
            Scenes.AddButton("OkButton", root.transform, popup.OnClickHandlerOkButton);
            Scenes.AddButton("NoButton", root.transform, popup.OnClickHandlerNoButton);
        }

        /// <summary>
        /// The end screen: the win's stars, grade and coins, or the loss's title and objectives,
        /// the hero's picture, the buttons of each, and the social part below.
        /// </summary>
        private static void BuildEndScreen(GameObject root)
        {
            // The end screen's root is 1080 by 1900.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(1080f, 1900f);
            ModalPopupEndScreen screen = root.AddComponent<ModalPopupEndScreen>();
            Transform t = root.transform;
            root.AddComponent<Animator>();
            // The sprites are loaded first, because the win stars below are given starOff during
            // this build.
            screen.starOn = Resources.Load<Sprite>("starOn");
            screen.starOff = Resources.Load<Sprite>("starOff");
            screen.yesCheckmark = Resources.Load<Sprite>("yesCheckmark");
            screen.noCheckmark = Resources.Load<Sprite>("noCheckmark");

            screen.winTopPart = Scenes.AddUI<RectTransform>("WinTopPart", t).gameObject;
            Transform win = screen.winTopPart.transform;
            screen.mainWinImage = Scenes.AddUI<Image>("MainWinImage", win);
            screen.tomWinImage = Scenes.AddUI<Image>("TomWinImage", win).gameObject;
            screen.tammyWinImage = Scenes.AddUI<Image>("TammyWinImage", win).gameObject;
            screen.winStar1 = Scenes.AddUI<Image>("Star1", win);
            // Each star's ParticleSystem is on the star image's own object, so hiding a star also
            // hides its effect.
            screen.fxStar1 = screen.winStar1.gameObject.AddComponent<ParticleSystem>();
            screen.winStar2 = Scenes.AddUI<Image>("Star2", win);
            screen.fxStar2 = screen.winStar2.gameObject.AddComponent<ParticleSystem>();
            screen.winStar3 = Scenes.AddUI<Image>("Star3", win);
            screen.fxStar3 = screen.winStar3.gameObject.AddComponent<ParticleSystem>();
            // The chained assignment gives all three stars the same starOff sprite. If starOff did
            // not load, all three get null.
            screen.winStar1.sprite = screen.winStar2.sprite = screen.winStar3.sprite = screen.starOff;
            // The lights start hidden. The win and lose parts themselves are both left active
            // here.
            screen.winLights = Scenes.AddUI<Image>("Lights", win);
            screen.winLights.gameObject.SetActive(false);
            screen.winScore = Scenes.AddUI<Text>("Score", win);
            screen.winGrade = Scenes.AddUI<Text>("Grade", win);
            RectTransform coins = Scenes.AddUI<RectTransform>("Coins", win);
            screen.earnedCoinsText = Scenes.AddUI<Text>("EarnedCoins", coins);
            Scenes.AddButton("NextButton", win, screen.OnClickHandlerNextLevel);
            Scenes.AddButton("RestartButton", win, screen.OnClickHandlerRestart);

            screen.loseTopPart = Scenes.AddUI<RectTransform>("LoseTopPart", t).gameObject;
            Transform lose = screen.loseTopPart.transform;
            // Only the lose title's object is stored, not its Text component.
            screen.loseTitle = Scenes.AddUI<Text>("Title", lose).gameObject;
            screen.mainLoseImage = Scenes.AddUI<Image>("MainLoseImage", lose);
            screen.tomLoseImage = Scenes.AddUI<Image>("TomLoseImage", lose).gameObject;
            screen.tammyLoseImage = Scenes.AddUI<Image>("TammyLoseImage", lose).gameObject;
            RectTransform objective1 = Scenes.AddUI<RectTransform>("Objective1", lose);
            screen.loseObjective1Text = Scenes.AddUI<Text>("Text", objective1);
            screen.loseObjective1CheckmarkImage = Scenes.AddUI<Image>("Checkmark", objective1);
            RectTransform objective2 = Scenes.AddUI<RectTransform>("Objective2", lose);
            screen.loseObjective2Text = Scenes.AddUI<Text>("Text", objective2);
            screen.loseObjective2CheckmarkImage = Scenes.AddUI<Image>("Checkmark", objective2);
            Scenes.AddButton("RetryButton", lose, screen.OnClickHandlerRetry);
            Scenes.AddButton("ExitButton", lose, screen.OnClickHandlerExit);

            // CloseButton is a child of the root, outside both top parts, so it stays visible
            // whichever part is shown.
            Scenes.AddButton("CloseButton", t, screen.OnClickHandlerCloseButton);

            screen.bottomPart = Scenes.AddUI<RectTransform>("BottomPart", t, 1080f, 480f);
            Transform bottom = screen.bottomPart;
            screen.levelFriendsLeaderboardView = AddLeaderboard(bottom);
            // InviteFriendsButton is only a RectTransform inside ConnectedPart, so it has no click
            // handler of its own.
            screen.connectedPart = Scenes.AddUI<RectTransform>("ConnectedPart", bottom);
            screen.inviteFriendsButton = Scenes.AddUI<RectTransform>("InviteFriendsButton", screen.connectedPart);
            screen.notConnectedPart = AddNotConnectedPart("NotConnectedPart", bottom);
            // The two reward panels are built by the same helper and differ only in name.
            screen.notConnectedPartWithCrossPromotion = AddNotConnectedPart("NotConnectedPartWithCrossPromotion", bottom);
            // The normal and the wide cross-promotion buttons call the same handler. Each shows
            // its picture through a RawImage child.
            Button crossPromotion = Scenes.AddButton("CrossPromotion", bottom, screen.OnClickHandlerGetCheatingTom4);
            screen.crossPromotionImage = Scenes.AddUI<RawImage>("Image", crossPromotion.transform);
            Button crossPromotionWide = Scenes.AddButton("CrossPromotionWide", bottom, screen.OnClickHandlerGetCheatingTom4);
            screen.crossPromotionImageWide = Scenes.AddUI<RawImage>("Image", crossPromotionWide.transform);
        }

        private static void BuildMysteryBoxReward(GameObject root)
        {
            // The reward view has one text and a close button. The button is kept in no field.
            MysteryBoxRewardView view = root.AddComponent<MysteryBoxRewardView>();
            view.rewardText = Scenes.AddUI<Text>("RewardText", root.transform);
            Scenes.AddButton("CloseButton", root.transform, view.OnClickHandlerClose);
        }
    }
}
