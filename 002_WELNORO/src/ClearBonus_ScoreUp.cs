/*
 * Sums all puzzle scores and stores skill_parameter percent of the total as the over-dive skill
 * bonus, replacing any earlier value; for example, a total of 12000 with a parameter of 5 gives
 * 600.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// スキル:クリアボーナス スコアアップ
/// パズルスコアの合計の skill_parameter ％をオーバーダイブスキルボーナスにする
/// </summary>
public class ClearBonus_ScoreUp : OverDiveSkillData
{
	public override void Invoke()
	{
		GameFieldPuzzleScoreManager manager = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance;
		long total = manager.GetPuzzleScore.Values.Sum();
		manager.GetPuzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS] = total * skill_parameter / 100;
	}
}
