/// <summary>
/// 起動のつなぎこみを始める (CONFIG のあと).
/// 通信はせず、セッション・トークン・ログイン・ユーザーデータの API を順番待ちに積む。
/// </summary>
public class SCAPI_Start : SCAPI_Base
{
	public override void Open()
	{
		sc = SingletonMonoBehaviour<ServerClient>.Instance;
		sc.StartSequence();
	}
}
