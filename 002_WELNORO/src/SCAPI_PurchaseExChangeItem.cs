/*
 * Buys an item from the point exchange shop and refreshes the local shop state from the reply.
 * Open posts the current parameter string. Done parses the success shape and forwards the time,
 * token and result to the base class. On RESULT 1 with an active connection it stores the new
 * point balance and rebuilds SaveData.Data.ExchangeItemList. Any other result parses the same
 * reply again as PurchaseExChangeItemError, so the error message can be read from DataError.
 */
using UnityEngine;
using System.Collections.Generic;
using LitJson;

public class SCAPI_PurchaseExChangeItem : SCAPI_Base
{
	[System.Serializable]
	public class _diver_info
	{
		public int		id;
		public int		category_id;
		public string	name;
		public int		rarity;
		public int		cost;
		public int		grow_type;
		public int		attribution;
		public int		base_life;
		public int		base_attack;
		public int		base_heal;
		public int		max_level;
		public int		diver_skill_level;
		public int			diver_overdive;
		public int			diver_param_promote_atk;
		public int			diver_param_promote_life;
		public int			diver_param_promote_heal;
		public int			custom_od_skill_release_count;
		public List<DiversData.JSON_OverDiveSkill>	overdiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public DiversData.JSON_CustomOverDiveSkill	customOverdiveSkill = new DiversData.JSON_CustomOverDiveSkill();
	}

	[System.Serializable]
	public class _POINT_EXCHANGE_ITEM_LIST_AFTER
	{
		public int			shop_item_id;
		public string		shop_item_name;
		public string		shop_item_description;
		public string		present_subject;
		public string		present_message;
		public int			present_item_category;
		public int			present_item_icon;
		public int			present_item_id;
		public int			present_item_level;
		public int			present_item_amount;
		public int			present_game_gem;
		public int			present_game_coin;
		public int			present_gacha_point;
		public int			shop_item_price;
		public int			purchase_limit_count;
		public int			purchase_limit_multiple_count;
		public int			sale_flag;
		public int			order_no;
		public int			event_item_price;
		public int			user_purchase_count;
		/// <summary>
		/// Starts non-null so that setItemList can read the diver_info fields even when the JSON
		/// entry leaves them out.
		/// </summary>
		public _diver_info	diver_info = new _diver_info();
		public long			shop_end_at;
	}

	/// <summary>
	/// Describes what the purchase granted. It is parsed into Data, but this class does not apply
	/// it.
	/// </summary>
	public class _PURCHASED_ITEM
	{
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
		public int count;
	}

	public class PurchaseExChangeItem
	{
		public int			RESULT;
		public List<_POINT_EXCHANGE_ITEM_LIST_AFTER> POINT_EXCHANGE_ITEM_LIST_AFTER;
		public _PURCHASED_ITEM PURCHASED_ITEM;
		public int			POINT_BALANCE_AFTER;
		public string 		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
	}

	public class PurchaseExChangeItemError
	{
		public int			RESULT;
		public string		ERROR_MESSAGE;
		public long			CURRENT_TIME;
	}

	public static SCAPI_PurchaseExChangeItem.PurchaseExChangeItem Data;
	/// <summary>
	/// Set only when Done sees a result other than 1. After a success it keeps its previous value.
	/// </summary>
	public static SCAPI_PurchaseExChangeItem.PurchaseExChangeItemError DataError;

	public SCAPI_PurchaseExChangeItem ()
	{
		
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;

		sc.createConnectPost_SID ("/game/pointexchange/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	/// <summary>
	/// Replaces the whole exchange list, keeping the server's order. diverID and diverLevel come
	/// from the present fields, and the other diver values come from diver_info. The overdiveSkill
	/// list is shared with the parsed entry, not copied.
	/// </summary>
	public void setItemList( List<_POINT_EXCHANGE_ITEM_LIST_AFTER> list )
	{
		SaveData.Data.ExchangeItemList.Clear ();
		for (int i = 0; i < list.Count; ++i) {
			_POINT_EXCHANGE_ITEM_LIST_AFTER it = list [i];
			ExchangeItemInfo info = new ExchangeItemInfo ();
			info.title = it.shop_item_name;
			info.content = it.shop_item_description;
			info.price = it.shop_item_price;
			info.sale = it.event_item_price;
			info.maximum = it.purchase_limit_count;
			info.remain = it.user_purchase_count;
			// プレゼント情報
			info.itemType = it.present_item_category;
			info.itemIcon = it.present_item_icon;
			info.diverID = it.present_item_id;
			info.itemID = it.shop_item_id;
			info.diverLevel = it.present_item_level;
			info.diverOverdiveCount = it.diver_info.diver_overdive;
			info.diverSkillLevel = it.diver_info.diver_skill_level;
			info.diverParamPromoteAtk	= it.diver_info.diver_param_promote_atk;
			info.diverParamPromoteLife	= it.diver_info.diver_param_promote_life;
			info.diverParamPromoteHeal	= it.diver_info.diver_param_promote_heal;
			info.custom_od_skill_release_count	= it.diver_info.custom_od_skill_release_count;
			info.overdiveSkill			= it.diver_info.overdiveSkill;
			info.customOverdiveSkill	= it.diver_info.customOverdiveSkill;
			info.bSale = it.sale_flag;
			info.endAt = ServerClient.Instance.GetDateTime (it.shop_end_at);
			SaveData.Data.ExchangeItemList.Add (info);
		}
	}

	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_PurchaseExChangeItem.PurchaseExChangeItem> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		if (Data.RESULT == 1) {
			if (ServerClient.Instance.ConnectActive) {

				SaveData.Data.ExChangePoint = Data.POINT_BALANCE_AFTER;
				setItemList( Data.POINT_EXCHANGE_ITEM_LIST_AFTER );
			}
			return true;
		} 
		// The error shape is parsed from the same reply string. Its RESULT and CURRENT_TIME are
		// not forwarded to the base class a second time.
		DataError = JsonMapper.ToObject<SCAPI_PurchaseExChangeItem.PurchaseExChangeItemError> (res);
		return false;
	}
}
