/*
 * Drives the hero selection, yearbook and unlock popups through the same steps the map uses, then
 * checks the saved state, inventory, currency and analytics events that result. Each popup is
 * opened by registering its prefab with the modality manager, dispatching its started signal and
 * running a frame. The close is never automatic. A choice or close first sets the animator's
 * "AnimationOut" trigger, and the modal stays present until the test dispatches the matching
 * out-finished signal. Because of that split, a test can check both the state right after a tap
 * and the state after the popup has gone.
 */
using System.Collections.Generic;
using System.Linq;
using Example;
using LitJson;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    /// <summary>
    /// The characters and unlocks: select hero, the yearbook and the unlock popup.
    /// </summary>
    public class CharacterTests : GameTest
    {
        /// <summary>
        /// As the map does at the select-hero level.
        /// </summary>
        private ModalSelectHeroPopup OpenSelectHero()
        {
            // The handle is registered before the started signal is dispatched, and one frame is
            // run before the popup is looked up; the lookup returns null if no popup was created.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/SelectHeroPopup", IModalMaskType.Masked), true, false);
            Get<ModalSelectHeroPopupStarted>().Dispatch();
            Engine.Frame();
            return Object.FindObjectOfType<ModalSelectHeroPopup>();
        }

        /// <summary>
        /// The popup's out clip ends.
        /// </summary>
        private void SelectHeroOutEnds()
        {
            // The out clip's end is signalled by hand, and the frame that follows lets the
            // modality manager drop the popup.
            Get<ModalSelectHeroPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
        }

        [Fact]
        public void SelectHeroSetsTheCharacterAndPutsItsClassicCostumeInUse()
        {
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();

            ModalSelectHeroPopup popup = OpenSelectHero();
            Animator animator = popup.GetComponent<Animator>();
            // Only the in trigger has been set so far, so nothing has been chosen or closed yet.
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);
            Assert.NotNull(LastEvent("characterSelectStart"));

            Tap(popup, "TammyButton");
            Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
            // Tammy's classic costume item is "CostumeTaffyClassic". Choosing her grants exactly
            // one of it and puts it in use.
            Assert.Equal(1, inventory.GetQuantity("CostumeTaffyClassic"));
            Assert.True(inventory.ItemInUse("CostumeTaffyClassic"));
            Assert.Equal("TAMMY", LastEvent("characterSelectComplete").parameters["characterChosen"]);
            // The choice starts the out clip at once, but the modal stays present until
            // SelectHeroOutEnds.
            Assert.Equal("AnimationOut", animator.triggers.Last());
            SelectHeroOutEnds();
            Assert.False(Get<IModalityManager>().IsModalPresent);

            // The choice is saved: after a restart the level plays Tammy.
            Restart();
            PlayLevel("2");
            Assert.Equal("hero_female(Clone)", Game.game.hero.name);
        }

        [Fact]
        public void AnotherHeroTakesTheFirstOnesCostumeOffAndAClassicIsGrantedOnlyOnce()
        {
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();

            // The sequence is Tom, Tammy, then Tom again. The second Tom choice must not grant a
            // second classic costume, and it takes Tammy's costume out of use without removing it
            // from the inventory.
            foreach (string hero in new[] { "TomButton", "TammyButton", "TomButton" })
            {
                Tap(OpenSelectHero(), hero);
                SelectHeroOutEnds();
            }

            Assert.Equal(GameDefinitions.Cheaters.TOM, GameDefinitions.selectedCheater);
            Assert.Equal(1, inventory.GetQuantity("CostumeClassicTom"));
            Assert.True(inventory.ItemInUse("CostumeClassicTom"));
            Assert.Equal(1, inventory.GetQuantity("CostumeTaffyClassic"));
            Assert.False(inventory.ItemInUse("CostumeTaffyClassic"));
        }

        [Fact]
        public void BackClosesSelectHeroWithoutAChoice()
        {
            Launch();
            ModalSelectHeroPopup popup = OpenSelectHero();

            // Back runs the same out clip as a choice does, but it leaves selectedCheater as NONE
            // and grants no costume.
            PressBack();
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            SelectHeroOutEnds();
            Assert.False(Get<IModalityManager>().IsModalPresent);
            Assert.Equal(GameDefinitions.Cheaters.NONE, GameDefinitions.selectedCheater);
            Assert.False(Get<InventoryStateModel>().HasItem("CostumeClassicTom"));
            Assert.False(Get<InventoryStateModel>().HasItem("CostumeTaffyClassic"));
        }
    
        /// <summary>
        /// The yearbook's rows in the list's order, each row's entry.
        /// </summary>
        private static List<AllCharactersProperty> Entries(ModalAllCharactersPopUp popup)
        {
            // Inactive rows are included. The list keeps the hierarchy order, which the assertions
            // treat as the unlock order.
            return popup.listOfItemsObj.GetComponentsInChildren<AllCharactersProperty>(true).ToList();
        }

        private static string Shown(AllCharactersProperty entry)
        {
            // A row shows its icon holder when that is active and its unlock holder otherwise. A
            // locked row therefore reports a sprite such as "nerd_locked".
            GameObject image = entry.IconImgHolder.activeSelf ? entry.IconImgHolder : entry.UnlockImgHolder;
            return image.GetComponent<Image>().sprite.name;
        }

        [Fact]
        public void YearbookListsStudentsAndTeachersInUnlockOrderLockedUntilTheirLevelIsPassed()
        {
            // The map's pin has walked past level 1 and not level 2.
            PlayerPrefs.SetString("mapState", "{\"levelsWithFinishedPinAnimation\":[0,1]}");
            Launch();

            // As the map's yearbook button does.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/AllCharactersPopUp", IModalMaskType.Masked), true, true);
            Get<ModalYearBookStarted>().Dispatch();
            // Half a second of game time is run before the popup is looked up and its rows are
            // read.
            Engine.RunFor(0.5f);
            ModalAllCharactersPopUp popup = Object.FindObjectOfType<ModalAllCharactersPopUp>();
            Assert.Equal(new[] { "AnimationIn" }, popup.GetComponent<Animator>().triggers);
            Assert.Equal("Students", LastEvent("yearbook").parameters["yearbookName"]);
            // Only the first student is unlocked, because of the mapState set above; the second
            // row shows its locked sprite.
            Assert.Equal(new[] { "cheerleader", "nerd_locked" }, Entries(popup).Select(Shown));
            Assert.Equal("CHEERLEADER", popup.titleContainer.text);
            Assert.Equal("Her double portions count twice.", popup.desriptionContainer.text);
            // With no row tapped, the detail area shows the first entry.
            Assert.Equal("cheerleader", Shown(popup.itemContainer.GetComponentInChildren<AllCharactersProperty>()));

            // A tap on a locked row shows placeholder text and the level that unlocks it, not the
            // character.
            Entries(popup)[1].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("???", popup.titleContainer.text);
            Assert.Equal("Pass level 3 to meet this student.", popup.desriptionContainer.text);

            // The watcher button switches to the teachers' book and is no longer interactable
            // after three frames; the first teacher becomes the selected entry.
            popup.watcherButton.onClick.Invoke();
            Engine.Frames(3);
            Assert.False(popup.watcherButton.interactable);
            Assert.Equal("Teachers", LastEvent("yearbook").parameters["yearbookName"]);
            Assert.Equal(new[] { "principal", "jon_locked" }, Entries(popup).Select(Shown));
            Assert.Equal("PRINCIPAL", popup.titleContainer.text);
            Assert.Equal("principal", Shown(popup.itemContainer.GetComponentInChildren<AllCharactersProperty>()));
            // After the switch the detail area still holds a single entry, so the student's entry
            // was replaced rather than added to.
            Assert.Equal(1, popup.itemContainer.transform.childCount);

            Tap(popup, "CloseButton");
            Engine.Frames(2);
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            // The yearbook has its own out-finished signal, dispatched by hand like the others.
            Get<ModalYearBookOutFinished>().Dispatch();
            Engine.Frame();
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }
    
        /// <summary>
        /// As the map does for a level's gift box (no door) or a door's graduation-cap reward.
        /// </summary>
        private ModalUnlockPopup OpenUnlock(bool openPreLevel, string groupId, LevelStation station, string doorId = "")
        {
            // The same registration pattern as the other popups, with the start arguments passed
            // through to the popup.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/UnlockPopup", IModalMaskType.Masked), true, false);
            Get<UnlockPopupModalStarted>().Dispatch(openPreLevel, groupId, station, doorId);
            Engine.Frame();
            return Object.FindObjectOfType<ModalUnlockPopup>();
        }

        private static LevelStation StationWithGift()
        {
            // The station is built on its own, without a map. Its gift box object is what the
            // popup must hide when it closes.
            LevelStation station = new GameObject("LevelStation").AddComponent<LevelStation>();
            station.unlockGiftBox = Scenes.Child("UnlockGiftBox", station.transform);
            return station;
        }

        /// <summary>
        /// The popup's out clip ends.
        /// </summary>
        private void UnlockOutEnds()
        {
            Get<UnlockPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
        }

        private static MapStateData SavedMap()
        {
            // The saved map JSON is parsed back through LitJson, so the assertions check what was
            // written to PlayerPrefs, not only what is in memory.
            return JsonMapper.ToObject<MapStateData>(PlayerPrefs.GetString("mapState"));
        }

        [Fact]
        public void AGiftBoxOpensOnTheFirstTapShowsItsPowerupAndTheSecondTapUnlocksIt()
        {
            Launch();
            LevelStation station = StationWithGift();
            List<string> unlocked = new List<string>();
            // Every group id passed with NewStuffUnlocked is recorded, to check that it fires once
            // and only after the close.
            Get<NewStuffUnlocked>().AddListener(unlocked.Add);
            LevelStation preLevelAt = null;
            // The station handed to the pre-level popup is kept, to check that it is the same
            // station that opened the gift.
            Get<OpenPreLevelPopup>().AddListener(s => preLevelAt = s);

            ModalUnlockPopup popup = OpenUnlock(true, "Timefreeze", station);
            Animator animator = popup.GetComponent<Animator>();
            Animator box = popup.giftBox.GetComponent<Animator>();
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);
            Assert.Equal(new[] { "AnimationIn" }, box.triggers);
            Assert.True(popup.bigTap.gameObject.activeSelf);

            // A tap as the popup comes in is not taken.
            Tap(popup, "TapArea");
            Assert.Equal(new[] { "AnimationIn" }, box.triggers);

            // After 0.7 seconds the box accepts the tap. The box's out trigger opens it and hides
            // the big tap area.
            Engine.RunFor(0.7f);
            Tap(popup, "TapArea");
            Assert.Equal("AnimationOut", box.triggers.Last());
            Assert.False(popup.bigTap.gameObject.activeSelf);
            // The gift box's open clip is also signalled by hand; after that the popup shows the
            // powerup's texts and sprite.
            Get<UnlocGiftBoxAnimOpenFinished>().Dispatch();
            Assert.Equal("NEW POWERUP!", popup.topTitle.text);
            Assert.Equal("TIME FREEZE", popup.descTitle.text);
            Assert.Equal("Stops the clock while you eat.", popup.description.text);
            Assert.Equal("timefreeze", popup.imageHolder.GetComponent<Image>().sprite.name);
            // Tap to continue is hidden right after the box opens and appears only after the wait
            // below.
            Assert.False(popup.tapToContinue.gameObject.activeSelf);

            // Too soon after the box opened: still showing.
            Tap(popup, "TapArea");
            Assert.Equal("AnimationIn", animator.triggers.Last());

            // After 2.1 more seconds the prompt shows, and the next tap starts the popup's out
            // clip.
            Engine.RunFor(2.1f);
            Assert.True(popup.tapToContinue.gameObject.activeSelf);
            Tap(popup, "TapArea");
            Assert.Equal("AnimationOut", animator.triggers.Last());
            Assert.False(station.unlockGiftBox.activeSelf);
            // The unlock is deferred: nothing is announced until the out clip ends.
            Assert.Empty(unlocked);

            UnlockOutEnds();
            // Once the out clip ends, the group is announced once and saved in the map's unlocked
            // list, the station is marked seen, and the pre-level popup opens for that station.
            Assert.Equal(new[] { "Timefreeze" }, unlocked);
            Assert.Equal(new[] { "Timefreeze" }, SavedMap().unlocked);
            Assert.True(station.unlockSeen);
            Assert.Same(station, preLevelAt);
            // Timefreeze adds no "Timefreeze_1" item, in contrast to the SummonTom gift below,
            // which adds to its item's quantity.
            Assert.False(Get<InventoryStateModel>().HasItem("Timefreeze_1"));
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }

        [Fact]
        public void AGiftThatIsNoUpgradeGrantsItsItemAndTheTutorialPowerupHoldsThePreLevelBack()
        {
            Launch();
            LevelStation station = StationWithGift();
            bool preLevelOpened = false;
            Get<OpenPreLevelPopup>().AddListener(s => preLevelOpened = true);

            ModalUnlockPopup popup = OpenUnlock(true, "SummonTom", station);
            // The tutorial powerup signal is sent while the popup is open. That is why the
            // pre-level popup stays closed after the gift.
            Get<TutorialPowerupActivated>().Dispatch(true);
            Engine.RunFor(0.7f);
            Tap(popup, "TapArea");
            Get<UnlocGiftBoxAnimOpenFinished>().Dispatch();
            Engine.RunFor(2.1f);
            Tap(popup, "TapArea");
            UnlockOutEnds();

            // The gift leaves three SummonTom in the inventory.
            Assert.Equal(3, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Assert.False(preLevelOpened);
        }

        [Fact]
        public void ADoorsGraduationCapRewardAddsTheCapsOfItsGroupsOnClose()
        {
            Launch();
            CurrencyStateModel currency = Get<CurrencyStateModel>();

            // A door reward passes false for the pre-level popup, an empty group and the door's
            // id; the popup shows the cap text instead of the gift box.
            ModalUnlockPopup popup = OpenUnlock(false, "", StationWithGift(), "CorridorDoor_Chemistry");
            Assert.Equal("NEW CLASS!", popup.topTitle.text);
            Assert.Equal("Your graduation caps open the chemistry class.", popup.descriptionGradCap.text);
            Assert.True(popup.descriptionGradCap.gameObject.activeSelf);
            Assert.False(popup.description.gameObject.activeSelf);
            Assert.False(popup.BoxHolder.activeSelf);
            Assert.Equal("graduation_cap", popup.imageHolder.GetComponent<Image>().sprite.name);
            // No caps are added while the popup is showing.
            Assert.Equal(0, currency.GetCurrency(Currency.HARD).value);

            Tap(popup, "TapArea");
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            UnlockOutEnds();
            // Two caps are added as hard currency and as the GraduationCap item. The door id is
            // saved so that the same door's caps are not given again.
            Assert.Equal(2, currency.GetCurrency(Currency.HARD).value);
            Assert.Equal(2, Get<InventoryStateModel>().GetQuantity("GraduationCap"));
            Assert.Equal(new[] { "CorridorDoor_Chemistry" }, SavedMap().pickedHardCurrenciesForDoors);
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }
    }
}
