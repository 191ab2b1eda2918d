/*
 * Fixes the percentage-boosted status to LIFE, and Load sets the inherited effect prefab and sound
 * name to the HP-up ones.
 */
using UnityEngine;

/// <summary>
/// スキル:【隠し】HP％上昇
/// バーサーカー2行目
/// </summary>
public class DiverStatusUp_PercentageValue_Life : DiverStatusUp_PercentageValue_Base
{
	public override DiverObject.STATUS_TYPE type
	{
		get { return DiverObject.STATUS_TYPE.LIFE; }
	}

	protected override void Load()
	{
		effectPrefab = Resources.Load("INGame/fx_hp_up") as GameObject;
		seName = "sys_login";
	}
}
