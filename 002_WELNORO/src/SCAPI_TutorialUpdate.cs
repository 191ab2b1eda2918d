/*
 * Reports tutorial completion to the server with a post that carries only the session id and
 * token. Done parses the reply into the static Data, applies CURRENT_TIME and ACCESS_TOKEN_REGEN,
 * reports the code, and returns true only for RESULT 1.
 */
using LitJson;

/// <summary>
/// チュートリアル完了報告APIアクセスクラス.
/// </summary>
public class SCAPI_TutorialUpdate : SCAPI_Base
{
	public static TutorialUpdate Data;
	
	/// <summary>
	/// チュートリアル完了報告
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/game/tutorial/update/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN, null);
	}
	
	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<TutorialUpdate>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        if (Data.RESULT == 1)
        {
            return true;
        }
        return false;
	}

	[System.Serializable]
	public class TutorialUpdate
	{
		public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
