using UnityEngine;

/// <summary>
/// 女神スキル「ダメージカット」の振る舞い. While the goddess is on the field, the damage the party
/// takes is multiplied by the cut rate, behind a barrier over the life gauge.
/// </summary>
public class DamageCut
{
	float rate;				//!< 受けるダメージの倍率（0.5 なら半分）
	GameObject barrier;

	public DamageCut(float rate)
	{
		this.rate = rate;
	}

	public float CutDamage()
	{
		return rate;
	}

	/// <summary>
	/// ライフゲージにバリアを張る. 張ってあれば張り直さない.
	/// </summary>
	public void BarrierEffect()
	{
		if (barrier != null)
		{
			MenuUtil.SetTrigger(barrier, null, "start");
			return;
		}
		GameObject prefab = Resources.Load("INGame/fx_goddess_barrier") as GameObject;
		GameObject gauge = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject;
		barrier = NGUITools.AddChild(gauge, prefab);
		MenuUtil.SetLayer(barrier, prefab.layer);
		MenuUtil.SetTrigger(barrier, null, "start");
	}
}
