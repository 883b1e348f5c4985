using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Example;
using TabTale;
using TabTale.Analytics;
using strange.extensions.context.impl;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GameTests
{
    /// <summary>
    /// Each test starts from a reset engine, with PlayerPrefs in a folder of its own, and the
    /// host's scenes and prefabs registered.
    /// </summary>
    public abstract class GameTest : IDisposable
    {
        protected readonly string folder;

        protected GameTest()
        {
            folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(folder, "prefs.json"));
            Debug.quiet = true;
            Restart();
        }

        /// <summary>
        /// As if the app were started anew: the engine and the context go, saved prefs stay.
        /// </summary>
        protected void Restart()
        {
            Engine.Reset();
            Context.firstContext = null;
            ModalUnderAgeScrollControl.SetUPElement = null;
            ModalUnderAgeScrollControl.SetCENTARElement = null;
            ModalUnderAgeScrollControl.SetDOWNElement = null;
            LevelLoader.doorConfigData = null;
            ModalPopupShop.reloadShop = false;
            ModalPopupShop.showUpgradeTut = false;
            ModalPopupShop.refreshAfterPurchasesRestored = false;
            GameDefinitions.selectedCheater = GameDefinitions.Cheaters.NONE;
            Scenes.RegisterAll();
        }

        /// <summary>
        /// Starts the game as the start command does, up to the tap-to-play screen.
        /// </summary>
        protected void Launch()
        {
            Application.LoadLevel(Scenes.First);
            Engine.Frames(3);
        }

        protected T Get<T>()
        {
            return ((MVCSContext)Context.firstContext).injectionBinder.GetInstance<T>();
        }

        protected static T Find<T>(string path) where T : Component
        {
            return GameObject.Find(path).GetComponent<T>();
        }

        /// <summary>
        /// Starts a match in the level and loads it as the pre-level popup does, and plays it:
        /// past the briefing and the booster offer (not offered to a new player), whose popup ends
        /// are sent as their clips would.
        /// </summary>
        protected void PlayLevel(string levelId)
        {
            Launch();
            EnterFirstDoor();
            Get<MatchStateModel>().StartMatchInLevel(levelId);
            LevelLoader.LoadLevel();
            PlayLoadedLevel();
        }

        /// <summary>
        /// Picks the corridor's first door, as tapping it does, so that its map can be entered.
        /// </summary>
        protected void EnterFirstDoor()
        {
            LevelLoader.doorConfigData = Get<ItemConfigModel>().GetConfig("CorridorDoor_Biology");
        }

        /// <summary>
        /// Enters the first door's map as tapping the door does, and waits until it is loaded.
        /// </summary>
        protected MapUI EnterMap()
        {
            EnterFirstDoor();
            LevelLoader.LoadMap();
            RunUntil(() => Application.loadedLevelName == "Map" && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
            Engine.Frame();
            return Object.FindObjectOfType<MapUI>();
        }

        /// <summary>
        /// Starts anew with the levels up to the given one won with the given stars and the pin
        /// already brought to the next one.
        /// </summary>
        protected void WinLevels(int won, int stars)
        {
            Restart();
            Launch();
            for (int i = 1; i <= won; i++)
            {
                SetStars(i.ToString(), stars);
            }
            Get<MapStateModel>().AddLevelWithFinishedPinAnimation(won);
        }

        /// <summary>
        /// Taps the level's gift box and then the box in its popup, which opens to show the gift.
        /// </summary>
        protected ModalUnlockPopup OpenGiftBox(int level)
        {
            Tap(Object.FindObjectsOfType<LevelStation>().First(l => l.buttonText.text == level.ToString()).unlockGiftBox.GetComponent<Button>());
            Engine.Frame();
            ModalUnlockPopup popup = Object.FindObjectOfType<ModalUnlockPopup>();
            Engine.RunFor(0.7f);
            Tap(popup, "TapArea");
            Get<UnlocGiftBoxAnimOpenFinished>().Dispatch();
            return popup;
        }

        /// <summary>
        /// Taps on once "tap to continue" shows, and the popup's out clip ends.
        /// </summary>
        protected void TakeGift(ModalUnlockPopup popup)
        {
            Engine.RunFor(2.1f);
            Tap(popup, "TapArea");
            Get<UnlockPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
        }

        /// <summary>
        /// Saves the level as won with the stars.
        /// </summary>
        protected void SetStars(string levelId, int stars)
        {
            LevelStateData level = new LevelStateData() { id = levelId };
            level.progress.Add(new GameElementData(GameElementType.State, Game.LevelProgress.LEVEL_STARS.ToString(), stars));
            Get<LevelStateModel>().SetLevel(level);
        }

        /// <summary>
        /// Plays the level that is loading, past its briefing and the booster offer.
        /// </summary>
        protected void PlayLoadedLevel()
        {
            RunUntil(() => Game.game != null && Game.game.state == Game.State.BRIEFING);
            Wait(() => Game.game.state != Game.State.BRIEFING, 3f);
            if (Game.game.state == Game.State.BRIEFING)
            {
                Get<BriefingFinished>().Dispatch();
            }
            if (Game.game.state == Game.State.SHOWING_PRE_BOOSTER)
            {
                Get<BoosterNotificationAnimOutFinished>().Dispatch();
            }
            Assert.Equal(Game.State.PLAYING, Game.game.state);
        }

        /// <summary>
        /// Taps the popup's button of the given path.
        /// </summary>
        protected static void Tap(Component popup, string button)
        {
            popup.transform.Find(button).GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
        }

        /// <summary>
        /// A player's tap on the button: as the event system, it reaches the button only when the
        /// button is shown and interactable.
        /// </summary>
        protected static void Tap(UnityEngine.UI.Button button)
        {
            if (button.gameObject.activeInHierarchy && button.interactable)
            {
                button.onClick.Invoke();
            }
        }

        /// <summary>
        /// Presses the back key in a frame of its own.
        /// </summary>
        protected static void PressBack()
        {
            Engine.Frame();
            Input.SetKeyDown(KeyCode.Escape);
            Engine.Frame();
            Input.SetKeyUp(KeyCode.Escape);
        }

        protected static List<Patron> Students()
        {
            return new List<Patron>(Object.FindObjectsOfType<Patron>());
        }

        protected static Patron Student(string name)
        {
            return Students().Find(p => p.config.id == name);
        }

        /// <summary>
        /// Holds on the student until the hero has taken the given meals from it, then releases.
        /// </summary>
        protected static void Cheat(Patron student, int meals)
        {
            int before = student.mealsTaken;
            student.OnPointerDown(null);
            Wait(() => student.mealsTaken >= before + meals || Game.game.state != Game.State.PLAYING, 30f);
            student.OnPointerUp(null);
        }

        protected List<LoggedEvent> Events()
        {
            return ((AnalyticsService)Get<IAnalyticsService>()).events;
        }

        protected LoggedEvent LastEvent(string name)
        {
            return Events().FindLast(e => e.name == name);
        }

        /// <summary>
        /// Runs frames until the condition holds, at most the given seconds.
        /// </summary>
        protected static void RunUntil(Func<bool> condition, float seconds = 10f, float deltaTime = 1f / 60f)
        {
            Wait(condition, seconds, deltaTime);
            Assert.True(condition());
        }

        /// <summary>
        /// Runs frames until the condition holds or the seconds have passed.
        /// </summary>
        protected static void Wait(Func<bool> condition, float seconds, float deltaTime = 1f / 60f)
        {
            for (int frame = 0; frame < seconds / deltaTime && !condition(); frame++)
            {
                Engine.Frame(deltaTime);
            }
        }

        public void Dispose()
        {
            Engine.Reset();
            Context.firstContext = null;
            Directory.Delete(folder, true);
        }
    }
}
