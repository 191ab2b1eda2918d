/// <summary>
/// ジェム出現率アップ　基底クラス
///
/// スキル:スキルジェムUP
/// スキルジェムが排出されやすくなる　属性系継承してる
/// （Ver1.2026108）
/// </summary>
public abstract class GemProbabilityUp_Base : OverDiveSkillData
{
	/// <summary>
	/// Overlapping copies add their skill_parameter together. Invoke then replaces the gem
	/// manager's appear rates with CalcAddRates for this element, passing the gem list by ref. The
	/// base element is NONE.
	/// </summary>
	public virtual ELEMENT element { get { return ELEMENT.NONE; } }

	public override void Overlap(OverDiveSkillData overlap)
	{
		skill_parameter += overlap.skill_parameter;
	}

	public override void Invoke()
	{
		var manager = GameFieldGemManager.Instance;
		manager.GemAppearRates = GameFieldGemManager.CalcAddRates(element, skill_parameter, manager.GemAppearRates, ref manager.Gems);
	}
}
