/*
 * Sets the transfer password and receives a transfer code in return. Open posts the escaped
 * password through createConnectPost_Enc_SID. Done parses the reply into the static Data and
 * applies time and token. On RESULT 1 it stores TRANSFER_CODE in sc.TRANSFER_CODE and calls
 * OnSuccess. For the five listed error codes it calls OnError but still returns true, and other
 * codes return false without either callback.
 */
using LitJson;

/// <summary>
/// 引継ぎコード発行APIアクセスクラス.
/// </summary>
public class SCAPI_TransferCode : SCAPI_Base
{
	public static TransferCode Data;
	
	/// <summary>
	/// 引継ぎパスワードを設定し引継ぎコードを発行する
	/// </summary>
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
        sc.createConnectPost_Enc_SID("/user/transfer/update/password/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + UnityEngine.WWW.EscapeURL(sc.TRANSFER_PASSWORD), null);
    }
	
	/// <summary>
	/// 通信完了通知
	/// </summary>
	/// <param name="res">通信先から返却されたデータ.</param>
	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<TransferCode>(res);

        UpdateTime(Data.CURRENT_TIME);
        UpdateToken(Data.ACCESS_TOKEN_REGEN);
        ResultCode(Data.RESULT);

        switch (Data.RESULT)
		{
            case 1:
                // Stored before OnSuccess runs, so the callback can already read the new code.
                sc.TRANSFER_CODE = Data.TRANSFER_CODE;
                if (OnSuccess != null) OnSuccess();
                return true;

            case -9002:
            case -9001:
            case -9999:
            case -9112:
            case -1312:
                if (OnError != null) OnError();
                return true;
            default:
                return false;
		}
	}

	[System.Serializable]
	public class TransferCode
	{
		public int RESULT;
		public string TRANSFER_CODE;
		public long TRANSFER_EXPIRE;
        public string ACCESS_TOKEN_REGEN;
        public long CURRENT_TIME;
    }
}
