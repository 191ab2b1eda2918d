/// <summary>
/// ミッションやポイント報酬の報酬 1 件 (報酬アイコンの表示, ダイバーならプロフィール表示に使う).
/// </summary>
public class MissionReward
{
	public SaveData.ITEM_CATEGORY	reward_category;
	public int						reward_item_icon;
	public int						reward_item_id;
	public int						reward_item_level;
	public int						reward_item_amount;
	// 報酬がダイバーの時の能力
	public SCAPI_ExchangeItemList._diver_info diver_info;
}
