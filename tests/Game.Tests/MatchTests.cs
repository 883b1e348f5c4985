/*
 * Checks that a match can be started, that ending it either keeps or drops its progress, and which
 * scenes get loaded on the way. Each test calls Launch first. It then starts a match through the
 * start button's component or through MatchStateModel and advances the engine with Engine.Frame or
 * RunUntil so that queued scene changes take effect. Results are read from
 * Application.loadedLevelName, from the injected models fetched with Get, and from the state saved
 * in PlayerPrefs.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using Xunit;

namespace GameTests
{
    public class MatchTests : GameTest
    {
        [Fact]
        public void StartMatchStartsTheMatchAndItsCommandLoadsTheLevel()
        {
            Launch();
            UIStartMatch start = new GameObject("StartMatch").AddComponent<UIStartMatch>();
            // The level is recorded and saved at once, but the scene change waits for the next
            // frame, so the Game check comes only after Engine.Frame.
            start.StartMatch("Level3");
            Assert.Equal("Level3", Get<MatchStateModel>().GetLevel());
            // The saved JSON is matched as raw text, so any change to its spacing or field format
            // breaks this check.
            Assert.Contains("\"status\":1", PlayerPrefs.GetString("matchState"));
            Engine.Frame();
            Assert.Equal("Game", Application.loadedLevelName);
        }

        [Fact]
        public void WinSavesTheLevelAndLoseDoesNotAndBothEndInTheMap()
        {
            Launch();
            MatchStateModel match = Get<MatchStateModel>();
            LevelStateModel levels = Get<LevelStateModel>();
            match.StartMatchInLevel("Level1");
            match.SetProgress(Game.LevelProgress.LEVEL_STARS, 2, true);
            GameController controller = new GameObject("GameController").AddComponent<GameController>();
            // Losing throws away the 2 stars set for this match, so after the frame the map is
            // shown and Level1 still holds 0.
            controller.Lose();
            Engine.Frame();
            Assert.Equal("Map", Application.loadedLevelName);
            Assert.Equal(0, levels.GetLevelProgress("Level1", Game.LevelProgress.LEVEL_STARS).value);

            match.StartMatchInLevel("Level1");
            match.SetProgress(Game.LevelProgress.LEVEL_STARS, 2, true);
            controller = new GameObject("GameController").AddComponent<GameController>();
            // Winning the same setup commits the match's 2 stars to the level's saved progress.
            controller.Win();
            Engine.Frame();
            Assert.Equal("Map", Application.loadedLevelName);
            Assert.Equal(2, levels.GetLevelProgress("Level1", Game.LevelProgress.LEVEL_STARS).value);

            // A later win with only 1 star leaves the stored 2 in place, so the level keeps its
            // best result, not its latest. EndMatch saves that result at once, with no frame
            // needed.
            match.StartMatchInLevel("Level1");
            match.SetProgress(Game.LevelProgress.LEVEL_STARS, 1, true);
            match.EndMatch(MatchStatus.Won);
            Assert.Equal(2, levels.GetLevelProgress("Level1", Game.LevelProgress.LEVEL_STARS).value);
        }

        [Fact]
        public void TheGamesOwnFlowLoadsTheLevelOnceThroughTheLoadScene()
        {
            Launch();
            List<string> loaded = new List<string>();
            // The listener writes into the same list as the scene names, so the final assertion
            // also checks that the signal comes before any scene loads.
            Get<MatchStartedSignal>().AddListener(data => loaded.Add("started " + data.levelConfigId));
            Get<MatchStateModel>().StartMatchInLevel("Level1");
            LevelLoader.LoadLevel();
            string last = Application.loadedLevelName;
            RunUntil(() =>
            {
                // A scene is added only when the name changes, so each scene shows up once however
                // many frames it stays loaded.
                if (Application.loadedLevelName != last)
                {
                    last = Application.loadedLevelName;
                    loaded.Add(last);
                }
                // Waiting stops only when the loading panel has closed as well, not as soon as
                // Game becomes the loaded scene.
                return last == "Game" && !LevelLoader.Loader.loadingPanel.gameObject.activeSelf;
            });
            // The exact order is one started signal, then Load, then Game. Loading the level twice
            // would add a repeated entry and break the match.
            Assert.Equal(new[] { "started Level1", "Load", "Game" }, loaded);
        }
    }
}
