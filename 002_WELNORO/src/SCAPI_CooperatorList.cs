/*
 * Loads the friends and guests who can be borrowed as cooperators, and turns both into
 * SaveData.FriendInfo entries in SaveData.cooperatorList. Open posts with the session, token and
 * sc.currentStringParam. Done parses the reply and updates the time and token. On RESULT 1 with an
 * active connection, it clears the list and adds friends first, then guests. Facebook friends get
 * their own type and a fixed gacha point value. Many response fields, such as experience,
 * attribute and rarity, are parsed but not copied.
 */
using System.Collections.Generic;
using LitJson;
using static DiversData;

public class SCAPI_CooperatorList : SCAPI_Base
{
	[System.Serializable]
	public class _master_title_count
	{
		public int		Eighteen				= 0;
		public int		AttributionRed			= 0;
		public int		AttributionBlue			= 0;
		public int		AttributionGreen		= 0;
		public int		AttributionLight		= 0;
		public int		AttributionPurple		= 0;
		
		/// <summary>
		/// Total medals across all six categories, e.g. 1, 2, 0, 0, 3 and 0 give 6.
		/// </summary>
		public int getMaxCnt()
		{
			return Eighteen + AttributionRed + AttributionBlue + AttributionGreen + AttributionLight + AttributionPurple;
		}
	}

	[System.Serializable]
	public class _COOPERATOR_LIST_FRIEND
	{
		public int		friend_list_id				= 2;
		public int		friend_user_id				= 2;
		public string	friend_fb_id;		//フレンドのFacebookのID
		public string	user_name;		//ユーザー名
		public int		user_rank					= 0;		//ユーザーランク
		public int		user_exp					= 0;		//ユーザー経験値
		public int		user_stage_clear			= 0;		//ユーザー到達ステージ
		public long		last_login_at				= 0;		//最終ログイン時刻
		public long		last_play_at				= 0;		//最終プレイ時刻
		public int		diver_inventory_id			= 0;		//ダイバーのインベントリID
		public int		diver_id					= 0;		//ダイバーのマスタID
		public int		diver_attribution			= 0;		//ダイバーの属性
		public int		diver_cost					= 0;		//ダイバーのコスト
		public int		diver_rarity				= 0;		//ダイバーのレア度
		public string	diver_name;		//ダイバー名
		public int		diver_level					= 0;		//ダイバーのレベル
		public int		diver_exp					= 0;		//ダイバーの現在の経験値
		public int		diver_attack				= 0;		//ダイバーの攻撃力
		public int		diver_life					= 0;		//ダイバーのライフ
		public int		diver_heal					= 0;		//ダイバーの回復力
		public int		diver_skill_level			= 0;		//ダイバーのスキルレベル
		public int		cooperate_reward_point_owner= 0;		//協力者を貸したことによる所得ポイント
		public int		cooperate_reward_point		= 0;		//協力者を借りたことによる所得ポイント
		public int		diver_life_promote			= 0;		//ダイバー生命力プラス値
		public int		diver_attack_promote		= 0;		//ダイバー攻撃力プラス値
		public int		diver_heal_promote			= 0;		//ダイバー回復力プラス値
		public int		diver_overlap_reinforce_count=  0;		//ダイバー重複強化数
		public int		diver_param_promote_count	= 0;		//ダイバーパラメータ強化数
		public int		diver_param_promote_reset_count = 0;	//ダイバーパラメータ強化数リセット数
		public int		grade_level					= 0;		//階級
		public _master_title_count master_title_count=null;
		public int		custom_od_skill_release_count = 0; //!< EXオバドラカウントアップ（赤の19）
		public List<JSON_OverDiveSkill> overdiveSkill = null;
		public JSON_CustomOverDiveSkill customOverdiveSkill = null;
	}



	[System.Serializable]
	public class _COOPERATOR_LIST_GUEST
	{
		public int		user_id						= 0;		//!< ユーザーID
		public string	fb_id;		//Facebookでログインしていない場合はnull
		public string	user_name;		//ユーザー名
		public int		user_rank					= 0;		//ユーザーランク
		public int		user_exp					= 0;		//ユーザー経験値
		public int		stage_clear					= 0;		//ユーザー到達ステージ
		public long		last_login_at				= 0;		//最終ログイン時刻
		public long		last_play_at				= 0;		//最終プレイ時刻
		public int		diver_inventory_id			= 0;		//ダイバーのインベントリID
		public int		diver_id					= 0;		//ダイバーのマスタID
		public int		diver_attribution			= 0;		//ダイバーの属性
		public int		diver_cost					= 0;		//ダイバーのコスト
		public int		diver_rarity				= 0;		//ダイバーのレア度
		public string	diver_name;		//ダイバー名
		public int		diver_level					= 0;		//ダイバーのレベル
		public int		diver_exp					= 0;		//ダイバーの現在の経験値
		public int		diver_attack				= 0;		//ダイバーの攻撃力
		public int		diver_life					= 0;		//ダイバーのライフ
		public int		diver_heal					= 0;		//ダイバーの回復力
		public int		diver_skill_level			= 0;		//ダイバーのスキルレベル
		public int		cooperate_reward_point_owner= 0;		//協力者を貸したことによる所得ポイント
		public int		cooperate_reward_point		= 0;		//協力者を借りたことによる所得ポイント
		public int		diver_life_promote			= 0;		//ダイバー生命力プラス値
		public int		diver_attack_promote		= 0;		//ダイバー攻撃力プラス値
		public int		diver_heal_promote			= 0;		//ダイバー回復力プラス値
		public int		diver_overlap_reinforce_count=  0;		//ダイバー重複強化数
		public int		diver_param_promote_count	= 0;		//ダイバーパラメータ強化数
		public int		diver_param_promote_reset_count = 0;	//ダイバーパラメータ強化数リセット数
		public int		grade_level					= 0;		//階級
		public _master_title_count master_title_count=null;		//!< マスター勲章　取得数
		public int		custom_od_skill_release_count= 0;	//!< EXオバドラカウントアップ（赤の19）
		public List<JSON_OverDiveSkill> overdiveSkill = null;
		public JSON_CustomOverDiveSkill customOverdiveSkill = null;
	}

	[System.Serializable]
	public class CooperatorList
	{
		public int									RESULT					= 0;		//!< ステータスコード
		public List<_COOPERATOR_LIST_FRIEND>		COOPERATOR_LIST_FRIEND	= new List<_COOPERATOR_LIST_FRIEND>();
		public List<_COOPERATOR_LIST_GUEST>			COOPERATOR_LIST_GUEST	= new List<_COOPERATOR_LIST_GUEST>();
		public string								ACCESS_TOKEN_REGEN;
		public long									CURRENT_TIME			= 0;
	}
	
	public static CooperatorList Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The parameter is appended directly after the token with no '/', so any separator must
		// come from currentStringParam itself.
		string Request = string.Format(
			"/game/coop/list/"+sc.SESSION_ID+"@"+sc.ACCESS_TOKEN+sc.currentStringParam);

        sc.createConnectPost_SID(Request, null); 
    }

    public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<CooperatorList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN); 
		ResultCode(Data.RESULT);

		if (Data.RESULT == 1)
		{
			// The cooperator list is rebuilt only while the connection is active. Entries from the
			// previous call are discarded, not merged.
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				// データを保存する対象が決まっているためgetせず毎回生成.
				// Enchant関連のデータは外部参照無いので省略
				SaveData.Data.cooperatorList.Clear(); 
				foreach (SCAPI_CooperatorList._COOPERATOR_LIST_FRIEND cooper in Data.COOPERATOR_LIST_FRIEND)
				{
					SaveData.FriendInfo friend = new SaveData.FriendInfo();
					// The type string is read elsewhere to tell friends, Facebook friends and
					// guests apart.
					friend.Type = "friend";
					friend.FriendListID = cooper.friend_list_id;
					friend.UserID = cooper.friend_user_id;
					friend.FaceBookListID = cooper.friend_fb_id;
					friend.UserName = cooper.user_name;
					friend.Rank = cooper.user_rank;
					friend.PlayTime = cooper.last_play_at;
					friend.InventoryDID = cooper.diver_inventory_id;
					friend.DiverID = cooper.diver_id;
					friend.Cost = cooper.diver_cost;
					friend.Level = cooper.diver_level;
					friend.LifePromote = cooper.diver_life_promote;
					friend.AttackPromote = cooper.diver_attack_promote;
					friend.Life = cooper.diver_life;
					friend.Attack = cooper.diver_attack;
					friend.Heal = cooper.diver_heal;
					friend.HealPromote = cooper.diver_heal_promote;
					friend.OverlapCount = cooper.diver_overlap_reinforce_count;
					friend.SkillLevel = cooper.diver_skill_level;
					friend.GradeLevel = cooper.grade_level;
					// The server must send master_title_count for every entry, or this call
					// throws.
					friend.MasterCnt = cooper.master_title_count.getMaxCnt();
					// A friend's gacha point is the point the owner earns by lending, not what the
					// borrower earns.
					friend.GachaPoint = cooper.cooperate_reward_point_owner;
					friend.custom_od_skill_release_count = cooper.custom_od_skill_release_count;
					
					// フレンドにする場合はフレンドリストに入りましたかもしれないよねでフレンドリストチェック. 
					if(SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsFacebookFriendUserID(friend.UserID))
					{
						// A Facebook friend overrides both the type and the gacha point, which is
						// fixed at 40 whatever the server sent.
						friend.Type = "fbfriend";
						friend.GachaPoint = 40;
					}

					// Over-dive skills are copied only when the list is present and non-empty.
					// Otherwise FriendInfo keeps its own default.
					if(cooper.overdiveSkill != null && 0 < cooper.overdiveSkill.Count)
					{
						friend.overDiveSkill = cooper.overdiveSkill;
					}
					if(cooper.customOverdiveSkill != null)
					{
						friend.customOverDiveSkill = cooper.customOverdiveSkill;
					}
					
					SaveData.Data.cooperatorList.Add(friend);
				}
				
				// Guests are appended after all friends, so list order is friends first, then
				// guests.
				foreach (SCAPI_CooperatorList._COOPERATOR_LIST_GUEST guest in Data.COOPERATOR_LIST_GUEST)
				{
					SaveData.FriendInfo friend = new SaveData.FriendInfo();
					friend.Type = "guest";
					// Guests have no friend list entry or Facebook ID, so these are set to 0 and
					// null.
					friend.FriendListID = 0;
					friend.UserID = guest.user_id;				
					friend.FaceBookListID = null;
					friend.UserName = guest.user_name;
					friend.Rank = guest.user_rank;
					friend.PlayTime = guest.last_play_at;
					friend.InventoryDID = guest.diver_inventory_id;
					friend.DiverID = guest.diver_id;
					friend.Cost = guest.diver_cost;
					friend.Level = guest.diver_level;
					friend.LifePromote = guest.diver_life_promote;
					friend.AttackPromote = guest.diver_attack_promote;
					friend.Life = guest.diver_life;
					friend.Attack = guest.diver_attack;
					friend.Heal = guest.diver_heal;
					friend.HealPromote = guest.diver_heal_promote;
					friend.OverlapCount = guest.diver_overlap_reinforce_count;
					friend.SkillLevel = guest.diver_skill_level;
					friend.GradeLevel = guest.grade_level;
					friend.MasterCnt = guest.master_title_count.getMaxCnt ();
					friend.GachaPoint = guest.cooperate_reward_point_owner;
					friend.custom_od_skill_release_count = guest.custom_od_skill_release_count;
					
					if (guest.overdiveSkill != null && 0 < guest.overdiveSkill.Count)
					{
						friend.overDiveSkill = guest.overdiveSkill;
					}
					if (guest.customOverdiveSkill != null)
					{
						friend.customOverDiveSkill = guest.customOverdiveSkill;
					}
					
					SaveData.Data.cooperatorList.Add(friend);
				}
			}
			
			// Returns true on RESULT 1 even when the connection was inactive and nothing was
			// saved.
			return true;
		}

		return false;
	}
}
