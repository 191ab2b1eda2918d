/// <summary>
/// 属性. WHITE から PURPLE までの 5 色はサーバーの attribution (0..4) と同じ番号で, ElementUtil の
/// 範囲判定 (IsNormal, IsGem, IsEnemySp ...) はこの並びに依存する.
/// </summary>
public enum ELEMENT
{
	NONE = -1,
	WHITE = 0,
	RED,
	BLUE,
	GREEN,
	PURPLE,
	LIFE,
	MULTI,
	GEM,
	LOCK,
	ANY,
	ENEMY_SP,
	E_METEO,
	E_HEAVY,
}
