/*
 * Fixes the boosted status to ATTACK, and Load sets the inherited effect prefab and sound name to
 * the attack-up ones.
 */
using UnityEngine;

/// <summary>
/// スキル:【隠し】ATK固定値上昇
/// バーサーカー2行目
/// </summary>
public class DiverStatusUp_FixedValue_Attack : DiverStatusUp_FixedValue_Base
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
