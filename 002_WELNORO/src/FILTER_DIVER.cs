/// <summary>
/// ダイバーの種類での絞り込み. 値は DiversData.DiverData.category_id + 1
/// (category: diver / grow_exp / grow_skill / grow_evolve / grow_param の順)
/// </summary>
public enum FILTER_DIVER
{
	NORMAL			= 2,	// grow_exp: 強化素材
	SKILL			= 3,	// grow_skill: スキル素材
	EVOLVE			= 4,	// grow_evolve: 進化素材
	OVERDIVE_LIMIT	= 5,	// grow_param: パラメータ強化素材
}
