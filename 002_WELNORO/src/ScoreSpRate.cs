/// <summary>
/// スキル:スコアアップ
/// スコアに rate を掛ける
/// </summary>
public class ScoreSpRate : LeaderSkill
{
	public float ScoreRate()
	{
		return skillData.rate;
	}
}
