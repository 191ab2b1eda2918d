using UnityEngine;

/// <summary>
/// スキル:会心
/// 選択中の宝石で見込まれる攻撃 (predictionDmg) が greater_rate 以上の時, 弱点属性の攻撃は
/// num ％の確率でダメージに rate を掛ける
/// </summary>
public class CriticalAtk : LeaderSkill
{
	// 宝石を選んでいる間に計算した攻撃の見込み
	public static int predictionDmg;

	public float CriticalAtkRate(bool isWeak)
	{
		if (isWeak && skillData.greater_rate <= predictionDmg && Random.Range(0, 100) < skillData.num)
		{
			return skillData.rate;
		}
		return 1.0f;
	}
}
