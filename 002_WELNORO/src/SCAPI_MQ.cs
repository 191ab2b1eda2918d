/*
 * Fetches the notice messages with a GET carrying the session ID and access token. Done stores the
 * parsed reply in the static Data, which is null before the first reply. It forwards time, token
 * and result code, and succeeds only on RESULT 1.
 */
using System.Collections.Generic;
using LitJson;

/// <summary>
/// お知らせ (ホームに流す告知) 取得APIアクセスクラス.
/// </summary>
public class SCAPI_MQ : SCAPI_Base
{
	[System.Serializable]
	public class _MQ_NOTICE
	{
		public string notice_message;
	}

	[System.Serializable]
	public class MQ
	{
		public int					RESULT;
		public List<_MQ_NOTICE>		MQ_NOTICE_LISTS;
		public string				ACCESS_TOKEN_REGEN;
		public long					CURRENT_TIME;
	}

	public static MQ Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet_SID("/event/mq/get/list/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<MQ>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
