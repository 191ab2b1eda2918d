/// <summary>
/// 女神スキル「追撃」の振る舞い. The goddess's follow-up attack hits every living enemy.
/// </summary>
public class AddAttack
{
	ELEMENT element;		//!< 追撃の属性（女神の属性）
	int point;				//!< 追撃の攻撃力

	public AddAttack(ELEMENT element, int point)
	{
		this.element = element;
		this.point = point;
	}

	public ELEMENT GetAttackElement()
	{
		return element;
	}

	public int GetAttackPoint()
	{
		return point;
	}
}
