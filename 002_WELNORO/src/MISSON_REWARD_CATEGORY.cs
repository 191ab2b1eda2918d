/// <summary>
/// 報酬の種類 (reward_category). 値は SaveData.ITEM_CATEGORY と同じ
/// </summary>
public enum MISSON_REWARD_CATEGORY
{
	MISSION_DIVER		= 4,	// ダイバー
	MISSION_ITEM		= 5,	// アイテム
	MISSION_DIVER_CS	= 6,	// カスタムスキル
}
