/// <summary>
/// ダイバー一覧の並び替え. 値は並び替えボタンの番号 (1 から) で, MenuFaceIcon.ChangeSubDispSortID の表示の番号でもある.
/// </summary>
public enum SORT_TYPE
{
	GETORDER = 1,	// 入手順
	USE,			// 使用中
	ATTRIBUTE,		// 属性順
	LEVEL,			// レベル順
	RARITY,			// レア度順
	OVERDIVE,		// オーバーダイブ順
	ATK,			// 攻撃力順
	HEAL,			// 回復力順
	HP,				// 体力順
	TYPE,			// タイプ順
	EXPT,			// 育成ポイント順
}
