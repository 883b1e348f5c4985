using System.Collections.Generic;
using System.Linq;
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
        private static void Tap(Component popup, string button)
        {
            popup.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Presses the back key in a frame of its own.
        /// </summary>
        private static void PressBack()
        {
            Engine.Frame();
            Input.SetKeyDown(KeyCode.Escape);
            Engine.Frame();
            Input.SetKeyUp(KeyCode.Escape);
        }

        /// <summary>
        /// As the map does at the select-hero level.
        /// </summary>
        private ModalSelectHeroPopup OpenSelectHero()
        {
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
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);
            Assert.NotNull(LastEvent("characterSelectStart"));

            Tap(popup, "TammyButton");
            Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
            Assert.Equal(1, inventory.GetQuantity("CostumeTaffyClassic"));
            Assert.True(inventory.ItemInUse("CostumeTaffyClassic"));
            Assert.Equal("TAMMY", LastEvent("characterSelectComplete").parameters["characterChosen"]);
            Assert.Equal("AnimationOut", animator.triggers.Last());
            SelectHeroOutEnds();
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }

        [Fact]
        public void AnotherHeroTakesTheFirstOnesCostumeOffAndAClassicIsGrantedOnlyOnce()
        {
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();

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
            return popup.listOfItemsObj.GetComponentsInChildren<AllCharactersProperty>(true).ToList();
        }

        private static string Shown(AllCharactersProperty entry)
        {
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
            Engine.RunFor(0.5f);
            ModalAllCharactersPopUp popup = Object.FindObjectOfType<ModalAllCharactersPopUp>();
            Assert.Equal(new[] { "AnimationIn" }, popup.GetComponent<Animator>().triggers);
            Assert.Equal("Students", LastEvent("yearbook").parameters["yearbookName"]);
            Assert.Equal(new[] { "cheerleader", "nerd_locked" }, Entries(popup).Select(Shown));
            Assert.Equal("CHEERLEADER", popup.titleContainer.text);
            Assert.Equal("Her double portions count twice.", popup.desriptionContainer.text);
            Assert.Equal("cheerleader", Shown(popup.itemContainer.GetComponentInChildren<AllCharactersProperty>()));

            Entries(popup)[1].GetComponent<Button>().onClick.Invoke();
            Assert.Equal("???", popup.titleContainer.text);
            Assert.Equal("Pass level 3 to meet this student.", popup.desriptionContainer.text);

            popup.watcherButton.onClick.Invoke();
            Engine.Frames(3);
            Assert.False(popup.watcherButton.interactable);
            Assert.Equal("Teachers", LastEvent("yearbook").parameters["yearbookName"]);
            Assert.Equal(new[] { "principal", "jon_locked" }, Entries(popup).Select(Shown));
            Assert.Equal("PRINCIPAL", popup.titleContainer.text);
            Assert.Equal("principal", Shown(popup.itemContainer.GetComponentInChildren<AllCharactersProperty>()));
            Assert.Equal(1, popup.itemContainer.transform.childCount);

            Tap(popup, "CloseButton");
            Engine.Frames(2);
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            Get<ModalYearBookOutFinished>().Dispatch();
            Engine.Frame();
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }
    }
}
