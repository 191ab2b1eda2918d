namespace WELNORO
{
	/// <summary>
	/// Reply fields of GameVersionCheck. stage_type tells whether the client may play on, must
	/// update (game_url) or goes to another stage (game_stage_url).
	/// </summary>
	[System.Serializable]
	public class GameVersionCheckResponseData
	{
		public eGameVersionStageType stage_type;
		public string stage_version;
		public string game_url;
		public string game_data;
		public string game_stage_url;
		public string game_stage_data;
	}
}
