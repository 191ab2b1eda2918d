namespace ServerDataDefine
{
	/// <summary>
	/// サーバーのステージ種別 (stage_type, StageType より 1 大きい). 報酬や詳細の API に渡す
	/// </summary>
	public enum STAGE_KIND
	{
		SPECIAL_BATTLE = 2,
	}
}
