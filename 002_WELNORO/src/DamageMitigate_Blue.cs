using UnityEngine;

/// <summary>
/// スキル:超水眼
/// 水耐性UP
/// （Ver1.3040308）
/// </summary>
public class DamageMitigate_Blue : DamageMitigate_Base
{
	public override ELEMENT element
	{
		get { return ELEMENT.BLUE; }
	}
}
