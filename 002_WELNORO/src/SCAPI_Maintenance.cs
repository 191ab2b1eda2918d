/*
 * Asks the maintenance server, by device ID and app version, whether the service is available.
 * Done stores the reply in Data and forwards only time and result code, because no token comes
 * back. It succeeds only for RESULT 1.
 */
using LitJson;

/// <summary>
/// メンテナンス確認APIアクセスクラス.
/// メンテナンス用サーバに聞き、メンテナンス中ならエラー (RESULT が 1 以外) が返る。
/// </summary>
public class SCAPI_Maintenance : SCAPI_Base
{
	[System.Serializable]
	public class Maintenance
	{
		public int		RESULT;
		public long		CURRENT_TIME;
	}

	public static Maintenance Data;

	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectGet(sc.maintenance_url + "/maintenance/" + DeviceID() + "/" + ServerClient.AppVersion, null);
	}

	public override bool Done(string res)
	{
		Data = JsonMapper.ToObject<Maintenance>(res);
		UpdateTime(Data.CURRENT_TIME);
		ResultCode(Data.RESULT);

		return Data.RESULT == 1;
	}
}
