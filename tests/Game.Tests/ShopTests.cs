/*
 * Opens the shop popup and works through its tabs, upgrades, free rewards, real-money packs,
 * single-use items and the social prompt, checking coins, inventory and row state after each tap.
 * Each test opens the shop either by building the modal directly (OpenShop) or through the map's
 * shop button (OpenShopFromTheMap), and both store the popup in shop. Rows are found by their
 * object names under each tab's content, and the notice popup is looked up again every time it is
 * used. Payments, logins and ads go through test services whose answers each test chooses, such as
 * PayNextPurchase or loginFails.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class ShopTests : GameTest
    {
        /// <summary>
        /// Null until one of the two openers has run. Every row lookup depends on it.
        /// </summary>
        private ModalPopupShop shop;

        private int Coins
        {
            // Reads the soft currency again on each use, so it always shows the balance after the
            // most recent tap.
            get { return Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value; }
        }

        /// <summary>
        /// Opens the shop as the map's shop button does, with the player's coins and first
        /// Invisibility level.
        /// </summary>
        private void OpenShop(int coins)
        {
            // Set before Launch, as the social prompt test also does, so the flag is there from
            // the start.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Launch();
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, coins);
            // Owning the first Invisibility level makes the upgrades list offer Invisibility_2 as
            // the next step.
            Get<InventoryStateModel>().IncreaseQuantity("Invisibility_1", 1);
            bool opened = false;
            Get<ShopOpenedSignal>().AddOnce(() => opened = true);
            // The shop is pushed as a masked modal, then started with no tab chosen. As the tab
            // check below shows, it opens on Upgrades.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked), true, true);
            Get<ShopModalStarted>().Dispatch(ModalPopupShop.ShopTabs.NONE, string.Empty);
            RunUntil(() => opened);
            shop = Object.FindObjectOfType<ModalPopupShop>();
        }

        private static ShopListItem Row(Transform content, string name)
        {
            // Transform.Find gives null when no child has that name, so a renamed or missing row
            // causes a NullReferenceException here.
            return content.Find(name).GetComponent<ShopListItem>();
        }

        private ModalPopupShopNotification Notice
        {
            get { return Object.FindObjectOfType<ModalPopupShopNotification>(); }
        }

        [Fact]
        public void TabsSwitchAndAnUpgradeTakesItsCoinsAndRaisesItsLevelWhileTooFewCoinsLeadToTheStore()
        {
            OpenShop(250);
            Assert.Equal("250", shop.softCurrency.text);
            // When the shop opens, only the Upgrades tab button is shown pressed, and the other
            // two content panels are hidden.
            Assert.Equal(new[] { true, false, false }, new[] { shop.pressedUpgradesButton.gameObject.activeSelf, shop.pressedFreeStuffButton.gameObject.activeSelf, shop.pressedStoreButton.gameObject.activeSelf });
            Assert.False(shop.contentFreeStuff.gameObject.activeSelf || shop.contentStore.gameObject.activeSelf);
            shop.unpressedFreeStuffButton.onClick.Invoke();
            Assert.True(shop.contentFreeStuff.gameObject.activeSelf);
            Assert.False(shop.contentUpgrades.gameObject.activeSelf);
            shop.unpressedStoreButton.onClick.Invoke();
            Assert.True(shop.contentStore.gameObject.activeSelf);
            Assert.False(shop.contentFreeStuff.gameObject.activeSelf);
            shop.unpressedUpgradesButton.onClick.Invoke();
            Assert.True(shop.contentUpgrades.gameObject.activeSelf);

            Transform powerups = shop.contentUpgradesPowerups.transform;
            ShopListItem row = Row(powerups, "Invisibility_2");
            Assert.Equal("200", row.priceLabel.text);
            Assert.True(row.fullUpgradeStars[0].activeSelf);
            Assert.False(row.fullUpgradeStars[1].activeSelf);
            // The upgrade costs 200, leaving 250 - 200 = 50 coins and raising Invisibility to
            // level 2. The same row is renamed to Invisibility_3, priced at 400, with a second
            // star lit.
            row.buyButton.onClick.Invoke();
            Assert.Equal(50, Coins);
            Assert.Equal(2, Get<ItemServices>().GetLevelOfItem(Get<ItemGroupConfigModel>().GetConfig("Invisibility")));
            Assert.Equal("Invisibility_3", row.name);
            Assert.Equal("400", row.priceLabel.text);
            Assert.True(row.fullUpgradeStars[1].activeSelf);

            // 400 is more than the 50 coins left, so no coins are taken. Closing the notice moves
            // the shop to the Store tab.
            row.buyButton.onClick.Invoke();
            Assert.Equal(50, Coins);
            Assert.Equal("Not enough coins!", Notice.message.text);
            Notice.OnClickHandlerClose();
            Assert.True(shop.contentStore.gameObject.activeSelf);
            Assert.True(shop.pressedStoreButton.gameObject.activeSelf);
        }

        [Fact]
        public void AFreeRewardIsGrantedOnceAndAVideosRewardAfterTheAd()
        {
            OpenShop(0);
            Transform free = shop.contentFreeStuff;
            ShopListItem follow = Row(free, "FollowFb");
            // Following the page pays 50 coins once and opens the page. Its row then shows a
            // claimed button, which opens the page again but adds no coins.
            follow.buyButton.onClick.Invoke();
            Assert.Equal(50, Coins);
            Assert.Contains("https://www.facebook.com/samplestudio/", Application.openedUrls);
            Assert.False(follow.buyButton.gameObject.activeSelf);
            Assert.True(follow.claimedButton.gameObject.activeSelf);
            follow.claimedButton.onClick.Invoke();
            Assert.Equal(50, Coins);

            ShopListItem video = Row(free, "FreeCoinsVideo");
            Assert.True(video.buyButton.interactable);
            // The video's reward is not paid on the tap. Coins stay at 50 until the ad finishes,
            // then go to 75.
            video.buyButton.onClick.Invoke();
            Assert.Equal(50, Coins);
            RunUntil(() => Coins == 75);
            Assert.Equal("Purchase successful!", Notice.message.text);
            // The notice's close refills the rows; the claimed button still makes one call a tap.
            Notice.OnClickHandlerClose();
            // Counting the opened URLs first lets the check below see how many the tap adds.
            int opened = Application.openedUrls.Count;
            follow.claimedButton.onClick.Invoke();
            Assert.Equal(opened + 1, Application.openedUrls.Count);
        }

        [Fact]
        public void RealMoneyItemsAskTheBillingWhoseUnpaidAnswerGrantsNothingAndPaidPacksGrantTheirItems()
        {
            Launch();
            // Puts StackOfCoins into the costumes pack twice before the shop is built. The last
            // purchase in this test depends on this.
            Get<ItemGroupConfigModel>().GetConfig("AllCostumesUnlock").items.InsertRange(0, new[] { "StackOfCoins", "StackOfCoins" });
            OpenShop(0);
            BillingService billing = (BillingService)Get<IBillingService>();
            ShopListItem coins = Row(shop.contentStore, "StackOfCoins");
            Assert.Equal("$1.99", coins.priceLabel.text);
            // With no payment set up, the billing answer is unpaid. The request is recorded under
            // the item's id, no coins are granted, and a failure notice appears.
            coins.buyButton.onClick.Invoke();
            Assert.Equal(new[] { "StackOfCoins" }, billing.asked);
            Assert.Equal(0, Coins);
            Assert.Equal("Purchase failed!", Notice.message.text);
            Notice.OnClickHandlerClose();
            Engine.Frames(1);

            ShopListItem doors = Row(shop.contentFreeStuff, "Corridor doors");
            Assert.Equal("$2.99", doors.priceLabel.text);
            Assert.False(doors.onCheckmark.activeSelf);
            billing.PayNextPurchase();
            // This row asks billing for AllClassesUnlock, an id different from its row name. The
            // paid answer unlocks both corridor doors and adds the AllClassesUnlockCost item that
            // marks the row as bought.
            doors.buyButton.onClick.Invoke();
            Assert.Equal("AllClassesUnlock", billing.asked[1]);
            Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
            Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
            Assert.True(Get<InventoryStateModel>().HasItem("AllClassesUnlockCost"));
            Assert.True(doors.onCheckmark.activeSelf);
            Assert.False(doors.buyButton.gameObject.activeSelf);
            Assert.Equal("Purchase successful!", Notice.message.text);
            Notice.OnClickHandlerClose();

            // The full pack grants the costumes and both sub-packs, so the costumes' pack shows bought.
            ShopListItem all = Row(shop.contentStore, "Unlock all");
            Assert.Equal("$4.99", all.priceLabel.text);
            billing.PayNextPurchase();
            all.buyButton.onClick.Invoke();
            // The full pack is asked for as UnlockAllStaff and grants the costume along with
            // AllCostumesUnlockCost.
            Assert.Equal("UnlockAllStaff", billing.asked[2]);
            Assert.True(Get<InventoryStateModel>().HasItem("CostumeTaffyPrincess"));
            Assert.True(Get<InventoryStateModel>().HasItem("AllCostumesUnlockCost"));
            Assert.True(all.onCheckmark.activeSelf);
            Notice.OnClickHandlerClose();
            Assert.True(Row(shop.contentStore, "All costumes").onCheckmark.activeSelf);
            // The costumes' pack, listing the stack twice, left the stack's 500 coins as they are.
            billing.PayNextPurchase();
            coins.buyButton.onClick.Invoke();
            // Coins were 0 before this purchase, so the whole 500 comes from this one stack.
            Assert.Equal(500, Coins);
        }

        /// <summary>
        /// Opens the shop from the map's shop button.
        /// </summary>
        private void OpenShopFromTheMap()
        {
            // Three frames give the modal time to appear before it is looked up.
            Tap(Find<Button>("ShopButton"));
            Engine.Frames(3);
            shop = Object.FindObjectOfType<ModalPopupShop>();
        }

        [Fact]
        public void AMysteryBoxOpensWhenBoughtAndHeartsAreSoldOnlyWhileTheyAreNotFull()
        {
            // Level 15's gift box unlocks the hearts' row; the shop's button came at level 5.
            WinLevels(14, 2);
            // Unlocks the shop button, gives 300 coins, and uses one heart so that hearts are not
            // full and the hearts row can be bought.
            Get<MapStateModel>().AddToUnlockedHudButtons(UIMap.UIMapButtons.SHOP.ToString());
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 300);
            Get<EnergySystemService>().ConsumeEnergy(1);
            EnterMap();
            // Opening level 15's gift box reveals the hearts item, and TakeGift claims it before
            // the map is entered again.
            ModalUnlockPopup gift = OpenGiftBox(15);
            Assert.Equal("MAX OUT HEARTS", gift.descTitle.text);
            TakeGift(gift);
            EnterMap();
            OpenShopFromTheMap();
            Transform singleUse = shop.contentUpgradesSingleUse.transform;

            ShopListItem box = Row(singleUse, "MysteryBox");
            Assert.Equal("200", box.priceLabel.text);
            box.showPrizesButton.onClick.Invoke();
            MysteryBoxPrizeListView prizes = Object.FindObjectOfType<MysteryBoxPrizeListView>();
            Assert.Equal("SOFT x50\nSummonTom x1", prizes.prizes.text);
            Tap(prizes, "CloseButton");
            // The box costs 200, so 300 becomes 100, and its 50-coin prize brings the total to
            // 150. The box is opened right away and is not kept in the inventory.
            box.buyButton.onClick.Invoke();
            Engine.Frame();
            Assert.Equal("+50 SOFT\n+1 SummonTom", Object.FindObjectOfType<MysteryBoxRewardView>().rewardText.text);
            Assert.Equal(150, Coins);
            Assert.False(Get<InventoryStateModel>().HasItem("MysteryBox"));

            ShopListItem hearts = Row(singleUse, "MaxOutHearts");
            Assert.Equal("100", hearts.priceLabel.text);
            Assert.True(hearts.buyButton.interactable);
            // Hearts cost 100, so 150 becomes 50. Once energy is full, the button is disabled and
            // its label shows the max status.
            hearts.buyButton.onClick.Invoke();
            Assert.True(Get<EnergySystemService>().IsEnergyFull);
            Assert.Equal(50, Coins);
            Assert.False(hearts.buyButton.interactable);
            Assert.Equal("MAX \n HEARTS", hearts.statusLabel.text);
            Notice.OnClickHandlerClose();
            box.showPrizesButton.onClick.Invoke();
            // Opening the prize list a second time still leaves only one list view, because the
            // earlier one was closed with its close button.
            Assert.Single(Object.FindObjectsOfType<MysteryBoxPrizeListView>());

            // Summon Tom, once unlocked, is bought again and again.
            Get<MapStateModel>().AddToUnlocked("SummonTom");
            // The 3 added here plus the 1 from the mystery box make 4 before the purchase, so
            // buying one more shows 5.
            Get<InventoryStateModel>().IncreaseQuantity("SummonTom", 3);
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 100);
            EnterMap();
            OpenShopFromTheMap();
            ShopListItem summon = Row(shop.contentUpgradesSingleUse.transform, "SummonTom");
            Assert.True(summon.buyButton.interactable);
            summon.buyButton.onClick.Invoke();
            Assert.Equal("YOU HAVE: 5", summon.quantityLabel.text);
        }

        [Fact]
        public void TheSocialPromptListsItsRewardsAndALoginGrantsThemOnce()
        {
            // From the map's shop button, logged out.
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            WinLevels(4, 1);
            EnterMap();
            OpenShopFromTheMap();
            ShopListItem connect = Row(shop.contentFreeStuff, "FbConnect");
            Assert.Equal("Connect", connect.title.text);
            // While logged out, the row hides its buy button and offers the connect button
            // instead.
            Assert.False(connect.buyButton.gameObject.activeSelf);
            connect.FbConnectButton.onClick.Invoke();
            Engine.Frames(1);
            ModalPopupPrompt prompt = Object.FindObjectOfType<ModalPopupPrompt>();
            Assert.True(prompt.faceBookGift.activeSelf);
            // The prompt shows the login reward: 100 soft coins and one token.
            Assert.Equal("x100", prompt.rewardSoftCurrencyNumberText.text);
            Assert.Equal("x1", prompt.rewardTokenNumberText.text);
            Assert.Contains("AnimationIn", prompt.GetComponent<Animator>().triggers);

            SocialNetworkService network = (SocialNetworkService)Get<ISocialNetworkService>();
            // When the login does not succeed, nothing is granted and the prompt stays open, since
            // no AnimationOut trigger is set.
            network.loginFails = true;
            prompt.fbButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(0, Coins);
            Assert.DoesNotContain("AnimationOut", prompt.GetComponent<Animator>().triggers);

            network.loginFails = false;
            // A successful login pays 100 coins and one Summon Tom, starts the prompt's closing
            // animation, and switches the row to its claimed button.
            prompt.fbButton.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(100, Coins);
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));
            Assert.Contains("AnimationOut", prompt.GetComponent<Animator>().triggers);
            Assert.True(connect.claimedButton.gameObject.activeSelf);
            // Logging in again grants nothing more, so the reward is paid only once.
            network.Login();
            Assert.Equal(100, Coins);
            Assert.Equal(1, Get<InventoryStateModel>().GetQuantity("SummonTom"));

            // The prompt is removed only after the animation-out finished signal and one more
            // frame.
            Get<PromptAnimationOutFinished>().Dispatch();
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<ModalPopupPrompt>());

            // The login is kept: the row, built afresh on the next visit, no longer offers Connect.
            EnterMap();
            OpenShopFromTheMap();
            Assert.False(Row(shop.contentFreeStuff, "FbConnect").FbConnectButton.gameObject.activeSelf);
        }
    }
}
