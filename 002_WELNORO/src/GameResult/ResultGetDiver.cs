/*
 * Lists each diver from the treasure boxes that the acquisition history does not hold yet, and
 * records each one as shown.
 */
using System.Collections.Generic;

namespace GameResult
{
	/// <summary>
	/// result_get_diver_root: 宝箱から初めて入手したダイバー. 見せたダイバーは入手履歴に加える.
	/// </summary>
	public class ResultGetDiver : ResultPanel
	{
		/// <summary>
		/// 宝箱から出たダイバーのうち入手履歴に無いもの (重複なし)
		/// </summary>
		public static List<int> NewDivers()
		{
			List<int> ids = new List<int>();
			if (SCAPI_GameResult.Data.DROP_DIVER_LIST == null)
			{
				return ids;
			}
			foreach (SCAPI_GameResult._DROP_DIVER drop in SCAPI_GameResult.Data.DROP_DIVER_LIST)
			{
				// The Contains check keeps a diver dropped twice to one entry.
				if (SaveData.CheckNewDiverID(drop.diver_id) && !ids.Contains(drop.diver_id))
				{
					ids.Add(drop.diver_id);
				}
			}
			return ids;
		}

		protected override void Show()
		{
			// The list is taken once before the loop, so recording each id inside it does not
			// change what is labelled.
			List<int> ids = NewDivers();
			for (int i = 0; i < ids.Count; i++)
			{
				MenuUtil.LabelText(gameObject, "diver_" + i + "/name", DiverName(ids[i]));
				SaveData.UpdateGetDiverList(ids[i]);
			}
		}
	}
}
