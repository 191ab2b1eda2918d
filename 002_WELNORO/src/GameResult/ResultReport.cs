/*
 * Counts score, coin and rank experience up from 0 over COUNT_FRAME steps. Update writes each
 * label every frame until the counts end.
 */
namespace GameResult
{
	/// <summary>
	/// result_report: スコア, 獲得コイン, 獲得ランク経験値を数え上げる.
	/// 数え上げ中の btn_next は数え上げを飛ばす.
	/// </summary>
	public class ResultReport : ResultPanel
	{
		const int COUNT_FRAME = 30;

		static readonly string[] labels = { "score_value", "coin_value", "exp_value" };
		AnimCount[] counts;

		protected override void Show()
		{
			int[] values = { (int)SCAPI_GameResult.Data.SCORE, SCAPI_GameResult.Data.GET_COIN, SCAPI_GameResult.Data.GET_RANK_EXP };
			counts = new AnimCount[values.Length];
			for (int i = 0; i < values.Length; i++)
			{
				counts[i] = new AnimCount();
				// Counts from 0 to the value within the range 0 to int.MaxValue, over COUNT_FRAME
				// steps.
				counts[i].SetStart(0, int.MaxValue, 0, values[i], COUNT_FRAME);
				MenuUtil.LabelText(gameObject, labels[i], "0");
			}
		}

		protected override void Update()
		{
			base.Update();
			if (counts == null)
			{
				return;
			}
			for (int i = 0; i < counts.Length; i++)
			{
				counts[i].Update();
				MenuUtil.LabelText(gameObject, labels[i], counts[i].GetNowPoint().ToString());
			}
		}

		protected override void OnClickNext(int idx, int param)
		{
			// The first press while any count runs jumps all of them to their end. The press after
			// that moves to the next panel.
			if (counts != null && !System.Array.TrueForAll(counts, c => c.IsEnd()))
			{
				foreach (AnimCount c in counts)
				{
					c.Skip();
				}
				return;
			}
			Next();
		}
	}
}
