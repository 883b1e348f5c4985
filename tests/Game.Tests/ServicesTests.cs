/*
 * Covers the services around the game: achievements, sound muting during ads, tracking of the ad
 * state, and changing scenes. Each test calls Launch, then acts through injected services and
 * signals fetched with Get. It reads back state the test can inspect, such as the social service's
 * reported list, the SignalBoard ad state, and the loaded scene's name.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace GameTests
{
    public class ServicesTests : GameTest
    {
        [Fact]
        public void AchievementProgressIsSavedAndCompletionReportedOnce()
        {
            Launch();
            AchievementManager achievements = Get<AchievementManager>();
            SocialService social = (SocialService)Get<ISocialService>();

            // 2 points of progress are saved but not yet reported. The third point completes the
            // achievement and reports it once, at 100, under a lower-case id.
            achievements.IncreaseProgress("Lookin_Good", 2);
            Assert.Empty(social.reported);
            Assert.Contains("\"progress\":2", PlayerPrefs.GetString("achievementState"));

            achievements.IncreaseProgress("Lookin_Good", 1);
            Assert.Equal(new[] { new KeyValuePair<string, int>("achievement_lookin_good", 100) }, social.reported);
            Assert.True(Get<AchievementStateModel>().GetAchievementStatus("Lookin_Good"));

            // A point added after completion reports nothing new, so the list keeps its single
            // entry.
            achievements.IncreaseProgress("Lookin_Good", 1);
            Assert.Single(social.reported);
        }

        [Fact]
        public void RewardedVideoMutesEveryLayerUntilItCloses()
        {
            Launch();
            SoundManager sound = Get<SoundManager>();
            SignalBoard board = Get<SignalBoard>();
            // Music is muted before the ad so the test can show the ad restores each layer's
            // earlier state rather than unmuting everything.
            sound.MuteSoundLayer(SoundLayer.Music);

            // The request opens the video, and every layer is muted right away. After one frame
            // the video has closed, Main is unmuted again, and Music stays muted as it was before.
            Get<RequestRewardedAdsSignal>().Dispatch(new GameElementData());
            Assert.True(sound.IsLayerMuted(SoundLayer.Main));
            Assert.True(sound.IsLayerMuted(SoundLayer.Music));
            Assert.Equal(SignalBoard.AdState.VIDEO_OPENED, board.adState);

            Engine.Frame();
            Assert.False(sound.IsLayerMuted(SoundLayer.Main));
            Assert.True(sound.IsLayerMuted(SoundLayer.Music));
            Assert.Equal(SignalBoard.AdState.VIDEO_CLOSED, board.adState);
        }

        [Fact]
        public void InterstitialDoneClosesOnlyAnOpenInterstitial()
        {
            Launch();
            SignalBoard board = Get<SignalBoard>();
            // While a rewarded video is open, a finished interstitial leaves the state at
            // VIDEO_OPENED.
            Get<RewardedAdWillShowSignal>().Dispatch();
            Get<InterstitialDoneSignal>().Dispatch(new TabTale.Publishing.LocationResult());
            Assert.Equal(SignalBoard.AdState.VIDEO_OPENED, board.adState);

            Get<RequestInterstitialSignal>().Dispatch();
            // After an interstitial request, the same finished signal sets the state to
            // INTERSTITIAL_CLOSED.
            Get<InterstitialDoneSignal>().Dispatch(new TabTale.Publishing.LocationResult());
            Assert.Equal(SignalBoard.AdState.INTERSTITIAL_CLOSED, board.adState);
        }

        [Fact]
        public void ChangeSceneLoadsARegisteredSceneByNameAndByIndex()
        {
            // Scenes are registered before Launch. Each one's factory builds a named object that
            // shows the scene was really loaded.
            Engine.RegisterScene("Other", () => new GameObject("OtherThing"));
            Engine.RegisterScene("Another", () => new GameObject("AnotherThing"));
            Launch();
            UIChangeScene change = new GameObject("Change").AddComponent<UIChangeScene>();

            change.LoadLevel("Other");
            Engine.Frame();
            Assert.Equal("Other", Application.loadedLevelName);
            Assert.NotNull(GameObject.Find("OtherThing"));

            // The last build index points to the scene registered last, Another.
            new GameObject("Change").AddComponent<UIChangeScene>().LoadLevel(SceneManager.sceneCountInBuildSettings - 1);
            Engine.Frame();
            Assert.Equal("Another", Application.loadedLevelName);
        }
    }
}
