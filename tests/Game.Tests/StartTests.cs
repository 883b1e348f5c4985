using System;
using System.IO;
using Example;
using TabTale;
using TabTale.Plugins.PSDK;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class StartTests : GameTest
    {
        [Fact]
        public void StartCommandPrintsTheFirstScene()
        {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try
            {
                Program.Main(new string[0]);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.Contains("--- screen (Start) ---", output.ToString());
            Assert.Contains("PrivacySettingsButton: button", output.ToString());
        }

        [Fact]
        public void PrivacyButtonFollowsTheConsentServiceAndOpensTheSettings()
        {
            ConsentService consent = PSDKMgr.Instance.GetConsentService();
            consent.showPrivacyPolicyOption = true;
            Launch();
            Button button = Find<Button>("PrivacySettingsCanvas/PrivacySettingsButton");
            Assert.True(button.gameObject.activeSelf);

            int shown = consent.privacySettingsShown;
            button.onClick.Invoke();
            Assert.Equal(shown + 1, consent.privacySettingsShown);

            consent.showPrivacyPolicyOption = false;
            PsdkSingleton<PsdkEventSystem>.Instance.RaiseReady();
            Assert.False(button.gameObject.activeSelf);
            consent.showPrivacyPolicyOption = true;
        }

        [Fact]
        public void SavedStateSurvivesANewContext()
        {
            Launch();
            Get<AchievementManager>().IncreaseProgress("Lookin_Good", 2);

            Restart();
            Launch();
            Assert.Equal(2, Get<AchievementStateModel>().GetAchievementProgress("Lookin_Good"));
        }

        [Fact]
        public void ViewsShareTheContextsInstances()
        {
            Launch();
            UIStartMatch first = new GameObject("first").AddComponent<UIStartMatch>();
            UIStartMatch second = new GameObject("second").AddComponent<UIStartMatch>();
            Assert.NotNull(first.matchModel);
            Assert.Same(first.matchModel, second.matchModel);
        }
    }
}
