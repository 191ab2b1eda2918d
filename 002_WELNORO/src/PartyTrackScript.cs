/*
 * Starts Partytrack once per process from a persistent singleton and exposes static calls for
 * setting the client id, sending payments and sending events by name or numeric id. The numeric
 * ids for tutorial milestones are kept here as public statics.
 */
using UnityEngine;

public class PartyTrackScript : MonoBehaviour
{
	public static PartyTrackScript inst;

	public static bool bInit;

	public static int PartyTrackAppID = 0;

	public static string PartyTrackAppKey = "YOUR_PARTYTRACK_APP_KEY";

	public static int EventID_TutorialEnd = 61940;

	public static int EventID_TutorialGacha = 61941;

	public static int EventID_FirstTutorialEnd = 61942;

	/// <summary>
	/// Only the first instance survives scene loads and becomes inst.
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
		InitPartyTrack();
	}

	/// <summary>
	/// Static bInit keeps a second instance from starting the SDK again.
	/// </summary>
	private void InitPartyTrack()
	{
		if (!bInit)
		{
			Partytrack.start(PartyTrackAppID, PartyTrackAppKey);
			bInit = true;
		}
	}

	/// <summary>
	/// Null or empty ids are ignored.
	/// </summary>
	public static void SetUserID(string uid)
	{
		if (!string.IsNullOrEmpty(uid))
		{
			Partytrack.setConfigure(Partytrack.ClientID, uid);
		}
	}

	/// <summary>
	/// Quantity is fixed at 1.
	/// </summary>
	public static void TrackPurchase(string productId, double price, string currency)
	{
		Partytrack.sendPayment(productId, 1, currency, price);
	}

	public static void TrackEvent(string event_name)
	{
		Partytrack.sendEvent(event_name);
	}

	public static void TrackEvent(int event_id)
	{
		Partytrack.sendEvent(event_id);
	}
}
