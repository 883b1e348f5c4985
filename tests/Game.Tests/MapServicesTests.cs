/*
 * Checks map services that are reached through popups and signals: the out-of-lives popup with its
 * refill timer, coin refill and friends button, lives returning over time across a restart, the
 * back key on the map and in the corridor, and the dialog shown while game progress syncs. Helpers
 * open popups as the map does and press Back in a frame of its own. WaitForLoaded counts a scene
 * as ready only when it is the loaded level and the loading panel is hidden.
 */
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    public class MapServicesTests : GameTest
    {
        private static void Tap(Component popup, string button)
        {
            // Transform.Find looks only at direct children by name and returns null when none
            // matches, so a wrong name fails here with a null reference.
            popup.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        /// <summary>
        /// Presses the back key in a frame of its own.
        /// </summary>
        private static void PressBack()
        {
            // The frames before and after keep the key-down in a frame of its own, so the frame
            // that reads it sees nothing else from this press.
            Engine.Frame();
            Input.SetKeyDown(KeyCode.Escape);
            Engine.Frame();
            Input.SetKeyUp(KeyCode.Escape);
        }

        private void WaitForLoaded(string scene)
        {
            RunUntil(() => Application.loadedLevelName == scene && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
        }

        /// <summary>
        /// As the map does when the player has no lives left.
        /// </summary>
        private ModalPopupOutOfLives OpenOutOfLives()
        {
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Level/OutOfLivesPopup", IModalMaskType.Masked), true, false);
            Get<OutOfLivesPopupModalStarted>().Dispatch();
            Engine.Frame();
            return Object.FindObjectOfType<ModalPopupOutOfLives>();
        }

        private static int SecondsLeft(string counter)
        {
            // Parses "mm:ss": "19:59" gives 19 * 60 + 59 = 1199. Text without a colon throws.
            string[] parts = counter.Split(':');
            return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
        }

        private int Coins
        {
            get { return Get<CurrencyStateModel>().GetCurrency(Currency.SOFT).value; }
        }

        [Fact]
        public void OutOfLivesShowsTheTimerAndCostRefillsForCoinsOrAsksTheStoreAndAsksFriends()
        {
            PlayerPrefs.SetInt("isSocialNetworkAllowed", 1);
            Launch();
            EnergySystemService energy = Get<EnergySystemService>();
            // Using up all the energy leaves zero lives, which is the state the popup is opened
            // in.
            energy.ConsumeEnergy(energy.MaxEnergy);

            ModalPopupOutOfLives popup = OpenOutOfLives();
            Assert.Equal("AnimationIn", popup.GetComponent<Animator>().triggers.Last());
            // The range of 1199 to 1200 allows for one tick of the clock between the timer's start
            // and this read.
            Assert.InRange(SecondsLeft(popup.timerCounter.text), 1199, 1200);
            Assert.Equal("100", popup.refillHardCurrencyText.text);
            Assert.True(popup.fbButton.gameObject.activeSelf);

            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 99);
            Tap(popup, "RefillButton");
            // With 99 coins the refill, shown as 100, cannot be paid, so the store is asked for
            // StackOfCoins and both energy and coins stay as they were.
            Assert.Equal(new[] { "StackOfCoins" }, ((BillingService)Get<IBillingService>()).asked);
            Assert.Equal(0, energy.Energy);
            Assert.Equal(99, Coins);

            // 99 + 51 = 150 coins; the refill takes 100, leaving 50, fills the energy and stops
            // the timer at 00:00.
            Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 51);
            Tap(popup, "RefillButton");
            Engine.Frame();
            Assert.Equal(energy.MaxEnergy, energy.Energy);
            Assert.Equal(50, Coins);
            Assert.Equal("00:00", popup.timerCounter.text);

            Tap(popup, "AskForLivesButton");
            Engine.Frame();
            ModalPopupAskForLives ask = Object.FindObjectOfType<ModalPopupAskForLives>();
            Tap(ask, "CloseButton");
            Engine.Frame();
            // Assert.False on a Unity object passes once the object is destroyed, through
            // UnityEngine.Object's bool conversion.
            Assert.False(ask);

            Tap(popup, "CloseButton");
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            Get<OutOfLivesPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
            Assert.False(popup);
        }

        [Fact]
        public void TheFriendsButtonIsHiddenWithoutTheSocialNetwork()
        {
            Launch();
            Assert.False(OpenOutOfLives().fbButton.gameObject.activeSelf);
        }

        [Fact]
        public void LivesComeBackOneEachRefillTimeAlsoWhileTheGameIsClosed()
        {
            Launch();
            Get<EnergySystemService>().ConsumeEnergy(2);
            Assert.Equal(3, Get<EnergySystemService>().Energy);

            // Half an hour passes with the game closed: the saved refill time is that much earlier.
            ProgressStateModel progress = Get<ProgressStateModel>();
            // Moving the saved refill time 1800 s earlier stands for time spent closed. With the
            // 1200 s refill seen above, that is one life (3 to 4) plus 600 s into the next, so
            // about 600 s remain.
            progress.SetProgress("ENERGY_REFILL", progress.GetProgress("ENERGY_REFILL").value - 1800);
            Restart();
            Launch();
            Engine.Frame();

            TickerService ticker = Get<TickerService>();
            Assert.Equal(4, Get<EnergySystemService>().Energy);
            Assert.InRange(SecondsLeft(ticker.TimerCounter(ticker.EnergyTimerID)), 595, 600);
        }

        [Fact]
        public void OnTheMapBackClosesTheTopPopupElseGoesToTheCorridorElsewhereItAsksToQuit()
        {
            Launch();
            EnterFirstDoor();
            LevelLoader.LoadMap();
            WaitForLoaded("Map");

            ModalPopupOutOfLives popup = OpenOutOfLives();
            // On the map, the first Back only closes the top popup and starts no loading.
            PressBack();
            Assert.Equal("AnimationOut", popup.GetComponent<Animator>().triggers.Last());
            Get<OutOfLivesPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
            Assert.False(popup);
            Assert.False(LevelLoader.Loader.loadingPanel.gameObject.activeSelf);

            // With no popup left, Back loads the corridor; in the corridor, Back opens the quit
            // popup once and the scene stays.
            PressBack();
            WaitForLoaded("Corridor");
            int quits = 0;
            Get<QuitAppModalOpen>().AddListener(() => quits++);
            PressBack();
            Assert.Equal(1, quits);
            Assert.Equal("Corridor", Application.loadedLevelName);
            Assert.NotNull(Object.FindObjectOfType<ModalPopupQuitApp>());
        }

        [Fact]
        public void ASyncStartShowsTheUpdatingDialogAndItsEndRemovesItAndReloadsTheScreen()
        {
            Launch();
            EnterFirstDoor();
            SetStars("1", 1);
            LevelLoader.LoadMap();
            WaitForLoaded("Map");
            GameObject handler = GameObject.Find("MapNativeBackHandler");

            // The start of a sync shows the updating dialog. Its completion destroys the dialog
            // and reloads the current scene: the loading panel shows, the old back handler is
            // destroyed and a new one exists.
            Get<ModelSyncStartSignal>().Dispatch();
            Engine.Frame();
            GameObject dialog = GameObject.Find("UpdatingGameProgress(Clone)");
            Assert.True(dialog.activeInHierarchy);
            Assert.Equal("Updating game progress...", dialog.GetComponentInChildren<Text>().text);

            Get<ModelSyncCompletedSignal>().Dispatch();
            Engine.Frame();
            Assert.False(dialog);
            Assert.True(LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
            WaitForLoaded("Map");
            Assert.False(handler);
            Assert.NotNull(GameObject.Find("MapNativeBackHandler"));

            // In the corridor too: its end reloads the corridor.
            LevelLoader.LoadCorridor();
            WaitForLoaded("Corridor");
            Get<ModelSyncStartSignal>().Dispatch();
            // In the corridor the dialog is found with no frame run after the dispatch.
            Assert.NotNull(GameObject.Find("UpdatingGameProgress(Clone)"));
            Get<ModelSyncCompletedSignal>().Dispatch();
            Engine.Frame();
            Assert.Null(GameObject.Find("UpdatingGameProgress(Clone)"));
            Assert.True(LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
            WaitForLoaded("Corridor");
        }
    }
}
