// Plain stand-in for the publishing SDK's consent service: the privacy option is shown, and
// opening the privacy settings is recorded.
namespace TabTale.Plugins.PSDK
{
    public class ConsentService
    {
        public bool showPrivacyPolicyOption = true;
        public int privacySettingsShown;

        public bool ShouldShowPrivacyPolicyOption()
        {
            return showPrivacyPolicyOption;
        }

        public void ShowPrivacySettings()
        {
            privacySettingsShown++;
        }
    }
}
