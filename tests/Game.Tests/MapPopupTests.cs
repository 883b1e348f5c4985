/*
 * Exercises the map's popups: the rate-us dialog at its configured levels, the messages popup with
 * its two tabs and its read-message view, and the story intro's frames and skip. The tests open
 * popups as the map does, through the modality manager and the popup's started signal. They then
 * drive each popup with button taps and by dispatching the animation-finished signals that
 * otherwise come from clip ends. A popup is removed only after its out signal is dispatched and a
 * frame runs, and the asserts on animator triggers check which clip was asked for.
 */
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
        /// <summary>
        /// Builds the pair that RateUsService.results records for each closed dialog: the result
        /// chosen and whether never-show was ticked.
        /// </summary>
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
            // The manager is added by hand, and a frame runs so its start-up happens before any
            // level is reported.
            new GameObject("RateUsManager").AddComponent<RateUsManager>();
            Engine.Frame();
        }

        /// <summary>
        /// As the map does when it shows a level: it reports the level unless rate us was shown there.
        /// </summary>
        private void MapShowsLevel(int level)
        {
            // This mirrors the map's guard, so a level already marked as shown dispatches nothing.
            // Calling it twice for level 5 therefore tests the stored record, not the panel.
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
            // The dispatch stands for the clip's end; the frame after it lets the modal be
            // removed.
            Get<RateUsAnimationOutFinished>().Dispatch();
            Engine.Frame();
        }

        [Fact]
        public void RateUsOpensOnceAtAConfiguredLevelAndNotAgainOnceRated()
        {
            StartMapWithRateUs();
            RateUsService rateUs = (RateUsService)Get<IRateUsService>();
            NetworkCheck network = Get<NetworkCheck>();

            // Level 4 is not a rate-us level and level 5 is, so only the second call opens the
            // popup and logs one impression.
            MapShowsLevel(4);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());

            MapShowsLevel(5);
            ModalPopupRateUs popup = Object.FindObjectOfType<ModalPopupRateUs>();
            Animator animator = popup.GetComponent<Animator>();
            Assert.Equal(new[] { "AnimationIn" }, animator.triggers);
            Assert.Single(Events(), e => e.name == "rateGameImpression");

            // While offline, the rate button only shows the no-connection popup: no result is
            // recorded and no AnimationOut is triggered, so the popup stays open.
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

            // Level 5 is already marked, so nothing is dispatched for it. Level 10 opens nothing
            // because rating ends the prompts, and the impression count stays at one.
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
            // Later is logged as CANCEL and does not turn the prompt off. Level 5 is then marked
            // shown, and level 9, the next configured level, asks again.
            Tap(Object.FindObjectOfType<ModalPopupRateUs>(), "LaterButton");
            Assert.Equal("CANCEL", LastEvent("rateGame").parameters["rateStatus"]);
            RateUsAnimationOutEnds();
            MapShowsLevel(5);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());

            MapShowsLevel(9);
            ModalPopupRateUs popup = Object.FindObjectOfType<ModalPopupRateUs>();
            // With never-show ticked, Close records true, and after that no later level opens the
            // popup.
            popup.NeverShowToggle.isOn = true;
            Tap(popup, "CloseButton");
            RateUsAnimationOutEnds();
            Assert.Equal(new[] { Result(RateUsDialogResult.Later, false), Result(RateUsDialogResult.Close, true) }, rateUs.results);

            MapShowsLevel(20);
            Assert.Null(Object.FindObjectOfType<ModalPopupRateUs>());
        }

        /// <summary>
        /// Reads the first Text under each direct child, inactive ones included, in sibling order,
        /// so the list can be compared with the inbox lists in order.
        /// </summary>
        private static List<string> RowTexts(Transform content)
        {
            List<string> texts = new List<string>();
            foreach (Transform row in content)
            {
                texts.Add(row.GetComponentInChildren<Text>(true).text);
            }
            return texts;
        }

        [Fact]
        public void MessagesOpenOnTheirTabThePrizesTabSwitchesAndAMessageIsRead()
        {
            Launch();
            MessagesService inbox = Get<MessagesService>();
            inbox.messages.AddRange(new[] { "Welcome to school!", "A gift from Tammy" });
            inbox.prizes.Add("50 coins");

            // As the map's messages button does.
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/Map/MessagePopup", IModalMaskType.Masked), true, false);
            Get<MessagesPopupModalStarted>().Dispatch();
            Engine.Frame();
            ModalPopupMessage popup = Object.FindObjectOfType<ModalPopupMessage>();
            Assert.Contains("AnimationIn", popup.animator.triggers);
            Assert.True(popup.contentMessage.gameObject.activeSelf);
            Assert.False(popup.contentPrizes.gameObject.activeSelf);
            Assert.Same(popup.contentMessage, popup.scrollRect.content);
            Assert.Equal(inbox.messages, RowTexts(popup.contentMessage));
            // Every message row's toggle starts on.
            Assert.All(popup.contentMessage.GetComponentsInChildren<Toggle>(), toggle => Assert.True(toggle.isOn));
            Assert.True(popup.sendButton.activeSelf);
            Assert.True(popup.tabPrizesEnabled.activeSelf);
            Assert.False(popup.tabMessagesEnabled.activeSelf);

            // Each tab's enabled object is the button shown while the other tab is open. Clicking
            // it swaps the active content and the scroll rect's content, hides the send button on
            // the prizes tab, and shows the other tab's button.
            popup.tabPrizesEnabled.GetComponent<Button>().onClick.Invoke();
            Assert.False(popup.contentMessage.gameObject.activeSelf);
            Assert.True(popup.contentPrizes.gameObject.activeSelf);
            Assert.Same(popup.contentPrizes, popup.scrollRect.content);
            Assert.Equal(inbox.prizes, RowTexts(popup.contentPrizes));
            Assert.False(popup.sendButton.activeSelf);
            Assert.True(popup.tabMessagesEnabled.activeSelf);
            Assert.False(popup.tabPrizesEnabled.activeSelf);

            popup.tabMessagesEnabled.GetComponent<Button>().onClick.Invoke();
            // Child 1 is the second message row, and its text is what the read popup shows.
            popup.contentMessage.GetChild(1).GetComponent<Button>().onClick.Invoke();
            ModalPopupReadMessage read = Object.FindObjectOfType<ModalPopupReadMessage>();
            Assert.Equal("A gift from Tammy", read.GetComponentInChildren<Text>().text);
            Assert.Contains("AnimationIn", read.GetComponent<Animator>().triggers);
            Engine.Frame();
            Tap(read, "CloseButton");
            Assert.Equal("AnimationOut", read.GetComponent<Animator>().triggers.Last());
            // Closing the read popup removes only it; the messages popup underneath stays open.
            Get<ReadMessagePopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
            Assert.Null(Object.FindObjectOfType<ModalPopupReadMessage>());
            Assert.NotNull(Object.FindObjectOfType<ModalPopupMessage>());

            Tap(popup, "CloseButton");
            Get<MessagesPopupAnimationOutFinished>().Dispatch();
            Engine.Frame();
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }

        /// <summary>
        /// Nothing in the game opens the story intro: its prefab is shown through the modality
        /// manager, and its public start is called as a button wired to it would.
        /// </summary>
        private ModalStoryIntro OpenStoryIntro()
        {
            Launch();
            Get<IModalityManager>().Add(new AppModalHandle("Prefabs/Popup/StoryIntro", IModalMaskType.Masked), true, false);
            // The intro is found before any frame runs, so Add places the prefab at once.
            // BLAblaOPET is called only after one frame has run.
            ModalStoryIntro intro = Object.FindObjectOfType<ModalStoryIntro>();
            Engine.Frame();
            intro.BLAblaOPET();
            return intro;
        }

        [Fact]
        public void StoryIntroPlaysItsFramesInTurnThenCloses()
        {
            ModalStoryIntro intro = OpenStoryIntro();
            // Frames alternate between two holders: even indexes use holder 0 and odd ones holder
            // 1. For example, index 2 goes back to holder 0, showing the sprite Frame3.
            for (int frame = 0; frame < intro.frames.Count; frame++)
            {
                Image holder = intro.frameHolder[frame % 2];
                Animator animator = intro.animateHolder[frame % 2];
                Assert.Equal("Frame" + (frame + 1), holder.sprite.name);
                Assert.Equal("AnimationIn", animator.triggers.Last());
                Assert.Equal(1f, holder.alpha);

                // The frame's in clip ends; it stays 2.25 s, fades for 0.5 s and its out clip starts.
                Get<StoryIntroAnimationInFinished>().Dispatch();
                // Two seconds into the 2.25 s hold the trigger is still AnimationIn. Within a
                // further second the fade ends with alpha 0 and AnimationOut is set.
                Engine.RunFor(2f);
                Assert.Equal("AnimationIn", animator.triggers.Last());
                RunUntil(() => animator.triggers.Last() == "AnimationOut", 1f);
                Assert.Equal(0f, holder.alpha);
                // The last frame's out signal is not dispatched, because the intro ends on its
                // own: its root image is faded, and it is removed within a further 1.1 s.
                if (frame < intro.frames.Count - 1)
                {
                    Get<StoryIntroAnimationOutFinished>().Dispatch();
                }
            }

            Assert.Equal(0f, intro.GetComponent<Image>().alpha);
            Assert.NotNull(Object.FindObjectOfType<ModalStoryIntro>());
            Engine.RunFor(1.1f);
            Assert.Null(Object.FindObjectOfType<ModalStoryIntro>());
            Assert.False(Get<IModalityManager>().IsModalPresent);
        }

        [Fact]
        public void SkippingEndsTheStoryAtOnce()
        {
            ModalStoryIntro intro = OpenStoryIntro();
            Get<StoryIntroAnimationInFinished>().Dispatch();
            Engine.RunFor(1f);

            // A skip one second into the first frame hides the root image at once and removes the
            // intro within 3 s. Holder 0 never gets AnimationOut, and holder 1 is never used.
            Tap(intro, "SkipButton");
            Assert.Equal(0f, intro.GetComponent<Image>().alpha);
            Engine.RunFor(3f);
            Assert.Null(Object.FindObjectOfType<ModalStoryIntro>());
            Assert.Equal(new[] { "AnimationIn" }, intro.animateHolder[0].triggers);
            Assert.Empty(intro.animateHolder[1].triggers);
        }
    }
}
