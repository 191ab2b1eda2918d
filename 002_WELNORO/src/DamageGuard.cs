/*
 * Reduces incoming damage by element. GUARD_N matches elems[0] or ANY, and ELEMENT2_DMG_N matches
 * either of the first two elems. A match multiplies the rate by 1 − rate/100 and fires ls_def when
 * index is 0, otherwise fs_def.
 */
using UnityEngine;


/// <summary>
/// リーダースキル、フレンドスキルの防御系スキル
/// </summary>
public class DamageGuard : RateUpSkill
{
	public float GuardRate(ELEMENT elem)
	{
		float rate = 1.0f;
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.GUARD_N:
				if (skillData.elems[0] == elem || skillData.elems[0] == ELEMENT.ANY)
				{
					// For example, rate 25 gives 1 − 0.25 = 0.75. Any other skill type leaves the
					// result at 1.
					rate *= 1.0f - skillData.rate / 100f;
					if (skillData.index == 0)
					{
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "ls_def");
					}
					else
					{
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "fs_def");
					}
				}
				break;

			case LeaderSkill.LeaderSkillType.ELEMENT2_DMG_N:
				if (skillData.elems[0] == elem || skillData.elems[1] == elem)
				{
					rate *= 1.0f - skillData.rate / 100f;
					if (skillData.index == 0)
					{
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "ls_def");
					}
					else
					{
						MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "fs_def");
					}
				}
				break;
		}
		return rate;
	}
}
