/// <summary>
/// アイテム使用APIアクセスクラス.
/// currentStringParam は "インベントリID/個数" (ステージで使うときは "/使用種別/ステージID/イベントID" が続く)。
/// 返信はショップ購入と同じ形で、通貨の残高を更新する。
/// </summary>
public class SCAPI_ItemUse : SCAPI_ShopItem
{
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.createConnectPost_SID("/user/item/use/" + sc.SESSION_ID + "@" + sc.ACCESS_TOKEN + "/" + sc.currentStringParam, null);
	}

	/// <summary>
	/// OnSuccess fires only when RESULT is 1, after the shop purchase handling in base.Done. The
	/// value returned is the one base.Done gave.
	/// </summary>
	public override bool Done(string res)
	{
		bool done = base.Done(res);
		if (Data.RESULT == 1)
		{
			OnSuccess.Exec();
		}
		return done;
	}
}
