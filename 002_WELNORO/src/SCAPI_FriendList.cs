// ---------------------------------------------------------------------
// フレンドリスト結果
// ---------------------------------------------------------------------

using System.Collections.Generic;
using LitJson;

public class SCAPI_FriendList : SCAPI_Base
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
		/// Adds the six counts together; for example, 1, 2, 0, 0, 3 and 0 give 6. Done and
		/// UpdateNoticeList store only this sum, as MasterCnt.
		/// </summary>
		public int getMaxCnt()
		{
			return Eighteen + AttributionRed + AttributionBlue +
				AttributionGreen + AttributionLight + AttributionPurple;
		}
	}
	[System.Serializable]
	public class _FRIEND_LIST
	{
		/// <summary>
		/// One user row of the friend list arrays. SCAPI_FriendBulkAcceptDecline reuses this type
		/// for its own three lists.
		/// </summary>
		public int 		friend_list_id = 2;
		public int 		friend_user_id = 2;
		public string 	friend_fb_id = string.Empty;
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
		public long 	friend_list_created_at;
		
		public int 		total_stars;
        public int      grade_level;
        public int      diver_skill_level;
        
        public _master_title_count  master_title_count;
	}
	

	
	[System.Serializable]
	public class FriendList 
	{
		public int									RESULT;
		public List<_FRIEND_LIST>					FRIEND_LIST_ACCEPTED = new List<_FRIEND_LIST>();		// フレンド
		/// <summary>
		/// These rows stay only in Data. Done copies the accepted and received rows into SaveData,
		/// but not these.
		/// </summary>
		public List<_FRIEND_LIST>					FRIEND_LIST_APPLICATE= new List<_FRIEND_LIST>();		// フレンド申請中
		public List<_FRIEND_LIST>					FRIEND_LIST_RECEIVED = new List<_FRIEND_LIST>();		// 申請受領
		
		public int									FRIEND_COUNT;
		public int									FRIEND_COUNT_RECEIVED;
		public int									FRIEND_LIMIT_COUNT;
		public string								ACCESS_TOKEN_REGEN;
		
		public long									CURRENT_TIME;
	}
	public static FriendList Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		// A GET with no extra parameter: the request carries only SESSION_ID@ACCESS_TOKEN.
		sc.createConnectGet_SID("/friend/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<FriendList>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		// ResultCode runs and time and token are refreshed for every parsed response before the
		// result is checked. Any RESULT other than 1 returns false and leaves SaveData untouched.
		ResultCode(Data.RESULT);
		switch (Data.RESULT) 
		{
		case 1:	//内容更新
			// SaveData is rewritten only while ServerClient.Instance.ConnectActive is true.
			// Otherwise Done still returns true, but the saved lists keep their old contents.
			if (ServerClient.Instance.ConnectActive) 
			{
				// フレンドリスト更新
				SaveData.Data.friendList.Clear();
				// friendList was cleared just above, so after this loop it matches
				// FRIEND_LIST_ACCEPTED exactly. An empty array leaves no friends, and repeated
				// calls add no duplicates.
				foreach (_FRIEND_LIST d in Data.FRIEND_LIST_ACCEPTED) 
				{
					SaveData.FriendInfo add = new SaveData.FriendInfo();
					
					// Accepted rows are tagged "friend". UpdateNoticeList copies the same fields
					// but tags received rows "guest".
					add.Type 		= "friend";
					add.UserName 	= d.user_name;
					add.UserID 		= d.friend_user_id;
					add.FriendListID= d.friend_list_id;
					add.FaceBookListID = d.friend_fb_id;
					add.Rank		= d.user_rank;
					add.DiverID		= d.diver_id;
					add.Level		= d.diver_level;
					add.Cost		= d.diver_cost;
					add.ClearStageNo= d.user_stage_clear;
					add.PlayTime	= d.last_play_at;
					add.TotalStars	= d.total_stars;
					add.LifePromote = d.diver_life_promote;
					add.AttackPromote = d.diver_attack_promote;
					add.Life = d.diver_life;
					add.Attack = d.diver_attack;
					add.Heal = d.diver_heal;
					add.LifePromote = d.diver_life_promote;
					add.OverlapCount = d.diver_overlap_reinforce_count;
          			add.GradeLevel = d.grade_level;
          			add.SkillLevel = d.diver_skill_level;

		            add.MasterCnt	= d.master_title_count.getMaxCnt();
					
					SaveData.Data.friendList.Add(add);
				}
				
				// 受領リスト更新
				UpdateNoticeList(Data.FRIEND_LIST_RECEIVED);
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Public and static, so any list of this row type can be passed in. It clears
	/// SaveData.Data.noticeList first, so the saved list ends up holding exactly the given rows in
	/// their order, and an empty list empties it.
	/// </summary>
	public static void UpdateNoticeList(List<_FRIEND_LIST> list) {
		SaveData.Data.noticeList.Clear();
		foreach (_FRIEND_LIST d in list) 
		{
			SaveData.FriendInfo add = new SaveData.FriendInfo();
			
			add.Type 		= "guest";
			add.UserName 	= d.user_name;
			add.UserID 		= d.friend_user_id;
			add.FriendListID= d.friend_list_id;
			add.FaceBookListID = d.friend_fb_id;
			add.Rank		= d.user_rank;
			add.DiverID		= d.diver_id;
			add.Level		= d.diver_level;
			add.Cost		= d.diver_cost;
			add.ClearStageNo= d.user_stage_clear;
			add.PlayTime	= d.last_play_at;
			add.TotalStars	= d.total_stars;
			add.LifePromote = d.diver_life_promote;
			add.AttackPromote = d.diver_attack_promote;
			add.Life = d.diver_life;
			add.Attack = d.diver_attack;
			add.Heal = d.diver_heal;
			add.LifePromote = d.diver_life_promote;
			add.OverlapCount = d.diver_overlap_reinforce_count;
            add.GradeLevel = d.grade_level;
            add.SkillLevel = d.diver_skill_level;

            add.MasterCnt	= d.master_title_count.getMaxCnt();
			
			SaveData.Data.noticeList.Add(add);
		}
	}
}
