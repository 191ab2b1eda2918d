/// <summary>
/// GemProbabilityUp_Base variant whose element is always GREEN.
/// </summary>
public class GemProbabilityUp_Green : GemProbabilityUp_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.GREEN;
		}
	}
}
