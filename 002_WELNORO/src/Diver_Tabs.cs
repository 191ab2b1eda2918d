namespace Gallerex.Sdk.Manager
{
	/// <summary>
	/// The bottom tabs of the diver profile window (BottomTabManager).
	/// </summary>
	public enum Diver_Tabs
	{
		DiverSkill,		// leader skill and skill
		OverDiveSkill,	// over-dive and custom skills
		Profile,		// profile, voice, illustrator
	}
}
