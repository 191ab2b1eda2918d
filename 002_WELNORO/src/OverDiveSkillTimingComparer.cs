/*
 * Compares timing values directly and hashes them by their integer value, for keyed collections.
 */
using UnityEngine;
using System.Collections.Generic;

public class OverDiveSkillTimingComparer : IEqualityComparer<OverDiveSkillTiming>
{
	public bool Equals(OverDiveSkillTiming x, OverDiveSkillTiming y)
	{
		return x == y;
	}

	public int GetHashCode(OverDiveSkillTiming obj)
	{
		return (int)obj;
	}
}
