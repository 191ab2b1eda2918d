/*
 * Fixes the boosted status to LIFE, and Load sets the inherited effect prefab and sound name to
 * the HP-up ones.
 */
using UnityEngine;

/// <summary>
/// スキル:【隠し】HP固定値上昇
/// バーサーカー2行目
/// </summary>
public class DiverStatusUp_FixedValue_Life : DiverStatusUp_FixedValue_Base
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
