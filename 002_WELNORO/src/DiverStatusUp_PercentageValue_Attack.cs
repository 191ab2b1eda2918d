/*
 * Fixes the percentage-boosted status to ATTACK, and Load sets the inherited effect prefab and
 * sound name to the attack-up ones.
 */
using UnityEngine;

/// <summary>
/// スキル:【隠し】ATK％上昇
/// バーサーカー2行目
/// </summary>
public class DiverStatusUp_PercentageValue_Attack : DiverStatusUp_PercentageValue_Base
{
	public override DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.ATTACK; }
	}

	protected override void Load()
	{
		effectPrefab = Resources.Load("INGame/fx_atk_up") as GameObject;
		seName = "goddess_app";
	}
}
