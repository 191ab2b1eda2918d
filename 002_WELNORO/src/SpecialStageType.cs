/// <summary>
/// スコアログの監視対象になるステージの種類. GlobalParamObject.SpecialStageType と比べる値で,
/// RANKING_SCORE は StageType.Ranking と同じ 3, イベント系はそれ以外の特殊ステージの番号.
/// </summary>
public enum SpecialStageType
{
	RANGE_EVENT = 1,
	RANGE_FUND = 2,
	RANKING_SCORE = 3,
	RANGE_RECOVERY = 4,
	DEFEND = 5,
}
