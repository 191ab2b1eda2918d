/*
 * Fills the rank and diver-experience labels, then one name/level pair per party diver.
 */
namespace GameResult
{
	/// <summary>
	/// result_diver_lv: ランク (前 → 後), ダイバーの獲得経験値, パーティのダイバーごとのレベル (前 → 後).
	/// </summary>
	public class ResultDiverLv : ResultPanel
	{
		protected override void Show()
		{
			SCAPI_GameResult.GameResult data = SCAPI_GameResult.Data;
			MenuUtil.LabelText(gameObject, "rank_value", Change(data.USER_RANK_BEFORE, data.USER_RANK));
			MenuUtil.LabelText(gameObject, "exp_value", data.GET_DIVER_EXP.ToString());
			if (data.PARTY_DIVER_LIST == null)
			{
				return;
			}
			// Party slot i maps to the child diver_i.
			for (int i = 0; i < data.PARTY_DIVER_LIST.Count; i++)
			{
				SCAPI_GameResult._PARTY_DIVER diver = data.PARTY_DIVER_LIST[i];
				MenuUtil.LabelText(gameObject, "diver_" + i + "/name", DiverName(diver.diver_id));
				MenuUtil.LabelText(gameObject, "diver_" + i + "/level", Change(diver.diver_level_before, diver.diver_level));
			}
		}

		/// <summary>
		/// Example: Change(5, 7) gives "5 → 7" and Change(7, 7) gives "7".
		/// </summary>
		static string Change(int before, int after)
		{
			return before == after ? after.ToString() : before + " → " + after;
		}
	}
}
