using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace GameTests
{
    public class MapTests : GameTest
    {
        private static LevelStation AddStation(MapPrefabElement hill, string name)
        {
            LevelStation station = new GameObject(name).AddComponent<LevelStation>();
            station.transform.SetParent(hill.transform);
            station.buttonText = new GameObject("Text").AddComponent<Text>();
            return station;
        }

        [Fact]
        public void AHillNumbersItsLevelsFromItsDoorsFirstLevelAfterThoseAlreadyOnTheMap()
        {
            LevelLoader.doorConfigData = new ItemConfigData { index = 2 };
            MapPrefabElement hill = new GameObject("Hill").AddComponent<MapPrefabElement>();
            hill.levels.Add(AddStation(hill, "Level"));
            hill.levels.Add(AddStation(hill, "Level"));
            hill.gates.Add(AddStation(hill, "Gate"));
            List<GameObject> levels = new List<GameObject> { new GameObject("Earlier") };
            List<GameObject> gates = new List<GameObject>();

            hill.SetLevelNumbers(levels, gates, new[] { 1000 });

            Assert.Equal(new[] { 21, 22 }, new[] { hill.levels[0].levelindex, hill.levels[1].levelindex });
            Assert.Equal("22", hill.levels[0].buttonText.text);
            Assert.Equal(3, levels.Count);
            Assert.True(hill.gates[0].isGate);
            Assert.Single(gates);
        }

        [Fact]
        public void AGateOpensOnceItsStarsAreReached()
        {
            LevelStation gate = new GameObject("Gate").AddComponent<LevelStation>();
            gate.buttonText = new GameObject("Text").AddComponent<Text>();
            gate.gateRequirements = 3;
            gate.gateStars = 2;
            gate.DisplayGateNumbers();
            Assert.Equal("2/3", gate.buttonText.text);
            Assert.False(gate.IsGateUnlocked(0, new[] { 5 }));
            gate.gateStars = 3;
            Assert.True(gate.IsGateUnlocked(0, new[] { 5 }));
        }

        [Fact]
        public void TheDailyVideoIsUsedOncePerDayAndHudButtonsStayUnlocked()
        {
            Launch();
            MapStateModel map = Get<MapStateModel>();
            Assert.False(map.isEdgarVideoUsedToday(100));
            map.setDayEdgarVideoWatched(100);
            Assert.True(map.isEdgarVideoUsedToday(100));
            Assert.False(map.isEdgarVideoUsedToday(101));

            Assert.False(map.HudButtonIsUnlocked("SHOP"));
            map.AddToUnlockedHudButtons("SHOP");
            Restart();
            Launch();
            Assert.True(Get<MapStateModel>().HudButtonIsUnlocked("SHOP"));
        }
    }
}
