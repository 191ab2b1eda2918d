/// <summary>
/// 敵に与えたダメージの種類 (スコアとログの区別に使う).
/// </summary>
public enum ATTACK_TYPE
{
	UNKNOWN = 0,
	NORMAL,
	SKILL,
	GODDESS,
	HEAL,
}
