/*
 * Life is scaled by greater_rate as a percentage, floored at 0.01, and attack by rate for any
 * diver type. For example, greater_rate 30 gives 0.3.
 */
using UnityEngine;


/// <summary>
/// ダメージとリカバリ増減系スキル
/// 犠牲の祈り
/// </summary>
public class Sacrifice : RateUpSkill
{
	protected override float LifeRate(DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		rate *= Mathf.Max(0.01f, skillData.greater_rate / 100.0f);
		return rate;
	}

	protected override float AtkRate(DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		rate *= skillData.rate;
		return rate;
	}
}
