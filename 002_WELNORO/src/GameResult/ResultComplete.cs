/*
 * Result panels that each fill their labels from SCAPI_GameResult.Data, or SCAPI_GameStart.Data,
 * when shown. Some also expose static checks for whether the panel has anything to show.
 */
namespace GameResult
{
	/// <summary>
	/// result_complete: この結果でステージの宝箱 4 個がそろった時のコンプリート報酬.
	/// </summary>
	public class ResultComplete : ResultPanel
	{
		/// <summary>
		/// 今回の宝箱で, まだコンプリートしていないステージの宝箱が全部そろったか
		/// </summary>
		public static bool IsComplete()
		{
			SCAPI_GameResult.GameResult data = SCAPI_GameResult.Data;
			// The set bit at index Num, one past the box indices, ends the check early, as do no
			// drops at all.
			if (data.DROP_DIVER_LIST == null || data.DROP_DIVER_LIST.Count == 0 || SaveData.TestDropBox(data.STAGE_ID, (int)TreasureBoxReward.Kind.Num))
			{
				return false;
			}
			for (int i = 0; i < (int)TreasureBoxReward.Kind.Num; i++)
			{
				// Box i, counted from 0, counts as held if saved before or dropped now, where
				// drop.box counts from 1. Example: boxes 0 and 1 saved, drops with box 3 and 4
				// give true.
				if (!SaveData.TestDropBox(data.STAGE_ID, i) && !data.DROP_DIVER_LIST.Exists(d => d.box == i + 1))
				{
					return false;
				}
			}
			return true;
		}

		protected override void Show()
		{
			MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[SCAPI_GameResult.Data.STAGE_ID];
			MenuUtil.LabelText(gameObject, "item_category", info.treasure_box_comp_item_category.ToString());
			MenuUtil.LabelText(gameObject, "item_id", info.treasure_box_comp_item_id.ToString());
		}
	}
}
