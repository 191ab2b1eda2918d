/*
 * Gives element ranking stages an element bonus. After the base coefficients load, the ranking
 * block supplies the bonus and the target element. Damage of that element then uses the bonus as
 * its per-damage rate, and all other damage uses 1.
 */
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// 属性ランキングのスコア: ランキングの属性で与えたダメージに属性ボーナスが掛かる.
/// </summary>
public class ScoreElement : ScoreBase
{
	private ObscuredDouble attribution_bonus = 1;
	private ELEMENT attribution = ELEMENT.NONE;

	public ScoreElement() : base()
	{
	}

	public override void SetDatas()
	{
		base.SetDatas();
		SCAPI_GameStartRanking._RANKING_STAGE_PLAY_COEFFICIENT rank = SCAPI_GameStartRanking.Data.RANKING_STAGE_PLAY_COEFFICIENT;
		if (rank != null)
		{
			attribution_bonus = rank.attribution_bonus;
			attribution = ElementUtil.Element(rank.ranking_type_attribution);
		}
	}

	public override double GetOriginalRate(ScorePointData data)
	{
		return (data.element == attribution) ? (double)attribution_bonus : 1.0;
	}
}
