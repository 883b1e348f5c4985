// Plain stand-in for the app store's billing: prices from the IAP config; every purchase answers unpaid unless a test pays for it; a restore finds nothing and answers on the next frame.
using System.Collections.Generic;
using System.Text.Json;
using strange.extensions.signal.impl;
using UnityEngine;

namespace TabTale
{
    public class BillingService : IBillingService
    {
        public List<string> asked = new List<string>();
        private int paidPurchases;
        private Dictionary<string, string> prices;

        public Signal<bool> purchasesRestoredSignal { get; } = new Signal<bool>();

        public string GetLocalizedPriceString(string iapConfigId)
        {
            if (prices == null)
            {
                prices = new Dictionary<string, string>();
                foreach (JsonElement product in JsonDocument.Parse(Resources.Load<TextAsset>("iap_config").text).RootElement.EnumerateArray())
                {
                    prices[product.GetProperty("id").GetString()] = product.GetProperty("price").GetString();
                }
            }
            string price;
            return iapConfigId != null && prices.TryGetValue(iapConfigId, out price) ? price : string.Empty;
        }

        public IPromise<PurchaseIAPResult> PurchaseProduct(string iapConfigId)
        {
            asked.Add(iapConfigId);
            bool paid = paidPurchases > 0;
            if (paid)
            {
                paidPurchases--;
            }
            return new Promise<PurchaseIAPResult>(new PurchaseIAPResult() { iapConfigId = iapConfigId, success = paid });
        }

        /// <summary>
        /// The test's own call: the next purchase is paid.
        /// </summary>
        public void PayNextPurchase()
        {
            paidPurchases++;
        }

        public void RestorePurchases()
        {
            GameObject restore = new GameObject("RestorePurchases");
            Object.DontDestroyOnLoad(restore);
            restore.AddComponent<Restore>().signal = purchasesRestoredSignal;
        }

        /// <summary>
        /// The store's answer to a restore, on the next frame: done, with nothing to restore.
        /// </summary>
        private class Restore : MonoBehaviour
        {
            public Signal<bool> signal;

            void Update()
            {
                Destroy(gameObject);
                signal.Dispatch(true);
            }
        }
    }
}
