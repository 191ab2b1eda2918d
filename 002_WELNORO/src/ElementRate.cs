/*
 * Element-based leader skill multipliers. Switches on the skill type send attack, heal and life to
 * single- or multi-element matching, which returns skillData.rate on a match and 1 otherwise. For
 * ELEMENT_ALL the rate is settled once at load: the team's own divers, excluding friend and guest,
 * must number at least four with no shared element. The rate is then stored in one cached field
 * chosen by skillData.num.
 */
using System.Collections.Generic;
using System.Linq;

public class ElementRate : RateUpSkill
{
	/// <summary>
	/// These cached ELEMENT_ALL multipliers stay at 1 unless DiverElementAllRate assigns one of
	/// them during load.
	/// </summary>
	private float atkRate = 1.0f;
	private float healRate = 1.0f;
	private float lifeRate = 1.0f;

	/// <summary>
	/// Only ELEMENT_ALL is precomputed here; every other type is evaluated on each rate query.
	/// </summary>
	protected override void CallOnLoad(int index)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
				DiverElementAllRate();
				break;
		}
	}

	/// <summary>
	/// BOOST_N also appears in LifeRate and ELEMENT_ATK_HEAL in HealRate, so each raises two stats
	/// by the same rate.
	/// </summary>
	protected override float AtkRate(ELEMENT elem)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
				return atkRate;

			case LeaderSkill.LeaderSkillType.ELEMENT_N:
			case LeaderSkill.LeaderSkillType.BOOST_N:
			case LeaderSkill.LeaderSkillType.ELEMENT_ATK_HEAL:
				return BaseElementRate(elem);

			case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_LIFE_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_HEAL_N:
				return BaseMultiElementRate(elem);
		}
		return 1.0f;
	}

	protected override float HealRate(ELEMENT elem, ELEMENT elemSub)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
				return healRate;

			case LeaderSkill.LeaderSkillType.ELEMENT_ATK_HEAL:
			case LeaderSkill.LeaderSkillType.ELEMENT_LIFE_HEAL:
			case LeaderSkill.LeaderSkillType.HEAL_N:
				return BaseElementRate(elem, elemSub);

			case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_HEAL_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_LIFE_N:
				return BaseMultiElementRate(elem, elemSub);
		}
		return 1.0f;
	}

	protected override float LifeRate(ELEMENT elem, ELEMENT elemSub)
	{
		switch (skillData.type)
		{
			case LeaderSkill.LeaderSkillType.ELEMENT_ALL:
				return lifeRate;

			case LeaderSkill.LeaderSkillType.LIFE_N:
			case LeaderSkill.LeaderSkillType.BOOST_N:
			case LeaderSkill.LeaderSkillType.ELEMENT_LIFE_HEAL:
				return BaseElementRate(elem, elemSub);

			case LeaderSkill.LeaderSkillType.ELEMENT2_LIFE_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_ATK_LIFE_N:
			case LeaderSkill.LeaderSkillType.ELEMENT2_HEAL_LIFE_N:
				return BaseMultiElementRate(elem, elemSub);
		}
		return 1.0f;
	}

	/// <summary>
	/// 属性倍率を求める本家同様特効指定スキルと掛け算せず上昇倍率値だけを返し
	/// 最後に掛け合わせてる変わりにtypeが一緒で属性違いのリーダースキルが同時セットされたら上で矛盾が出るので
	/// そんなケースが他と同じように出る可能性を考え　どれか1種でも一致していれば良しのように仕様理解努めた
	/// </summary>
	private float BaseElementRate(ELEMENT elem, ELEMENT elemSub)
	{
		float rate = 1.0f;
		// Either element listed anywhere in elems, or ANY in elems, matches. For example, elems
		// {RED, BLUE} with elem GREEN and elemSub BLUE returns rate.
		if (skillData.elems.Contains(elem) || skillData.elems.Contains(elemSub) || skillData.elems.Contains(ELEMENT.ANY))
		{
			rate *= skillData.rate;
		}
		return rate;
	}

	private float BaseElementRate(ELEMENT elem)
	{
		float rate = 1.0f;
		// Only elems[0] and the main element are compared, so the sub element never affects attack
		// here.
		if (skillData.elems[0] == elem || skillData.elems[0] == ELEMENT.ANY)
		{
			rate *= skillData.rate;
		}
		return rate;
	}

	private float BaseMultiElementRate(ELEMENT elem)
	{
		// ANY in elems is not a wildcard in the multi-element forms.
		if (skillData.elems.Contains(elem))
		{
			return skillData.rate;
		}
		return 1.0f;
	}

	private float BaseMultiElementRate(ELEMENT elem, ELEMENT elemSub)
	{
		if (skillData.elems.Contains(elem) || skillData.elems.Contains(elemSub))
		{
			return skillData.rate;
		}
		return 1.0f;
	}

	/// <summary>
	/// ベイブス専用
	/// </summary>
	private void DiverElementAllRate()
	{
		List<ELEMENT> elemList = new List<ELEMENT>();
		DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
		List<DiverObject> dos = new List<DiverObject>();
		for (int i = 0; i < manager.GetDiverNum(); i++)
		{
			var diver = manager.Diver(i);
			if (diver.Type == DiverObject.TYPE.FRIEND || diver.Type == DiverObject.TYPE.GUEST)
				continue;
			dos.Add(diver);
			elemList.Add(dos[i].Element);
		}
		// With fewer than four own divers, all three cached rates stay at 1.
		if (dos.Count < 4)
		{
			return;
		}
		// Sorting places equal elements side by side, so a single neighbour pass finds any
		// duplicate; two REDs end up adjacent and the method returns.
		elemList.Sort();
		for (int i = 0; i < elemList.Count() - 1; i++)
		{
			if (elemList[i] == elemList[i + 1])
			{
				return;
			}
		}
		// num 0 sets attack, 1 sets heal and 2 sets life; any other value leaves all three at 1.
		switch (skillData.num)
		{
			case 0:
				atkRate = skillData.rate;
				break;

			case 1:
				healRate = skillData.rate;
				break;

			case 2:
				lifeRate = skillData.rate;
				break;
		}
	}
}
