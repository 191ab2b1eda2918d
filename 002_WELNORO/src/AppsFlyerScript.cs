/*
 * Wraps the AppsFlyer plugin as a persistent singleton that sets keys, sender id and app id, logs
 * the app launch once, and requests conversion data on Start. Static helpers then forward user
 * ids, purchases and named events as rich events with string-valued parameters.
 */
using System.Collections.Generic;
using UnityEngine;

public class AppsFlyerScript : MonoBehaviour
{
	private bool m_is_sandbox;

	private string m_package_name = "com.example.app";

	private string m_app_flayer_key = "YOUR_APPSFLYER_DEV_KEY";

	private string m_gcm_sender_id = "YOUR_GCM_SENDER_ID";

	public static bool bInit;

	public static AppsFlyerScript inst = null;

	/// <summary>
	/// Only the first instance is kept across scene loads and stored in inst; later copies still
	/// run Start, but bInit stops a second setup.
	/// </summary>
	public void Awake()
	{
		if (inst == null)
		{
			Object.DontDestroyOnLoad(base.gameObject);
			inst = this;
		}
	}

	public void Start()
	{
		InitAppsFlayer();
		LoadConversionData();
	}

	/// <summary>
	/// bInit is static, so the keys and launch tracking are sent once per process however many
	/// instances start.
	/// </summary>
	private void InitAppsFlayer()
	{
		if (!bInit)
		{
			AppsFlyer.setAppsFlyerKey(m_app_flayer_key);
			AppsFlyer.setGCMProjectNumber(m_gcm_sender_id);
			AppsFlyer.setAppID(m_package_name);
			AppsFlyer.trackAppLaunch();
			bInit = true;
		}
	}

	private void LoadConversionData()
	{
		LoadConversionData_Android();
	}

	public void InitPlayer()
	{
		AppsFlyer.setCustomerUserID("0");
	}

	private void InitPurchase()
	{
		AppsFlyer.setCurrencyCode("NTD");
	}

	/// <summary>
	/// Results are delivered by Unity message to an object named AppsFlyerTrackerCallbacks, to the
	/// two methods named for success and error.
	/// </summary>
	private void LoadConversionData_Android()
	{
		AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
	}

	public static void SetSandBox(bool bFlag)
	{
		AppsFlyer.setIsSandbox(bFlag);
	}

	public static void SetUserID(string uid)
	{
		if (!string.IsNullOrEmpty(uid))
		{
			AppsFlyer.setCustomerUserID(uid);
		}
	}

	public static void SetSenderID(string id)
	{
		AppsFlyer.setGCMProjectNumber(id);
	}

	/// <summary>
	/// Quantity is always reported as 1; price is turned to text with double.ToString, so its
	/// format follows the current culture.
	/// </summary>
	public static void TrackPurchase(string productId, double price, string currency)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add("af_currency", currency);
		param.Add("af_revenue", price.ToString());
		param.Add("af_quantity", "1");
		param.Add("af_product_id", productId);
		AppsFlyer.trackRichEvent("af_purchase", param);
	}

	public static void TrackEvent(string category, string name)
	{
		TrackEvent(category, name, 1);
	}

	/// <summary>
	/// The event name becomes the single parameter key, with value as its text; the two-argument
	/// overload passes 1.
	/// </summary>
	public static void TrackEvent(string category, string name, int value)
	{
		Dictionary<string, string> param = new Dictionary<string, string>();
		param.Add(name, value.ToString());
		AppsFlyer.trackRichEvent(category, param);
	}
}
