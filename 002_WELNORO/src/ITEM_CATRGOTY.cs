/// <summary>
/// 報酬やプレゼントのアイテムの種類 (サーバの item_category / reward_category). 1 から 3 はアイテム ID と同じ.
/// </summary>
public enum ITEM_CATRGOTY
{
	NONE			= 0,
	GEM				= 1,
	COIN			= 2,
	DIVER_POINT		= 3,
	DIVER_CARD		= 4,
	CUSTOM_SKILL	= 6,
}
