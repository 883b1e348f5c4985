using TabTale.Publishing;

namespace TabTale
{
    /// <summary>
    /// Shows an interstitial when one is asked for, and tells when it is done.
    /// </summary>
    public class InterstitialService
    {
        [Inject]
        public ILocationManager locationManager { get; set; }

        [Inject]
        public RequestInterstitialSignal requestInterstitialSignal { get; set; }

        [Inject]
        public InterstitialDoneSignal interstitialDoneSignal { get; set; }

        [PostConstruct]
        public void Init()
        {
            requestInterstitialSignal.AddListener(() => locationManager.Show(interstitialDoneSignal.Dispatch));
        }
    }
}
