/// <summary>
/// 交換所の絞り込み. 値は絞り込みボタンの番号 (0 がすべて), 別名は表示する文言のキー
/// </summary>
public enum FILTER_EXCHANGE
{
	[Alias("ms_filter_diver")]				ALL = 0,	// すべて
	[Alias("ms_filter_exchange_like")]		LIKE,		// セール中・残りあり
	[Alias("ms_filter_exchange_reinforce")]	RAINFORCE,	// 強化素材
	[Alias("ms_filter_exchange_evolve")]	EVOLVE,		// 進化素材
	[Alias("ms_filter_exchange_skill")]		SKILL,		// スキル素材
	[Alias("ms_filter_exchange_param")]		PARAM,		// パラメータ強化素材
}
