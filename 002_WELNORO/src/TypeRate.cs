/*
 * Per-type leader skill. TYPE_ATK_N and BERSERK_TYPE raise attack, TYPE_HEAL_N raises heal and
 * TYPE_LIFE_N raises life, each by skillData.rate when the diver type is in skillData.types.
 * Element-based queries keep the default of 1.
 */
using UnityEngine;
public class TypeRate : RateUpSkill
{
	protected override float AtkRate(DiverObject.DIVER_TYPE type)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.TYPE_ATK_N:
			case LeaderSkill.LeaderSkillType.BERSERK_TYPE:
				return BaseTypeRate(type);
		}
		return 1;
	}

	protected override float HealRate(DiverObject.DIVER_TYPE type)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.TYPE_HEAL_N:
				return BaseTypeRate(type);
		}
		return 1;
	}
	protected override float LifeRate(DiverObject.DIVER_TYPE type)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.TYPE_LIFE_N:
				return BaseTypeRate(type);
		}
		return 1;
	}

	protected float BaseTypeRate(DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		if (skillData.types.Contains(type))
		{
			rate *= skillData.rate;
		}
		return rate;
	}
}
