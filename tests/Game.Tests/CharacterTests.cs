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
    }
}
