/// <summary>
/// 期間限定・デイリーミッションの報酬受取APIアクセスクラス. 引数は日とミッションID。
/// 返信と報酬の扱いは通常ミッションと同じ (プレゼントボックスに入る)
/// </summary>
public class SCAPI_MissionAcquire_Term : SCAPI_MissionAcquire_Normal
{
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		// Only the path differs; Done, Data and the parameter handling come from the normal
		// mission class.
		sc.createConnectPost_SID("/user/mission/acquire/term/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}
}
