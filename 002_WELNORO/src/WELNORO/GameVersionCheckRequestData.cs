namespace WELNORO
{
	/// <summary>
	/// Request payload of GameVersionCheck. client_version is its only field; the shared device
	/// fields come from m_request_base_data.
	/// </summary>
	[System.Serializable]
	public class GameVersionCheckRequestData
	{
		public string client_version;
	}
}
