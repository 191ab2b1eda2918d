/// <summary>
/// リーダースキル: 女神が場にいるターン数を num 増やす.
/// </summary>
public class GoddessTurnPlus : LeaderSkill
{
	public int num
	{
		get { return skillData.num; }
	}
}
