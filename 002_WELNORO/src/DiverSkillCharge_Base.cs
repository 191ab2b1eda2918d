/*
 * Loads the charge-up effect prefab from Resources on first access and caches it for subclasses; a
 * failed load leaves null and is retried.
 */
using UnityEngine;

/// <summary>
/// スキルゲージを上げるオーバーダイブスキルの共通部分 (チャージ演出).
/// </summary>
public class DiverSkillCharge_Base : OverDiveSkillData
{
	private GameObject pfChargeUp;

	// 顔アイコンに出すチャージ演出
	protected GameObject effectChargeUp
	{
		get
		{
			if (pfChargeUp == null)
			{
				pfChargeUp = Resources.Load("INGame/fx_charge_up") as GameObject;
			}
			return pfChargeUp;
		}
	}
}
