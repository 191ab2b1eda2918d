/*
 * The combo bonus fires when any column x from 0 to 6 has at least eight selected blocks, or seven
 * once the goddess skill has executed.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// スキル:縦連鎖
/// 縦連鎖した時にコンボ数にボーナス. Lv*20%倍（Ver1.2030108）
/// </summary>
public class VerticalChain : ComboRate
{
	public override void Combo()
	{
		FieldCombo(skillData, selectedBlocks =>
		{
			for (int x = 0; x <= 6; x++)
			{
				if (selectedBlocks.Count(block => block.position.x == x) >= (GameSystem.Instance.field.GoddessSkillExecuted ? 7 : 8))
				{
					return true;
				}
			}
			return false;
		});
	}

	public override void ComboCheck()
	{
	}

	protected override void CallOnLoad(int index)
	{
	}
}
