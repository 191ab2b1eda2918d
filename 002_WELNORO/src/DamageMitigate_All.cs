using UnityEngine;

/// <summary>
/// スキル:超心眼
/// 全ダメージ半減
/// （Ver1.3040308）
/// </summary>
public class DamageMitigate_All : DamageMitigate_Base
{
	/// <summary>
	/// NONE here is treated by the base as no specific element, that is, all damage.
	/// </summary>
	public override ELEMENT element
	{
		get { return ELEMENT.NONE; }
	}
}
