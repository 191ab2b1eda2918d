// ---------------------------------------------------------------------
// フレンド申請拒否
// ---------------------------------------------------------------------

using LitJson;

public class SCAPI_FriendDecline : SCAPI_Base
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
		// The path is SESSION_ID@ACCESS_TOKEN followed by sc.currentStringParam, which must be set
		// before Open. The post has no body.
		sc.createConnectPost_SID("/friend/request/decline/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<BaseResult>(res);
		
		// Time and token are updated from every parsed response, including failed ones. Only
		// RESULT 1 makes Done return true, and no local list is changed here.
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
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
