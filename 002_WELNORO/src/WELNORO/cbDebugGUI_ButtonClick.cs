namespace WELNORO
{
	/// <summary>
	/// Called when a DebugGUI button is clicked.
	/// </summary>
	public delegate void cbDebugGUI_ButtonClick();
}
