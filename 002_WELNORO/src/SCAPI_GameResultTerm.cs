/// <summary>
/// 期間限定ステージのゲーム結果送信.
/// </summary>
public class SCAPI_GameResultTerm : SCAPI_GameResult
{
	public override void Open()
	{
		// Term-limited results are flagged special and posted to the special-stage path.
		specialStage = true;
		Post("/game/specialstage/result/");
	}
}
