/*
 * Shows the lucky reward's category and item id as plain numbers.
 */
namespace GameResult
{
	/// <summary>
	/// result_luck_gift: 結果に付いたラッキーギフト (LUCKY_REWARD).
	/// </summary>
	public class ResultLuckGift : ResultPanel
	{
		protected override void Show()
		{
			MenuUtil.LabelText(gameObject, "item_category", SCAPI_GameResult.Data.LUCKY_REWARD.reward_category.ToString());
			MenuUtil.LabelText(gameObject, "item_id", SCAPI_GameResult.Data.LUCKY_REWARD.reward_item_id.ToString());
		}
	}
}
