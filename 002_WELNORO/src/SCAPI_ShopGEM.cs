/*
 * Sends a purchase whose path ends in segment 10 and, on RESULT 1, copies the AP recovery timing
 * and the currency balances from the reply into SaveData. Unlike the switch-based shop classes,
 * every code except 1 returns false.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class SCAPI_ShopGEM : SCAPI_Base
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
	public class ShopGEM
	{
		/// <summary>
		/// Defaults to 1 until the first reply replaces Data.
		/// </summary>
		public int RESULT = 1;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static ShopGEM Data = new ShopGEM();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
				+ "/10", null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<ShopGEM> (res);

		//現在時刻
		UpdateTime (Data.CURRENT_TIME);
		//アクセストークン
		UpdateToken (Data.ACCESS_TOKEN_REGEN);

		ResultCode (Data.RESULT);

		if (Data.RESULT == 1) 
		{
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.GameData save = SaveData.Data;
				save.ap_recovery_at = Data.USER_PROFILE_DATA.ap_recovery_at;
				// The server interval is multiplied by 1000 before it is saved; for example, 300
				// arrives and 300000 is stored. ap_recovery_at is copied unchanged.
				save.ap_recovery_interval = Data.USER_PROFILE_DATA.ap_recovery_interval * 1000.0;
				
				// Id 1 sets GiftPoint and id 3 sets BuyPoint from the balance; other ids are
				// ignored.
				foreach(SCAPI_ShopGEM.USER_CURRENCY currency in Data.USER_CURRENCY_LIST )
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
		} 
		return false;
	}	
}
