using UnityEngine;

/// <summary>
/// スキル:超闇眼
/// 闇耐性UP
/// （Ver1.3040308）
/// </summary>
public class DamageMitigate_Purple : DamageMitigate_Base
{
	public override ELEMENT element
	{
		get { return ELEMENT.PURPLE; }
	}
}
