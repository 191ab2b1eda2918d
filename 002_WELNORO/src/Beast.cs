/*
 * Attack is multiplied by skillData.rate when the team's HP percent meets a threshold: at least
 * greater_rate if that is positive, otherwise at most less_rate.
 */
using UnityEngine;



/// <summary>
/// スキル:獣
/// 残りHPが一定％以下のときステータス（ATK、回復）が上昇する（変身なし）
/// </summary>
public class Beast : RateUpSkill
{
	protected override float AtkRate(ELEMENT elem)
	{
		float rate = 1.0f;
		// The percent is truncated to an integer, so 449 of 1000 HP gives 44.9, which becomes 44.
		int life = (int)(100.0f * GameFieldDiverManager.Instance.diver_manager.Hitpoint /
											GameFieldDiverManager.Instance.diver_manager.MaxHitpoint);
		if (skillData.greater_rate > 0)
		{
			if (life >= skillData.greater_rate)
			{
				rate *= skillData.rate;
			}
		}
		else
		{
			if (life <= skillData.less_rate)
			{
				rate *= skillData.rate;
			}
		}
		return rate;
	}
}
