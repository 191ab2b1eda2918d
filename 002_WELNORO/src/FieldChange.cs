/// <summary>
/// リーダースキル: 宝石を消した後, 普通の宝石を num 個スキルの属性に変える.
/// </summary>
public class FieldChange : LeaderSkill
{
	/// <summary>
	/// Converts up to skillData.num of the field's convertible gems, picked at random, into one
	/// element.
	/// </summary>
	public void FieldChangeSkill()
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		var blocks = field.GetConvertibleBlock();
		// The skill's first element is used; with no elements, or one that is not a normal colour,
		// the element that triggered the skill is used instead.
		ELEMENT element = skillData.elems.Count > 0 ? skillData.elems[0] : ELEMENT.NONE;
		if (!element.IsNormal())
		{
			element = triggerElement;
		}
		// The count is capped by the number of convertible gems, so num 5 with 3 convertible gems
		// changes 3.
		field.RandomChangeBlock(blocks, UnityEngine.Mathf.Min(skillData.num, blocks.Count), element);
	}
}
