/// <summary>
/// ランキングステージの種類. サーバーの ranking_type と同じ番号 (1: 18 ランキング, 2: 属性ランキング).
/// </summary>
public enum RankingType
{
	EIGHTEEN = 1,
	ELEMENT = 2,
}
