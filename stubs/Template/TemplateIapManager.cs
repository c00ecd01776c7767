// Stand-in for the template's billing (in-app purchases): the store answers unpaid, so every purchase fails
// unless a test approves purchases. The no-ads purchase is kept in PlayerPrefs.
using System;
using DallaVo;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Template
{
    public class TemplateIapManager : Manager
    {
        /// <summary>
        /// PlayerPrefs key of the no-ads purchase (1 once bought).
        /// </summary>
        public const string NoAdsPurchaseKey = "no_ads_purchase_key";
        public const string NoAdsProductId = "no_ads";
        public const string ContinueSkipProductId = "continue_skip";

        /// <summary>
        /// Set by a test only: purchases then succeed instead of being declined.
        /// </summary>
        public bool ApprovePurchases { get; set; }

        public bool NoAdsPurchased => PlayerPrefs.GetInt(NoAdsPurchaseKey, 0) != 0;

        public bool ContinueSkipSupported => true;
        public string ContinueSkipPrice => "$0.99";

        public void PurchaseContinueSkipAndConfirm(Action<string> successAction, Action<string, PurchaseFailureReason> failureAction)
        {
            Purchase(ContinueSkipProductId, successAction, failureAction);
        }

        /// <summary>
        /// Starts the purchase; its answer comes on the next frame.
        /// </summary>
        public bool PurchaseNoAdsAndConfirm(Action<string> successAction, Action<string, PurchaseFailureReason> failureAction)
        {
            Purchase(NoAdsProductId, successAction, failureAction);

            return true;
        }

        /// <summary>
        /// Called at once while no-ads can still be bought.
        /// </summary>
        public void RegisterNoAdsAvailableAction(Action action)
        {
            if (!NoAdsPurchased)
            {
                action();
            }
        }

        private void Purchase(string productId, Action<string> successAction, Action<string, PurchaseFailureReason> failureAction)
        {
            EngineHost.NextFrame(() => {
                if (!ApprovePurchases)
                {
                    failureAction?.Invoke(productId, PurchaseFailureReason.PaymentDeclined);
                    return;
                }

                if (productId == NoAdsProductId)
                {
                    PlayerPrefs.SetInt(NoAdsPurchaseKey, 1);
                    PlayerPrefs.Save();
                }

                successAction?.Invoke(productId);
            });
        }
    }
}
