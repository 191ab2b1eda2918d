/*
 * Describes one queued overdive skill step: a coroutine to run, its timing, a sort value, and
 * whether it is an action or a timed wait.
 */
using System.Collections;
using UnityEngine;

public class OverDiveSkillEffectData
{
	public OverDiveSkillTiming timing;

	public OverDiveSkillEffectType type;

	public IEnumerator action;

	public int sort;

	public bool sameSortNumberUnregister;

	public OverDiveSkillEffectData(OverDiveSkillTiming timing, IEnumerator action, int sort = -1)
	{
		this.timing = timing;
		this.sort = sort;
		this.action = action;
		this.type = OverDiveSkillEffectType.Action;
	}

	/// <summary>
	/// Builds a Wait-type entry around a WaitForSeconds coroutine and sets
	/// sameSortNumberUnregister; unlike the constructor, it has no default sort.
	/// </summary>
	public static OverDiveSkillEffectData Wait(OverDiveSkillTiming timing, float time, int sort)
	{
		return new OverDiveSkillEffectData(timing, OverDiveSkillEffectData.WaitForSeconds(time), sort)
		{
			type = OverDiveSkillEffectType.Wait,
			sameSortNumberUnregister = true
		};
	}

	private static IEnumerator WaitForSeconds(float time)
	{
		yield return new WaitForSeconds(time);
		yield break;
	}
}
