/*
 * Loads the point-exchange catalogue and the player's point balance from the server into the save
 * data. Open posts to the list path. Done parses the reply, and on RESULT 1 with an active
 * connection it stores POINT_BALANCE and rebuilds SaveData.Data.ExchangeItemList through
 * setItemList. Done refreshes server time but does not call UpdateToken, and it returns true
 * whatever RESULT holds.
 */
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ExchangeItemList : SCAPI_Base
{
    [Serializable]
    public class _diver_info
    {
        public int id;
        public int category_id;
        public string name;
        public int rarity;
        public int cost;
        public int grow_type;
        public int attribution;
        public int base_life;
        public int base_attack;
        public int base_heal;
        public int max_level;
        public int diver_skill_level;
        public int diver_overdive;
        public int diver_param_promote_atk;
        public int diver_param_promote_life;
        public int diver_param_promote_heal;
        public int custom_od_skill_release_count;
        /// <summary>
        /// These start as an empty list and an empty custom skill object, so items whose JSON omits
        /// them still pass non-null values to setItemList.
        /// </summary>
        public List<DiversData.JSON_OverDiveSkill> overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
        public DiversData.JSON_CustomOverDiveSkill customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
    }

    [Serializable]
    public class _exchange_item_info
    {
        public int shop_item_id;
        public string shop_item_name;
        public string shop_item_description;
        public string present_subject;
        public string present_message;
        public int present_item_category;
        public int present_item_icon;
        public int present_item_id;
        public int present_item_level;
        public int present_item_amount;
        public int present_game_gem;
        public int present_game_coin;
        public int present_gacha_point;
        public int shop_item_price;
        public int purchase_limit_count;
        public int purchase_limit_multiple_count;
        public int sale_flag;
        public int order_no;
        public int event_item_price;
        public int user_purchase_count;
        public long shop_end_at;
        /// <summary>
        /// Initialized so setItemList can read diver_info for items that carry no diver, getting
        /// zeros instead of a null reference.
        /// </summary>
        public _diver_info diver_info = new _diver_info();
    }

    [Serializable]
    public class ExchangeItemList
    {
        public int RESULT;
        public int POINT_BALANCE;
        public List<_exchange_item_info> POINT_EXCHANGE_ITEM_LIST;
        public long CURRENT_TIME;
    }
    /// <summary>
    /// Stays null until the first Done.
    /// </summary>
    public static ExchangeItemList Data;

    /// <summary>
    /// Replaces the whole saved list. It is cleared first, then one ExchangeItemInfo is appended
    /// per entry in reply order, so an empty input leaves no items saved. The list passed in must
    /// be non-null, since its Count is read.
    /// </summary>
    public void setItemList(List<_exchange_item_info> list)
    {   
        SaveData.Data.ExchangeItemList.Clear();
        for (int i = 0; i < list.Count; i++)
        {
            _exchange_item_info info = list[i];
            ExchangeItemInfo eii = new ExchangeItemInfo();
            {
                eii.title = info.shop_item_name;
                eii.content = info.shop_item_description;
                eii.price = info.shop_item_price;
                // sale takes event_item_price, while sale_flag goes separately to bSale.
                eii.sale = info.event_item_price;
                eii.maximum = info.purchase_limit_count;
                // remain holds user_purchase_count as received; nothing here subtracts it from
                // maximum.
                eii.remain = info.user_purchase_count;
                eii.itemType = info.present_item_category;
                eii.itemIcon = info.present_item_icon;
                // diverID takes present_item_id whatever the item category, while itemID takes
                // shop_item_id.
                eii.diverID = info.present_item_id;
                eii.itemID = info.shop_item_id;
                eii.diverLevel = info.present_item_level;
                eii.diverOverdiveCount = info.diver_info.diver_overdive;
                eii.diverSkillLevel = info.diver_info.diver_skill_level;
                eii.diverParamPromoteAtk = info.diver_info.diver_param_promote_atk;
                eii.diverParamPromoteLife = info.diver_info.diver_param_promote_life;
                eii.diverParamPromoteHeal = info.diver_info.diver_param_promote_heal;
                eii.custom_od_skill_release_count = info.diver_info.custom_od_skill_release_count;
                // These two lines assign references, so each ExchangeItemInfo shares its skill
                // list and custom skill object with the parsed Data.
                eii.overdiveSkill = info.diver_info.overdiveSkill;
                eii.customOverdiveSkill = info.diver_info.customOverdiveSkill;
                eii.bSale = info.sale_flag;
                // The raw shop_end_at value is turned into a date through
                // ServerClient.GetDateTime.
                eii.endAt = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(info.shop_end_at);
            }
            SaveData.Data.ExchangeItemList.Add(eii);
        }
    }

    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_SID("/game/pointexchange/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
    }

    public override bool Done(string res)
    {
        Data = JsonMapper.ToObject<ExchangeItemList>(res);
        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
            {
                // The balance and list are written only while ConnectActive is set; otherwise the
                // saved values stay as they were.
                SaveData.Data.ExChangePoint = Data.POINT_BALANCE;
                setItemList(Data.POINT_EXCHANGE_ITEM_LIST);
            }

            return true;
        }
        return true;
    }
}
