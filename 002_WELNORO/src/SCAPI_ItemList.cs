/*
 * Downloads the item master data and turns it into the client's item lookup table. Open sends a
 * GET with the session ID and access token. Done parses the reply into Data and forwards time,
 * token and result code. Only on RESULT 1 does it replace the table's contents. A failed reply
 * leaves the old table as it was, although Data then holds the failed reply.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// アイテムのゲームデータ取得APIアクセスクラス.
/// 受け取った一覧で ServerClientDB.ItemInfoTable を作り直す。
/// </summary>
public class SCAPI_ItemList : SCAPI_Base
{
	[System.Serializable]
	public class ITEM
	{
		public int		id;
		public string	item_name;
		public string	item_description;
		public int		item_icon;
		public int		item_effect;
	}

	[System.Serializable]
	public class _GAME_DATA
	{
		public List<ITEM> gameDataItem = new List<ITEM>();
	}

	[System.Serializable]
	public class ItemList
	{
		public int			RESULT;
		public _GAME_DATA	GAME_DATA = new _GAME_DATA();
		public string		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}

	/// <summary>
	/// Created up front with an empty list, so lookups before the first reply find nothing.
	/// </summary>
	public static ItemList Data = new ItemList();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/gamedata/item/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ItemList>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		if (Data.RESULT != 1)
		{
			return false;
		}

		Dictionary<int, ServerClientDB.ItemInfo> table = SingletonMonoBehaviour<ServerClientDB>.Instance.ItemInfoTable;
		// Cleared first, so items the server no longer lists drop out instead of lingering.
		table.Clear();
		foreach (ITEM item in Data.GAME_DATA.gameDataItem)
		{
			ServerClientDB.ItemInfo info = new ServerClientDB.ItemInfo();
			info.id = item.id;
			info.item_name = item.item_name;
			info.item_description = item.item_description;
			info.item_icon = item.item_icon;
			info.item_effect = item.item_effect;
			// Indexer assignment rather than Add, so a repeated id in the reply overwrites the
			// earlier entry instead of throwing.
			table[item.id] = info;
		}
		return true;
	}
}
