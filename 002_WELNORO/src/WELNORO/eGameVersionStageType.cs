namespace WELNORO
{
	/// <summary>
	/// The "stage" of the game version reply, numbered as the SDK version's stage.
	/// </summary>
	public enum eGameVersionStageType
	{
		kGameVersionStageNormal = 1,
		kGameVersionStageForceUpdate = 2,
		kGameVersionStageRedirection = 3,
	}
}
