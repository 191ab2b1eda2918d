/*
 * Sends the name stored in SaveData.Data.UserName to the server as the new player name. Open
 * URL-escapes the name before adding it to the path. In Done only -9991 returns false; 1, -9112,
 * -9005 and every other code return true, because the default label shares their case.
 */
using LitJson;

/// <summary>
/// プレイヤー名の更新API.
/// </summary>
public class SCAPI_UserName : SCAPI_Base
{
    public static UserName Data = new UserName();

    /// <summary>
    /// プレイヤー名の更新を実行する
    /// </summary>
    public override void Open()
    {
        sc = SingletonMonoBehaviour<ServerClient>.Instance;
        // Escaping stops spaces, "/" and other reserved characters in the name from breaking the
        // path.
        string data = UnityEngine.WWW.EscapeURL(SaveData.Data.UserName);

        sc.createConnectPost_Enc_SID("/user/profile/update/userName/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + data, null);
    }

    /// <summary>
    /// 通信完了通知
    /// </summary>
    /// <param name="res">通信先から返却されたデータ.</param>
    public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<UserName>(res);
        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
		{
            case 1:
                return true;

            case -9991:
                return false;

            case -9112: //ユーザー停止中
            case -9005:
            default:
                return true;
		}
    }

    [System.Serializable]
    public class UserName
	{
		public int RESULT;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
