/// <summary>
/// GemProbabilityUp_Base variant whose element is always RED.
/// </summary>
public class GemProbabilityUp_Red : GemProbabilityUp_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.RED;
		}
	}
}
