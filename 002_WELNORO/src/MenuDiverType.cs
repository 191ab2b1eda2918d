/// <summary>
/// ダイバー選択画面 (MenuDiverSelect) の種類. Alias はタイトルの画像 (ダイバーメニューのボタンと同じ文字画像).
/// </summary>
public enum MenuDiverType
{
	[Alias("menu_diver_btntxt_powerup")]	EXPAND,		// 強化
	[Alias("menu_diver_btntxt_parameter")]	PARAM,		// パラメータ強化
	[Alias("menu_diver_btntxt_evolve")]		Evolve,		// 進化
	[Alias("menu_diver_btntxt_team")]		Team,		// パーティ編成
	[Alias("menu_diver_btntxt_leader")]		Leader,		// 属性リーダー
}
