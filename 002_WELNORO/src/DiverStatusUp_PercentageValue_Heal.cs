/*
 * Fixes the percentage-boosted status to HEAL, and Load sets the inherited effect prefab and sound
 * name to the recovery-up ones.
 */
using UnityEngine;

/// <summary>
/// スキル:【隠し】回復％上昇
/// バーサーカー2行目
/// </summary>
public class DiverStatusUp_PercentageValue_Heal : DiverStatusUp_PercentageValue_Base
{
	public override DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.HEAL; }
	}

	protected override void Load()
	{
		effectPrefab = Resources.Load("INGame/fx_rec_up") as GameObject;
		seName = "liferecovery";
	}
}
