/// <summary>
/// スキル:特効
/// 特効の対象の敵 (ドラゴン等) へのダメージに rate を掛ける
/// </summary>
public class AtkSpRate : LeaderSkill
{
	public float SpRate()
	{
		return skillData.rate;
	}
}
