/*
 * Claims a normal mission reward with a POST whose path ends in sc.currentStringParam. That
 * parameter is read when Open runs, so it has to be set beforehand. Done replaces Data, forwards
 * time, token and result code, and succeeds only on SCAPI.RESULT.OK.
 */
using LitJson;

/// <summary>
/// 通常ミッションの報酬受取APIアクセスクラス. 引数はミッションID。
/// 報酬はプレゼントボックスに入る
/// </summary>
public class SCAPI_MissionAcquire_Normal : SCAPI_Base
{
	[System.Serializable]
	public class BaseResult
	{
		public int		RESULT;
		public string	ACCESS_TOKEN_REGEN;
		public long		CURRENT_TIME;
	}

	public static BaseResult Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/mission/acquire/normal/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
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
