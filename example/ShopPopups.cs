/*
 * Builds the shop's popups and rows in code. Register hands Engine a builder for each prefab path.
 * Each builder adds to the given root the component the game's popup or row expects, and wires
 * that component's fields to named children made through Scenes. The row builders all start from
 * BuildRow, and BuildFbConnectItem stacks on BuildFreeItem. Parts that the game shows only on
 * demand are created inactive.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The door-unlock popup, the shop with its rows and its notice after a purchase, the social
    /// prompt, the restoring-purchases popup and the mystery box's prize list.
    /// </summary>
    public static class ShopPopups
    {
        public static void Register()
        {
            Engine.RegisterPrefab("Prefabs/Popup/UnlockDoor", BuildUnlockDoor);
            Engine.RegisterPrefab("Prefabs/Popup/Map/Shop", BuildShop);
            Engine.RegisterPrefab("Prefabs/Shop/UpgradeItem", BuildUpgradeItem);
            Engine.RegisterPrefab("Prefabs/Shop/FreeItem", BuildFreeItem);
            Engine.RegisterPrefab("Prefabs/Shop/FbConnectItem", BuildFbConnectItem);
            // StoreItem has no parts of its own, so the lambda discards the ShopListItem that
            // BuildRow returns, matching the other builders, which return nothing.
            Engine.RegisterPrefab("Prefabs/Shop/StoreItem", root => BuildRow(root));
            Engine.RegisterPrefab("Prefabs/Shop/PackItem", BuildPackItem);
            Engine.RegisterPrefab("Prefabs/Shop/MysteryBoxItem", BuildMysteryBoxItem);
            Engine.RegisterPrefab("Prefabs/Popup/Map/ShopNotificationPopup", BuildShopNotification);
            Engine.RegisterPrefab("Prefabs/Popup/Map/PromptPopup", BuildPrompt);
            Engine.RegisterPrefab("Prefabs/Popup/Map/RestoringPurchasesPopup", BuildRestoringPurchases);
            Engine.RegisterPrefab("Prefabs/MysteryBox/MysteryBoxPrizeListView", BuildPrizeList);
        }

        private static void BuildUnlockDoor(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupUnlockDoor popup = root.AddComponent<ModalPopupUnlockDoor>();
            popup.LevelName = Scenes.AddUI<Text>("LevelName", root.transform);
            popup.UnlockCounterText = Scenes.AddUI<Text>("UnlockCounter", root.transform);
            popup.PriceText = Scenes.AddUI<Text>("Price", root.transform);
            popup.DescriptionText = Scenes.AddUI<Text>("Description", root.transform);
            popup.doorImageHolder = Scenes.AddUI<Image>("DoorImage", root.transform).gameObject;
            // The hand is created hidden, so it appears only when the popup turns it on.
            popup.TutorialHand = Scenes.Add<Pulsar>("TutorialHand", root.transform).gameObject;
            popup.TutorialHand.SetActive(false);
            popup.PlayButton = Scenes.AddButton("PlayButton", root.transform, popup.OnClickHandlerPlay);
            // The buy and close buttons are not stored on the popup; they reach it only through
            // their click handlers.
            Scenes.AddButton("BuyButton", root.transform, popup.OnClickHandlerBuy);
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        /// <summary>
        /// The shop: three tabs, each a pressed image and an unpressed button, over one scroll
        /// view; the upgrades' content wraps the single-use and power-up lists. It starts on the
        /// upgrades tab.
        /// </summary>
        private static void BuildShop(GameObject root)
        {
            ModalPopupShop shop = root.AddComponent<ModalPopupShop>();
            shop.scrollList = Scenes.AddUI<ScrollRect>("ScrollView", root.transform, 600f, 1000f);
            // The single-use and power-up lists are children of the upgrades content, so they
            // scroll and hide together with it.
            shop.contentUpgrades = Scenes.AddUI<RectTransform>("Upgrades", shop.scrollList.transform, 600f, 0f);
            shop.contentUpgradesSingleUse = Scenes.AddUI<RectTransform>("SingleUse", shop.contentUpgrades, 600f, 0f).gameObject;
            shop.contentUpgradesPowerups = Scenes.AddUI<RectTransform>("Powerups", shop.contentUpgrades, 600f, 0f).gameObject;
            // The free-stuff and store contents are siblings of the upgrades content under the
            // scroll view, not nested inside it.
            shop.contentFreeStuff = Scenes.AddUI<RectTransform>("FreeStuff", shop.scrollList.transform, 600f, 0f);
            shop.contentStore = Scenes.AddUI<RectTransform>("Store", shop.scrollList.transform, 600f, 0f);
            shop.unpressedUpgradesButton = Scenes.AddButton("UpgradesTab", root.transform, shop.OnClickHandlerUpgrades);
            shop.unpressedFreeStuffButton = Scenes.AddButton("FreeStuffTab", root.transform, shop.OnClickHandlerFreeStuff);
            shop.unpressedStoreButton = Scenes.AddButton("StoreTab", root.transform, shop.OnClickHandlerStore);
            shop.pressedUpgradesButton = Scenes.AddUI<Image>("UpgradesTabPressed", root.transform);
            shop.pressedFreeStuffButton = Scenes.AddUI<Image>("FreeStuffTabPressed", root.transform);
            shop.pressedStoreButton = Scenes.AddUI<Image>("StoreTabPressed", root.transform);
            // The scroll view starts bound to the upgrades content, and the other two contents are
            // switched off below, so only one content is active and bound at first.
            shop.scrollList.content = shop.contentUpgrades;
            // The upgrades tab starts pressed: its button is hidden and its pressed image stays
            // shown, while the other two tabs show their buttons and hide their pressed images.
            shop.unpressedUpgradesButton.gameObject.SetActive(false);
            shop.pressedFreeStuffButton.gameObject.SetActive(false);
            shop.pressedStoreButton.gameObject.SetActive(false);
            shop.contentFreeStuff.gameObject.SetActive(false);
            shop.contentStore.gameObject.SetActive(false);
            shop.softCurrency = Scenes.AddUI<Text>("SoftCurrency", root.transform);
            Scenes.AddButton("SoftCurrencyPlus", root.transform, shop.OnClickHandlerSoftCurrencyPlus);
            // The contacting-store overlay is created hidden, so the shop stays usable until
            // something turns the overlay on.
            shop.contactingStoreOverlay = Scenes.Child("ContactingStore", root.transform);
            shop.contactingStoreOverlay.SetActive(false);
            shop.tutorialHand = Scenes.AddUI<Pulsar>("TutorialHand", root.transform).gameObject;
            shop.tutorialHand.SetActive(false);
            // The hand's position is held in a RectTransform of its own, separate from the hand
            // object.
            shop.tutorialHandPosHolder = Scenes.AddUI<RectTransform>("TutorialHandPos", root.transform);
            shop.closeButton = Scenes.AddButton("CloseButton", root.transform, shop.OnClickHandlerClose);
        }

        /// <summary>
        /// A row: its texts, price and buy button.
        /// </summary>
        private static ShopListItem BuildRow(GameObject root)
        {
            // Every row starts with a sizeDelta of 600 by 200, whichever row builder called
            // BuildRow.
            root.AddComponent<RectTransform>().sizeDelta = new Vector2(600f, 200f);
            ShopListItem row = root.AddComponent<ShopListItem>();
            row.title = Scenes.AddUI<Text>("Title", root.transform);
            row.description = Scenes.AddUI<Text>("Description", root.transform);
            row.imageHolder = Scenes.AddUI<Image>("Image", root.transform).gameObject;
            row.priceLabel = Scenes.AddUI<Text>("Price", root.transform);
            row.priceIconHolder = Scenes.AddUI<Image>("PriceIcon", root.transform);
            row.buyButton = Scenes.AddUI<Button>("BuyButton", root.transform);
            // The pack lists start empty rather than null, so they exist on every row, including
            // rows that never fill them.
            row.packImageHolders = new List<GameObject>();
            row.packQuantityTexts = new List<Text>();
            return row;
        }

        /// <summary>
        /// A power-up's row: its level's five stars, empty and full, and its status.
        /// </summary>
        private static void BuildUpgradeItem(GameObject root)
        {
            // BuildRow returns the ShopListItem, so the upgrade parts are added to it directly,
            // without a lookup.
            ShopListItem row = BuildRow(root);
            row.statusLabel = Scenes.AddUI<Text>("Status", root.transform);
            row.quantityLabel = Scenes.AddUI<Text>("Quantity", root.transform);
            row.shakeAnimator = root.AddComponent<Animator>();
            row.emptyUpgradeStars = new GameObject[5];
            row.fullUpgradeStars = new GameObject[5];
            // Index i pairs EmptyStar i with FullStar i, from 0 to 4, and all ten stars start
            // hidden.
            for (int i = 0; i < 5; i++)
            {
                row.emptyUpgradeStars[i] = Scenes.Child("EmptyStar" + i, root.transform);
                row.emptyUpgradeStars[i].SetActive(false);
                row.fullUpgradeStars[i] = Scenes.Child("FullStar" + i, root.transform);
                row.fullUpgradeStars[i].SetActive(false);
            }
            // The call-to-action mark is created hidden and is not stored on the row.
            Scenes.Child("CallToActionMark", root.transform).SetActive(false);
        }

        /// <summary>
        /// A free reward's or a video's row: the claimed button replaces the buy button once it is
        /// taken; a video's row says when no ad is to be had.
        /// </summary>
        private static void BuildFreeItem(GameObject root)
        {
            ShopListItem row = BuildRow(root);
            row.claimedButton = Scenes.AddUI<Button>("ClaimedButton", root.transform);
            row.claimedButton.gameObject.SetActive(false);
            // The buy button's image is parented to the buy button, not to the row, so it moves
            // and hides with that button.
            row.buyButtonImage = Scenes.AddUI<Image>("BuyButtonImage", row.buyButton.transform);
            row.priceLabelPrefix = Scenes.AddUI<Text>("PricePrefix", root.transform);
            row.notAvailableLabel = Scenes.AddUI<Text>("NotAvailable", root.transform);
            row.notAvailableLabel.gameObject.SetActive(false);
        }

        /// <summary>
        /// The social network's row: a free row with the connect button, shown while the player is
        /// not logged in, and the part that lists the rewards.
        /// </summary>
        private static void BuildFbConnectItem(GameObject root)
        {
            // BuildFreeItem returns nothing, so the ShopListItem it added is fetched back with
            // GetComponent before the connect parts are added.
            BuildFreeItem(root);
            ShopListItem row = root.GetComponent<ShopListItem>();
            row.FbConnectButton = Scenes.AddUI<Button>("FbConnectButton", root.transform);
            row.FbConnectButton.gameObject.SetActive(false);
            // The NotConnectedPart is added under the row but is not stored on it.
            Scenes.Add<NotConnectedPart>("NotConnectPart", root.transform);
        }

        /// <summary>
        /// The mystery box's row: a row with the button that lists the box's prizes.
        /// </summary>
        private static void BuildMysteryBoxItem(GameObject root)
        {
            ShopListItem row = BuildRow(root);
            // The button that lists the prizes starts hidden.
            row.showPrizesButton = Scenes.AddUI<Button>("ShowPrizesButton", root.transform);
            row.showPrizesButton.gameObject.SetActive(false);
        }

        private static void BuildPackItem(GameObject root)
        {
            ShopListItem row = BuildRow(root);
            // The pack part and its checkmark both start hidden.
            row.packPart = Scenes.Child("PackPart", root.transform);
            row.packPart.SetActive(false);
            row.onCheckmark = Scenes.Child("Checkmark", root.transform);
            row.onCheckmark.SetActive(false);
        }

        private static void BuildShopNotification(GameObject root)
        {
            ModalPopupShopNotification notice = root.AddComponent<ModalPopupShopNotification>();
            // The notice has only its message text and a close button.
            notice.message = Scenes.AddUI<Text>("Message", root.transform);
            Scenes.AddButton("CloseButton", root.transform, notice.OnClickHandlerClose);
        }

        /// <summary>
        /// The social prompt: the gift panel with the rewards, its ticks and the login button, and
        /// the sale panel.
        /// </summary>
        private static void BuildPrompt(GameObject root)
        {
            root.AddComponent<Animator>();
            ModalPopupPrompt prompt = root.AddComponent<ModalPopupPrompt>();
            prompt.faceBookGift = Scenes.Child("FaceBookGift", root.transform);
            // All the reward texts, images, the login button and the check marks are parented to
            // the FaceBookGift panel, so hiding the panel hides all of them. The Sale panel is a
            // sibling of it.
            Transform gift = prompt.faceBookGift.transform;
            prompt.sale = Scenes.Child("Sale", root.transform);
            prompt.rewardSoftCurrencyNumberText = Scenes.AddUI<Text>("SoftCurrencyReward", gift);
            prompt.rewardHardCurrencyNumberText = Scenes.AddUI<Text>("HardCurrencyReward", gift);
            prompt.rewardTokenImgHolder = Scenes.AddUI<Image>("TokenImage", gift).gameObject;
            prompt.rewardTokenNumberText = Scenes.AddUI<Text>("TokenReward", gift);
            prompt.rewardUnlockItemImageHolder = Scenes.AddUI<Image>("UnlockItemImage", gift).gameObject;
            prompt.rewardUnlockItemImageHolder2 = Scenes.AddUI<Image>("UnlockItemImage2", gift).gameObject;
            prompt.rewardUnlockItemText = Scenes.AddUI<Text>("UnlockItem", gift);
            prompt.bottomDescription = Scenes.AddUI<Text>("BottomDescription", gift);
            prompt.fbButton = Scenes.AddButton("FacebookButton", gift, prompt.OnFacebookButtonClick).gameObject;
            // Three check marks, Checkmark0 to Checkmark2, are created, all hidden.
            prompt.checkMarks = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                prompt.checkMarks[i] = Scenes.Child("Checkmark" + i, gift);
                prompt.checkMarks[i].SetActive(false);
            }
            Scenes.AddButton("CloseButton", root.transform, prompt.OnCloseButtonClick);
        }

        private static void BuildRestoringPurchases(GameObject root)
        {
            // This popup has only a close button.
            ModalPopupRestoringPurchases popup = root.AddComponent<ModalPopupRestoringPurchases>();
            Scenes.AddButton("CloseButton", root.transform, popup.OnClickHandlerClose);
        }

        private static void BuildPrizeList(GameObject root)
        {
            MysteryBoxPrizeListView view = root.AddComponent<MysteryBoxPrizeListView>();
            // All the prizes go into a single Text.
            view.prizes = Scenes.AddUI<Text>("Prizes", root.transform);
            Scenes.AddButton("CloseButton", root.transform, view.OnClickHandlerClose);
        }
    }
}
