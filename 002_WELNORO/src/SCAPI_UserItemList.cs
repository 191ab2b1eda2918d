/*
 * Fetches the owned item inventory with a GET request and copies it into SaveData. Done parses the
 * reply into the static Data and applies time and token. On RESULT 1 it rebuilds
 * SaveData.Data.itemList from ITEM_INVENTORY_LIST, but only while
 * ServerClient.Instance.ConnectActive is true. Otherwise the saved list is left as it was, and
 * Done still returns true.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 所有アイテム情報取得APIアクセスクラス.
/// </summary>
public class SCAPI_UserItemList : SCAPI_Base
{
	public static UserItemList Data = new UserItemList();
	
	/// <summary>
	/// 所有アイテム一覧を取得する
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/item/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }
	
	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<UserItemList>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
		{
            case 1:
                SaveData.ItemInfo item;
                if (ServerClient.Instance.ConnectActive) {
                    // Cleared first so that items missing from the reply are dropped and repeated
                    // calls do not duplicate entries. An empty reply list leaves itemList empty.
                    SaveData.Data.itemList.Clear();
					foreach (_ITEM_INVENTORY_LIST data in Data.ITEM_INVENTORY_LIST)
					{
                        item = new SaveData.ItemInfo();
                        // data.id goes to ID and item_id goes to ItemID, and Type is always
                        // "item".
                        item.ID = data.id;
                        item.Type = "item";
                        item.ItemID = data.item_id;
                        item.ItemNum = data.item_amount;
                        SaveData.Data.itemList.Add(item);
                    }
                }
                return true;

            default:
                return false;
		}
	}

    [System.Serializable]
	public class _ITEM_INVENTORY_LIST
	{
		public int id;
		public int user_id;
		public int item_id;
		public string item_name;
		public int item_type;
		public int item_effect;
		public int item_amount;
	}

	[System.Serializable]
	public class UserItemList
	{
        /// <summary>
        /// RESULT defaults to 1 here, so the initial Data reads as success with an empty list
        /// before any reply.
        /// </summary>
        public int RESULT = 1;
        public List<_ITEM_INVENTORY_LIST> ITEM_INVENTORY_LIST = new List<SCAPI_UserItemList._ITEM_INVENTORY_LIST>();
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
