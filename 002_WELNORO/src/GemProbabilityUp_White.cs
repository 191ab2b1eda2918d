/// <summary>
/// GemProbabilityUp_Base variant whose element is always WHITE.
/// </summary>
public class GemProbabilityUp_White : GemProbabilityUp_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.WHITE;
		}
	}
}
