/// <summary>
/// GemProbabilityUp_Base variant whose element is always LIFE.
/// </summary>
public class GemProbabilityUp_Life : GemProbabilityUp_Base
{
	public override ELEMENT element
	{
		get
		{
			return ELEMENT.LIFE;
		}
	}
}
