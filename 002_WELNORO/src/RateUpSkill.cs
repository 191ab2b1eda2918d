/// <summary>
/// Base for stat-scaling leader skills. Each static query walks LeaderSkill.Skills, skips entries
/// that are not RateUpSkill, and multiplies every skill's element-based and type-based answers,
/// which both default to 1.
/// </summary>
public abstract class RateUpSkill : LeaderSkill
{
	public static float LifeRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		foreach (LeaderSkill skill in Skills)
		{
			RateUpSkill skill2 = skill as RateUpSkill;
			if (skill2 == null)
			{
				continue;
			}
			// For example, skill A gives 1.5 by element and 1 by type, and skill B gives 1 and 2,
			// so the product is 1.5 × 2 = 3. An empty list yields 1.
			rate *= skill2.LifeRate(elem, subElem) * skill2.LifeRate(type);
		}
		return rate;
	}

	public static float HealRate(ELEMENT elem, ELEMENT subElem, DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		foreach (LeaderSkill skill in Skills)
		{
			var skill2 = skill as RateUpSkill;
			if (skill2 == null)
			{
				continue;
			}
			rate *= skill2.HealRate(elem, subElem) * skill2.HealRate(type);
		}
		return rate;
	}

	public static float AtkRate(ELEMENT elem, DiverObject.DIVER_TYPE type)
	{
		float rate = 1.0f;
		foreach (LeaderSkill skill in Skills)
		{
			var skill2 = skill as RateUpSkill;
			if (skill2 == null)
			{
				continue;
			}
			rate *= skill2.AtkRate(elem) * skill2.AtkRate(type);
		}
		return rate;
	}

	protected virtual float LifeRate(ELEMENT elem, ELEMENT elemSub)
	{
		return 1.0f;
	}

	protected virtual float LifeRate(DiverObject.DIVER_TYPE type)
	{
		return 1.0f;
	}

	protected virtual float HealRate(ELEMENT elem, ELEMENT elemSub)
	{
		return 1.0f;
	}

	protected virtual float HealRate(DiverObject.DIVER_TYPE type)
	{
		return 1.0f;
	}

	protected virtual float AtkRate(ELEMENT elem)
	{
		return 1.0f;
	}

	protected virtual float AtkRate(DiverObject.DIVER_TYPE type)
	{
		return 1.0f;
	}

	/// <summary>
	/// GuardRate is not part of the static products above, and DamageGuard declares its own public
	/// GuardRate.
	/// </summary>
	protected virtual float GuardRate(ELEMENT elem)
	{
		return 1.0f;
	}
}
