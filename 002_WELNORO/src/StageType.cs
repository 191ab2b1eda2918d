/// <summary>
/// ステージの種類. GlobalParamObject.SpecialStageType に int で入る値で, 0 がメインステージ,
/// 3 がランキング (サーバーの stage_type より 1 小さい).
/// </summary>
public enum StageType
{
	Normal = 0,
	Term,
	Week,
	Ranking,
	Substory,
}
