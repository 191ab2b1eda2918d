/*
 * Holds the process-wide callback hooks that SDK requests report into, plus a persistent
 * MonoBehaviour that relays purchase results to them. Each request outcome has a static success
 * delegate and a static error delegate, which callers replace or add to. Version.CheckUpdate, for
 * example, raises checkUpdateSuccessEvent or checkUpdateErrorEvent. The component keeps one
 * GameObject alive across scene loads under a fixed name. Its private onPurchase methods forward a
 * single value to the matching purchase Action when one is subscribed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Gallerex.GALLANO
{
    public class GallerexEventManager: MonoBehaviour
    {
        public delegate void AuthAuthenticateErrorEvent(long errorCode);
        public delegate void AuthAuthenticateSuccessEvent(string result);
        public delegate void CheckUpdateErrorEvent(long errorCode);
        public delegate void CheckUpdateSuccessEvent(int statusCode);
        public delegate void GetAppuidByPfidErrorEvent(long errorCode);
        public delegate void GetAppuidByPfidSuccessEvent(List<PlatformUsers> pfUserList);
        public delegate void GetBalanceErrorEvent(long errorCode);
        public delegate void GetBalanceSuccessEvent(Balance[] balance);
        public delegate void GetMonthlyPurchaseLimitErrorEvent(long errorCode);
        public delegate void GetMonthlyPurchaseLimitSuccessEvent(List<PurchaseLimit> limitList);
        public delegate void GetPfuidByFBidErrorEvent(long errorCode);
        public delegate void GetPfuidByFBidSuccessEvent(List<FBUsers> fbUserList);
        public delegate void GetPurchaseProductErrorEvent(long errorCode);
        public delegate void GetPurchaseProductSuccessEvent(List<Product> productList);

        /// <summary>
        /// Each static delegate starts as an empty anonymous method, so raising it with no
        /// subscriber does nothing instead of throwing; it becomes null only if a caller assigns
        /// null to it.
        /// </summary>
        public static GetBalanceSuccessEvent getBalanceSuccessEvent = delegate(Balance[] balance) { };
        public static GetBalanceErrorEvent getBalanceErrorEvent = delegate(long ErrorCode) { };

        public static GetMonthlyPurchaseLimitSuccessEvent getMonthlyPurchaseLimitSuccessEvent = delegate(List<PurchaseLimit> limitList) { };
        public static GetMonthlyPurchaseLimitErrorEvent getMonthlyPurchaseLimitErrorEvent = delegate(long errorCode) { };

        public static GetPurchaseProductSuccessEvent getPurchaseProductSuccessEvent = delegate(List<Product> productList) { };
        public static GetPurchaseProductErrorEvent getPurchaseProductErrorEvent = delegate(long errorCode) { };

        public static AuthAuthenticateSuccessEvent authAuthenticateSuccessEvent = delegate(string result) { };
        public static AuthAuthenticateErrorEvent authAuthenticateErrorEvent = delegate(long errorCode) { };

        public static GetPfuidByFBidSuccessEvent getPfuidByFBidSuccessEvent = delegate(List<FBUsers> fbUserList) { };
        public static GetPfuidByFBidErrorEvent getPfuidByFBidErrorEvent = delegate(long errorCode) { };

        public static GetAppuidByPfidSuccessEvent getAppuidByPfidSuccessEvent = delegate(List<PlatformUsers> pfUserList) { };
        public static GetAppuidByPfidErrorEvent getAppuidByPfidErrorEvent = delegate(long errorCode) { };

        public static CheckUpdateSuccessEvent checkUpdateSuccessEvent = delegate(int statusCode) { };
        public static CheckUpdateErrorEvent checkUpdateErrorEvent = delegate(long errorCode) { };


        /// <summary>
        /// Unlike the request hooks above, the three purchase Actions start null, so each
        /// forwarding method below checks before invoking.
        /// </summary>
        public static Action<string> purchaseSuccessEvent;
        public static Action<long>purchaseErrorEvent;

        public static Action<long> purchaseCancelEvent;

        //================================================================
        //	初期設定
        //================================================================
        void Awake()
        {
            // Renames the GameObject to the full type name, Gallerex.GALLANO.GallerexEventManager;
            // Version.EventManager and Version.gallerexEventManager find the object only by this
            // exact string.
            name = this.GetType().ToString();
            // Keeps the object, and with it the callback target, when a new scene loads.
            DontDestroyOnLoad(this);
        }
        //================================================================
        //	ネイティブコールバック
        //================================================================
        private void onPurchaseSuccess(string transactionID)
        {
            // With no subscriber, the transaction ID is dropped without any log.
            if (purchaseSuccessEvent != null)
            {
                purchaseSuccessEvent(transactionID);
            }
	}
	
	/// <summary>
	/// Raises the purchase error event.
	/// </summary>
	/// <param name="error">Error.</param>
    private void onPurchaseError(long error)
    {
			if(purchaseErrorEvent != null) {
				purchaseErrorEvent(error);
		}
	}

	/// <summary>
	/// Raises the purchase cancel event handler.
	/// </summary>
	/// <param name="error">Error.</param>
    private void onPurchaseCancel(long error)
    {
        if (purchaseCancelEvent != null)
        {
            purchaseCancelEvent(error);
        }

	}
		
	}
}
