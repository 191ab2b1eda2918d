/// <summary>
/// 女神スキル「追撃」の振る舞い. The goddess's follow-up attack hits every living enemy.
/// </summary>
public class AddAttack
{
}
