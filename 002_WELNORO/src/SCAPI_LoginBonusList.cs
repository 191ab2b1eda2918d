/*
 * Fetches the login bonus table and rebuilds the two bonus lists in ServerClientDB from it. Open
 * sends a GET with the session ID and access token. Done parses the reply into Data and forwards
 * time, token and result code. On RESULT 1 it empties both lists and walks the items sorted by
 * login_day. Each item becomes a LoginBonusInfo whose category is a short name from Category, and
 * goes to the total-day list for login_type 2 or to the consecutive-day list otherwise. A failed
 * reply leaves both lists untouched.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;

/// <summary>
/// ログインボーナス一覧APIアクセスクラス.
/// 連続・累計の各日の報酬を ServerClientDB のリストに日数順で作り直す。
/// </summary>
public class SCAPI_LoginBonusList : SCAPI_Base
{
	[System.Serializable]
	public class _gameDataLoginBonusItem
	{
		public int		login_type;				// 1:連続 2:累計
		public int		login_day;
		public int		reward_category;		// SaveData.ITEM_CATEGORY
		public int		reward_item_id;
		public int		reward_item_icon;
		public int		reward_item_amount;
		public string	subject;
		public string	message;
	}

	[System.Serializable]
	public class _GAME_DATA
	{
		public List<_gameDataLoginBonusItem> gameDataLoginBonusItem = new List<_gameDataLoginBonusItem>();
	}

	[System.Serializable]
	public class LoginBonusList
	{
		public int			RESULT;
		public _GAME_DATA	GAME_DATA = new _GAME_DATA();
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}

	/// <summary>
	/// Created up front with an empty list, so screens can see that nothing has been fetched yet.
	/// </summary>
	public static LoginBonusList Data = new LoginBonusList();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/user/loginbonus/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<LoginBonusList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT != 1)
		{
			return false;
		}

		ServerClientDB db = SingletonMonoBehaviour<ServerClientDB>.Instance;
		db.LoginBonusDayLists.Clear();
		db.LoginBonusTotalDayLists.Clear();
		// The sort runs before the split, so each list comes out in day order. For example, days
		// 3, 1, 2 become 1, 2, 3. OrderBy is stable, so items on the same day keep their reply
		// order.
		foreach (_gameDataLoginBonusItem item in Data.GAME_DATA.gameDataLoginBonusItem.OrderBy(x => x.login_day))
		{
			ServerClientDB.LoginBonusInfo info = new ServerClientDB.LoginBonusInfo();
			info.loginday = item.login_day;
			info.category = Category(item.reward_category);
			info.item_id = item.reward_item_id;
			info.item_icon = item.reward_item_icon;
			info.subject = item.subject;
			info.message = item.message;
			// Only the value 2 is tested, so any other login_type, not just 1, lands in the
			// consecutive-day list.
			if (item.login_type == 2)
			{
				db.LoginBonusTotalDayLists.Add(info);
			}
			else
			{
				db.LoginBonusDayLists.Add(info);
			}
		}
		return true;
	}

	// 報酬の種類名 (プレゼントと同じ)
	private static string Category(int category)
	{
		switch ((SaveData.ITEM_CATEGORY)category)
		{
		case SaveData.ITEM_CATEGORY.GEM:			return "gem";
		case SaveData.ITEM_CATEGORY.COIN:			return "coin";
		case SaveData.ITEM_CATEGORY.GACHA_P:		return "gacha";
		case SaveData.ITEM_CATEGORY.DIVER:			return "card";
		case SaveData.ITEM_CATEGORY.ITEM:			return "item";
		case SaveData.ITEM_CATEGORY.CARD_SELECTION:	return "custom";
		}
		// Any category number outside the six listed gives null, so info.category can be null.
		return null;
	}
}
