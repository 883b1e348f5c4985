/*
 * Tests the map screen: level stations showing won, current and locked levels with their stars,
 * gates that need stars or currency, gift boxes that unlock items, the pin's move to the next
 * level and the popups that hold it, HUD buttons and tutorials that appear at set levels, the
 * daily video, purchase restore, and the MapStateModel records behind them. Most tests set
 * progress with WinLevels or SetStars and then EnterMap, and find stations by the number on their
 * button. The last tests build hills and gates from bare GameObjects to check numbering and gate
 * rules without loading a scene.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class MapTests : GameTest
    {
        /// <summary>
        /// Makes a station under the hill with a new Text for its label; the caller adds it to the
        /// hill's levels or gates list.
        /// </summary>
        private static LevelStation AddStation(MapPrefabElement hill, string name)
        {
            LevelStation station = new GameObject(name).AddComponent<LevelStation>();
            station.transform.SetParent(hill.transform);
            station.buttonText = new GameObject("Text").AddComponent<Text>();
            return station;
        }

        private static LevelStation Level(int number)
        {
            // Stations are matched by their label, so this works only after the map has numbered
            // them. First throws when no station shows that number.
            return Object.FindObjectsOfType<LevelStation>().First(l => l.buttonText.text == number.ToString());
        }

        private static ModalPopupPreLevel PreLevel
        {
            get { return Object.FindObjectOfType<ModalPopupPreLevel>(); }
        }

        [Fact]
        public void TheMapShowsWonLevelsWithTheirStarsTheNextOneCurrentAndTheRestLockedAndTheCurrentOneOpensItsPreLevel()
        {
            Launch();
            SetStars("1", 3);
            SetStars("2", 1);
            // Without this call the map would first move the pin to level 3, as the pin test
            // shows, before any pre-level could open.
            Get<MapStateModel>().AddLevelWithFinishedPinAnimation(2);
            EnterMap();

            // The first door's map holds 20 level stations besides its gates.
            Assert.Equal(20, Object.FindObjectsOfType<LevelStation>().Count(l => !l.isGate));
            Assert.Equal("levelVanquished", Level(1).button.image.sprite.name);
            Assert.Equal(new[] { "starOn", "starOn", "starOn" }, new[] { Level(1).star1.sprite.name, Level(1).star2.sprite.name, Level(1).star3.sprite.name });
            Assert.True(Level(1).threeStarLights.activeSelf);
            Assert.Equal(new[] { "starOn", "starOff", "starOff" }, new[] { Level(2).star1.sprite.name, Level(2).star2.sprite.name, Level(2).star3.sprite.name });
            Assert.False(Level(2).threeStarLights.activeSelf);
            Assert.Equal("levelCurrent", Level(3).button.image.sprite.name);
            Assert.True(Level(3).button.interactable);
            Assert.False(Level(3).stars.activeSelf);
            Assert.Equal("levelDisabled", Level(4).button.image.sprite.name);
            Assert.False(Level(4).button.interactable);

            // Tapping the locked level 4 opens nothing, while the current level 3 opens its
            // pre-level.
            Tap(Level(4).button);
            Engine.Frame();
            Assert.Null(PreLevel);

            Tap(Level(3).button);
            Engine.Frame();
            Assert.Equal("Level 3", PreLevel.title.text);
        }

        [Fact]
        public void TheSecondDoorsMapShowsItsLevelsAfterTheFirstDoorsOnes()
        {
            // With the second door's config, the map shows levels 21 to 40 (Range(21, 20)). They
            // are sorted with int.Parse because FindObjectsOfType returns them in no set order.
            WinLevels(21, 1);
            LevelLoader.doorConfigData = Get<ItemConfigModel>().GetConfig("CorridorDoor_History");
            LevelLoader.LoadMap();
            RunUntil(() => Application.loadedLevelName == "Map" && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
            Engine.Frame();

            Assert.Equal(Enumerable.Range(21, 20).Select(n => n.ToString()), Object.FindObjectsOfType<LevelStation>().Where(l => !l.isGate).Select(l => l.buttonText.text).OrderBy(int.Parse));
            Assert.Equal("levelVanquished", Level(21).button.image.sprite.name);
            Assert.Equal("levelCurrent", Level(22).button.image.sprite.name);
            Assert.Equal("levelDisabled", Level(23).button.image.sprite.name);
            Assert.Equal("SUMMON TOM", OpenGiftBox(22).descTitle.text);

            // After a win there, the stars effect fills the won level's own stars.
            SetStars("22", 3);
            LevelLoader.LoadMap();
            // Five seconds give the stars effect time to finish before the sprites are read.
            Engine.RunFor(5f);
            Assert.Equal(new[] { "starOn", "starOn", "starOn" }, new[] { Level(22).star1.sprite.name, Level(22).star2.sprite.name, Level(22).star3.sprite.name });
        }

        /// <summary>
        /// Enters the first door's map anew, with its levels up to the given one won.
        /// </summary>
        private void EnterMapWithLevelsWon(int won)
        {
            WinLevels(won, 1);
            EnterMap();
        }

        [Fact]
        public void AGateHoldsTheLevelsBehindItUntilItsStarsAreReachedOrItIsUnlockedWithCurrency()
        {
            // Ten levels at one star each give 10 of the 15 stars the gate needs, so level 11
            // stays locked and no pre-level opens.
            EnterMapWithLevelsWon(10);
            LevelStation gate = Object.FindObjectsOfType<LevelStation>().First(l => l.isGate);
            Assert.Equal("10/15", gate.buttonText.text);
            Engine.RunFor(1.5f);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());
            Assert.Equal("levelDisabled", Level(11).button.image.sprite.name);
            Tap(Level(11).button);
            Assert.Null(PreLevel);

            // The gate unlock takes exactly the 10 hard currency given, leaving 0, and makes level
            // 11 current.
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 10);
            Tap(gate.button);
            Engine.Frame();
            GatesListView popup = Object.FindObjectOfType<GatesListView>();
            Assert.Equal("10/15", popup.starsText.text);
            Tap(popup, "UnlockButton");
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<GatesListView>());
            Assert.Equal(0, Get<CurrencyStateModel>().GetCurrencyAmount(Currency.HARD));
            Assert.Equal("levelCurrent", Level(11).button.image.sprite.name);
            Assert.Equal("gateUnlocked", gate.button.image.sprite.name);

            Restart();
            Launch();
            // Five levels at two stars and five at one give 15 stars, which meets the gate without
            // paying.
            for (int i = 1; i <= 10; i++)
            {
                SetStars(i.ToString(), i <= 5 ? 2 : 1);
            }
            Get<MapStateModel>().AddLevelWithFinishedPinAnimation(10);
            EnterMap();
            Assert.Equal("levelCurrent", Level(11).button.image.sprite.name);
        }

        [Fact]
        public void TheGiftBoxOnTheCurrentLevelOpensTheUnlockPopupWhoseSecondTapUnlocksItsItem()
        {
            // At two stars a level, the first ten levels give 20 stars and pass the 15-star gate,
            // so level 12 is current and its gift box can be opened.
            WinLevels(11, 2);
            EnterMap();
            Assert.Equal(1, Level(11).unlockGiftBoxSpawnPoint.transform.childCount);
            Assert.Equal("levelGraduation", Level(10).button.image.sprite.name);

            ModalUnlockPopup popup = OpenGiftBox(12);
            Assert.Equal("TIME FREEZE", popup.descTitle.text);
            // TakeGift makes the second tap; after it the item is unlocked and level 12's box is
            // hidden.
            TakeGift(popup);

            Assert.True(Get<MapStateModel>().ItemIsUnlocked("Timefreeze"));
            Assert.False(Level(12).unlockGiftBox.activeSelf);
        }

        private static bool Shown(string button)
        {
            // GameObject.Find returns only active objects, so a missing or hidden button both
            // count as not shown.
            return GameObject.Find(button) != null && GameObject.Find(button).activeInHierarchy;
        }

        /// <summary>
        /// Enters the map anew with the levels before the given one won and the pin not yet brought
        /// to it, and waits: the popup due there holds the pin, so no pre-level opens.
        /// </summary>
        private T PopupHoldingThePinOn<T>(int level) where T : Component
        {
            EnterMapBeforeThePinReaches(level);
            Assert.Null(PreLevel);
            return Object.FindObjectOfType<T>();
        }

        private void EnterMapBeforeThePinReaches(int level, System.Action beforeEntering = null)
        {
            // For level 9, levels up to 7 are won at two stars and level 8 gets two stars, so the
            // pin still has to move to 9. beforeEntering runs after the progress is set and before
            // the map opens, so the state it changes is read on entry.
            WinLevels(level - 2, 2);
            SetStars((level - 1).ToString(), 2);
            beforeEntering?.Invoke();
            EnterMap();
            // 2.5 s is long enough for the pin to move or for a popup due at the target level to
            // open.
            Engine.RunFor(2.5f);
        }

        [Fact]
        public void AfterAWinThePinMovesToTheNextLevelAndItsPreLevelOpensOnceAPopupDueThereCloses()
        {
            Launch();
            SetStars("1", 3);
            SetStars("2", 2);
            // The map opens with no pre-level. After 2.5 s the pin rests 0.3 units above level 3,
            // compared to three decimals, and level 3's pre-level is open.
            MapUI map = EnterMap();
            Assert.Null(PreLevel);

            Engine.RunFor(2.5f);
            Assert.Equal(new[] { "starOn", "starOn", "starOff" }, new[] { Level(2).star1.sprite.name, Level(2).star2.sprite.name, Level(2).star3.sprite.name });
            Assert.Equal(Level(3).transform.position.y + 0.3f, map.mapPinPointer.transform.position.y, 3);
            Assert.Equal("Level 3", PreLevel.title.text);

            // On a rate-us level the pin waits for its popup, and moves once it is closed.
            Get<MapStateModel>().SetSelectHeroPopupShown();
            Tap(PopupHoldingThePinOn<ModalPopupRateUs>(6), "LaterButton");
            Get<RateUsAnimationOutFinished>().Dispatch();
            Engine.RunFor(2.5f);
            Assert.Equal("Level 6", PreLevel.title.text);

            // On a social prompt's level too, and the prompt records the level.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Tap(PopupHoldingThePinOn<ModalPopupPrompt>(9), "CloseButton");
            Get<PromptAnimationOutFinished>().Dispatch();
            Engine.RunFor(2.5f);
            Assert.Equal("Level 9", PreLevel.title.text);
            // The prompt records level 8, the level just won, not the pin's target.
            Assert.True(Get<MapStateModel>().FBShowedAtLevel(8));

            // Without social features no prompt comes, and once rate us is turned off for good it
            // comes no more: the pin goes on.
            PlayerPrefs.DeleteAll();
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 0);
            PlayerPrefs.SetInt("NeverShow", 1);
            EnterMapBeforeThePinReaches(6, () => Get<MapStateModel>().SetSelectHeroPopupShown());
            Assert.Equal("Level 6", PreLevel.title.text);
            EnterMapBeforeThePinReaches(9);
            Assert.Equal("Level 9", PreLevel.title.text);
        }

        [Fact]
        public void HudButtonsShowAtTheirLevelsAndOpenTheirPopupsAndBackGoesToTheCorridor()
        {
            EnterMapWithLevelsWon(2);
            // The shop button is hidden with two or three levels won and shows from four. The
            // yearbook shows from four, Me from seven, and the corridor button by ten.
            Assert.False(Shown("ShopButton"));
            // The hidden button's own handler: before level 3 it tells what unlocks the shop.
            Object.FindObjectOfType<MapUI>().OnClickHandlerShop();
            Assert.Equal("Complete level 3 to unlock!", Object.FindObjectOfType<TutorialMapUI>().baloonText.text);
            Assert.Null(Object.FindObjectOfType<ModalPopupShop>());

            EnterMapWithLevelsWon(3);
            Assert.False(Shown("ShopButton"));
            Assert.False(Shown("YearbookButton"));
            // The map keeps the menu music looping on the music layer.
            Assert.Contains(new KeyValuePair<CustomSoundMapping.Map, SoundLayer>(CustomSoundMapping.Map.MusicMenu, SoundLayer.Music), Get<SoundManager>().playingLoops);

            EnterMapWithLevelsWon(4);
            Assert.True(Shown("ShopButton"));
            Assert.True(Shown("YearbookButton"));
            Assert.False(Shown("MeButton"));
            Assert.False(Shown("GoToCorridorButton"));
            Tap(Find<Button>("ShopButton"));
            Engine.Frame();
            Assert.NotNull(Object.FindObjectOfType<ModalPopupShop>());

            EnterMapWithLevelsWon(7);
            Assert.True(Shown("MeButton"));
            Tap(Find<Button>("MeButton"));
            Engine.Frame();
            Assert.NotNull(Object.FindObjectOfType<ModalPopupCharacterSelection>());

            EnterMapWithLevelsWon(8);
            Tap(Find<Button>("YearbookButton"));
            Engine.RunFor(0.5f);
            ModalAllCharactersPopUp yearbook = Object.FindObjectOfType<ModalAllCharactersPopUp>();
            // The yearbook hides UIRoot. UIRoot shows again only after the close, two frames, the
            // out signal and one more frame.
            Assert.False(Shown("UIRoot"));
            Tap(yearbook, "CloseButton");
            Engine.Frames(2);
            Get<ModalYearBookOutFinished>().Dispatch();
            Engine.Frame();
            Assert.True(Shown("UIRoot"));

            EnterMapWithLevelsWon(10);
            Tap(Find<Button>("GoToCorridorButton"));
            RunUntil(() => Application.loadedLevelName == "Corridor");
        }

        [Fact]
        public void SettingsOpenOverTheHiddenHudAndClosingThemShowsItAgain()
        {
            EnterMapWithLevelsWon(1);
            Tap(Find<Button>("SettingsButton"));
            Engine.Frame();
            ModalPopupSettings settings = Object.FindObjectOfType<ModalPopupSettings>();
            Assert.NotNull(settings);
            // Settings hide the HUD while open, and closing them shows it again within half a
            // second.
            Assert.False(Shown("UIRoot"));

            Tap(settings, "CloseButton");
            Engine.RunFor(0.5f);
            Assert.Null(Object.FindObjectOfType<ModalPopupSettings>());
            Assert.True(Shown("UIRoot"));
        }

        [Fact]
        public void TheDailyVideoGrantsOneSummonTomAndShowsTheNoticeOnceADay()
        {
            // The player has muted the sound on the start screen; the video leaves it muted.
            WinLevels(1, 1);
            Find<StartingLoader>("CanvasTapToPlay").soundButton.GetComponent<Button>().onClick.Invoke();
            EnterMap();
            // The count is read after entering the map, so any grant made on entry does not count
            // as the video's.
            int before = Get<InventoryStateModel>().GetQuantity("SummonTom");
            Assert.True(Shown("DailyVideoButton"));
            Tap(Find<Button>("DailyVideoButton"));
            Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));
            // The music layer is still muted two frames after the video.
            Engine.Frames(2);
            Assert.True(Get<SoundManager>().IsLayerMuted(SoundLayer.Music));

            Assert.Equal(before + 1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Assert.NotNull(Object.FindObjectOfType<ModalPopupRewardNotification>());
            Assert.False(Shown("DailyVideoButton"));

            Restart();
            Launch();
            EnterMap();
            // After a restart the button stays hidden, so the day's use is saved.
            Assert.False(Shown("DailyVideoButton"));
        }

        [Fact]
        public void AtLevelFiveTheUpgradeTutorialPointsAtTheShopWhoseFirstInvisibilityUpgradeEndsIt()
        {
            EnterMapWithLevelsWon(3);
            // With three levels won, level 4's gift is Invisibility, which the upgrade tutorial
            // needs to have been unlocked.
            ModalUnlockPopup gift = OpenGiftBox(4);
            Assert.Equal("Invisibility", gift.descTitle.text);
            Assert.Equal("Stay hidden longer.", gift.description.text);
            TakeGift(gift);
            Assert.True(Get<MapStateModel>().ItemIsUnlocked("Invisibility"));

            EnterMapWithLevelsWon(4);
            TutorialMapUI tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.Equal("Don’t forget to UPGRADE your powerups!", tutorial.baloonText.text);
            Assert.True(tutorial.tutorialDarkOverlay.activeSelf);
            Assert.Equal("TriggerTutorialMapPopupIn", tutorial.TutorialMapAnimator.triggers.Last());
            // The static showUpgradeTut flag is what makes the shop open its upgrade step.
            Assert.True(ModalPopupShop.showUpgradeTut);

            Tap(Find<Button>("ShopButton"));
            Assert.False(tutorial.tutorialDarkOverlay.activeSelf);
            Assert.Equal("TriggerTutorialMapPopupOut", tutorial.TutorialMapAnimator.triggers.Last());

            // The shop's step holds its close until Invisibility's first upgrade, bought with coins.
            Engine.RunFor(2f);
            ModalPopupShop shop = Object.FindObjectOfType<ModalPopupShop>();
            // The close button stays disabled until the first Invisibility upgrade is bought with
            // the 100 coins given.
            Assert.False(shop.closeButton.interactable);
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 100);
            Tap(shop.contentUpgradesPowerups.transform.Find("Invisibility_1").GetComponent<ShopListItem>().buyButton);
            Assert.True(shop.closeButton.interactable);

            EnterMapWithLevelsWon(4);
            // Re-entering with the same progress shows no overlay, so the finished tutorial is
            // recorded.
            Assert.False(Object.FindObjectOfType<TutorialMapUI>().tutorialDarkOverlay.activeSelf);
        }

        [Fact]
        public void AtLevelEightTheOutfitTutorialPointsAtMeUntilTheFirstOutfitIsBought()
        {
            WinLevels(7, 1);
            // A character is picked on the start select screen before the map opens, and the
            // tutorial points at an outfit.
            Find<StartingSelectScreen>("StartingSelectScreen").OnClickHandlerTammy();
            EnterMap();
            TutorialMapUI tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.Equal("You have enough coins to buy a new outfit. It has special powers!", tutorial.baloonText.text);
            Assert.True(tutorial.tutorialDarkOverlay.activeSelf);

            Tap(Find<Button>("MeButton"));
            Assert.False(tutorial.tutorialDarkOverlay.activeSelf);
            Engine.Frames(2);
            ModalPopupCharacterSelection popup = Object.FindObjectOfType<ModalPopupCharacterSelection>();
            Assert.False(popup.closeButton.interactable);
            // Choosing the costume shows the standard buy part. Buying puts the costume in use and
            // enables the close button.
            popup.dancesContent.Find("CostumeTaffyPrincess").GetComponent<ItemCharacter>().charachterButton.onClick.Invoke();
            Assert.True(popup.buyPartStandardBuy.activeSelf);
            popup.buyPartStandardBuy.GetComponent<Button>().onClick.Invoke();
            Assert.True(Get<InventoryStateModel>().ItemInUse("CostumeTaffyPrincess"));
            Assert.True(popup.closeButton.interactable);

            EnterMapWithLevelsWon(7);
            Assert.False(Object.FindObjectOfType<TutorialMapUI>().tutorialDarkOverlay.activeSelf);
        }

        [Fact]
        public void AtLevelElevenTheEventsTutorialShowsOnceAndClosesOnItsButton()
        {
            EnterMapWithLevelsWon(10);
            TutorialMapUI tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.Equal("You unlocked EVENTS! Compete for rare PRIZES!", tutorial.baloonText.text);
            Assert.True(tutorial.tutorialDarkOverlay.activeSelf);
            // The tutorial is recorded as shown as soon as it opens, so it does not show again on
            // re-entry.
            Assert.True(Get<MapStateModel>().IsTutorialFirstEventShown());

            // The in animation's end is dispatched before the remove button is tapped.
            Get<TutorialMapAnimInFinised>().Dispatch();
            Tap(tutorial.RemovePopupButton.GetComponent<Button>());
            Assert.False(tutorial.tutorialDarkOverlay.activeSelf);
            Assert.Equal("TriggerTutorialMapPopupOut", tutorial.TutorialMapAnimator.triggers.Last());

            EnterMapWithLevelsWon(10);
            Assert.False(Object.FindObjectOfType<TutorialMapUI>().tutorialDarkOverlay.activeSelf);
        }

        [Fact]
        public void OnAndroidTheMapRestoresPurchasesOnceAndRecordsIt()
        {
            Launch();
            int restores = 0;
            // The listener is added before EnterMap so a restore started on entry is counted. The
            // pref then records it, and after a restart no restore runs.
            Get<IBillingService>().purchasesRestoredSignal.AddListener(done => restores++);
            EnterMap();
            Engine.Frames(2);
            Assert.True(restores > 0);
            Assert.Equal(1, PlayerPrefs.GetInt("PurchasesRestored"));

            Restart();
            Launch();
            restores = 0;
            Get<IBillingService>().purchasesRestoredSignal.AddListener(done => restores++);
            EnterMap();
            Engine.Frames(2);
            Assert.Equal(0, restores);
        }

        [Fact]
        public void AHillNumbersItsLevelsFromItsDoorsFirstLevelAfterThoseAlreadyOnTheMap()
        {
            // A door of index 2 makes the hill's stations start at level index 21. The one entry
            // already in levels shows in the label, which reads 22 for the first station.
            LevelLoader.doorConfigData = new ItemConfigData { index = 2 };
            MapPrefabElement hill = new GameObject("Hill").AddComponent<MapPrefabElement>();
            hill.levels.Add(AddStation(hill, "Level"));
            hill.levels.Add(AddStation(hill, "Level"));
            hill.gates.Add(AddStation(hill, "Gate"));
            List<GameObject> levels = new List<GameObject> { new GameObject("Earlier") };
            List<GameObject> gates = new List<GameObject>();

            // Both stations are appended to levels, taking it from 1 to 3, and the gate is
            // appended to gates and marked isGate.
            hill.SetLevelNumbers(levels, gates, new[] { 1000 });

            Assert.Equal(new[] { 21, 22 }, new[] { hill.levels[0].levelindex, hill.levels[1].levelindex });
            Assert.Equal("22", hill.levels[0].buttonText.text);
            Assert.Equal(3, levels.Count);
            Assert.True(hill.gates[0].isGate);
            Assert.Single(gates);
        }

        [Fact]
        public void AGateOpensOnceItsStarsAreReached()
        {
            LevelStation gate = new GameObject("Gate").AddComponent<LevelStation>();
            gate.buttonText = new GameObject("Text").AddComponent<Text>();
            // With 2 of the 3 stars the gate shows "2/3" and stays locked; raising gateStars to 3
            // unlocks it.
            gate.gateRequirements = 3;
            gate.gateStars = 2;
            gate.DisplayGateNumbers();
            Assert.Equal("2/3", gate.buttonText.text);
            Assert.False(gate.IsGateUnlocked(0, new[] { 5 }));
            gate.gateStars = 3;
            Assert.True(gate.IsGateUnlocked(0, new[] { 5 }));
        }

        [Fact]
        public void TheDailyVideoIsUsedOncePerDayAndHudButtonsStayUnlocked()
        {
            Launch();
            MapStateModel map = Get<MapStateModel>();
            // Video use is kept per day number: day 100 is used once marked, while day 101 is not.
            Assert.False(map.isEdgarVideoUsedToday(100));
            map.setDayEdgarVideoWatched(100);
            Assert.True(map.isEdgarVideoUsedToday(100));
            Assert.False(map.isEdgarVideoUsedToday(101));

            Assert.False(map.HudButtonIsUnlocked("SHOP"));
            // Unlocked HUD buttons are saved, so SHOP is still unlocked after a restart.
            map.AddToUnlockedHudButtons("SHOP");
            Restart();
            Launch();
            Assert.True(Get<MapStateModel>().HudButtonIsUnlocked("SHOP"));
        }
    }
}
