/*
 * Tests the corridor scene: how it is reached from tap-to-play or the map, how its doors are laid
 * out, how the view moves one door at a time, the door tutorial, unlocking doors with caps or the
 * store, and restoring purchases. Every route in goes through ReachCorridor. ReachCorridor waits
 * for both the last additive scene signal and a DoorsController, because the doors are looked up
 * fresh on each use and are null until the corridor exists. CameraX is read from the
 * DoorsController's own x. The door tests assume that the view is moved, not the doors.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class CorridorTests : GameTest
    {
        /// <summary>
        /// The controller is looked up on each access, so the property stays valid across scene
        /// loads and is null before the corridor is loaded.
        /// </summary>
        private DoorsController Doors
        {
            get { return Object.FindObjectOfType<DoorsController>(); }
        }

        /// <summary>
        /// From the tap-to-play button, with the age gate answered, to the corridor once its last
        /// scene is loaded.
        /// </summary>
        private void EnterCorridor(bool tutorialShown = true)
        {
            // These prefs are set before Launch so the start flow sees them.
            PlayerPrefs.SetInt("isAgePromptAnswered", 1);
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Launch();
            if (tutorialShown)
            {
                // Marking the first-door tutorial as shown keeps the hand out of the way; passing
                // false leaves it in place for the tutorial test.
                Get<MapStateModel>().SetTutorialClickOnFirstDoorInCorridorShown();
            }
            StartingLoader start = Find<StartingLoader>("CanvasTapToPlay");
            // Tap-to-play is invoked only once its button is active.
            RunUntil(() => start.tapToPlayButton.gameObject.activeSelf);
            ReachCorridor(start.tapToPlayButton.onClick.Invoke);
        }

        /// <summary>
        /// Does what loads the corridor, and waits until its last scene is loaded.
        /// </summary>
        private void ReachCorridor(System.Action load)
        {
            bool loaded = false;
            // The one-shot listener is added before the load starts, so the signal is not missed
            // if it comes during the load call.
            Get<LastAdditiveSceneLoaded>().AddOnce(() => loaded = true);
            load();
            RunUntil(() => loaded && Doors != null);
            // Two frames after both conditions hold let the corridor finish setting up before the
            // assertions.
            Engine.Frames(2);
        }

        private float CameraX
        {
            get { return Doors.transform.position.x; }
        }

        private void Swipe(float dx)
        {
            // A drag from the origin by dx along x. In the test, a negative dx moves to the next
            // door to the right and a positive dx moves back. A second of game time lets the move
            // finish.
            IT_Gesture.DraggingEnd(new DragInfo(Vector2.zero, new Vector2(dx, 0f)));
            Engine.RunFor(1f);
        }

        private void TapDoorInView()
        {
            // A short tap at the screen origin reaches the door currently in view.
            IT_Gesture.ShortTap(Vector2.zero);
        }

        [Fact]
        public void CorridorLaysOutItsDoorsMovesOneDoorAtATimeAndTheFirstDoorStartsItsFirstLevel()
        {
            EnterCorridor();
            Assert.Equal("Corridor", Application.loadedLevelName);
            Transform parent = Doors.DoorsParent;
            Assert.Equal(new[] { "Biology", "History", "Chemistry" }, new[] { parent.GetChild(0).name, parent.GetChild(1).name, parent.GetChild(2).name });
            // The doors are 7 units apart. With three doors, the background is 22.5 wide (3 ×
            // 7.5), sits at 7.5 and tiles its texture 3 times.
            Assert.Equal(new[] { 0f, 7f, 14f }, new[] { parent.GetChild(0).position.x, parent.GetChild(1).position.x, parent.GetChild(2).position.x });
            Assert.Equal(1, parent.GetChild(0).Find("WatcherHolder").childCount);
            Assert.Equal(22.5f, Doors.Background.localScale.x);
            Assert.Equal(7.5f, Doors.Background.position.x);
            Assert.Equal(3f, Doors.Background.GetComponent<MeshRenderer>().materials[0].mainTextureScale.x);

            // One arrow press moves one door, from 0 to 7, and shows the warning bubble on the
            // locked door now in view.
            Find<Button>("RightCorridorArrowButton").onClick.Invoke();
            Engine.RunFor(1f);
            Assert.Equal(7f, CameraX);
            Assert.True(parent.GetChild(1).Find("WarningHolder/Bubble").gameObject.activeSelf);
            Swipe(-50f);
            Assert.Equal(14f, CameraX);
            // The view stops at the last door: a further swipe left keeps it at 14. Three swipes
            // right go 14, 7, 0, 0, so it also stops at the first door.
            Swipe(-50f);
            Assert.Equal(14f, CameraX);
            Assert.True(parent.GetChild(2).Find("WarningHolder/Bubble").gameObject.activeSelf);
            Swipe(50f);
            Swipe(50f);
            Swipe(50f);
            Assert.Equal(0f, CameraX);

            TapDoorInView();
            // The first door starts level 1 with its door config set.
            Assert.Equal("1", Get<MatchStateModel>().GetLevel());
            Assert.Equal("CorridorDoor_Biology", LevelLoader.doorConfigData.id);
            RunUntil(() => Application.loadedLevelName == "Game");

            // Once its first level has a star, the first door opens its map.
            SetStars("1", 1);
            // LoadCorridor returns to the corridor through the same wait as the first entry.
            ReachCorridor(LevelLoader.LoadCorridor);
            TapDoorInView();
            RunUntil(() => Application.loadedLevelName == "Map");
        }

        [Fact]
        public void UntilTheFirstDoorIsTappedTheHandPointsAtItAloneOnce()
        {
            EnterCorridor(false);
            TutorialMapUI tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.True(tutorial.tutorialHand.GetComponent<Pulsar>().active);
            Assert.Equal(GameObject.Find("CorridorFirstTutorialPosHolder").transform.position, tutorial.tutorialHand.transform.position);
            // During the tutorial, the left arrow, the energy HUD and the map tutorial object are
            // checked as shown.
            Assert.False(Find<UIMap>("CorridorCanvas/HUD").LeftCorridorArrowButton.gameObject.activeSelf);
            Assert.Null(GameObject.Find("Energy"));
            Assert.NotNull(GameObject.Find("TutorialMap"));

            TapDoorInView();
            // The tap on the door itself records the tutorial as done.
            Assert.True(Get<MapStateModel>().IsTutorialClickOnFirstDoorInCorridorShown());
        }

        [Fact]
        public void AtLevelElevenHistorysCapsAndTheMapsTutorialLeadToTheCorridorWhichSlidesToItsDoorAndPointsAtItOnce()
        {
            // The map's level 11 (past the gate) is History's point: its popup gives the caps once.
            WinLevels(10, 2);
            Get<MapStateModel>().SetTutorialClickOnFirstDoorInCorridorShown();
            EnterMap();
            ModalUnlockPopup caps = Object.FindObjectOfType<ModalUnlockPopup>();
            Assert.Equal("Your graduation caps open the history class.", caps.descriptionGradCap.text);
            Tap(caps, "TapArea");
            Get<UnlockPopupAnimationOutFinished>().Dispatch();
            // Ten caps are added.
            Assert.Equal(10, Caps);

            // Then the map's tutorial points at the way to the corridor.
            TutorialMapUI tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.Equal(GameObject.Find("GoToCorridorTutorialPosHolder").transform.position, tutorial.tutorialHand.transform.position);
            // The map's corridor button is tapped inside ReachCorridor so the wait covers the
            // scene load.
            ReachCorridor(() => Tap(Find<Button>("GoToCorridorButton")));
            Engine.RunFor(2f);
            // After two seconds the corridor has slid to History, the second door, at x 7.
            Assert.Equal(7f, CameraX);
            tutorial = Object.FindObjectOfType<TutorialMapUI>();
            Assert.True(tutorial.tutorialHand.GetComponent<Pulsar>().active);
            Assert.Null(GameObject.Find("Energy"));

            // Unlocking the door with the caps ends it for good.
            TapDoorInView();
            Engine.Frames(2);
            // The counter reads owned caps over the door's cost, here 10 of 10.
            Assert.Equal("10/10", UnlockPopup.UnlockCounterText.text);
            UnlockPopup.PlayButton.onClick.Invoke();
            Get<UnlockDoorModalPopupAnimOutFinished>().Dispatch();
            Assert.True(Get<MapStateModel>().IsTutorialCheckNextDoorInCorridorShown());
            // Playing spends all 10 caps and marks the next-door tutorial as shown.
            Assert.Equal(0, Caps);
            RunUntil(() => Application.loadedLevelName == "Map");

            EnterMap();
            // A second entry to the map shows no cap popup and adds nothing, so History's caps are
            // given only once.
            Assert.Null(Object.FindObjectOfType<ModalUnlockPopup>());
            Assert.Equal(0, Caps);
        }

        private ModalPopupUnlockDoor UnlockPopup
        {
            get { return Object.FindObjectOfType<ModalPopupUnlockDoor>(); }
        }

        private int Caps
        {
            get { return Get<CurrencyStateModel>().GetCurrency(Currency.HARD).value; }
        }

        /// <summary>
        /// Moves to the second door, History (10 caps), and taps it.
        /// </summary>
        private ModalPopupUnlockDoor TapHistoryDoor()
        {
            // The helper moves one door right from wherever the view is. After an earlier move, it
            // reaches the third door.
            Find<Button>("RightCorridorArrowButton").onClick.Invoke();
            Engine.RunFor(1f);
            TapDoorInView();
            Engine.Frames(2);
            return UnlockPopup;
        }

        [Fact]
        public void LockedDoorOpensTheUnlockPopupWhoseBuyIsAnsweredUnpaidAndWhosePlaySpendsEnoughCapsAndEnters()
        {
            EnterCorridor();
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 3);
            ModalPopupUnlockDoor popup = TapHistoryDoor();
            Assert.Equal("History", popup.LevelName.text);
            // With 3 of 10 caps, Play cannot be pressed.
            Assert.Equal("3/10", popup.UnlockCounterText.text);
            Assert.Equal("$0.99", popup.PriceText.text);
            Assert.Equal("door_history_big", popup.doorImageHolder.GetComponent<Image>().sprite.name);
            Assert.False(popup.PlayButton.interactable);

            Find<Button>("BuyButton").onClick.Invoke();
            // The billing service records the door id that was asked for. No purchase goes
            // through, so the popup stays open and the door stays locked.
            Assert.Equal(new[] { "CorridorDoor_History" }, ((BillingService)Get<IBillingService>()).asked);
            Assert.DoesNotContain("AnimationOut", popup.GetComponent<Animator>().triggers);
            Find<Button>("CloseButton").onClick.Invoke();
            Assert.Contains("AnimationOut", popup.GetComponent<Animator>().triggers);
            Get<UnlockDoorModalPopupAnimOutFinished>().Dispatch();
            Assert.False(Get<IModalityManager>().IsModalPresent);
            Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
            Assert.Equal(3, Caps);

            Get<CurrencyStateModel>().IncreaseCurrency(Currency.HARD, 9);
            TapDoorInView();
            Engine.Frames(2);
            popup = UnlockPopup;
            // The counter is not capped at the cost: 12 caps read "12/10", and Play becomes
            // interactable.
            Assert.Equal("12/10", popup.UnlockCounterText.text);
            Assert.True(popup.PlayButton.interactable);
            popup.PlayButton.onClick.Invoke();
            Get<UnlockDoorModalPopupAnimOutFinished>().Dispatch();
            Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
            // Unlocking spends exactly the cost, so 12 − 10 leaves 2.
            Assert.Equal(2, Caps);
            Assert.Equal("CorridorDoor_History", LevelLoader.doorConfigData.id);
            RunUntil(() => Application.loadedLevelName == "Map");

            // The same popup, shown again for the next door and closed with the back key, unlocks
            // nothing.
            ReachCorridor(LevelLoader.LoadCorridor);
            Find<Button>("RightCorridorArrowButton").onClick.Invoke();
            Engine.RunFor(1f);
            // The same popup instance is shown again, now for Chemistry.
            Assert.Same(popup, TapHistoryDoor());
            Assert.Equal("Chemistry", popup.LevelName.text);
            // Back closes the popup without unlocking the door or spending caps.
            PressBack();
            Get<UnlockDoorModalPopupAnimOutFinished>().Dispatch();
            Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
            Assert.Equal(2, Caps);
        }

        /// <summary>
        /// Opens the shop as the HUD's shop button does.
        /// </summary>
        private ModalPopupShop OpenShop()
        {
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/Shop", IModalMaskType.Masked), true, true);
            Get<ShopModalStarted>().Dispatch(ModalPopupShop.ShopTabs.NONE, string.Empty);
            // Three frames after the started signal, before the shop is looked up.
            Engine.Frames(3);
            return Object.FindObjectOfType<ModalPopupShop>();
        }

        [Fact]
        public void RestoringPurchasesShowsItsPopupUntilTheStoreAnswersThenRefreshesTheDoorsAndTheShop()
        {
            EnterCorridor();
            DoorsController doors = Doors;
            // One shop instance is pooled, and opening the shop again after the restore returns
            // the same object.
            Get<ObjectPool>().AddToPool("Prefabs/Popup/Map/Shop", 1);
            ModalPopupShop shop = OpenShop();
            ShopListItem pack = shop.contentFreeStuff.Find("Corridor doors").GetComponent<ShopListItem>();
            Assert.False(pack.onCheckmark.activeSelf);
            // The doors are hidden while the shop is open and shown again once it closes.
            Assert.False(doors.gameObject.activeSelf);
            shop.closeButton.onClick.Invoke();
            Assert.True(doors.gameObject.activeSelf);

            // The doors bought on another device are in the synced inventory; the restore, as the
            // settings' restore button asks it, refreshes what they unlock.
            Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_History", 1);
            Get<InventoryStateModel>().IncreaseQuantity("CorridorDoor_Chemistry", 1);
            Tap(Find<Button>("SettingsButton"));
            ModalPopupSettings settings = Object.FindObjectOfType<ModalPopupSettings>();
            Tap(settings, "RestoreButton");
            // While the restore waits, its popup shows and the doors are still locked.
            Assert.True(Object.FindObjectOfType<ModalPopupRestoringPurchases>().gameObject.activeSelf);
            Assert.False(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
            // Two frames later the store has answered: the restoring popup is gone and the doors
            // in the inventory are unlocked.
            Engine.Frames(2);
            Assert.Null(Object.FindObjectOfType<ModalPopupRestoringPurchases>());
            Tap(settings, "CloseButton");
            Assert.False(Get<IModalityManager>().IsModalPresent);
            Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_History"));
            Assert.True(Get<MapStateModel>().DoorIsUnlocked("CorridorDoor_Chemistry"));
            // The static refresh flag stays set until the shop is next opened. Reopening the shop
            // updates the door pack's checkmark and clears the flag.
            Assert.True(ModalPopupShop.refreshAfterPurchasesRestored);

            // Soft currency is raised first, so the reopened shop's text has to match the new
            // amount.
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 5);
            Assert.Same(shop, OpenShop());
            Assert.True(pack.onCheckmark.activeSelf);
            Assert.False(ModalPopupShop.refreshAfterPurchasesRestored);
            Assert.False(doors.gameObject.activeSelf);
            Assert.Equal(Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value.ToString(), shop.softCurrency.text);
            shop.closeButton.onClick.Invoke();

            TapHistoryDoor();
            // An unlocked door goes straight to its map without the unlock popup.
            Assert.Null(UnlockPopup);
            Assert.Equal("CorridorDoor_History", LevelLoader.doorConfigData.id);
            RunUntil(() => Application.loadedLevelName == "Map");
        }
    }
}
