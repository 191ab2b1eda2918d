/*
 * Loads the player's stage state and copies it into SaveData. Open sends a GET with the session id
 * and access token. Done parses the reply into the static Data and applies time, token and result
 * code. On RESULT 1 with an active connection, it rebuilds the drop-box flags, the per-stage score
 * info and the friend list, clearing each before refilling so that no entry from an earlier reply
 * remains. HasSubstoryQuest later answers from the stored Data without a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;

public class SCAPI_StageInfo : SCAPI_Base
{
	public static SCAPI_StageInfo.StageInfo Data;

	public SCAPI_StageInfo()
	{
	}

	public override void Open()
	{
		this.sc = SingletonMonoBehaviour<ServerClient>.Instance;
		SingletonMonoBehaviour<ServerClient>.Instance.createConnectGet_SID(string.Concat("/game/stage/get/", this.sc.SESSION_ID, "@", this.sc.ACCESS_TOKEN));
	}

	public override bool Done(string res)
	{
		SCAPI_StageInfo.Data = JsonMapper.ToObject<SCAPI_StageInfo.StageInfo>(res);
		this.UpdateTime(SCAPI_StageInfo.Data.CURRENT_TIME);
		this.UpdateToken(SCAPI_StageInfo.Data.ACCESS_TOKEN_REGEN);
		this.ResultCode(SCAPI_StageInfo.Data.RESULT);
		if (SCAPI_StageInfo.Data.RESULT == 1)
		{
			// With ConnectActive false, the reply is still parsed into Data and reported as
			// success, but SaveData is left untouched.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				SaveData.ClearDropBox();
				// Each flag above zero marks one slot: treasure boxes 1 to 4 map to slots 0 to 3,
				// and drop_complete maps to slot 4. For example, flags 1, 0, 2, 0 with
				// drop_complete 0 set slots 0 and 2 only.
				foreach (SCAPI_StageInfo._USER_STATE_TREASUREBOX_LIST treasureBox in SCAPI_StageInfo.Data.USER_STATE_TREASUREBOX_LIST)
				{
					if (treasureBox.treasure_box1_drop_flag > 0)
					{
						SaveData.SetDropBox(treasureBox.stage_id, 0);
					}
					if (treasureBox.treasure_box2_drop_flag > 0)
					{
						SaveData.SetDropBox(treasureBox.stage_id, 1);
					}
					if (treasureBox.treasure_box3_drop_flag > 0)
					{
						SaveData.SetDropBox(treasureBox.stage_id, 2);
					}
					if (treasureBox.treasure_box4_drop_flag > 0)
					{
						SaveData.SetDropBox(treasureBox.stage_id, 3);
					}
					if (treasureBox.drop_complete > 0)
					{
						SaveData.SetDropBox(treasureBox.stage_id, 4);
					}
				}
				SaveData.ClearScoreInfo();
				foreach (SCAPI_StageInfo._USER_STATE_SCORE_LIST score in SCAPI_StageInfo.Data.USER_STATE_SCORE_LIST)
				{
					SaveData.SetScoreInfo(score.stage_id, score.stars, score.high_score);
				}
				SaveData.Data.friendList.Clear();
				foreach (SCAPI_StageInfo._GAME_FRIEND_STAGE_DATA friend in SCAPI_StageInfo.Data.GAME_FRIEND_STAGE_DATA)
				{
					SaveData.FriendInfo friendInfo = new SaveData.FriendInfo();
					// Every entry built here gets Type "friend"; the diver's attack, life and heal
					// values from the reply are not copied.
					friendInfo.Type = "friend";
					friendInfo.UserName = friend.user_name;
					friendInfo.UserID = friend.friend_user_id;
					friendInfo.FriendListID = friend.friend_list_id;
					friendInfo.FaceBookListID = friend.friend_fb_id;
					friendInfo.Rank = friend.user_rank;
					friendInfo.DiverID = friend.diver_id;
					friendInfo.Level = friend.diver_level;
					friendInfo.Cost = friend.diver_cost;
					friendInfo.ClearStageNo = friend.user_stage_clear;
					friendInfo.PlayTime = friend.last_play_at;
					SaveData.Data.friendList.Add(friendInfo);
				}
			}
			return true;
		}
		return false;
	}

	public static bool HasSubstoryQuest(int stageNo)
	{
		// Without a loaded reply, or when it carries RESULT -1, the answer is false. Any other
		// RESULT, including other failure codes, still searches the stored list.
		if (SCAPI_StageInfo.Data == null || SCAPI_StageInfo.Data.RESULT == -1)
		{
			return false;
		}
		// True when at least one substory lists stageNo as cond_main_stage_id. For example, if the
		// only substory has cond_main_stage_id 12, HasSubstoryQuest(12) is true and
		// HasSubstoryQuest(13) is false.
		return Enumerable.Any<SCAPI_StageInfo._SUBSTORY_STAGE_LIST>(SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST, (SCAPI_StageInfo._SUBSTORY_STAGE_LIST _sbstory) => _sbstory.cond_main_stage_id == stageNo);
	}

	[Serializable]
	public class _GAME_FRIEND_STAGE_DATA
	{
		/// <summary>
		/// The initial values 2 and the empty strings remain only when the reply omits these keys.
		/// </summary>
		public int friend_list_id = 2;

		public int friend_user_id = 2;

		public string friend_fb_id = string.Empty;

		public string user_name = string.Empty;

		public int user_rank;

		public int user_exp;

		public int user_stage_clear;

		public long last_login_at;

		public long last_play_at;

		public int diver_inventory_id;

		public int diver_id;

		public int diver_attribution;

		public int diver_cost;

		public int diver_rarity;

		public string diver_name;

		public int diver_level;

		public int diver_exp;

		public int diver_attack;

		public int diver_life;

		public int diver_heal;

		public long friend_list_created_at;

		public _GAME_FRIEND_STAGE_DATA()
		{
		}
	}

	public class _USER_STATE_TREASUREBOX_LIST
	{
		public int stage_id;

		public int drop_complete;

		public int treasure_box1_drop_flag;

		public int treasure_box2_drop_flag;

		public int treasure_box3_drop_flag;

		public int treasure_box4_drop_flag;

		public _USER_STATE_TREASUREBOX_LIST()
		{
		}
	}

	public class _USER_STATE_SCORE_LIST
	{
		public int stage_id;

		public long high_score;

		public int stars;

		public _USER_STATE_SCORE_LIST()
		{
		}
	}

	public class _FRIEND_HIGH_SCORE_RANKING_DATA
	{
		public int stage_id;

		public int ranking;

		public _FRIEND_HIGH_SCORE_RANKING_DATA()
		{
		}
	}

	public class _stageUnlockConditionStatus
	{
		public string cond_text;

		public bool cond_clear;

		public _stageUnlockConditionStatus()
		{
		}
	}

	public class _SUBSTORY_STAGE_LIST
	{
		public int stage_master_id;

		public string stage_name;

		public int cond_main_stage_id;

		public string banner_url;

		public int playCount;

		/// <summary>
		/// Each unlock condition arrives with its display text and whether it is met; isStageUnlock
		/// is a separate flag from the server.
		/// </summary>
		public List<SCAPI_StageInfo._stageUnlockConditionStatus> stageUnlockConditionStatus;

		public bool isStageUnlock;

		public string character_name;

		public _SUBSTORY_STAGE_LIST()
		{
		}
	}

	public class StageInfo
	{
		public int RESULT;

		public int USER_STAGE_CLEAR;

		public string ACCESS_TOKEN_REGEN;

		public long CURRENT_TIME;

		/// <summary>
		/// The lists start empty so that the loops in Done iterate nothing when the reply omits a
		/// key.
		/// </summary>
		public List<SCAPI_StageInfo._USER_STATE_TREASUREBOX_LIST> USER_STATE_TREASUREBOX_LIST = new List<SCAPI_StageInfo._USER_STATE_TREASUREBOX_LIST>();

		public List<SCAPI_StageInfo._GAME_FRIEND_STAGE_DATA> GAME_FRIEND_STAGE_DATA = new List<SCAPI_StageInfo._GAME_FRIEND_STAGE_DATA>();

		public List<SCAPI_StageInfo._USER_STATE_SCORE_LIST> USER_STATE_SCORE_LIST = new List<SCAPI_StageInfo._USER_STATE_SCORE_LIST>();

		public List<SCAPI_StageInfo._FRIEND_HIGH_SCORE_RANKING_DATA> FRIEND_HIGH_SCORE_RANKING_DATA = new List<SCAPI_StageInfo._FRIEND_HIGH_SCORE_RANKING_DATA>();

		public List<SCAPI_StageInfo._SUBSTORY_STAGE_LIST> SUBSTORY_STAGE_LIST = new List<SCAPI_StageInfo._SUBSTORY_STAGE_LIST>();

		public StageInfo()
		{
		}
	}

	/// <summary>
	/// 特別ステージの情報の定数.
	/// </summary>
	public class DATA
	{
		public class _SPECIAL_BOSS_INFO
		{
			/// <summary>
			/// 特別ボスステージの種類. GlobalParamObject.SpecialStageType と同じ番号で, スコアを競うのは
			/// ランキングステージ. タイムを競うステージはこの版のステージの種類 (StageType) には無い.
			/// </summary>
			public enum SSTYPE
			{
				SCORE = (int)StageType.Ranking,
				/// <summary>
				/// TIME is one more than StageType.Substory, so renumbering StageType changes it.
				/// </summary>
				TIME = (int)StageType.Substory + 1,
			}
		}
	}
}
