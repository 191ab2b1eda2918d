/*
 * The combo bonus fires when any row y from 0 to 7 holds exactly seven selected blocks. ComboCheck
 * and CallOnLoad do nothing.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 横連鎖连击倍率提升技能
/// </summary>
public class HorizontalChain : ComboRate
{
	public override void Combo()
	{
		FieldCombo(skillData, selectedBlocks =>
		{
			for (int y = 0; y <= 7; y++)
			{
				if (selectedBlocks.Count(block => block.position.y == y) == 7)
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
