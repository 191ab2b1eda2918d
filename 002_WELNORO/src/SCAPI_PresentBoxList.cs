/*
 * Fetches the present box with a GET keyed by session and access token, and maps the JSON reply
 * into nested serializable classes held in the static Data. When the result is OK and ServerClient
 * reports an active connection, Done sorts the entries by id, clears SaveData's present list and
 * adds one PresentInfo per entry. Each entry's type string and amount are derived from
 * item_category. Otherwise the saved list is left unchanged, although OK still returns true.
 */
using System.Collections.Generic;

using LitJson;

public class SCAPI_PresentBoxList : SCAPI_Base
{
    [System.Serializable]
    public class _PRESENT_BOX_LIST
    {
        public long id = 0;
        public int user_id = 0;
        public int present_type = 0;
        public int item_category = 0;// 1:ジェム 2:コイン 3:ガチャポイント 4:モンスター 5:素材
        public int item_icon = 0;
        public int item_id = 0;
        public int gacha_point = 0;
        public int game_coin = 0;
        public int game_gem = 0;
        public int present_status = 0;
        public long created_at = 0;
        public string present_subject = string.Empty;
        public string present_message = string.Empty;
    }
    [System.Serializable]
    public class _PRESENT_COUNT
    {
        public int total = 0;
        public int card = 0;
        public int not_card = 0;
        public _card_detail card_detail;
    }
    [System.Serializable]
    public class _card_detail
    {
        public int diver = 0;
        public int material = 0;
    }
    [System.Serializable]
    public class PresentBox
    {
        public int RESULT = 0;
        public List<_PRESENT_BOX_LIST> PRESENT_BOX_LIST = new List<_PRESENT_BOX_LIST>();
        public _PRESENT_COUNT PRESENT_COUNT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    };
    public static PresentBox Data;

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectGet_SID("/user/presentbox/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
    }
    /// <summary>
    /// Maps a category to a type string; any category not listed here gives null.
    /// </summary>
    private string GetType(_PRESENT_BOX_LIST data)
    {
        switch (data.item_category)
        {
            case (int)SaveData.ITEM_CATEGORY.GEM: return "gem";
            case (int)SaveData.ITEM_CATEGORY.COIN: return "coin";
            case (int)SaveData.ITEM_CATEGORY.GACHA_P: return "gacha";
            case (int)SaveData.ITEM_CATEGORY.DIVER: return "card";
            case (int)SaveData.ITEM_CATEGORY.ITEM: return "item";
            case (int)SaveData.ITEM_CATEGORY.CARD_SELECTION: return "custom";
        }

        return null;
    }
    /// <summary>
    /// Returns the amount of a present: the matching currency field for gem, coin and gacha points,
    /// 1 for a diver or an item, and 0 for card selection or any other category. For example, a GEM
    /// entry with game_gem 100 yields 100.
    /// </summary>
    private int GetNum(_PRESENT_BOX_LIST data)
    {
        switch (data.item_category)
        {
            case (int)SaveData.ITEM_CATEGORY.GEM: return data.game_gem;
            case (int)SaveData.ITEM_CATEGORY.COIN: return data.game_coin;
            case (int)SaveData.ITEM_CATEGORY.GACHA_P: return data.gacha_point;
            case (int)SaveData.ITEM_CATEGORY.DIVER: return 1;
            case (int)SaveData.ITEM_CATEGORY.ITEM: return 1;
        }

        return 0;
    }
    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<PresentBox>(res);

        // Time and token refresh before RESULT is checked, so a failed reply still updates them.
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);

        ResultCode(Data.RESULT);
        if (Data.RESULT == (int)SCAPI.RESULT.OK)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {

                // Sorting comes before the copy, so SaveData receives the presents in descending
                // id order.
                Data.PRESENT_BOX_LIST.Sort(compareId);
                // Clearing first makes the saved list hold only this reply, with no duplicates
                // from earlier fetches.
                SaveData.ClearPresentInfo();
                foreach (var data in Data.PRESENT_BOX_LIST)
                {
                    SaveData.PresentInfo present = new SaveData.PresentInfo();
                    present.ID = data.id;
                    present.Category = data.item_category;
                    present.Type = GetType(data);
                    present.Num = GetNum(data);
                    present.ItemID = data.item_id;
                    present.ItemIcon = data.item_icon;
                    present.Subject = data.present_subject;
                    present.Message = data.present_message;

                    SaveData.AddPresentInfo(present);
                }
            }
            return true;
        }
        return false;
    }

    // IDでソートする.
    private int compareId(_PRESENT_BOX_LIST a, _PRESENT_BOX_LIST b)
    {
        // The arguments are swapped to sort in descending order: ids 3, 7, 5 become 7, 5, 3.
        return b.id.CompareTo(a.id);
    }
}
