/// <summary>
/// 強化画面が開く MenuSubRoot.OpenPopup のポップアップ番号 (MenuPopup.CreatePopup の番号).
/// </summary>
public static class POPUP_STATE
{
	public const int SORT				= 1;	// 並び替え (popup_diver_sort)
	public const int COMMON_POPUP_1BTN	= 4;	// 1 ボタンポップアップ
	public const int COMMON_POPUP_2BTN	= 5;	// 2 ボタンポップアップ
}
