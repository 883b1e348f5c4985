/*
 * Drives scene changes through the level loader and checks the order in which scenes open, how
 * wide the loading bar grows, when a map load brings an interstitial, and what an analytics event
 * carries into its log. RunLoading listens for the last additive scene before it starts the load.
 * It then samples the open scenes and the bar width each time its RunUntil predicate is checked,
 * and stops once that signal has fired. Every test calls Launch first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    public class LoadingTests : GameTest
    {
        /// <summary>
        /// Runs a scene change to its end, and gives the scenes loaded on the way and the widest
        /// the loading bar got.
        /// </summary>
        private List<string> RunLoading(Action load, out float widest)
        {
            // Names are kept in first-seen order and duplicates are skipped, so a scene that stays
            // open across many sampled frames is listed once. Scenes already open before the load,
            // such as TapToPlay, come first.
            List<string> scenes = new List<string>();
            RectTransform bar = LevelLoader.Loader.loadingAmountImage.rectTransform;
            bool done = false;
            // This is registered before load() runs, so a signal raised during the load is still
            // caught; otherwise done would stay false and RunUntil would never end.
            Get<LastAdditiveSceneLoaded>().AddOnce(() => done = true);
            load();
            // Only the largest sizeDelta.x seen is kept, so the result does not depend on the
            // bar's width at the moment loading ends.
            float width = 0f;
            RunUntil(() =>
            {
                width = Math.Max(width, bar.sizeDelta.x);
                // Every open scene is scanned on each pass, so both the outgoing scenes and the
                // incoming main and additive scenes are recorded.
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    string name = SceneManager.GetSceneAt(i).name;
                    if (!scenes.Contains(name))
                    {
                        scenes.Add(name);
                    }
                }
                // The loop ends only after the last additive scene has loaded, so the list holds
                // all of them.
                return done;
            });
            widest = width;
            return scenes;
        }

        [Fact]
        public void EachSceneChangeGoesThroughLoadToItsMainSceneThenItsAdditiveOnes()
        {
            Launch();
            float widest;
            // The expected order is the scene open before the change, then the loading scene, then
            // the main scene and its UI scene.
            Assert.Equal(new[] { "TapToPlay", "Load", "Corridor", "CorridorUI" }, RunLoading(LevelLoader.LoadCorridor, out widest));
            // The same widest value is expected for every change, so the bar reaches the same full
            // width each time.
            Assert.Equal(672f, widest);
            Assert.False(LevelLoader.Loader.loadingPanel.gameObject.activeSelf);

            Assert.Equal(new[] { "Corridor", "CorridorUI", "Load", "Map", "MapUI" }, RunLoading(LevelLoader.LoadMap, out widest));
            Assert.Equal(672f, widest);
            // Extra names added to LevelScenes are loaded as further additive scenes, after Game
            // and GameUI.
            Engine.RegisterScene("GameExtra", () => { });
            LevelLoader.Loader.LevelScenes.Add("GameExtra");
            Assert.Equal(new[] { "Map", "MapUI", "Load", "Game", "GameUI", "GameExtra" }, RunLoading(LevelLoader.LoadLevel, out widest));
            Assert.Equal(672f, widest);
            // The loaded level name is the main scene, not the last additive one.
            Assert.Equal("Game", Application.loadedLevelName);

            // A scene asked for by name is the one loaded after the loading scene.
            LevelLoader.LoadCustomScene("Map");
            RunUntil(() => Application.loadedLevelName == "Map" && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf);
        }

        [Fact]
        public void MapLoadAsksForAnInterstitialAfterTheConfiguredPlaySessions()
        {
            Launch();
            SignalBoard board = Get<SignalBoard>();
            float widest;
            // After one level and a map load no ad has been asked for. After three levels in all,
            // the next map load runs an interstitial to its close, and ShouldDisplayInterstitial
            // is false right afterwards.
            RunLoading(LevelLoader.LoadLevel, out widest);
            RunLoading(LevelLoader.LoadMap, out widest);
            Assert.Equal(SignalBoard.AdState.NONE, board.adState);

            RunLoading(LevelLoader.LoadLevel, out widest);
            RunLoading(LevelLoader.LoadLevel, out widest);
            RunLoading(LevelLoader.LoadMap, out widest);
            Assert.Equal(SignalBoard.AdState.INTERSTITIAL_CLOSED, board.adState);
            Assert.False(Get<InterstitialChecker>().ShouldDisplayInterstitial());
        }

        [Fact]
        public void AnalyticsEventsGoToTheLogWithTheirParameters()
        {
            string log = Path.Combine(folder, "analytics.log");
            // The variable is set before Launch and is cleared in finally, so later tests do not
            // write to this file even if Launch throws.
            Environment.SetEnvironmentVariable("ANALYTICS_LOG", log);
            try
            {
                Launch();
                Get<CurrencyStateModel>().IncreaseCurrency(Currency.SOFT, 40);
                LevelLoader.Loader.analytics.ParentalGateCompleteEvent(15);
            }
            finally
            {
                Environment.SetEnvironmentVariable("ANALYTICS_LOG", null);
            }
            // The parameters are read from the recorded events, not from the file, so they can be
            // checked after the variable is cleared.
            Dictionary<string, object> gate = LastEvent("parentalGateComplete").parameters;
            Assert.Equal(15, Convert.ToInt32(gate["age"]));
            // The 40 coins given before the event show that the event carries the balance at the
            // time it is sent.
            Assert.Equal(40, Convert.ToInt32(gate["coinBalance"]));
            Assert.Equal("1.0.0", gate["gldVersion"]);
            Assert.Equal(4L, Get<TabTale.Analytics.IAnalyticsService>().Targets);
            string[] lines = File.ReadAllLines(log);
            // The log holds one line per recorded event, and the last line is the gate event
            // written as JSON that begins with its name.
            Assert.Equal(Events().Count, lines.Length);
            Assert.StartsWith("{\"event\":\"parentalGateComplete\"", lines[lines.Length - 1]);
        }
    }
}
