/// <summary>
/// オーバーダイブスキル演出の種類.
/// Wait は終わるまで次の演出を待たせ, Action は並行して流す.
/// </summary>
public enum OverDiveSkillEffectType
{
	Action,
	Wait,
}
