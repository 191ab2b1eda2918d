/// <summary>
/// How many master titles a player holds: the "18" title and one per element, as the profile and
/// ranking searches send them.
/// </summary>
[System.Serializable]
public class MASTER_TITLE_COUNT
{
	public int		Eighteen;
	public int		AttributionRed;
	public int		AttributionBlue;
	public int		AttributionGreen;
	public int		AttributionLight;
	public int		AttributionPurple;

	/// <summary>
	/// The count in trophy order: 0 "18", then red, blue, green, light, purple; 0 past the end.
	/// </summary>
	public int getInfoFromIndex(int index)
	{
		switch (index)
		{
			case 0: return Eighteen;
			case 1: return AttributionRed;
			case 2: return AttributionBlue;
			case 3: return AttributionGreen;
			case 4: return AttributionLight;
			case 5: return AttributionPurple;
		}
		return 0;
	}
}
