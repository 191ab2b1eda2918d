/*
 * Holds one grid cell and the gem now in it: the element, the status bit flags, fall motion
 * values, enemy-attack data and the Unity objects that draw it. Status flags are read with Test
 * (any bit) or Equal (exact match), and display-only marks live in the separate fieldStat. When a
 * gem moves, the target cell calls MoveBindObject to take over the source's visuals and enemy
 * data, and the source is then emptied with InitParam. Release destroys the visuals before
 * emptying. The position is set by Init and is left alone by InitParam and MoveBindObject.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cell of the 7x9 gem grid. The cell keeps its grid position for the whole battle; the gem in
/// it (element, status, motion, effects) moves from cell to cell through MoveBindObject and
/// InitParam.
/// </summary>
public class BlockObject
{
	/// <summary>
	/// ブロック状態. 組み合わせて使うビットフラグ. NONE と ZERO は「何も記録していない」値.
	/// </summary>
	[System.Flags]
	public enum BLOCK_STATUS
	{
		/// <summary>
		/// NONE and ZERO are the same value, so either one equals a status with no bit set. A fresh
		/// cell does not start with them; it starts with BLOCK_NONE.
		/// </summary>
		NONE					= 0,
		ZERO					= 0,
		BLOCK_NONE				= 1 << 0,		//!< 空きマス
		BLOCK_NOBLOCK			= 1 << 1,		//!< 穴（ブロックが入らないマス）
		BLOCK_IDLE				= 1 << 2,		//!< 静止中
		BLOCK_MOVE				= 1 << 3,		//!< 落下中
		BLOCK_SELECTED			= 1 << 4,		//!< 選択中
		BLOCK_CONNECT			= 1 << 5,		//!< 繋げ中
		BLOCK_CHARGE			= 1 << 6,		//!< チャージ中
		BLOCK_ITEM				= 1 << 7,		//!< アイテム（宝石以外の物）
		BLOCK_LOCK				= 1 << 8,		//!< ロック
		BLOCK_GUARD				= 1 << 9,		//!< ガード
		BLOCK_POWER_UP			= 1 << 10,		//!< パワーアップ
		BLOCK_BOMB				= 1 << 11,		//!< 爆弾
		BLOCK_ENEMY_ATTACK		= 1 << 12,		//!< 敵の攻撃対象
		BLOCK_ENEMY_HEAL		= 1 << 13,		//!< 敵の回復対象
		BLOCK_ENEMY_LOCK		= 1 << 14,		//!< 敵のロック（色変更不可）
		BLOCK_ENEMY_TEMP_LOCK	= 1 << 15,		//!< 敵の一時ロック（色変更不可）
		BLOCK_ENEMY_MARKED		= 1 << 16,		//!< 敵のマーク（ロック中でも繋げられる）
		BLOCK_ENEMY_SP			= 1 << 17,		//!< 敵の特殊ブロック
		BLOCK_FIXED				= 1 << 18,		//!< 固定
		BLOCK_CANT_BREAK		= 1 << 19,		//!< 攻撃後に壊れない
		BLOCK_BESET				= 1 << 20,
		BLOCK_STONE				= 1 << 21,
		BLOCK_PAL				= 1 << 22,
		DELETE					= 1 << 23,		//!< 消去中
		CubeChangeSource		= 1 << 24,		//!< キューブ変化元
		CubeChangeTarget		= 1 << 25,		//!< キューブ変化先
		ENEMY_ATTACK_MAIN		= 1 << 26,		//!< 敵の攻撃本体
	}

	/// <summary>
	/// 表示だけの状態. ブロック状態とは別に持ち, 中断データには残さない.
	/// </summary>
	[System.Flags]
	public enum FIELD_STATUS
	{
		NONE	= 0,
		MARKED	= 1 << 0,	//!< 暗く表示（繋げられない）
		RANGE	= 1 << 1,	//!< 範囲表示
	}

	public delegate void callbackBreak(int x, int y);

	public Vector2 position;		//!< グリッド位置（x:列, y:行）
	public ELEMENT element = ELEMENT.NONE;
	public BLOCK_STATUS stat = BLOCK_STATUS.BLOCK_NONE;
	public FIELD_STATUS fieldStat = FIELD_STATUS.NONE;

	public int dir;
	public int dirSwitch;
	public float vel;
	public float mov;
	public Vector2 offset;
	public float bound_l;
	public float bound_v;
	public int bound_se;
	public Vector2 position2D;		//!< 画面座標
	public Vector3 position3D;		//!< NGUIワールド座標

	public int uid = -1;
	public int specialPow;
	public int findFlag = -1;
	public int fixed_count;
	public int select_count;
	public int select_dx;
	public int select_dy;

	public int enemy_guid;
	public int enemy_power;
	public ELEMENT enemy_element = ELEMENT.NONE;
	public int hit_count;
	public int hit_turn = -1;
	public GameFieldEffectManager.EFFECT_ID attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;
	public System.Action playDamageSE;
	public callbackBreak cbBreak;

	public GameObject gem_effect;
	public GameObject combo_number;
	public GameObject connect_number;
	public GameObject item;

	/// <summary>
	/// These are set and read only through setMoveTo/getMoveTo and setReserved/getReserved.
	/// InitParam clears both, and InitStat clears moveTo only.
	/// </summary>
	BlockObject moveTo;
	BlockObject reserved;
	/// <summary>
	/// Read by IsBreakAttackAfterBlock. ResetBreakBlock and InitParam put it back to true, and
	/// MoveBindObject copies it along with the gem.
	/// </summary>
	bool breakAfterAttack = true;
	bool show = true;

	// 敵攻撃などがブロックに付けたエフェクト. 付けた側の型ごとに１つ.
	Dictionary<System.Type, GameObject> effects = new Dictionary<System.Type, GameObject>();

	public BlockObject()
	{
	}

	/// <summary>
	/// stat is set to BLOCK_NONE before InitParam, so an earlier hole flag is cleared and InitParam
	/// then turns the cell into a plain empty cell.
	/// </summary>
	public void Init(Vector2 pos)
	{
		position = pos;
		stat = BLOCK_STATUS.BLOCK_NONE;
		InitParam();
	}

	/// <summary>
	/// 中身を空にする. 付いていた表示物は MoveBindObject で移したか, ReleaseBindObject で消しておくこと.
	/// </summary>
	public void InitParam()
	{
		// fieldStat, findFlag, dirSwitch, position2D and position3D keep their values through this
		// reset.
		element = ELEMENT.NONE;
		// A hole keeps its whole status untouched, so other flags set on a hole survive. Every
		// other cell becomes a plain empty cell.
		if (!Test(BLOCK_STATUS.BLOCK_NOBLOCK))
		{
			stat = BLOCK_STATUS.BLOCK_NONE;
		}
		dir = 0;
		vel = 0f;
		mov = 0f;
		offset = Vector2.zero;
		bound_l = 0f;
		bound_v = 0f;
		bound_se = 0;
		uid = -1;
		specialPow = 0;
		fixed_count = 0;
		select_count = 0;
		select_dx = 0;
		select_dy = 0;
		enemy_guid = 0;
		enemy_power = 0;
		enemy_element = ELEMENT.NONE;
		hit_count = 0;
		hit_turn = -1;
		attackEffect = GameFieldEffectManager.EFFECT_ID.PTCL_A;
		playDamageSE = null;
		cbBreak = null;
		breakAfterAttack = true;
		show = true;
		moveTo = null;
		reserved = null;
		gem_effect = null;
		combo_number = null;
		connect_number = null;
		item = null;
		// This only forgets the attached effects; ClearEffect is the call that destroys them.
		effects.Clear();
	}

	/// <summary>
	/// 置かれた宝石を静止状態にする（その場で作られた宝石用）.
	/// </summary>
	public void InitStat()
	{
		// Replaces every status bit with BLOCK_IDLE, so locks, enemy marks and any other flags set
		// earlier are dropped. The element, enemy data and visuals are kept.
		stat = BLOCK_STATUS.BLOCK_IDLE;
		dir = 0;
		vel = 0f;
		mov = 0f;
		offset = Vector2.zero;
		select_count = 0;
		moveTo = null;
	}

	/// <summary>
	/// 表示物を全て消して空きマスに戻す.
	/// </summary>
	public void Release()
	{
		// The order matters: if InitParam ran first it would null the references, and the objects
		// would be left in the scene undestroyed.
		ReleaseBindObject();
		InitParam();
	}

	public int GetX()
	{
		return (int)position.x;
	}

	public int GetY()
	{
		return (int)position.y;
	}

	public int PackedXY()
	{
		return PackedXY(GetX(), GetY());
	}

	/// <summary>
	/// x は下位 8 ビット, y はその上に入る. 例: (3, 5) は 0x0503.
	/// </summary>
	public static int PackedXY(int x, int y)
	{
		// Each coordinate keeps only its low 8 bits, so values outside 0 to 255 wrap; for example,
		// x = 256 packs the same as x = 0.
		return (x & 0xff) | ((y & 0xff) << 8);
	}

	public static int UnPackedX(int packed)
	{
		return packed & 0xff;
	}

	public static int UnPackedY(int packed)
	{
		return (packed >> 8) & 0xff;
	}

	#region Element

	public ELEMENT getElement()
	{
		return element;
	}

	public void setElement(ELEMENT elem)
	{
		element = elem;
	}

	public bool Equal(ELEMENT elem)
	{
		return element == elem;
	}

	public bool IsEnemySp()
	{
		return ElementUtil.IsEnemySp(element);
	}

	/// <summary>
	/// マスに何か入っているか（穴・空きマスではない）.
	/// </summary>
	public bool IsBlock()
	{
		// Test matches any of the given bits, so either the hole flag or the empty flag makes this
		// false even when an element is set.
		return element != ELEMENT.NONE && !Test(BLOCK_STATUS.BLOCK_NOBLOCK | BLOCK_STATUS.BLOCK_NONE);
	}

	/// <summary>
	/// 色を変えてよい普通の宝石か. アイテム・ロック・敵の対象になっている宝石は含まない.
	/// </summary>
	public bool IsNormal()
	{
		if (!element.IsNormal())
		{
			return false;
		}
		// Any one of these flags disqualifies the gem. Guard, power-up, bomb and fixed gems still
		// count as normal.
		return !Test(BLOCK_STATUS.BLOCK_NOBLOCK | BLOCK_STATUS.BLOCK_NONE | BLOCK_STATUS.BLOCK_ITEM | BLOCK_STATUS.BLOCK_LOCK
			| BLOCK_STATUS.BLOCK_ENEMY_ATTACK | BLOCK_STATUS.BLOCK_ENEMY_HEAL | BLOCK_STATUS.BLOCK_ENEMY_SP);
	}

	#endregion

	#region Status

	public BLOCK_STATUS getStatus()
	{
		return stat;
	}

	public void setStatus(BLOCK_STATUS status)
	{
		stat = status;
	}

	public void Set(BLOCK_STATUS status)
	{
		stat |= status;
	}

	public void Clear(BLOCK_STATUS status)
	{
		stat &= ~status;
	}

	/// <summary>
	/// 指定したビットのどれかが立っているか.
	/// </summary>
	public bool Test(BLOCK_STATUS status)
	{
		// With several flags this is true if at least one is set, and a zero argument always gives
		// false.
		return (stat & status) != 0;
	}

	/// <summary>
	/// 状態が指定値と完全に一致するか.
	/// </summary>
	public bool Equal(BLOCK_STATUS status)
	{
		return stat == status;
	}

	public void Set(FIELD_STATUS status)
	{
		fieldStat |= status;
	}

	public void Clear(FIELD_STATUS status)
	{
		fieldStat &= ~status;
	}

	public bool Test(FIELD_STATUS status)
	{
		return (fieldStat & status) != 0;
	}

	/// <summary>
	/// 敵の攻撃が当たった後にこのブロックを壊すか.
	/// </summary>
	public bool IsBreakAttackAfterBlock()
	{
		return breakAfterAttack && !Test(BLOCK_STATUS.BLOCK_CANT_BREAK);
	}

	public void ResetBreakBlock()
	{
		breakAfterAttack = true;
	}

	#endregion

	#region Move

	public void setDir(int d)
	{
		dir = d;
	}

	public Vector2 GetOffset()
	{
		return offset;
	}

	public void SetOffset(Vector2 ofs)
	{
		offset = ofs;
	}

	public BlockObject getMoveTo()
	{
		return moveTo;
	}

	public void setMoveTo(BlockObject block)
	{
		moveTo = block;
	}

	public BlockObject getReserved()
	{
		return reserved;
	}

	public void setReserved(BlockObject block)
	{
		reserved = block;
	}

	#endregion

	#region Bind Object

	/// <summary>
	/// src の宝石に付いていた表示物を受け取る（落下で宝石が移る時）.
	/// </summary>
	public void MoveBindObject(BlockObject src)
	{
		// This cell's own gem effect, item and attached effects are destroyed first, so they are
		// not orphaned when src's references overwrite them.
		ReleaseBindObject();
		gem_effect = src.gem_effect;
		combo_number = src.combo_number;
		connect_number = src.connect_number;
		item = src.item;
		// element and stat are not taken from src by this method.
		show = src.show;
		hit_count = src.hit_count;
		hit_turn = src.hit_turn;
		enemy_guid = src.enemy_guid;
		enemy_power = src.enemy_power;
		enemy_element = src.enemy_element;
		attackEffect = src.attackEffect;
		playDamageSE = src.playDamageSE;
		cbBreak = src.cbBreak;
		breakAfterAttack = src.breakAfterAttack;
		foreach (KeyValuePair<System.Type, GameObject> e in src.effects)
		{
			effects[e.Key] = e.Value;
		}
		// src gives up its visuals so that a later Release on src cannot destroy objects this cell
		// now owns. The combo and connect numbers are handed over and are never destroyed by
		// ReleaseBindObject on either side.
		src.gem_effect = null;
		src.combo_number = null;
		src.connect_number = null;
		src.item = null;
		src.effects.Clear();
	}

	/// <summary>
	/// 宝石の表示物（宝石エフェクト, 付いたエフェクト, アイテム）を消す.
	/// </summary>
	public void ReleaseBindObject()
	{
		if (gem_effect != null)
		{
			Object.Destroy(gem_effect);
			gem_effect = null;
		}
		if (item != null)
		{
			Object.Destroy(item);
			item = null;
		}
		ClearEffect();
	}

	public void ActiveEffect(bool active)
	{
		if (gem_effect != null)
		{
			// A gem hidden with Show(false) stays hidden even when active is true.
			gem_effect.SetActive(active && show);
		}
	}

	/// <summary>
	/// 宝石と付いたエフェクトを NGUI のローカル座標へ動かす.
	/// </summary>
	public void MoveEffect(Vector2 localPos)
	{
		if (gem_effect != null)
		{
			gem_effect.transform.localPosition = localPos;
		}
		if (item != null)
		{
			item.transform.localPosition = localPos;
		}
		foreach (GameObject effect in effects.Values)
		{
			if (effect != null)
			{
				effect.transform.localPosition = localPos;
			}
		}
	}

	public void Show(bool sw)
	{
		show = sw;
		if (gem_effect != null)
		{
			gem_effect.SetActive(sw);
		}
	}

	/// <summary>
	/// owner の種類のエフェクトを付ける. playStart なら付けた時に開始アニメーションを流す.
	/// </summary>
	public void SetEffect(object owner, GameObject effect, bool playStart = false)
	{
		// The entry is keyed by the owner's runtime type, so a second owner of the same type
		// replaces it, and the earlier GameObject is no longer tracked or destroyed by this cell.
		effects[owner.GetType()] = effect;
		if (playStart && effect != null)
		{
			MenuUtil.SetTrigger(effect, null, "start");
		}
	}

	public GameObject GetEffect(object owner)
	{
		GameObject effect;
		if (effects.TryGetValue(owner.GetType(), out effect) && effect != null)
		{
			return effect;
		}
		return null;
	}

	public void RemoveEffect(object owner, bool destroy = false)
	{
		RemoveEffect(owner.GetType(), destroy);
	}

	/// <summary>
	/// With destroy false the entry is only forgotten, and the GameObject stays in the scene for
	/// the caller to handle.
	/// </summary>
	public void RemoveEffect(System.Type ownerType, bool destroy)
	{
		GameObject effect;
		if (effects.TryGetValue(ownerType, out effect))
		{
			effects.Remove(ownerType);
			if (destroy && effect != null)
			{
				Object.Destroy(effect);
			}
		}
	}

	/// <summary>
	/// 付いたエフェクトを全て消す.
	/// </summary>
	public void ClearEffect()
	{
		foreach (GameObject effect in effects.Values)
		{
			if (effect != null)
			{
				Object.Destroy(effect);
			}
		}
		effects.Clear();
	}

	#endregion
}
