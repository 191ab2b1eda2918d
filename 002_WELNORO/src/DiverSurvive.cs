/// <summary>
/// スキル:即死耐性
/// 即死技を低確率で防ぐ
/// </summary>
public class DiverSurvive : OverDiveSkillData
{
	/// <summary>
	/// Overlapping copies add their skill_rate together. On Invoke it rolls 0–99 against that sum,
	/// and if the team's HP is exactly zero it sets HP to 1 and plays a cut-in.
	/// </summary>
	public override void Overlap(OverDiveSkillData overlap)
	{
		skill_rate += overlap.skill_rate;
	}

	public override int  hashCode
	{
		get { return prog_id.GetHashCode().GetHashCode(); }
	}

	public override void Invoke()
	{
		if (UnityEngine.Random.Range(0, 100) < skill_rate)
		{
			DiverManager manager = GameFieldDiverManager.Instance.diver_manager;
			int hp = manager.Hitpoint;
			if (hp == 0)
			{
				manager.Hitpoint = 1;
				GameFieldCutInManager.Instance.StartOverDiveSkillCutIn("即死防御");
			}
		}
	}
}
