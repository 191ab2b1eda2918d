/*
 * Shows a puzzle score breakdown. SetScore writes a grand total and then each score and bonus type
 * into its own label. RegisterButtonCallback stores one UnityAction, replacing any earlier one,
 * and OnButtonClick runs whatever action is stored at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleScoreDetailPopup : MonoBehaviour
{
	[SerializeField]
	private UILabel totalScoreUILabel;

	[SerializeField]
	private UILabel scoreDamageUILabel;

	[SerializeField]
	private UILabel scoreRarityUILabel;

	[SerializeField]
	private UILabel scoreOverDiveUILabel;

	[SerializeField]
	private UILabel scoreOneTurnKillUILabel;

	[SerializeField]
	private UILabel scoreEighteenUILabel;

	[SerializeField]
	private UILabel scoreElementUILabel;

	[SerializeField]
	private UILabel scoreBonusClearTurnUILabel;

	[SerializeField]
	private UILabel scoreBonusHPUILabel;

	[SerializeField]
	private UILabel scoreBonusChainAverageUILabel;

	[SerializeField]
	private UILabel scoreBonusEighteenUILabel;

	[SerializeField]
	private UILabel scoreBonusSetEffectUILabel;

	[SerializeField]
	private UILabel scoreBonusOverDiveSkillUILabel;

	private UnityAction callback;

	public void SetScore(Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long> puzzleScore, Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> puzzleScoreBonus)
	{
		// The total adds every value in both dictionaries as long sums, including any types that
		// have no label of their own.
		long num = puzzleScore.Select((KeyValuePair<GameFieldPuzzleScoreManager.SCORE_TYPE, long> d) => d.Value).Sum() + puzzleScoreBonus.Select((KeyValuePair<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE, long> d) => d.Value).Sum();
		// "#,0" groups thousands and drops decimals, so 1234567 shows as 1,234,567 under a culture
		// that uses commas.
		totalScoreUILabel.text = num.ToString("#,0");
		// Each lookup uses the dictionary indexer, so every labelled type must be a key. A missing
		// key throws KeyNotFoundException and leaves the later labels unset.
		scoreDamageUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.DAMAGE].ToString("#,0");
		scoreRarityUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.RARITY].ToString("#,0");
		scoreOverDiveUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.OVER_DIVE].ToString("#,0");
		scoreOneTurnKillUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.ONE_TURN_KILL].ToString("#,0");
		scoreEighteenUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.EIGHTEEN].ToString("#,0");
		scoreElementUILabel.text = puzzleScore[GameFieldPuzzleScoreManager.SCORE_TYPE.ELEMENT].ToString("#,0");
		// Bonus labels follow the same rule against the bonus dictionary.
		scoreBonusClearTurnUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.CLEAR_TURN_BONUS].ToString("#,0");
		scoreBonusHPUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.HP_BONUS].ToString("#,0");
		scoreBonusChainAverageUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.CHAIN_AVERAGE_BONUS].ToString("#,0");
		scoreBonusEighteenUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.EIGHTEEN_COUNT_BONUS].ToString("#,0");
		scoreBonusSetEffectUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.SET_EFFECT_BONUS].ToString("#,0");
		scoreBonusOverDiveSkillUILabel.text = puzzleScoreBonus[GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE.OVER_DIVE_SKILL_BONUS].ToString("#,0");
	}

	public void RegisterButtonCallback(UnityAction callback)
	{
		// Passing null clears the stored action, after which clicks do nothing.
		this.callback = callback;
	}

	public void OnButtonClick()
	{
		// If no action has been registered, the click is ignored.
		if (callback != null)
		{
			callback();
		}
	}
}
