/// <summary>
/// ランキングステージのゲーム結果送信.
/// </summary>
public class SCAPI_GameResultRanking : SCAPI_GameResult
{
	public override void Open()
	{
		// Ranking results are flagged special and posted to the ranking path.
		specialStage = true;
		Post("/rankingstage/result/");
	}
}
