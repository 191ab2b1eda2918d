namespace GameResult
{
	/// <summary>
	/// result_megami: バトルで出た女神のかけら (GAME_START の DROP_GODDESS_PIECE_TYPE).
	/// </summary>
	public class ResultMegami : ResultPanel
	{
		protected override void Show()
		{
			MenuUtil.LabelText(gameObject, "piece_value", SCAPI_GameStart.Data.DROP_GODDESS_PIECE_TYPE.ToString());
		}
	}
}
