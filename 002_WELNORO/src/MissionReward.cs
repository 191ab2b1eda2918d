/// <summary>
/// ミッションの報酬一件 (MissionInfo.rewardList の要素). ポイント報酬の表示にも使う
/// </summary>
[System.Serializable]
public class MissionReward
{
	public MISSON_REWARD_CATEGORY reward_category;
	public int reward_item_icon;
	public int reward_item_id;
	public int reward_item_level;
	public int reward_item_amount;
	public ServerClientAPI.ResponseData.RewardDiver diver_info;		// ダイバーのとき
}
