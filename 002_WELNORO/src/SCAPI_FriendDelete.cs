// ---------------------------------------------------------------------
// フレンド削除結果
// ---------------------------------------------------------------------

using LitJson;




public class SCAPI_FriendDelete : SCAPI_Base
{
	// 受け取りデータクラス
	[System.Serializable]
	public class BaseResult
	{
		public int			RESULT;
		public string		ACCESS_TOKEN_REGEN;
		
		public long			CURRENT_TIME;
	}
	public static BaseResult Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		// The target comes only from sc.currentStringParam, appended after
		// SESSION_ID@ACCESS_TOKEN, so it must be set before Open. There is no post body.
		sc.createConnectPost_SID("/friend/delete/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<BaseResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		// RESULT 1 returns true and any other code returns false. SaveData.Data.friendList is not
		// edited here, so it keeps the removed friend until something rebuilds it, such as
		// SCAPI_FriendList.Done.
		switch (Data.RESULT) 
		{
		case 1:	//内容更新
			if (ServerClient.Instance.ConnectActive) 
			{

			}
			return true;
		}
		return false;
	}
}
