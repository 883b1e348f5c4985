// Stand-in for the app store's billing service: product prices, real-money purchases and their restore.
using strange.extensions.signal.impl;

namespace TabTale
{
    public interface IBillingService
    {
        Signal<bool> purchasesRestoredSignal { get; }

        string GetLocalizedPriceString(string iapConfigId);

        IPromise<PurchaseIAPResult> PurchaseProduct(string iapConfigId);

        void RestorePurchases();
    }
}
