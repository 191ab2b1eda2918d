/*
 * Places lock effects on field blocks, stacking up to three layers per block, and takes them off
 * again. set_lock_block clears any bomb, big bomb or poison attack on the cell, attaches a lock
 * effect keyed by this attack, sets BLOCK_LOCK and raises hit_count. ReleaseAttackBlock peels one
 * layer per block, and hit_turn stops a second peel until EndField resets it to -1.
 * release_complete removes the effect and clears the lock bit; skill deletion and Cancel call it
 * directly, so every layer goes at once.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyAttackBlockLock : EnemyAttack
{
	/// <summary>
	/// Layers added per placement, kept in 1..3 by SetEnemyAttackParam and applied in
	/// set_lock_block.
	/// </summary>
	private int lockCount = 1;	// ロック数.

	public EnemyAttackBlockLock ()
	{
	}

	~EnemyAttackBlockLock ()
	{
	}

	public override void update ()
	{
	}

	public void breakLock (int x, int y)
	{
		BlockObject obj = getBlock (x, y);

		// エフェクトの有無で壊されたかどうかをチェック.
		GameObject effect = obj.GetEffect (this);
		if (effect != null) {
			release_complete (obj, x, y);
		}
		// The lock bit is cleared even when no lock effect was attached, in which case
		// release_complete is skipped.
		obj.Clear (BlockObject.BLOCK_STATUS.BLOCK_LOCK);
	}

    // 攻撃が無効化された時の処理.
    // パラメーターはロックの枚数
	public override void Cancel(int num)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;

		// リストにする.
		System.Collections.Generic.List<BlockObject> list = new System.Collections.Generic.List<BlockObject>();

		// Collects every locked cell in the scanned area that IsAttackBlock accepts, so guarded or
		// powered-up locks are never cancelled.
		for (int y = 0; y < 9; y++) {
			for (int x = 0; x < 7; x++) {
				if (IsAttackBlock(x, y)) {
					list.Add(field.GemManager.fieldBlocks [x, y]);
				}
			}
		}

        // 0枚ならすべて、 1枚以上なら指定の枚数解除する
		if (num == 0) {
			foreach (BlockObject obj in list) {
				breakLock (obj.GetX (), obj.GetY ());
			}
		} else {
			// cnt が list より大きくならないように制限.
			num = Mathf.Min (num, list.Count);

			// Each picked entry is removed, so picks never repeat; e.g. with 4 locks and num 2,
			// two distinct locks are broken and two remain.
			for (; 0 < num; num--) {
				// The range follows list.Count, so any remaining entry of the list can be picked.
				int i = Random.Range (0, list.Count);

				breakLock (list [i].GetX (), list [i].GetY ());

				list.Remove (list [i]);
			}
		}
	}

	/// <summary>
	/// Shows only child number count among the first three children, so hit_count 1, 2 and 3
	/// display children 0, 1 and 2; any other value hides all three.
	/// </summary>
	private void changeDisp(GameObject obj, int count){
		for (int i = 0; i < 3; i++) {
			obj.transform.GetChild(i).gameObject.SetActive(i == count);
		}
	}

	/// <summary>
	/// A normal deletion peels one layer from the cell and from each of its four neighbours, via
	/// CheckLockBlockObject.
	/// </summary>
	public override void CheckBlockDelete(int x, int y)
	{
		// 消す処理
		CheckLockBlockObject (x, y);
	}

	/// <summary>
	/// Unlike a normal deletion, this ignores hit_turn and hit_count and removes the whole lock at
	/// once.
	/// </summary>
	public override void CheckBlockDeleteBySkill(int x, int y)
	{
		if (IsAttackBlock (x, y)) {
			BlockObject obj = getBlock(x, y);
			release_complete (obj, x, y);
		}
	}

	private void set_lock_block (BlockObject block)
	{
		// Blocks for which Test matches this mask are left without a lock.
		const BlockObject.BLOCK_STATUS NOT_LOCK = BlockObject.BLOCK_STATUS.BLOCK_BESET
			| BlockObject.BLOCK_STATUS.BLOCK_STONE
			| BlockObject.BLOCK_STATUS.BLOCK_PAL
			| BlockObject.BLOCK_STATUS.BLOCK_GUARD
            | BlockObject.BLOCK_STATUS.BLOCK_POWER_UP;
		
		if (block.Test (NOT_LOCK)) {
			return;
		}

		if(block.hit_count == 3){
			// 3枚ロックされてる状態だったら何もしない
			return;
		}
		
		int x = block.GetX ();
		int y = block.GetY ();

        // すでにある爆弾か毒はクリアする.
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "bomb");
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "big_bomb");
        SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock(x, y, "poison");

        // The old bomb and poison effects are removed from the block, so the lock effect is the
        // only attack effect left on it.
        block.RemoveEffect(typeof(EnemyAttackBlockBomb), true);
        block.RemoveEffect(typeof(EnemyAttackBlockBigBomb), true);
        block.RemoveEffect(typeof(EnemyAttackPoison), true);

		GameObject effect = CreateLockEffect (x, y);
        block.SetEffect(this, effect, true);
        block.Set(BlockObject.BLOCK_STATUS.BLOCK_LOCK);
		// Stacking is capped at three layers; e.g. hit_count 2 plus lockCount 3 gives 5, clamped
		// to 3, while an unlocked block with lockCount 1 gets 1.
		block.hit_count = Mathf.Clamp (block.hit_count + lockCount, 1, 3);
		// Resetting hit_turn leaves the fresh lock breakable, since ReleaseAttackBlock returns
		// early only while hit_turn is above zero.
		block.hit_turn = -1;

		changeDisp (effect, block.hit_count - 1);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE ("EneLockAppear", 0);
	}

	/// <summary>
	/// Returns the lasting lock effect, parented under PanelGemTop at the cell's local position;
	/// the GEM_LOCK_ON effect is a separate effect placed at the cell's world point.
	/// </summary>
	private GameObject CreateLockEffect (int x, int y)
	{
		// エフェクトを作成する
		GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect (GameFieldEffectManager.EFFECT_ID.GEM_LOCK, null);
		GameFieldParam param = SingletonMonoBehaviour<GameFieldParam>.Instance;
		effect.transform.transform.parent = SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop.transform;
		effect.transform.localPosition = param.getLocalPosition (x, y);
		effect.transform.localScale = Vector3.one;

		// ロック時のエフェクトを作成する
		Vector3 wp = param.getGridScreenToWorldPoint(x, y);
		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect (GameFieldEffectManager.EFFECT_ID.GEM_LOCK_ON, wp);

		return effect;
	}

	/// <summary>
	/// Bounds keep neighbours inside 7 columns and 8 rows; each call is still filtered by
	/// IsAttackBlock and hit_turn, so several deletions around one block in a turn remove only one
	/// layer.
	/// </summary>
	private void CheckLockBlockObject (int x, int y)
	{
        this.ReleaseAttackBlock(x, y);

		// 周りも開放する
		if ((x-1) >= 0) {
            this.ReleaseAttackBlock(x - 1, y);
		} 
		
		if ((x+1) < 7) {
            this.ReleaseAttackBlock(x + 1, y);
		} 
		
		if ((y-1) >= 0) {
            this.ReleaseAttackBlock(x, y - 1);
		} 
		
		if ((y+1) < 8) {
            this.ReleaseAttackBlock(x, y + 1);
		}
	}
	
	/// <summary>
	/// True only when the lock bit is set and neither the guard nor the power-up bit is.
	/// </summary>
	private bool IsAttackBlock (int x, int y)
	{
		BlockObject block = getBlock (x, y);

		// 判定の条件変更.

		if (block.Test (BlockObject.BLOCK_STATUS.BLOCK_LOCK) == false
		    || block.Test (BlockObject.BLOCK_STATUS.BLOCK_GUARD) == true
		    || block.Test (BlockObject.BLOCK_STATUS.BLOCK_LOCK) == false
		    || block.Test (BlockObject.BLOCK_STATUS.BLOCK_POWER_UP) == true) {
			return false;
		}

		return true;
	}

	public override void ReleaseAttackBlock (int x, int y)
	{
		// 敵の攻撃無効化できるブロックか見る
		if (IsAttackBlock (x, y)) {
			BlockObject block = getBlock(x, y);
			
			if (0 < block.hit_turn) {
				return;
			}

			// Marks this block as hit, so further deletions cannot peel it again until EndField
			// sets hit_turn back to -1.
			block.hit_turn = 1;
			block.hit_count--;

			// e.g. hit_count 3 drops to 2 and child 1 is shown; 1 drops to 0 and the lock is fully
			// released.
			if (block.hit_count > 0) {
				GameObject effect = block.GetEffect(this);

				if (effect != null) {
					changeDisp (effect, block.hit_count - 1);
				}

				playBreakEffect(x, y);
				
			} else {
                release_complete(block, x, y);
			}
		}
	}

	private void release_complete (BlockObject block, int x, int y)
	{
		GameObject effect = block.GetEffect (this);
		if (effect != null) {
			// playBreakEffect reads the lock effect's position, so it has to run before
			// RemoveEffect.
			playBreakEffect (x, y);
            block.RemoveEffect(this, true);
		}

		block.hit_count = 0;

		// ロック解除したら他のやつに巻き込まれないので、ロックの攻撃がされませんように次のターンからデリートしておく
		BlockObject.BLOCK_STATUS status = block.getStatus();

		//ロック状態以外にする（判定をなくす
		status &= ~BlockObject.BLOCK_STATUS.BLOCK_LOCK;
		block.setStatus (status);		
	}

	private void playBreakEffect (int x, int y)
	{
		GameFieldEffectManager.EFFECT_ID id = GameFieldEffectManager.EFFECT_ID.GEM_LOCK_BREAK;

		// This reads the cell's current lock effect, so the cell must still have one when this
		// runs.
		GameObject instance = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks [x, y].GetEffect (this);

		GameObject effect = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect (id, null);
		effect.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint (x, y);
		effect.transform.localScale = Vector3.one;

		// ロックエフェクトと位置情報が同じ
		effect.transform.position = instance.transform.position;

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockBreak", 0);
	}
	
    public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		set_lock_block(getBlock(x, y));
	}

    public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
    {
        // e.g. param 5 gives 3 layers, while 0 or a negative value gives 1.
        if (0 < param) // 攻撃力が 1以上ならロックの枚数が指定されてる.
		{
            lockCount = Mathf.Clamp(param, 1, 3);
		}
		else 
		{
			// 1枚.
            lockCount = 1;
        }
    }

	public override void EndField ()
	{
		// Clears the per-turn hit mark on every cell, so each lock can lose another layer.
		for (int x = 0; x < 7; x++) {
			for (int y = 0; y < 8; y++) {
				SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks [x, y].hit_turn = -1;
			}	
		}
	}

	/// <summary>
	/// Rebuilds only the visual from the block's stored hit_count, leaving its status and counters
	/// unchanged.
	/// </summary>
	public override void Restore (BlockObject block, int x, int y)
	{
		// エフェクトを作成する
		GameObject effect = CreateLockEffect (x, y);
		block.SetEffect (this, effect, false);
		changeDisp (effect, block.hit_count - 1);
	}
}
