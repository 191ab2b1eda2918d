/*
 * Sends a transfer code and password together with device details and, on success, switches to the
 * session id the server returns. Open URL-escapes the code and password and posts through
 * createConnectPost_Enc_SID. Done writes the new session id to SessionDataPath. It returns true
 * both for success and for the listed error codes, and false for any other code.
 */
using LitJson;

/// <summary>
/// 引継ぎDBアクセスAPIアクセスクラス.
/// </summary>
public class SCAPI_Transfer : SCAPI_Base
{
	public static Transfer Data;
	
	/// <summary>
	/// 引継ぎDBに接続しデータを取得する
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// The segments come in this order, separated by "/": S@T, the escaped code, the escaped
		// password, DeviceID, LanguageID, MarketID, DeviceUUID and PushRegistrationID. Escaping
		// stops a "/" inside the code or password from splitting the path.
		sc.createConnectPost_Enc_SID("/user/transfer/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + UnityEngine.WWW.EscapeURL(sc.TRANSFER_CODE) + "/" + UnityEngine.WWW.EscapeURL(sc.TRANSFER_PASSWORD) + "/" + DeviceID() + "/" + LanguageID() +"/" + MarketID() +"/" + DeviceUUID() + "/" + PushRegistrationID(), null);
	}
	
	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Transfer>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
		{
            case 1:
				//新規発行したセッションIDをコード内に適用させる
				sc.SESSION_ID = Data.NEW_SESSION_ID;
				// ファイルに保存し次に使ってもらう
				System.IO.StreamWriter sw = new System.IO.StreamWriter(sc.SessionDataPath);
				// The file holds just the session id line, because StreamWriter with a path
				// overwrites an existing file.
				sw.WriteLine(sc.SESSION_ID);
				//ファイルが開いている場合は必ず閉じる。
				sw.Close();
				sw.Dispose();
                return true;

            // エラーコード -1305（DB接続エラー）,-1304（ログインしていない）
            //            -1301（更新失敗）、 -9002、-9001（バージョンチェックエラー）
            //            -9112（ユーザー停止中）,-1312（セッションが見つからない）
            // は、走査不可能な状態であることを表す
            case -1305:
            case -1304:
            case -1301:
            case -9002:
            case -9001:
            case -9112:
            case -1312:
                return true;

            // Any code not listed, including 0, returns false.
            default:
                return false;
		}
	}

	[System.Serializable]
	public class Transfer
	{
		public int RESULT;
		public string NEW_SESSION_ID;
		public int USER_ID;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
