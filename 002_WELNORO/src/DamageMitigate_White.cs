using UnityEngine;

/// <summary>
/// スキル:超光眼
/// 光耐性UP
/// （Ver1.2116308）
/// </summary>
public class DamageMitigate_White : DamageMitigate_Base
{
	public override ELEMENT element
	{
		get { return ELEMENT.WHITE; }
	}
}
