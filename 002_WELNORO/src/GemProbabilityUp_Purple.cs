/// <summary>
/// GemProbabilityUp_Base variant whose element is always PURPLE.
/// </summary>
public class GemProbabilityUp_Purple : GemProbabilityUp_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.PURPLE;
		}
	}
}
