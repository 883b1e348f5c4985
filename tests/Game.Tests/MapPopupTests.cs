using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace GameTests
{
    public class MapPopupTests : GameTest
    {
        private static void Tap(Component popup, string button)
        {
            popup.transform.Find(button).GetComponent<Button>().onClick.Invoke();
        }

        private static KeyValuePair<RateUsDialogResult, bool> Result(RateUsDialogResult result, bool neverShow)
        {
            return new KeyValuePair<RateUsDialogResult, bool>(result, neverShow);
        }

        /// <summary>
        /// The map's scene holds the rate-us manager.
        /// </summary>
        private void StartMapWithRateUs()
        {
            Launch();
            new GameObject("RateUsManager").AddComponent<RateUsManager>();
            Engine.Frame();
        }

        /// <summary>
        /// As the map does when it shows a level: it reports the level unless rate us was shown there.
        /// </summary>
        private void MapShowsLevel(int level)
        {
            if (!Get<MapStateModel>().RateUsShowedAtLevel(level))
            {
                Get<ShowRateUsPanel>().Dispatch(level);
            }
            Engine.Frame();
        }

        /// <summary>
        /// The popup's out clip ends.
        /// </summary>
        private void RateUsAnimationOutEnds()
        {
            Get<RateUsAnimationOutFinished>().Dispatch();
            Engine.Frame();
        }

        [Fact]
        public void RateUsOpensOnceAtAConfiguredLevelAndNotAgainOnceRated()
        {
            StartMapWithRateUs();
            RateUsService rateUs = (RateUsService)Get<IRateUsService>();
            NetworkCheck network = Get<NetworkCheck>();

            MapShowsLevel(4);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());

            MapShowsLevel(5);
            ModalPopupRateUs popup = Object.FindObjectOfType<ModalPopupRateUs>();
            Animator animator = popup.GetComponent<Animator>();
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);
            Assert.Single(Events(), e => e.name == "rateGameImpression");

            network.online = false;
            Tap(popup, "RateButton");
            Assert.Equal(1, network.noConnectionPopupsShown);
            Assert.Empty(rateUs.results);
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);

            network.online = true;
            Tap(popup, "RateButton");
            Assert.Equal(new[] { Result(RateUsDialogResult.Rate, false) }, rateUs.results);
            Assert.Equal("RATE", LastEvent("rateGame").parameters["rateStatus"]);
            Assert.Equal("AnimationOut", animator.triggers.Last());
            RateUsAnimationOutEnds();
            Assert.False(Get<IModalityManager>().IsModalPresent);
            Assert.True(Get<MapStateModel>().RateUsShowedAtLevel(5));

            MapShowsLevel(5);
            MapShowsLevel(10);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());
            Assert.Single(Events(), e => e.name == "rateGameImpression");
        }

        [Fact]
        public void LaterAsksAgainAtTheNextConfiguredLevelUntilNeverShowIsTicked()
        {
            StartMapWithRateUs();
            RateUsService rateUs = (RateUsService)Get<IRateUsService>();

            MapShowsLevel(5);
            Tap(Object.FindObjectOfType<ModalPopupRateUs>(), "LaterButton");
            Assert.Equal("CANCEL", LastEvent("rateGame").parameters["rateStatus"]);
            RateUsAnimationOutEnds();
            MapShowsLevel(5);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());

            MapShowsLevel(10);
            ModalPopupRateUs popup = Object.FindObjectOfType<ModalPopupRateUs>();
            popup.NeverShowToggle.isOn = true;
            Tap(popup, "CloseButton");
            RateUsAnimationOutEnds();
            Assert.Equal(new[] { Result(RateUsDialogResult.Later, false), Result(RateUsDialogResult.Close, true) }, rateUs.results);

            MapShowsLevel(20);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());
        }
    }
}
