/*
 * Purchases the item named by the path tail taken from sc.currentStringParam, so the caller must
 * set that string before Open. On RESULT 1 with ConnectActive true, Done copies the gift and paid
 * point balances into SaveData. Codes -5002 and -5001 also return true, and all other codes return
 * false.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SCAPI_ShopItem : SCAPI_Base
{
	[System.Serializable]
	public class _USER_PROFILE_DATA
	{
		public int user_id;
		public string user_name;
		public int ap;
		public int ap_max;
		public long ap_recovery_at;
		public double ap_recovery_interval;
		public int diver_inventory_max;
	}
	
	[System.Serializable]
	public class USER_CURRENCY
	{
		public int currency_id;
		public int currency_amount;
		public int currency_balance;
	}
	
	[System.Serializable]
	public class ShopContinue
	{
		public int RESULT = 1;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static ShopContinue Data = new ShopContinue();
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// currentStringParam is appended as-is after a slash, so it can carry several path
		// segments if it contains slashes.
		sc.createConnectPost_SID ("/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" 
				+ sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ShopContinue> (res);
		
		//現在時刻
		UpdateTime (Data.CURRENT_TIME);
		//アクセストークン
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT) 
		{
			case 1:		// 成功
				if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
				{
					SaveData.GameData save = SaveData.Data;
					foreach(SCAPI_ShopItem.USER_CURRENCY currency in Data.USER_CURRENCY_LIST )
					{
						switch (currency.currency_id) 
						{
							case 1:	// ギフトポイント
								save.GiftPoint = currency.currency_balance;
								break;
							case 2:	// ボーナスポイント
								break;
							case 3: // 有料ポイント
								save.BuyPoint = currency.currency_balance;
								break;
						}
					}
				}
				return true;
			case -5002:	// ユーザーAP満タン
				return true;
			case -5001:	// 所持ポイント不足
				return true;
			default:	// その他失敗
				return false;
		}	
	}
}
