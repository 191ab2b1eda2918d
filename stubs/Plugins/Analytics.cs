// Stands in for the tracking and analytics plug-ins the game calls: the AppsFlyer SDK for Unity
// (static class AppsFlyer), Party Track (static class Partytrack) and Metaps Analytics
// (MetapsAnalyticsScript). Plain stand-ins, not the real SDKs: the tracking services are not
// rebuilt; each call is only logged with UnityEngine.Debug.Log.
using System.Collections.Generic;
using UnityEngine;

public static class AppsFlyer
{
	public static void setAppsFlyerKey(string key)
	{
		Debug.Log("AppsFlyer.setAppsFlyerKey(" + key + ")");
	}

	public static void setGCMProjectNumber(string googleGCMNumber)
	{
		Debug.Log("AppsFlyer.setGCMProjectNumber(" + googleGCMNumber + ")");
	}

	public static void setAppID(string appleAppId)
	{
		Debug.Log("AppsFlyer.setAppID(" + appleAppId + ")");
	}

	public static void trackAppLaunch()
	{
		Debug.Log("AppsFlyer.trackAppLaunch()");
	}

	public static void setCustomerUserID(string customerUserID)
	{
		Debug.Log("AppsFlyer.setCustomerUserID(" + customerUserID + ")");
	}

	public static void setCurrencyCode(string currencyCode)
	{
		Debug.Log("AppsFlyer.setCurrencyCode(" + currencyCode + ")");
	}

	public static void setIsSandbox(bool isSandbox)
	{
		Debug.Log("AppsFlyer.setIsSandbox(" + isSandbox + ")");
	}

	/// <summary>
	/// The real SDK answers later by SendMessage to the named object; no conversion data comes here.
	/// </summary>
	public static void loadConversionData(string callbackObject, string callbackMethod, string callbackFailedMethod)
	{
		Debug.Log("AppsFlyer.loadConversionData(" + callbackObject + "): no conversion data here");
	}

	/// <summary>
	/// This stub only logs. The AppsFlyer SDK reports the event to AppsFlyer, which never happens
	/// here.
	/// </summary>
	public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues)
	{
		List<string> values = new List<string>();
		if (eventValues != null)
		{
			foreach (KeyValuePair<string, string> pair in eventValues)
			{
				values.Add(pair.Key + "=" + pair.Value);
			}
		}
		Debug.Log("AppsFlyer.trackRichEvent(" + eventName + ", {" + string.Join(", ", values) + "})");
	}
}

public static class Partytrack
{
	public const string ClientID = "client_id";

	public static void start(int appId, string appKey)
	{
		Debug.Log("Partytrack.start(" + appId + ")");
	}

	public static void setConfigure(string name, string value)
	{
		Debug.Log("Partytrack.setConfigure(" + name + ", " + value + ")");
	}

	public static void sendPayment(string itemName, int itemNum, string itemPriceCurrency, double itemPrice)
	{
		Debug.Log("Partytrack.sendPayment(" + itemName + ", " + itemNum + ", " + itemPriceCurrency + ", " + itemPrice + ")");
	}

	public static void sendEvent(string eventName)
	{
		Debug.Log("Partytrack.sendEvent(" + eventName + ")");
	}

	public static void sendEvent(int eventId)
	{
		Debug.Log("Partytrack.sendEvent(" + eventId + ")");
	}
}

public static class MetapsAnalyticsScript
{
	public static void SetLogEnabled(bool enabled)
	{
		Debug.Log("MetapsAnalyticsScript.SetLogEnabled(" + enabled + ")");
	}

	public static void SetUserProfile(string key, string value)
	{
		Debug.Log("MetapsAnalyticsScript.SetUserProfile(" + key + ", " + value + ")");
	}

	public static void SetAttribute(string key, string value)
	{
		Debug.Log("MetapsAnalyticsScript.SetAttribute(" + key + ", " + value + ")");
	}

	public static void TrackEvent(string category, string name)
	{
		Debug.Log("MetapsAnalyticsScript.TrackEvent(" + category + ", " + name + ")");
	}

	public static void TrackEvent(string category, string name, int value)
	{
		Debug.Log("MetapsAnalyticsScript.TrackEvent(" + category + ", " + name + ", " + value + ")");
	}

	public static void TrackPurchase(string productId, double price, string currency)
	{
		Debug.Log("MetapsAnalyticsScript.TrackPurchase(" + productId + ", " + price + ", " + currency + ")");
	}
}
