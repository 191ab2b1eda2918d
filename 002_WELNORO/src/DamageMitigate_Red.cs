using UnityEngine;

/// <summary>
/// スキル:超火眼
/// 火耐性UP
/// （Ver1.3040308）
/// </summary>
public class DamageMitigate_Red : DamageMitigate_Base
{
	public override ELEMENT element
	{
		get { return ELEMENT.RED; }
	}
}
