/*
 * Sends a purchase whose path ends in segment 5. On RESULT 1, while ConnectActive is true, it
 * stores diver_inventory_max as CardMax and copies the gift and paid point balances into SaveData.
 * The server time and regenerated token are passed on first, and codes -5004, -5002 and -5001 also
 * return true.
 */
using System;
using LitJson;
using System.Collections.Generic;

public class SCAPI_ShopSkillRecovery : SCAPI_Base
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
	
	public class SkillRecovery
	{
		public int RESULT;
		public _USER_PROFILE_DATA USER_PROFILE_DATA;
		public List<USER_CURRENCY> USER_CURRENCY_LIST = new List<USER_CURRENCY>();
		public string ACCESS_TOKEN_REGEN;
		public long CURRENT_TIME;
	}
	
	public static SkillRecovery Data = new SkillRecovery();
	
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID ("/game/shop/purchase/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN 
				+ "/5", null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<SkillRecovery> (res);
		
		//現在時刻
		UpdateTime (Data.CURRENT_TIME);
		//アクセストークン
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		
		ResultCode (Data.RESULT);
		
		switch (Data.RESULT) 
		{
		case 1:		// 成功
			// With ConnectActive false nothing is saved, but true is still returned.
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive )
			{
				SaveData.GameData save = SaveData.Data;
				save.CardMax = Data.USER_PROFILE_DATA.diver_inventory_max;
				
				// Balances, not amounts, are copied: id 1 goes to GiftPoint and id 3 to BuyPoint,
				// while id 2 and any other id are skipped.
				foreach(SCAPI_ShopSkillRecovery.USER_CURRENCY currency in Data.USER_CURRENCY_LIST )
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
		case -5004:	// ドライバーインベントリ拡張スキル回数0
			return true;
		case -5002:	// ユーザーAP満タン
			return true;
		case -5001:	// 所持ポイント不足
			return true;
		// Any other code returns false; the code remains readable in Data.RESULT.
		default:	// その他失敗
			return false;
		}
	}
}
