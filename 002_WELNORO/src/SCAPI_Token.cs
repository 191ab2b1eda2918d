/*
 * Requests a new access token for the current session and passes it to the base class. Open posts
 * with only the session id, with no "@" token part. Done parses the reply into the static Data
 * and, only when RESULT is 1, passes ACCESS_TOKEN_DATA.access_token to UpdateToken. On any other
 * RESULT the token is left unchanged and Done returns false.
 */
using LitJson;

/// <summary>
/// アクセストークン発行APIアクセスクラス.
/// </summary>
public class SCAPI_Token : SCAPI_Base
{
	public static AccessToken Data;
	
	/// <summary>
	/// アクセストークンの発行
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/accessToken/create/" + sc.SESSION_ID, null);
	}
	
	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<AccessToken>(res);

        UpdateTime(Data.CURRENT_TIME);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            UpdateToken(Data.ACCESS_TOKEN_DATA.access_token);
            return true;
        }
        return false;
	}

    [System.Serializable]
	public class _ACCESS_TOKEN_DATA
	{
		public string session_id;
		public string access_token;
	}

	[System.Serializable]
	public class AccessToken
	{
		public int RESULT;
		public _ACCESS_TOKEN_DATA ACCESS_TOKEN_DATA;
		public long CURRENT_TIME;
	}
}
