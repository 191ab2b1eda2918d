/// <summary>
/// ダイバー一覧 (MenuDiverInventory) をどの画面で使うか.
/// </summary>
public enum SORT_CATEGORY
{
	ALL,		// ダイバー一覧 (全て)
	DIVER,		// 編成, 強化のベース
	EVOLVE,		// 進化のベース
	RAINFORCE,	// 強化の素材 (素材が先)
}
