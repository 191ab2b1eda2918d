/*
 * Buys a continue through the shop purchase path, using segment 3 followed by stage arguments
 * taken from GlobalParamObject. On success it updates the gift and paid point balances in SaveData
 * from the reply. Open reads SpecialStageType and the stage and event IDs, so those must be set
 * before it runs.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;

public class SCAPI_ShopContinue : SCAPI_Base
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
		/// <summary>
		/// Defaults to 1, the success code Done checks for, until a reply replaces Data.
		/// </summary>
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
		GlobalParamObject gpo = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		
		string args = string.Empty;
		// Each case builds three slash-separated values. For example, type 0 with stageNo 12
		// yields 1/12/0, so the path ends in /3/1/12/0. Case 3 puts EventMasterID before
		// EventStageID, unlike cases 1 and 2. Any other type leaves args empty, and the path then
		// ends in /3/.
		switch(gpo.SpecialStageType)
		{
			case 0:	//メインステージ
				args = string.Format("1/{0}/0", gpo.stageNo);
				break;
			case 1:	//レイドモード
				args = string.Format("3/{0}/{1}", gpo.EventStageID, gpo.EventMasterID);
				break;
			case 2: //スペシャルステージ
				args = string.Format("2/{0}/{1}", gpo.EventStageID, gpo.EventMasterID);
				break;
			case 3: //スコアレイド
				args = string.Format("4/{0}/{1}", gpo.EventMasterID, gpo.EventStageID);
				break;
		}
		

		sc.createConnectPost_SID ("/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/3/" 
				+ args, null);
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
				// Only currency balances are copied here, and only while ConnectActive is true;
				// Done returns true either way.
				if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
				{
					SaveData.GameData save = SaveData.Data;
					foreach(SCAPI_ShopContinue.USER_CURRENCY currency in Data.USER_CURRENCY_LIST )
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
			// -5002 and -5001 also return true with save data untouched; the code stays in
			// Data.RESULT.
			case -5002:	// ユーザーAP満タン
				return true;
			case -5001:	// 所持ポイント不足
				return true;
			default:	// その他失敗
				return false;
		}	
	}
}
