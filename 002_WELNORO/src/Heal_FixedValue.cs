/*
 * A chance-based heal skill for one diver. When it is invoked while the diver pool has hitpoints
 * above zero, it rolls against skill_rate and, on success, registers a wait effect and then a heal
 * effect with the skill manager. The heal amount is skill_parameter plus skill_expand. Clone
 * records the diver index so ToString can look up an expand value when skill_expand is zero, and
 * Overlap stacks copies by summing their parameters.
 */
using System.Collections;
using UnityEngine;

public class Heal_FixedValue : OverDiveSkillData, IOverDiveSkillForDiver
{
	public int targetDiverIndex
	{
		get;
		set;
	}

	public override OverDiveSkillData Clone(int diverIndex)
	{
		var res = base.Clone(diverIndex) as Heal_FixedValue;
		res.targetDiverIndex = diverIndex;
		return res;
	}

	public override void Overlap(OverDiveSkillData overlap)
	{
		// Only the heal amount stacks; the receiver keeps its own rate and expand values.
		skill_parameter += overlap.skill_parameter;
	}

	public override int hashCode
	{
		// Identity leaves out skill_parameter, so two copies that differ only in heal amount hash
		// the same, which matches Overlap summing them.
		get { return (prog_id.GetHashCode() + skill_action.GetHashCode() + skill_rate.GetHashCode()).GetHashCode(); }
	}

	public override void Invoke()
	{
		if (SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Hitpoint > 0)
		{
			var rate = UnityEngine.Random.Range(0, 100);
			// Range(0, 100) on ints yields 0 to 99, so a skill_rate of 30 fires on rolls 0 to 29,
			// a 30% chance; any rate of 100 or more always fires.
			if (rate < skill_rate)
			{
				var waiter = OverDiveSkillEffectData.Wait(skill_action, 1.0f, 9);
				SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(waiter);
				// InvokeEffect is an iterator, so this call only creates it; SetHealPoint runs
				// when the manager first advances it.
				var effector = new OverDiveSkillEffectData(skill_action, InvokeEffect(), -1);
				effector.sort = 10;
				SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(effector);
			}
		}
	}

	private IEnumerator InvokeEffect()
	{
		SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.SetHealPoint(skill_parameter + skill_expand, false);
		yield return null;
	}

	public override string ToString()
	{
		var limit = 0;
		if (skill_params.ContainsKey("LIMIT"))
			int.TryParse(skill_params["LIMIT"], out limit);
		var ex = skill_expand;
		if (ex == 0)
		{
			// A zero expand means none was applied, so the value is looked up for the diver
			// recorded by Clone.
			ex = ODSkillExpandTool.GetExpandValueByDiverObjectIndex(targetDiverIndex, this);
		}
		// With skill_parameter 50 and skill_params LIMIT "20", [LIMIT] becomes 70; a missing or
		// unparsable LIMIT leaves limit at 0.
		return skill_description.Replace("[PERCENT]", Mathf.Min(skill_rate, 100).ToString()).Replace("[PARAMETER]", (skill_parameter + ex).ToString()).Replace("[LIMIT]", (skill_parameter + limit).ToString());
	}
}
