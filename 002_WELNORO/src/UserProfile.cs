/*
 * Loads the player's profile from the server and mirrors it into the local save. Open sends a GET
 * with the session id and access token. Done parses the reply into the static Data and runs the
 * shared time, token and result handlers. On RESULT 1 with an active connection, it copies profile
 * values into SaveData, rebuilds per-stage flags from the cleared-stage count, sets the tutorial
 * flags and saves. Two static helpers read grade points from Data after a successful load.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class SCAPI_UserProfile : SCAPI_Base
{
	/// <summary>
	/// Data stays null until the first Done, so GetValidPointList and
	/// GetHighestGradeLevelAllOfSeason need Done to have run first.
	/// </summary>
	public static UserProfile	Data 		= null;
	
	public override void Open() {
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID ("/user/profile/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	public override bool Done(string res) {
		Data = JsonMapper.ToObject<UserProfile>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);
		if(Data.RESULT == 1){
			// Data is replaced even when the connection is inactive. Only the copy into SaveData
			// is skipped, and Done still returns true.
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive){
				var gameData = SaveData.Data;

				gameData.UserName		= Data.USER_PROFILE.user_name;
				gameData.INVITE_CODE		= Data.USER_PROFILE.invite_code;
				gameData.playerRank		= Data.USER_PROFILE.rank;
				// The cast truncates the double toward zero, so 1234.9 becomes 1234.
				gameData.rankupNowExp 	= (int)Data.USER_PROFILE.rankup_data.current_rank_exp_min;
				gameData.rankupRemainExp	= Data.USER_PROFILE.rankup_data.remain_exp;
				gameData.rankupNextExp 	= Data.USER_PROFILE.rankup_data.rankup_target_exp;
				gameData.Exp			= Data.USER_PROFILE.exp;
				gameData.friendMax		= Data.USER_PROFILE.friend_num_max;
				gameData.partyCost		= Data.USER_PROFILE.cost;
				gameData.ap				= Data.USER_PROFILE.ap;
				gameData.apMax			= Data.USER_PROFILE.ap_max;
				gameData.ap_recovery_at	= Data.USER_PROFILE.ap_recovery_at;
				// The interval is multiplied by 1000, so the default 480 is stored as 480000.
				gameData.ap_recovery_interval	= Data.USER_PROFILE.ap_recovery_interval * 1000;
				gameData.TotalStars			= Data.USER_PROFILE.total_stars;
				gameData.GradeLevel 		= Data.USER_PROFILE.grade_level;
				// Stores the sum of all six title counts, not their maximum.
				gameData.MasterCnt			= Data.USER_PROFILE.master_title_count.getMaxCnt();

				SaveData.UpdateStageInfo();

				int stageclear = Data.USER_PROFILE.stage_clear;
				// Stage numbers start at 1. With stage_clear 5 and a stage max of 8, stages 1 to 5
				// get CLEAR, stage 6 loses CHECK and gains OPEN, and stages 7 and 8 lose CLEAR.
				// With stage_clear 0, only stage 1 is opened.
				for(int i = 1; i <= SaveData.GetStageMax(); i++) {
					// ステージクリアフラグ判定
					if(i <= stageclear) {
						// クリア済みにする
						SaveData.SetStageFlag(i, SaveData.FLAG.CLEAR);
					}
					else if(i == stageclear + 1) {
						// 次のステージを解放
						SaveData.ClearStageFlag(i, SaveData.FLAG.CHECK);
						SaveData.SetStageFlag(i, SaveData.FLAG.OPEN);
					}
					else {
						// 初期化する
						SaveData.ClearStageFlag(i, SaveData.FLAG.CLEAR);
					}
				}

				// The two flags always move together, and both are set back to false when stage 3
				// is not cleared.
				if(SaveData.IsClearStage(3))
				{
					SaveData.Data.bTutorialEnd		= true;	//チュートリアルスキップ
					SaveData.Data.bEnable18	= true;	//18歳になったフラグを追加
				}
				else
				{
					SaveData.Data.bTutorialEnd	= false;	//チュートリアルスキップ
					SaveData.Data.bEnable18		= false;	//18歳になったフラグを追加
				}

				if(SaveData.IsClearStage(1))
				{
					SaveData.Data.bFirstTutorialEnd	= true;	//チュートリアルスキップ
				}
				else
				{
					// Here bFirstTutorialEnd keeps its stored value, and only the name is blanked.
					SaveData.Data.UserName	= string.Empty;
				}
				SaveData.Data.bTutorialGacha = (Data.USER_PROFILE.tutorial_flag > 0) ? true : false;
				
				// Persists every change above in a single save.
				SaveData.Save();
			}

			return true;
		}
		return false;

	}

	[Serializable]
	public class _gradePointList
	{
		public int			season_id;
		public int			grade_point;
		public int			grade_level;
		public int			grade_rank;
		public long			updated_at;
	}

	[Serializable]
	public class _master_title_count
	{
		public int	Eighteen;
		public int  AttributionRed;
		public int  AttributionBlue;
		public int  AttributionGreen;
		public int  AttributionLight;
		public int  AttributionPurple;

		public int getMaxCnt()
		{
			return (Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple);
		}
	}

	[Serializable]
	public class _rankup_data
	{
		public double current_rank_exp_min;
		public int remain_exp;
		public int rankup_target_exp;
	}
	
	[Serializable]
	public class _USER_PROFILE
	{
		public int			user_id					;
		public string 		language_code			= "JA";
		public string 		user_name				= string.Empty;
		public string 		invite_code				= string.Empty;
		public int			rank					= 1;
		public int 			exp						;
		public int 			stage_clear				;
		public int 			stage_unlocked			;
		public int 			gacha_point				;
		public int 			game_coin				;
		public int			ap						;
		public int 			ap_max					= 10;
		public long 		ap_recovery_at			;
		public int 			ap_recovery_interval	= 480;
		public int 			cost					= 28;
		public int 			diver_inventory_max		= 50;
		public int			friend_num_max			= 10;
		public int 			friend_request_flag		;
		public int 			tutorial_flag			;
		public long 		last_login_at			;
		public int 			login_count_day_cons	;
		public int 			login_count_day_accu	;
		public long			created_at				;
		public _rankup_data	rankup_data				;
		public int			total_stars				;
		public List<_gradePointList> gradePointList = new List<_gradePointList>();
		public int 			season_id;
		public string 		season_name;
		public int 			grade_level;
		public int 			grade_point;
        public int 			grade_rank;
		public _master_title_count	master_title_count;
	}
	
	[Serializable]
	public class UserProfile 
	{
		public int				RESULT				;
		public _USER_PROFILE	USER_PROFILE		;
		public string 			ACCESS_TOKEN_REGEN	;
		public long				CURRENT_TIME			;
	}

	public static List<_gradePointList> GetValidPointList()
	{
		// Entries with season_id 1 are left out. The result is a new list, so changing it does not
		// touch Data.
		return (from _point in Data.USER_PROFILE.gradePointList where _point.season_id != 1 select _point).ToList();
    }

	public static int GetHighestGradeLevelAllOfSeason()
	{
		var tmpList = GetValidPointList();

		// Max throws on an empty sequence, which is why the count is checked first; with no valid
		// entries the result is 0.
		return 0 < tmpList.Count ? tmpList.Max(_point => _point.grade_level) : 0;
	}
}
