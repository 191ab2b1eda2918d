namespace WELNORO
{
	/// <summary>
	/// The "stage" of the SDK version reply. 0 names no stage.
	/// </summary>
	public enum eSDKVersionStageType
	{
		kSDKVersionStageNormal = 1,
		kSDKVersionStageForceUpdate = 2,
		kSDKVersionStageRedirection = 3,
	}
}
