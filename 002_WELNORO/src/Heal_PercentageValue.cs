/*
 * A stacking overdive skill that, while the diver has HP left, rolls against skill_rate. On
 * success it queues a one-second wait at sort 9, then a heal of a percentage of max HP at sort 10.
 */
using System.Collections;
using UnityEngine;

public class Heal_PercentageValue : OverDiveSkillData
{
	public override void Overlap(OverDiveSkillData overlap)
	{
		// Stacked copies add their percentages: two at 10 heal 20 percent.
		skill_parameter += overlap.skill_parameter;
	}

	public override int hashCode
	{
		get
		{
			// skill_parameter is left out, so copies that differ only in heal amount share a code.
			return (base.prog_id.GetHashCode() + base.skill_action.GetHashCode() + base.skill_rate.GetHashCode()).GetHashCode();
		}
	}

	public override void Invoke()
	{
		if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint <= 0)
		{
			return;
		}
		// The upper bound is excluded, so skill_rate 30 succeeds on 30 of the 100 possible rolls.
		int num = Random.Range(0, 100);
		if (num < base.skill_rate)
		{
			OverDiveSkillEffectData effect = OverDiveSkillEffectData.Wait(base.skill_action, 1f, 9);
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effect);
			OverDiveSkillEffectData effect2 = new OverDiveSkillEffectData(base.skill_action, this.InvokeEffect(), -1);
			effect2.sort = 10;
			SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effect2);
		}
	}

	private IEnumerator InvokeEffect()
	{
		int maxHP = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.MaxHitpoint;
		// Truncates: MaxHitpoint 999 at 15 percent heals 149.
		int heal_hp = (int)((float)maxHP * ((float)base.skill_parameter / 100f));
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(heal_hp, false);
		yield return null;
	}
}
