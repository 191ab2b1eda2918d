/*
 * Pushes user profile values and bucketed cohort attributes to the analytics script when Done is
 * called. Open sends no request, so Done does all the work, reading data other APIs have already
 * parsed, and it returns true in every case.
 */
using UnityEngine;

public class SCAPI_Analystycs : SCAPI_Base
{
	public static bool enable = false;

	public override void Open()
	{
	}

	public override bool Done(string res)
	{
		// Tracking is on only in the production environment. Logging is turned off before this
		// check, whatever its outcome.
		enable = SingletonMonoBehaviour<ServerClient>.Instance.ProductionEnvironment;

		MetapsAnalyticsScript.SetLogEnabled(false);
		if(enable)
		{
			// SCAPI_UserProfile.Data and SCAPI_StageInfo.Data must already be filled, or these
			// reads throw.
			var profile = SCAPI_UserProfile.Data.USER_PROFILE;
			var friends	= SCAPI_StageInfo.Data.GAME_FRIEND_STAGE_DATA.Count;

			MetapsAnalyticsScript.SetUserProfile("ORIGINAL_ID",	profile.user_id.ToString());
			MetapsAnalyticsScript.SetUserProfile("LEVEL",		profile.rank.ToString());
			MetapsAnalyticsScript.SetUserProfile("FRIENDS_COUNT",	friends.ToString());

			// Integer division floors to a band of 50, e.g. 137 stars gives 100 and the label
			// "100~149 Crowns". Stage clears are banded by 10 the same way, e.g. 47 gives "40~49
			// Cleared".
			var stars = (profile.total_stars / 50) * 50;
			MetapsAnalyticsScript.SetAttribute(Cohort.Crowns.ToString(), (stars).ToString()+"~"+(stars+49).ToString() + " Crowns");

			var clear = (profile.stage_clear / 10) * 10;
			MetapsAnalyticsScript.SetAttribute(Cohort.Cleared.ToString(), (clear).ToString()+"~"+(clear+9).ToString() + " Cleared");
		}
		return true;
	}

	/// <summary>
	/// The attribute keys are the member names ("Crowns", "Cleared"), not the numbers. Level and
	/// Friends are not used here.
	/// </summary>
	enum Cohort
	{
		Crowns = 1,
		Cleared = 2,
		Level = 3,
		Friends = 4,
	}
}
