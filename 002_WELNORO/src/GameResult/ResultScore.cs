/*
 * Shows the score with the high score, or with accumulated points on a ranking panel. For
 * result_score it may open a detail view before moving on.
 */
namespace GameResult
{
	/// <summary>
	/// result_score (スコアステージ), result_ranking_reward (ランキングステージ, ResultRankingReward のラベル):
	/// スコアとハイスコア. result_score の btn_next は result_score_detail がパズルスコアの詳細を
	/// 出し, 閉じてから次へ.
	/// </summary>
	public class ResultScore : ResultPanel
	{
		protected override void Show()
		{
			SCAPI_GameResult.GameResult data = SCAPI_GameResult.Data;
			ResultRankingReward ranking = GetComponent<ResultRankingReward>();
			// A panel carrying ResultRankingReward writes into its labels instead, and skips the
			// high score.
			if (ranking != null)
			{
				ranking.lblScore.text = data.SCORE.ToString();
				ranking.lblPoint.text = data.ACCU_POINT.ToString();
				return;
			}
			MenuUtil.LabelText(gameObject, "score_value", data.SCORE.ToString());
			MenuUtil.LabelText(gameObject, "high_score_value", data.HIGH_SCORE.ToString());
		}

		protected override void OnClickNext(int idx, int param)
		{
			result_score_detail detail = GetComponent<result_score_detail>();
			// With no detail component, a hidden panel or ResultRoot moving, it goes straight on.
			if (detail == null || !bShow || ResultRoot.Instance.IsMoveResult())
			{
				Next();
				return;
			}
			// Next runs from the detail's callback, so the panel advances only after the detail is
			// closed.
			detail.callBack = (int i, int p) => Next();
			detail.OnClickDetail();
		}
	}
}
