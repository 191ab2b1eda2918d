// ---------------------------------------------------------------------
// フレンド取得
// ---------------------------------------------------------------------

using System.Collections.Generic;
using LitJson;

public class SCAPI_FriendSearch : SCAPI_Base
{
	// 受け取りデータクラス
	[System.Serializable]
	public class _master_title_count
	{
		public int 	Eighteen;
		public int 	AttributionRed;
		public int 	AttributionBlue;
		public int 	AttributionGreen;
		public int 	AttributionLight;
		public int 	AttributionPurple;

		/// <summary>
		/// Index 0 maps to Eighteen, and 1 to 5 map to Red, Blue, Green, Light and Purple in that
		/// order, so idx 2 gives AttributionBlue. Any index outside 0 to 5 returns 0 instead of
		/// throwing.
		/// </summary>
		public int getValueFromIndex(int idx)
		{
			switch(idx) 
			{
			case 0:
				return Eighteen;
			case 1:
				return AttributionRed;
			case 2:
				return AttributionBlue;
			case 3:
				return AttributionGreen;
			case 4:
				return AttributionLight;
			case 5:
				return AttributionPurple;
			}

			return 0;
		}
	}

	/// <summary>
	/// One season entry of a user's grade history. Done does not copy these into SaveData, so they
	/// can be read only through Data.
	/// </summary>
	[System.Serializable]
	public class _gradePointList
	{
		public int		season_id;
		public int		grade_point;
		public int		grade_level;
		public int		grade_rank;
		public string	season_name;
	}

	[System.Serializable]
	public class _SEARCH_USER_LIST
	{
		/// <summary>
		/// Search rows carry user_id and fb_id directly and have no friend_list_id, which is why
		/// Done writes FriendListID as 0.
		/// </summary>
		public int 		user_id = 2;
		public string 	fb_id = string.Empty;
		public string 	user_name = string.Empty;
		public int 		user_rank;
		public int 		user_exp;
		public int 		user_stage_clear;
		public long 	last_login_at;
		public long 	last_play_at;
		public int 		diver_inventory_id;
		public int 		diver_id;
		public int		diver_attribution;
		public int 		diver_cost;
		public int 		diver_rarity;
		public string 	diver_name;
		public int 		diver_level;
		public int 		diver_exp;
		public int 		diver_attack;
		public int 		diver_life;
		public int 		diver_heal;
		public int 		diver_attack_promote;
		public int 		diver_life_promote;
		public int 		diver_heal_promote;
		public int 		diver_overlap_reinforce_count;
		public int 		goddess_id;
		public int 		total_stars;
		public List<_gradePointList>	gradePointList = new List<_gradePointList>();
		public _master_title_count		master_title_count;
        public int      grade_level;
	}
		
	[System.Serializable]
	public class FriendSearch 
	{
		public int									RESULT;
		public int									SEARCH_COUNT;
		
		// データ
		public List<_SEARCH_USER_LIST>				SEARCH_USER_LIST = new List<_SEARCH_USER_LIST>();
		
		public string								ACCESS_TOKEN_REGEN;
		
		public long									CURRENT_TIME;
	}
	public static FriendSearch Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		// sc.currentStringParam is appended after SESSION_ID@ACCESS_TOKEN and must be set before
		// Open. Unlike the friend request calls, this one is a GET.
		sc.createConnectGet_SID("/user/profile/search/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<FriendSearch>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		switch (Data.RESULT) 
		{
		case 1:	//内容更新
			// The search list is replaced only while ServerClient.Instance.ConnectActive is true.
			// Done returns true for RESULT 1 either way.
			if (ServerClient.Instance.ConnectActive) 
			{
				// フレンド検索リスト更新
				SaveData.friendSearchList.Clear();
				// SaveData.friendSearchList is static on SaveData rather than part of
				// SaveData.Data. It was cleared just above, so it holds only this response's rows.
				foreach (_SEARCH_USER_LIST f in Data.SEARCH_USER_LIST) 
				{
					SaveData.FriendInfo add = new SaveData.FriendInfo();
					
					add.Type 		= "guest";
					add.UserName 	= f.user_name;
					add.UserID 		= f.user_id;
					// FriendListID is fixed at 0. Unlike in SCAPI_FriendList, TotalStars,
					// SkillLevel and MasterCnt are not set for search results.
					add.FriendListID= 0;
					add.FaceBookListID = f.fb_id;
					add.Rank		= f.user_rank;
					add.DiverID		= f.diver_id;
					add.Level		= f.diver_level;
					add.Cost		= f.diver_cost;
					add.ClearStageNo= f.user_stage_clear;
					add.PlayTime	= f.last_play_at;
					add.LifePromote = f.diver_life_promote;
					add.AttackPromote = f.diver_attack_promote;
					add.Life = f.diver_life;
					add.Attack = f.diver_attack;
					add.Heal = f.diver_heal;
					add.LifePromote = f.diver_life_promote;
					add.OverlapCount = f.diver_overlap_reinforce_count;
                    add.GradeLevel = f.grade_level;

					SaveData.friendSearchList.Add(add);
				}
			}
			return true;
		// Returns true like RESULT 1 but skips the clearing above, so friendSearchList keeps the
		// previous search's rows. Every other code returns false.
		case -9011: //該当するユーザーが居ません
            return true;

		}
		return false;
	}
}
