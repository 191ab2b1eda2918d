/*
 * Loads the field's effect prefabs once and spawns them in three ways. It can place an effect in
 * the centre NGUI panel, place a prefab in world space under the game root, or launch a particle
 * toward a target. The flying particle gets its start and end converted out of NGUI world space, a
 * fixed flight time and an arrival callback. Gem-coloured effects have every child particle system
 * recoloured to the element's colour.
 */
using UnityEngine;

/// <summary>
/// Loads the field's effect prefabs and creates effects: fixed effects at a point, and particles
/// that fly from one point to another and report their arrival.
/// </summary>
public class GameFieldEffectManager : SingletonMonoBehaviour<GameFieldEffectManager>
{
	public enum EFFECT_ID
	{
		PTCL_A = 0,				//!< 汎用の飛ぶ粒子
		BLOCK_TO_DIVER,			//!< 宝石からダイバーへ
		DIVER_TO_ENEMY,			//!< ダイバーから敵へ
		ENEMY_TO_LIFE,			//!< 敵からライフゲージへ
		RAINBOW_DROP,			//!< マルチ宝石の出現
		GEM_LOCK,				//!< ロック
		GEM_LOCK_ON,			//!< ロックされた瞬間
		GEM_LOCK_BREAK,			//!< ロック解除
		GEM_CHANGE_DUST,		//!< 宝石の属性変化
		ODSKILL_DIVER_SHIELD,	//!< ODスキルのダイバー防御
		MAX,
	}

	/// <summary>飛ぶ粒子が目標に着くまでの秒数</summary>
	const float c_flyTime = 0.4f;

	/// <summary>
	/// Nine entries set the size of the per-element break and gem-to-diver arrays; the last three
	/// entries load the same "m" prefabs.
	/// </summary>
	static readonly string[] c_elementSuffix = { "w", "r", "b", "g", "p", "l", "m", "m", "m" };

	/// <summary>
	/// Load fills only indices 3, 6 and 8; the other slots stay null.
	/// </summary>
	[HideInInspector] public GameObject[] PfEffect = new GameObject[10];	//!< 3:コンボ数 6:変換 8:マルチ宝石の光
	[HideInInspector] public GameObject[] EffectBreak = new GameObject[c_elementSuffix.Length];	//!< 属性ごとの宝石破壊
	[HideInInspector] public GameObject[] EffectBtoD = new GameObject[c_elementSuffix.Length];	//!< 属性ごとの宝石からダイバーへ
	[HideInInspector] public GameObject EffectEtoLForBlock;	//!< 敵からライフゲージへ（ブロック攻撃）

	GameObject[] effects = new GameObject[(int)EFFECT_ID.MAX];
	bool loaded;

	public void Load()
	{
		// Repeated calls return here, so prefabs are loaded once per instance.
		if (loaded)
		{
			return;
		}
		loaded = true;

		PfEffect[3] = Resources.Load("INGame/combo_num") as GameObject;
		PfEffect[6] = Resources.Load("INGame/fx_gem_change") as GameObject;
		PfEffect[8] = Resources.Load("INGame/fx_gem_rainbow_spark") as GameObject;
		for (int i = 0; i < c_elementSuffix.Length; i++)
		{
			EffectBreak[i] = Resources.Load("INGame/fx_gem_break_" + c_elementSuffix[i]) as GameObject;
			EffectBtoD[i] = Resources.Load("INGame/ptcl_btod_" + c_elementSuffix[i]) as GameObject;
		}
		EffectEtoLForBlock = Resources.Load("INGame/ptcl_etol_block") as GameObject;

		effects[(int)EFFECT_ID.PTCL_A] = Resources.Load("INGame/ptcl_a") as GameObject;
		effects[(int)EFFECT_ID.BLOCK_TO_DIVER] = Resources.Load("INGame/ptcl_btod") as GameObject;
		effects[(int)EFFECT_ID.DIVER_TO_ENEMY] = Resources.Load("INGame/ptcl_dtoe") as GameObject;
		effects[(int)EFFECT_ID.ENEMY_TO_LIFE] = Resources.Load("INGame/ptcl_etol") as GameObject;
		effects[(int)EFFECT_ID.RAINBOW_DROP] = Resources.Load("INGame/fx_rainbow_drop") as GameObject;
		effects[(int)EFFECT_ID.GEM_LOCK] = Resources.Load("INGame/fx_gem_lock") as GameObject;
		effects[(int)EFFECT_ID.GEM_LOCK_ON] = Resources.Load("INGame/fx_gem_lock_on") as GameObject;
		effects[(int)EFFECT_ID.GEM_LOCK_BREAK] = Resources.Load("INGame/fx_gem_lock_break") as GameObject;
		effects[(int)EFFECT_ID.GEM_CHANGE_DUST] = Resources.Load("INGame/fx_gem_change_dust") as GameObject;
		effects[(int)EFFECT_ID.ODSKILL_DIVER_SHIELD] = Resources.Load("INGame/fx_odskill_shield") as GameObject;
	}

	/// <summary>
	/// NGUI の世界座標 pos にエフェクトを置く. pos が null の時は置き場所を呼び出し側が決める.
	/// </summary>
	public GameObject CreateEffect(EFFECT_ID id, Vector3? pos, ELEMENT elem = ELEMENT.WHITE)
	{
		GameObject prefab = effects[(int)id];
		// The effect is parented to the centre panel and given the prefab's layer.
		GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, prefab);
		MenuUtil.SetLayer(effect, prefab.layer);
		// With a null pos, the effect keeps the local position AddChild gave it.
		if (pos.HasValue)
		{
			effect.transform.position = pos.Value;
		}
		SetColor(effect, elem);
		return effect;
	}

	/// <summary>
	/// 計算用カメラの世界座標 pos に prefab を置く.
	/// </summary>
	public GameObject CreateEffect3D(Vector3 pos, GameObject prefab)
	{
		// Unlike CreateEffect, this places the object under the game root in plain world space,
		// with no NGUI conversion.
		GameObject effect = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		effect.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		effect.transform.position = pos;
		return effect;
	}

	/// <summary>
	/// NGUI の世界座標 src から dest へ飛ぶ粒子を作る. 着いた時に onArrive を呼ぶ.
	/// </summary>
	public PtclMoveTarget CreateEffectToTarget(EFFECT_ID id, Vector3 src, Vector3 dest, ELEMENT elem, System.Action onArrive)
	{
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		GameObject prefab = effects[(int)id];
		GameObject obj = (GameObject)Object.Instantiate(prefab, Vector3.zero, Quaternion.identity);
		obj.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		// Both ends go through NguiWP2WP, so callers pass NGUI world positions even though the
		// particle lives under the game root.
		obj.transform.position = param.NguiWP2WP(src);
		SetColor(obj, elem);

		PtclMoveTarget ptcl = obj.GetComponent<PtclMoveTarget>();
		ptcl.TargetPos = param.NguiWP2WP(dest);
		// Every flying particle takes the same 0.4 seconds, whatever the distance.
		ptcl.moveTime = c_flyTime;
		ptcl.onArrive = onArrive;
		return ptcl;
	}

	/// <summary>
	/// 粒子の色を属性の色にする. 属性なしはそのまま.
	/// </summary>
	void SetColor(GameObject effect, ELEMENT elem)
	{
		// Elements that are not gems keep the prefab's own colours.
		if (!elem.IsGem())
		{
			return;
		}
		Color color = ElementUtil.GetElementColor(elem);
		foreach (ParticleSystem ps in effect.GetComponentsInChildren<ParticleSystem>())
		{
			ps.startColor = color;
		}
	}
}
