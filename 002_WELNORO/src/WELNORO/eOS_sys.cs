namespace WELNORO
{
	/// <summary>
	/// The device's OS, sent as its number in os_sys.
	/// </summary>
	public enum eOS_sys
	{
		kAndroid,
	}
}
