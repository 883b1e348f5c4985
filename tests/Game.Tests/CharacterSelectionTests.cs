/*
 * Each test launches the game, seeds the state models (inventory, soft currency, token progress,
 * tutorial flag) and opens the character popup through the modality manager. It then clicks the
 * popup's buttons and asserts on its text, which buy part is active, and the models. Open waits
 * for CharacterSelectionOpenedSignal before caching the popup, so every popup read after it sees
 * the instance just shown. The last test checks the restriction and availability rules through
 * RestrictionVerifier and ItemServices without opening the popup.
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
    /// The character selection: each character's costumes, buying, switching and restrictions.
    /// </summary>
    public class CharacterSelectionTests : GameTest
    {
        /// <summary>
        /// Set by each Open; after the popup closes it still refers to the destroyed object, which
        /// the shop test checks through Unity's bool conversion.
        /// </summary>
        private ModalPopupCharacterSelection popup;

        private int Coins
        {
            // The soft balance starts at zero after Launch: adding 600 shows "600", and the last
            // test finds nothing affordable at 499.
            get { return Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value; }
        }

        private ModalPopupShopNotification Notice
        {
            // Looked up on every read, so it returns whichever notification is showing now, or
            // null when none is.
            get { return Object.FindObjectOfType<ModalPopupShopNotification>(); }
        }

        /// <summary>
        /// A player who chose Tom, past the popup's tutorial, opens it as the map does.
        /// </summary>
        private void OpenCharacterSelection(int coins)
        {
            Launch();
            InventoryStateModel inventory = Get<InventoryStateModel>();
            // Both classic costumes are owned and Classic Tom is in use, with TOM selected, so the
            // popup opens on "CLASSIC TOM" and Tammy's classic can be switched to without buying.
            inventory.IncreaseQuantity("CostumeClassicTom", 1);
            inventory.IncreaseQuantity("CostumeTaffyClassic", 1);
            inventory.SetItemInUse("CostumeClassicTom");
            GameDefinitions.selectedCheater = GameDefinitions.Cheaters.TOM;
            Get<MapStateModel>().SetTutorialFirstOpenCharacterSelectionShown();
            // The balance equals the argument, since it starts at zero; 600 covers Rocker's price
            // of 500 and 100 does not.
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, coins);
            Open();
        }

        /// <summary>
        /// As the map's character button does.
        /// </summary>
        private void Open()
        {
            bool opened = false;
            // Added as a once listener before the popup is requested, so the opening cannot be
            // missed, and it fires at most once per Open.
            Get<CharacterSelectionOpenedSignal>().AddOnce(() => opened = true);
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/CharacterSelectionPopup", IModalMaskType.Masked), true, true);
            Get<CharacterSelectionModalStarted>().Dispatch();
            RunUntil(() => opened);
            popup = Object.FindObjectOfType<ModalPopupCharacterSelection>();
        }

        private static void Centre(RectTransform content, string costume)
        {
            // Clicking the costume's item button makes it the one shown, so the title, description
            // and active buy part switch to it.
            content.Find(costume).GetComponent<ItemCharacter>().charachterButton.onClick.Invoke();
        }

        [Fact]
        public void CostumesAreBrowsedByCharacterBoughtWithCoinsSwitchedToOrShowTheirProgress()
        {
            OpenCharacterSelection(600);
            Assert.True(popup.tomButtonInactive.activeSelf);
            Assert.True(popup.charactersContent.gameObject.activeSelf);
            Assert.False(popup.dancesContent.gameObject.activeSelf);
            Assert.Equal("CLASSIC TOM", popup.title.text);
            Assert.Equal("tom_classic_big", popup.imageHolder.GetComponent<Image>().sprite.name);
            Assert.Equal("600", popup.softCurrency.text);

            Centre(popup.charactersContent, "CostumeTomRocker");
            Assert.Equal("ROCKER TOM", popup.title.text);
            Assert.Equal("Too loud to be noticed taking food.", popup.description.text);
            Assert.True(popup.buyPartStandardBuy.activeSelf);
            Assert.Equal("500", popup.priceStandard.text);
            // 600 minus the price of 500 leaves 100. The bought costume goes straight into use in
            // place of Classic Tom, and a notice reports the purchase.
            popup.buyPartStandardBuy.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(100, Coins);
            Assert.True(Get<InventoryStateModel>().ItemInUse("CostumeTomRocker"));
            Assert.False(Get<InventoryStateModel>().ItemInUse("CostumeClassicTom"));
            Assert.Equal("Purchase successful!", Notice.message.text);
            Notice.OnClickHandlerClose();

            // The Tuffy button swaps the visible content to dances, and the title moves to a Tammy
            // costume.
            popup.tuffyButton.GetComponent<Button>().onClick.Invoke();
            Assert.True(popup.dancesContent.gameObject.activeSelf);
            Assert.False(popup.charactersContent.gameObject.activeSelf);
            Assert.Equal("PRINCESS TAMMY", popup.title.text);

            // At 3 of 10 tokens the Princess shows progress instead of a switch button: "3/10" and
            // a fill of 0.3, checked to three decimals.
            Get<ProgressStateModel>().SetProgress("TomToken", 3);
            Centre(popup.dancesContent, "CostumeTaffyPrincess");
            Assert.Equal("PRINCESS TAMMY", popup.title.text);
            Assert.True(popup.buyPartCollectProgress.activeSelf);
            Assert.False(popup.buyPartSwitch.activeSelf);
            Assert.Equal("3/10", popup.currentCollectibleCounterText.text);
            Assert.Equal(0.3f, popup.collectiblesFillAmount.fillAmount, 3);
            Assert.Equal("tom_token_glow", popup.collectiblesTokenImageHolder.GetComponent<Image>().sprite.name);

            Centre(popup.dancesContent, "CostumeTaffyClassic");
            Assert.True(popup.buyPartSwitch.activeSelf);
            // Switching to Tammy's classic also changes the selected character to TAMMY and takes
            // Tom's costume out of use.
            popup.buyPartSwitch.GetComponent<Button>().onClick.Invoke();
            Assert.True(Get<InventoryStateModel>().ItemInUse("CostumeTaffyClassic"));
            Assert.False(Get<InventoryStateModel>().ItemInUse("CostumeTomRocker"));
            Assert.Equal(GameDefinitions.Cheaters.TAMMY, GameDefinitions.selectedCheater);
            // The modal is expected gone only after one more frame.
            Engine.Frame();
            Assert.False(Get<IModalityManager>().IsModalPresent);

            // At 10 of 10 tokens the princess is switched to without being bought.
            Get<ProgressStateModel>().SetProgress("TomToken", 10);
            // Open runs again, so popup now refers to the newly shown instance.
            Open();
            Centre(popup.dancesContent, "CostumeTaffyPrincess");
            popup.buyPartSwitch.GetComponent<Button>().onClick.Invoke();
            Assert.True(Get<InventoryStateModel>().ItemInUse("CostumeTaffyPrincess"));
            Assert.False(Get<InventoryStateModel>().ItemInUse("CostumeTaffyClassic"));
        }

        [Fact]
        public void TooFewCoinsBuyNothingAndTheNoticeLeadsToTheShopsStoreTab()
        {
            OpenCharacterSelection(100);
            Centre(popup.charactersContent, "CostumeTomRocker");
            // 100 is less than Rocker's 500, so the click leaves the balance and inventory
            // unchanged and only shows the shortage notice.
            popup.buyPartStandardBuy.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(100, Coins);
            Assert.False(Get<InventoryStateModel>().HasItem("CostumeTomRocker"));
            Assert.Equal("Not enough coins!", Notice.message.text);

            bool shopOpened = false;
            Get<ShopOpenedSignal>().AddOnce(() => shopOpened = true);
            // Closing this notice opens the shop on its store tab and closes the character popup,
            // which the last assertion sees as a destroyed object.
            Notice.OnClickHandlerClose();
            RunUntil(() => shopOpened);
            ModalPopupShop shop = Object.FindObjectOfType<ModalPopupShop>();
            Assert.True(shop.contentStore.gameObject.activeSelf);
            Assert.True(shop.pressedStoreButton.gameObject.activeSelf);
            Assert.False((bool)popup);
        }

        [Fact]
        public void AFailedStorePurchaseFreesThePopupAndAClosedLoginPromptKeepsTheShownCostumesBuyPart()
        {
            // Rocker is sold through the app store, which answers unpaid.
            OpenCharacterSelection(600);
            // The change is made on the item config that the model returns, so the next buy click
            // for Rocker goes through the store instead of coins.
            ItemConfigData rocker = Get<ItemConfigModel>().GetItem("CostumeTomRocker");
            rocker.iapConfigId = "CostumeTomRocker";
            Centre(popup.charactersContent, "CostumeTomRocker");
            popup.buyPartStandardBuy.GetComponent<Button>().onClick.Invoke();
            Assert.False(Get<InventoryStateModel>().HasItem("CostumeTomRocker"));
            // After the unpaid answer the contacting-store overlay must be hidden again, so the
            // popup stays usable.
            Assert.False(popup.contactingStoreOverlay.activeSelf);
            Notice.OnClickHandlerClose();

            // Or a social login unlocks it: its prompt closes while the classic is shown.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            // Allowing social networks and adding an FbConnect state restriction makes Rocker
            // offer the Facebook buy part.
            rocker.restrictions.Add(new GameElementData(GameElementType.State, "FbConnect", 1));
            Centre(popup.charactersContent, "CostumeTomRocker");
            popup.buyPartFacebook.GetComponent<Button>().onClick.Invoke();
            Centre(popup.charactersContent, "CostumeClassicTom");
            // The prompt finishes closing while Classic Tom is shown, so its Facebook buy part
            // must stay hidden.
            Get<PromptAnimationOutFinished>().Dispatch();
            Assert.False(popup.buyPartFacebook.activeSelf);
        }

        [Fact]
        public void ARestrictionIsMetAtItsTargetAndOnlyUnownedCostumesWithinTheBalanceAreOffered()
        {
            Launch();
            RestrictionVerifier verifier = Get<RestrictionVerifier>();
            List<GameElementData> restrictions = Get<ItemConfigModel>().GetRestrictions("CostumeTaffyPrincess");
            // The Princess needs 10 tokens: 9 still fails and 10 passes, so the target itself
            // counts as met.
            Assert.False(verifier.VerifyRestrictions(restrictions));
            Get<ProgressStateModel>().SetProgress("TomToken", 9);
            Assert.False(verifier.VerifyRestrictions(restrictions));
            Get<ProgressStateModel>().SetProgress("TomToken", 10);
            Assert.True(verifier.VerifyRestrictions(restrictions));

            ItemServices items = Get<ItemServices>();
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 499);
            // At 499 nothing is affordable; one more coin makes 500 and offers both Rocker and the
            // Princess, in that order. The Princess qualifies because progress is 10 at this
            // point.
            Assert.Empty(items.GetItemsAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 1);
            Assert.Equal(new[] { "CostumeTomRocker", "CostumeTaffyPrincess" }, items.GetItemsAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
            Get<InventoryStateModel>().IncreaseQuantity("CostumeTomRocker", 1);
            Get<InventoryStateModel>().IncreaseQuantity("CostumeTaffyPrincess", 1);
            // Once both are owned the offer is empty again, though the balance still covers them.
            Assert.Empty(items.GetItemsAvailableToBuy(ItemServices.CheckAvailabilityIn.CHARACTER_SELECTION, Currency.SOFT));
        }
    }
}
