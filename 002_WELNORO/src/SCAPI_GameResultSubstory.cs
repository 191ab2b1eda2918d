/// <summary>
/// サブストーリーのゲーム結果送信.
/// </summary>
public class SCAPI_GameResultSubstory : SCAPI_GameResult
{
	public override void Open()
	{
		// Substory results are flagged special and posted to their own path.
		specialStage = true;
		Post("/game/substory/result/");
	}
}
