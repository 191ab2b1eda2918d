using UnityEngine;

/// <summary>
/// スキル:会心
/// 弱点属性で攻撃した時, num ％の確率でダメージに rate を掛ける
/// </summary>
public class CriticalAtk : LeaderSkill
{
	public float CriticalAtkRate(bool isWeak)
	{
		if (isWeak && Random.Range(0, 100) < skillData.num)
		{
			return skillData.rate;
		}
		return 1.0f;
	}
}
