/*
 * Reports a viewed mission as achieved with a POST whose path ends in sc.currentStringParam, which
 * must be set before Open runs. Done replaces Data, forwards time, token and result code, and
 * succeeds only on SCAPI.RESULT.OK.
 */
using LitJson;

/// <summary>
/// 閲覧ミッションの達成APIアクセスクラス. 引数は達成条件の種類とミッションID。
/// </summary>
public class SCAPI_MissionPost : SCAPI_Base
{
	[System.Serializable]
	public class BaseResult
	{
		public int		RESULT;
		public string	ACCESS_TOKEN_REGEN;
		public long		CURRENT_TIME;
	}

	/// <summary>
	/// 最初の返信までは RESULT 0 (未受信)
	/// </summary>
	public static BaseResult Data = new BaseResult();

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/mission/post/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<BaseResult>(res);
		UpdateTime(Data.CURRENT_TIME);
		UpdateToken(Data.ACCESS_TOKEN_REGEN);
		ResultCode(Data.RESULT);

		return Data.RESULT == (int)SCAPI.RESULT.OK;
	}
}
