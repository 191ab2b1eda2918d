/*
 * Fetches the shop catalogue and, on RESULT 1, rebuilds ServerClientDB.ShopItemLists from it, with
 * one ShopItemInfo per entry in reply order. Only the server time is passed on; the reply type has
 * no regenerated-token field, so UpdateToken is not called.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SCAPI_ShopItemList : SCAPI_Base
{
	[Serializable]
	public class _SHOP_ITEM
	{
		public int id;
		public int item_id;
		public int item_icon;
		public int item_price;
		public string item_name_display;
		public int item_price_display;
		public int item_amount;
		public int item_immediately_flag;
		public int sell_flag;
		public int shop_display_flag;
		public int item_order;
		public int purchase_limit;
		public int item_amount_hold;
		public string label_text;
		public string label_text_unit;
	}

	[Serializable]
	public class ShopItemList
	{
		public int RESULT;
		public List<_SHOP_ITEM> SHOP_ITEM_LIST;
		public long CURRENT_TIME;
	}

	/// <summary>
	/// Holds the last parsed reply; null before the first Done.
	/// </summary>
	public static ShopItemList Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/game/shop/list/get/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ShopItemList> (res);

		//現在時刻
		UpdateTime (Data.CURRENT_TIME);

		ResultCode (Data.RESULT);

		if (Data.RESULT == 1) 
		{
			ServerClientDB server = SingletonMonoBehaviour<ServerClientDB>.Instance;
			
			// Cleared only after a successful reply, so a failed fetch keeps the previous
			// catalogue. Clearing first stops entries from piling up across fetches.
			server.ShopItemLists.Clear();

			// SHOP_ITEM_LIST must be present when RESULT is 1; an empty list leaves ShopItemLists
			// empty.
			foreach(var item in Data.SHOP_ITEM_LIST)
			{
				ServerClientDB.ShopItemInfo shop = new ServerClientDB.ShopItemInfo();
				shop.id = item.id;
				shop.item_id = item.item_id;
				shop.item_icon = item.item_icon;
				shop.item_price = item.item_price;
				shop.item_price_display = item.item_price_display;
				shop.item_amount = item.item_amount;
				shop.item_immediately_flag = item.item_immediately_flag;
				shop.sell_flag = item.sell_flag;
				shop.shop_display_flag = item.shop_display_flag;
				shop.item_order = item.item_order;
				shop.purchase_limit = item.purchase_limit;
				shop.item_name_display = item.item_name_display;
				// The server's item_amount_hold is stored under the name item_have.
				shop.item_have = item.item_amount_hold;
				shop.label_text = item.label_text;
				shop.label_text_unit = item.label_text_unit;

				server.ShopItemLists.Add(shop);
			}

			return true;
		} 
		return false;
	}
}
