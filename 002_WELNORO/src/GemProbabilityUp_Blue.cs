/// <summary>
/// スキル:スキルジェムUP_BLUE
/// スキルジェムが排出されやすくなる
/// （Ver1.2026108）
/// 縦棒3段目
/// </summary>
public class GemProbabilityUp_Blue : GemProbabilityUp_Base
{
	/// <summary>
	/// Narrows the base's NONE to blue gems only.
	/// </summary>
	public override ELEMENT element { get { return ELEMENT.BLUE; } }
}
