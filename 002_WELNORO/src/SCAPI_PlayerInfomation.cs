/*
 * Fetches the player's profile and copies it into SaveData.Data. Done forwards the time, token and
 * result to the base class. Only on RESULT 1 with an active connection does it update the user ID,
 * rank, experience, coins, gacha points, diver inventory limit and exchange point balance.
 */
using UnityEngine;
using LitJson;

public class SCAPI_PlayerInfomation : SCAPI_Base
{
	[System.Serializable]
	public class PlayerInfomation
	{
		public int			RESULT;
		public int			USER_ID;
		public int			RANK;
		public int			EXP;
		public int			GEM;
		public int			POINT;
		public int			COIN;
		public int			DIVER_INVENTORY_MAX;
		public int			GODDESS_INVENTORY_MAX;
		public int			GODDESS_COUNT;
		public string 		ACCESS_TOKEN_REGEN;
		public long			CURRENT_TIME;
		public int			EXCHANGE_POINT_BALANCE;
		public int			EXCHANGE_POINT_SALE_FLAG;
	}	

	public static SCAPI_PlayerInfomation.PlayerInfomation Data;

	public SCAPI_PlayerInfomation ()
	{
		
	}
	
	public override void Open ()
	{
		sc = ServerClient.Instance;

		sc.createConnectGet_SID ("/user/profile/playerInfo/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}
	
	public override bool Done (string res)
	{
		Data = JsonMapper.ToObject<SCAPI_PlayerInfomation.PlayerInfomation> (res);
		UpdateTime (Data.CURRENT_TIME);
		UpdateToken (Data.ACCESS_TOKEN_REGEN);
		ResultCode (Data.RESULT);
		
		if (Data.RESULT == 1) {
			if (ServerClient.Instance.ConnectActive) {
				
				SaveData.GameData gd = SaveData.Data;
				gd.USER_ID = Data.USER_ID;
				gd.playerRank = Data.RANK;
				gd.Exp = Data.EXP;
				gd.Money = Data.COIN;
				gd.GachaPoint = Data.POINT;
				gd.CardMax = Data.DIVER_INVENTORY_MAX;
				gd.ExChangePoint = Data.EXCHANGE_POINT_BALANCE;
				// Any positive sale flag turns on the exchange shop sale, so 2 counts the same as
				// 1, and zero or below turns it off. GEM and the goddess fields are parsed but not
				// stored.
				gd.bSaleExShop = (Data.EXCHANGE_POINT_SALE_FLAG > 0)? true: false;
			}
			return true;
		}
		return false;
	}
}
