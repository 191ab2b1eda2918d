namespace WELNORO
{
	/// <summary>
	/// What a DebugGUI item draws.
	/// </summary>
	public enum eDebugGUIType
	{
		kGUIType_Label,
		kGUIType_Button,
	}
}
