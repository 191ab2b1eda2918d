namespace Gallerex.GALLANO {
/// <summary>
/// クライアントサーバー選別定数群。
/// </summary>
public enum ENV_TYPE
{
	/// <summary>
	/// サンドボックスサーバー。膨大なデータが元データとして存在。スペック複製の為の再現性と試験向け。
	/// </summary>
	SAND = 0,

	/// <summary>
	/// トライアルサーバー。公開サーバーの初期状態近似。シミュレータ試験向け。
	/// </summary>
	TRIAL = 1,

	/// <summary>
	/// エキスポサーバー。公開サーバーの最新状態。
	/// </summary>
	EXPO = 2,

	/// <summary>
	/// 公開サーバー。商用運用リリース
	/// </summary>
	PRODUCTION = 3,
}
}
