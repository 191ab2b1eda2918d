/// <summary>
/// ショップのアイテムID. サーバーの item_id と同じ番号.
/// </summary>
public enum ShopItemID
{
	CONTINUE_TICKET = 1004,		//!< コンティニューチケット
}
