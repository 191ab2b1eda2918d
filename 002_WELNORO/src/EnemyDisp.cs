/*
 * Builds and drives one enemy's display from two prefab instances. The root, holding the image and
 * target marker, goes under parentObj, and the HP gauge goes under attackObj. Load must run first
 * because the other methods use these objects, and Release destroys both and clears the
 * references. Gauge values, the next-attack count and the element icon are set on the gauge by
 * child name. Attack, damage and death animations are triggers on root, and poison has a one-off
 * hit effect plus a single lasting effect.
 */
using UnityEngine;

/// <summary>
/// 敵1体の表示
/// 敵の画像, HPゲージ, 次の攻撃までのターン, 属性, ターゲットマーカー, 攻撃・ダメージ・撃破・毒の演出.
/// </summary>
public class EnemyDisp
{
	// 敵の画像 (揺れ・消える演出の対象)
	public GameObject enemy_object;
	// ターゲットマーカー
	public GameObject target_marker;

	// 表示のルートと HPゲージ
	private GameObject root;
	private GameObject panel_gauge;
	private GameObject poison_effect;
	private bool bTargetMarker;

	/// <summary>
	/// 敵の表示を作る. 画像は parentObj に, ゲージ等は attackObj (攻撃位置) に置く
	/// </summary>
	public void Load(int imageID, GameObject parentObj, GameObject attackObj, EnemiesData.CATEGORY category)
	{
		// BOSS uses its own prefab; both prefabs must have children named enemy and target_marker.
		string prefab = (category == EnemiesData.CATEGORY.BOSS) ? "INGame/enemy_disp_boss" : "INGame/enemy_disp";
		root = NGUITools.AddChild(parentObj, Resources.Load(prefab) as GameObject);
		enemy_object = root.transform.Find("enemy").gameObject;
		target_marker = root.transform.Find("target_marker").gameObject;
		panel_gauge = NGUITools.AddChild(attackObj, Resources.Load("INGame/enemy_gauge") as GameObject);
		// The marker starts hidden, and bTargetMarker is set to match.
		target_marker.SetActive(false);
		bTargetMarker = false;
		Load(imageID);
	}

	// 画像だけ読み直す (中断からの再開)
	public void Load(int imageID)
	{
		// The name is zero-padded to four digits, so image 12 loads enemy_0012.
		MenuUtil.Texture(enemy_object, null, string.Format("enemy_{0:D4}", imageID));
		enemy_object.SetActive(true);
	}

	public void Release()
	{
		if (root != null)
		{
			Object.Destroy(root);
		}
		if (panel_gauge != null)
		{
			Object.Destroy(panel_gauge);
		}
		root = null;
		panel_gauge = null;
		enemy_object = null;
		target_marker = null;
		// poison_effect is a child of root, so destroying root removes it and only the reference
		// needs clearing.
		poison_effect = null;
	}

	public GameObject GetPanelRoot()
	{
		return root;
	}

	public GameObject GetPanelGauge()
	{
		return panel_gauge;
	}

	//--------------------
	// ゲージと表示
	//--------------------
	public void SetElement(ELEMENT elem)
	{
		MenuUtil.SpriteName(panel_gauge, "element", "icon_element_" + elem.Suffix());
	}

	public void SetGaugeCount(int hp)
	{
		MenuUtil.LabelText(panel_gauge, "hp_value", hp.ToString(), false);
	}

	public void SetGaugeFill(float rate)
	{
		Transform gauge = panel_gauge.transform.Find("hp_gauge");
		if (gauge != null)
		{
			UISlider slider = gauge.GetComponent<UISlider>();
			if (slider != null)
			{
				// Clamped to 0..1, so 1.3 shows a full gauge and -0.2 an empty one.
				slider.value = Mathf.Clamp01(rate);
			}
		}
	}

	// 次の攻撃までのターン (sw: 表示するか)
	public void SetNextAttackCount(int count, bool sw)
	{
		Transform turn = panel_gauge.transform.Find("next_turn");
		if (turn != null)
		{
			turn.gameObject.SetActive(sw);
		}
		// The count label is written even while hidden, so it is current when shown again.
		MenuUtil.LabelText(panel_gauge, "next_turn/count", count.ToString(), false);
	}

	//--------------------
	// ターゲットマーカー
	//--------------------
	public void SetTargetMarker(bool sw)
	{
		// The flag is kept even when target_marker is null, as it is after Release.
		bTargetMarker = sw;
		if (target_marker != null)
		{
			target_marker.SetActive(sw);
		}
	}

	public bool IsTargetMarker()
	{
		return bTargetMarker;
	}

	//--------------------
	// 演出
	//--------------------
	public void StartAttackEffect()
	{
		MenuUtil.SetTrigger(root, null, "attack");
	}

	public void StartDamageEffect()
	{
		MenuUtil.SetTrigger(root, null, "damage");
	}

	public void StartDeathEffect()
	{
		MenuUtil.SetTrigger(root, null, "death");
		if (panel_gauge != null)
		{
			// The gauge hides at once, while root stays for the death animation.
			panel_gauge.SetActive(false);
		}
		ClearPoisonEffect();
	}

	// 毒を受けた瞬間の演出と, 毒状態の表示
	public void StartPoisonEffect()
	{
		// Each call adds a new hit effect that is not tracked, while the lasting effect is created
		// only once.
		NGUITools.AddChild(root, Resources.Load("INGame/FX_Poison_Hit") as GameObject);
		SetPoisonEffect();
	}

	public void SetPoisonEffect()
	{
		if (poison_effect == null)
		{
			poison_effect = NGUITools.AddChild(root, Resources.Load("INGame/FX_Poison") as GameObject);
		}
	}

	public void ClearPoisonEffect()
	{
		if (poison_effect != null)
		{
			Object.Destroy(poison_effect);
			poison_effect = null;
		}
	}
}
