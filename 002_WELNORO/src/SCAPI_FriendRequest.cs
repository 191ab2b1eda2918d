// ---------------------------------------------------------------------
// フレンド申請結果
// ---------------------------------------------------------------------

using LitJson;

public class SCAPI_FriendRequest : SCAPI_Base
{
	// 受け取りデータクラス
	[System.Serializable]
	public class BaseResult
	{
		public int 		RESULT;
		public string 	ACCESS_TOKEN_REGEN;
		
		public long 	CURRENT_TIME;
	}
	public static BaseResult Data;

	public override void Open()
	{
		sc = ServerClient.Instance;
		// The request target is sc.currentStringParam, appended after SESSION_ID@ACCESS_TOKEN. The
		// post has no body.
		sc.createConnectPost_SID("/friend/request/create/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
	
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<BaseResult>(res);
		
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		
		ResultCode(Data.RESULT);
		// Done returns false only for -9991. RESULT 1, -3003, -9003 and every other code return
		// true; for example, -3003 falls through to default and yields true.
		switch (Data.RESULT) 
		{
		case 1:	//申請完了
			if (ServerClient.Instance.ConnectActive) 
			{
			}
			return true;
		case -9991: //既に申請済み
        	return false;
		case -3003: //もうとれない
		case -9003: //もうとれない
		default:
			return true;
		}
	}
}
