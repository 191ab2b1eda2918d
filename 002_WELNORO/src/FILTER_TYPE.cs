/// <summary>
/// 並び替えポップアップ (MenuDiverSort) の絞り込みの種類.
/// </summary>
public enum FILTER_TYPE
{
	ELEMENT,	// 属性
	RARITY,		// レア度
	CATEGORY,	// カテゴリ
}
