// Plain stand-in for the publishing SDK's manager: it hands out the consent service.
namespace TabTale.Plugins.PSDK
{
    public class PSDKMgr
    {
        public static PSDKMgr Instance = new PSDKMgr();

        private readonly ConsentService consentService = new ConsentService();

        public ConsentService GetConsentService()
        {
            return consentService;
        }
    }
}
