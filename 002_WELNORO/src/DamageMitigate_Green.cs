using UnityEngine;

/// <summary>
/// スキル:超地眼
/// 地耐性UP
/// （Ver1.3040308）
/// </summary>
public class DamageMitigate_Green : DamageMitigate_Base
{
	public override ELEMENT element
	{
		get { return ELEMENT.GREEN; }
	}
}
