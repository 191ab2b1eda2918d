/*
 * Places breath blocks on the puzzle field that count down and, on reaching zero, queue their
 * damage and element in the field's enemy attack block list. setAttackBreathe converts a block,
 * attaches a looping effect and records it in wbList, keyed by block uid. Every lookup goes
 * through GemManager.FindBlock, which writes the block's current coordinates into the shared px
 * and py. UpdateField lowers counters once per field cycle, AddTurn raises them and TurnQuick
 * schedules several steps as field events. ReleaseAttackBlock, CheckFieldBottom and Reset drop
 * entries, and Restore rebuilds the effects from wbList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EnemyAttackWitchBreathe : EnemyAttack , ITurnQuick
{
	// 魔女の吐息
	public class WitchBreatheItemObject
	{
		/// <summary>
		/// Last found coordinates; FindBlock rewrites them by reference.
		/// </summary>
		public int px;
		public int py;
		public GameObject effect;

		/// <summary>
		/// uid of the field block this breath sits on; -1 until setAttackBreathe assigns it.
		/// </summary>
		public int uid = -1;
		public int blast_count = 3;
		public int DamagePower { get; set; }	// 攻撃力
		public ELEMENT	Element = ELEMENT.PURPLE;

		public int getBlastCount()
		{
			return blast_count;
		}

		public void setBlastCount(int count)
		{
			// Negative counts clamp to 0, which is exactly what checkBlastCount tests for.
			blast_count = (0 < count) ? count : 0;

			//カウント表示変更
			if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, uid))
			{
				if (effect != null)
				{
					UILabel label = effect.transform.Find("breath_count/label").GetComponent<UILabel>();
					if (label != null)
					{
						label.text = blast_count.ToString();
					}
				}
			}
		}

		public WitchBreatheItemObject()
		{
		}

		/// <summary>
		/// Copies data only; effect stays null until Restore builds a new one.
		/// </summary>
		public WitchBreatheItemObject(WitchBreatheItemObject info)
		{
			uid = info.uid;
			blast_count = info.blast_count;
			DamagePower = info.DamagePower;
			Element = info.Element;
			px = info.px;
			py = info.py;
		}
	}

	// エフェクト種類
	enum EFFECT {
		START,	// スタート
		IDLE,	// ループ
		END,	// 移動
		CLEAR,	// 消滅
		/// <summary>
		/// Used only to size pfEffect.
		/// </summary>
		COUNT,
	};

	// フィールド変化中
	bool isChangeField = false;

	/// <summary>
	/// Scratch coordinates shared by every method; each FindBlock call overwrites them, so they are
	/// read straight after the call.
	/// </summary>
	int px, py;

	// エフェクトプレハブ
	GameObject[] pfEffect = new GameObject[(int)EFFECT.COUNT];

	// 魔女の息ブロック破壊までの攻撃回数
	int blastCountMax = 5;

	// 魔女の吐息情報リスト
	public List<WitchBreatheItemObject> wbList = new List<WitchBreatheItemObject>();

	public EnemyAttackWitchBreathe()
	{
		pfEffect[(int)EFFECT.START] = Resources.Load("breath_fx_start") as GameObject;
		pfEffect[(int)EFFECT.IDLE] = Resources.Load("breath_fx_idle") as GameObject;
		pfEffect[(int)EFFECT.END] = Resources.Load("breath_fx_end") as GameObject;
		pfEffect[(int)EFFECT.CLEAR] = Resources.Load("breath_fx_cl") as GameObject;
		wbList.Clear();
	}

	// デストラクタ
	~EnemyAttackWitchBreathe()
	{
		;
	}

	// ターン追加
	public override void AddTurn(int turn)
	{
		GameObject effect = GameSystem.Instance.enemy_atk_manager.GetEffect(EnemyAttackManager.EFFECT.ADD_TIME);
		bool sound = false;
		// Example: a breath at 2 with turn 3 goes to 5, and an add-time effect labelled "3"
		// appears at its cell.
		for (int i = wbList.Count - 1; i >= 0; i--)
		{
			WitchBreatheItemObject wbo = wbList[i];
			wbo.setBlastCount(wbo.getBlastCount() + turn);

			if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[i].uid))
			{
				Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition(px, py);
				GameObject firework = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, effect);
				firework.transform.localPosition = pos;

				// 追加ターン表示
				MenuUtil.LabelText(firework, "panel/label_root/add_time", turn.ToString());

				sound = true;
			}
		}

		if (sound)
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("bomb_count_plus");
	}

	// リセット
	public override void Reset()
	{
		// Scans a 7 by 8 grid and turns every breath block back into a PURPLE block.
		for (int x = 0; x < 7; x++)
		{
			for (int y = 0; y < 8; y++)
			{
				Reset(x, y, ELEMENT.PURPLE);
			}
		}
	}

	public void Reset(int x, int y, ELEMENT elem)
	{
		if (is_witch_breathe_block(x, y))
		{
			BlockObject block = getBlock(x, y);

			// The end effect is spawned only when a tracked effect is attached to this block.
			GameObject obj = block.GetEffect(this);
			if (obj != null)
			{
				// エフェクト破壊
				CreateEndEffect(x, y);
			}
			WitchBreatheItemObject wb = wbList.FirstOrDefault( (WitchBreatheItemObject b) => b.uid == block.uid );
			if ( wb != null ) {
				wbList.Remove(wb);
			}

			// Clears the item flag, then recolours the cell to elem.
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y].Clear(BlockObject.BLOCK_STATUS.BLOCK_ITEM);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlock(x, y, elem, false);
		}
	}

	// 消滅判定
	bool checkBlastCount(WitchBreatheItemObject wobj)
	{
		// Only 0 is tested; setBlastCount never stores a negative value.
		return wobj.getBlastCount() == 0;
	}

	// 更新
	public override void update()
	{
	}

	// フィールド更新
	public override bool UpdateField()
	{
		// Runs once per field cycle; EndField clears b_done again.
		if(b_done){
			return false;
		}

		bool anim = false;
		// count 0 means every entry, and turn 1 lowers each by one.
		anim = UpdateField (0, 1, null);

		b_done = true;
		return anim;
	}

	public bool UpdateField(int count, int turn, System.Action<BlockObject> showEffect=null) {
		if ( count == 0 ) {
			count = wbList.Count;
		}

		bool sound = false;
		// 魔女の吐息更新 : ターン
		for (int i = 0; i < count ; i++)
		{
			// Stops early when count is larger than the list.
			if ( wbList.Count <= i )
				break;

			WitchBreatheItemObject wo = wbList[i];
			if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[i].uid) && wo != null)
			{
				int blast_count = wo.getBlastCount();
				// Example: a counter of 1 with turn 1 reaches 0 and fires; turn 0 only refreshes
				// the label and calls showEffect.
				blast_count -= turn;
				wo.setBlastCount (blast_count);
				BlockObject block = getBlock(px, py);

				if (blast_count <= 0)
				{
					// 敵ブロックに情報設定
					block.enemy_power = wo.DamagePower;
					block.enemy_element = wo.Element;
					SingletonMonoBehaviour<GameSystem>.Instance.field.enemyAttackBlockselList.Add(block);

					//魔女の吐息エフェクト
					CreateEndEffect(px, py);
					block.RemoveEffect(this, true);
					sound = true;
				} 

				// Called for every found block, whether it fired or not.
				if ( showEffect != null )
					showEffect( block );
			}
		}
		if (sound)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_move", 0);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_fly", 0);
		}

		// カウント0の吐息を削除
		wbList.RemoveAll (new Predicate<WitchBreatheItemObject>(checkBlastCount));

		return sound;
	}

	// 魔女の吐息ブロックが指定座標に存在するかどうか
	bool is_witch_breathe_block(int x, int y)
	{
		// 範囲チェック
		if (!GameSystem.Instance.field.IsRange(x, y)) {
			return false;
		}

		BlockObject block = getBlock(x, y);
		if(block == null)
			return false;

		// A cell counts only when it has the item flag and a breath element.
		return block.Test (BlockObject.BLOCK_STATUS.BLOCK_ITEM) && ElementUtil.IsWitchBreathe(block.getElement());
	}

	bool setAttackBreathe(BlockObject block,int power,ELEMENT elem)
	{
		// キューブ変化中・設定済みは設定しない
		if (block.Test ( BlockObject.BLOCK_STATUS.DELETE
				| BlockObject.BLOCK_STATUS.CubeChangeSource
				| BlockObject.BLOCK_STATUS.BLOCK_ITEM
				| BlockObject.BLOCK_STATUS.CubeChangeTarget)
				|| block.IsEnemySp()) {
			return false;
		}
		int x = block.GetX ();
		int y = block.GetY ();

		// クリアー
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.ClearEnemyAttackBlock (x, y);
		block.ReleaseBindObject();

		// 新規魔女の吐息情報を作成する
		WitchBreatheItemObject wobj = new WitchBreatheItemObject();

		// ベース
		GameObject effect = CreateEffect(x, y);
		if (effect == null) {
			return false;
		}

		if (effect.transform.Find("breath_fx") != null) {
			ParticleSystem ps = effect.transform.Find("breath_fx").GetComponent<ParticleSystem> ();
			// Gives the particle child the idle prefab's layer.
			MenuUtil.SetLayer(ps.gameObject, pfEffect [(int)EFFECT.IDLE].layer);
		}
		block.RemoveEffect (this, true);
		block.SetEffect (this, effect);

		wobj.effect = effect;
		wobj.uid = block.uid;
		// Goes through setBlastCount so the label shows the start value; its FindBlock call relies
		// on the uid set just above.
		wobj.setBlastCount(blastCountMax);
		wobj.DamagePower = power;
		wobj.Element = elem;

		wbList.Add (wobj);

		getBlock(x, y).Show(false);
		block.setElement(ELEMENT.ENEMY_SP);
		block.setStatus(BlockObject.BLOCK_STATUS.BLOCK_ITEM | BlockObject.BLOCK_STATUS.ENEMY_ATTACK_MAIN);
		return true;
	}

	GameObject CreateEffect(int x, int y) {
		Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition (x, y);
		// The start effect is left untracked; only the idle effect is returned and stored.
		GameObject effectStart = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.START]);
		effectStart.transform.localPosition = pos;
		MenuUtil.SetLayer (effectStart, pfEffect [(int)EFFECT.START].layer);
		GameObject effectIdle = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.IDLE]);
		effectIdle.transform.localPosition = pos;
		MenuUtil.SetLayer (effectIdle, pfEffect [(int)EFFECT.IDLE].layer);
		return effectIdle;
	}

	// 攻撃ブロック解除
	public override void ReleaseAttackBlock(int x, int y)
	{
		if (is_witch_breathe_block(x, y))
		{
			for (int i = wbList.Count - 1; i >= 0; i--)
			{
				// Compares the block's current cell, since uid lookup follows the block when it
				// moves.
				if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, wbList[i].uid) && x == px && y == py)
				{
					WitchBreatheItemObject wb = wbList[i];
					if (wb != null)
					{
						// エフェクト破壊
						CreateEndEffect(x, y);
						wbList.Remove(wb);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break", 0);
					}
					SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ReleaseBlockObject(x, y);
					// Returns after the first match, so at most one entry per call is removed.
					return;
				}
			}
		}
	}
    
	// 吐息が破壊したエフェクトを生成
	void CreateEndEffect(int x, int y){
		// Placed at the tracked effect's position when one exists, then that tracked effect is
		// removed.
		GameObject effect = NGUITools.AddChild(GameSystem.Instance.Panel_BottomLeft, pfEffect[(int)EFFECT.END]);
		BlockObject block = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[x, y];
		GameObject parent = block.GetEffect(this);
		if (parent != null) {
			effect.transform.localPosition = parent.transform.localPosition;
		}
		block.RemoveEffect (this, true);
		MenuUtil.SetLayer (effect, pfEffect [(int)EFFECT.END].layer);
	}

	// 攻撃設定
	public override void SetEnemyAttack(int x, int y, int enemy_guid)
	{
		EnemyObject enemy = GameSystem.Instance.enemy_manager.GetEnemy(enemy_guid);
		if(enemy == null){
			return;
		}

		// Damage comes from the enemy's DustAttack and the element from the enemy itself.
		if (setAttackBreathe(getBlock(x, y), enemy.DustAttack, enemy.Element))
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_appear", 0);
	}

	// チェック
	public void check(int x, int y)
	{
		// 存在チェック
		if (is_witch_breathe_block (x, y)) {
			ReleaseAttackBlock (x, y);
		}
	}

	// フィールド下段判定
	public override void CheckFieldBottom(int x, int y)
	{
		// 存在チェック
		if (is_witch_breathe_block (x, y)) {
			// Unity object truth test: nothing happens if the clear prefab failed to load.
			if (pfEffect [(int)EFFECT.CLEAR]) {
				for (int i = wbList.Count - 1; i >= 0; i--) {
					if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, wbList [i].uid) && x == px && y == py) {
						// 消去演出
						Vector2 pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition (x, y);
						GameObject effect = NGUITools.AddChild (GameSystem.Instance.Panel_BottomLeft, pfEffect [(int)EFFECT.CLEAR]);
						effect.transform.localPosition = pos;
						MenuUtil.SetLayer (effect, pfEffect [(int)EFFECT.CLEAR].layer);
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_break", 0);
						// The loop continues, so every entry on this cell is removed; the block
						// itself is not released here.
						wbList.Remove (wbList [i]);
					}
				}
			}
		}
	}

	// ブロック消去後判定
	public override void CheckBlockDelete(int x, int y)
	{
		check(x,y);
	}

	// 攻撃用パラメータ設定
	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// ブロック破壊までの攻撃回数
		blastCountMax = (0 < param) ? param : 5;
	}

	// フィールド終了
	public override void EndField()
	{
		b_done = false;
	}

	// リストア
	public override void Restore()
	{
		foreach (WitchBreatheItemObject info in wbList)
		{
			if (GameSystem.Instance.field.GemManager.FindBlock(ref px, ref py, info.uid))
			{
				GameObject obj = CreateEffect(px, py);
				if (obj != null)
				{
					if (obj.transform.Find("breath_fx") != null)
					{
						ParticleSystem ps = obj.transform.Find("breath_fx").GetComponent<ParticleSystem>();
						MenuUtil.SetLayer(ps.gameObject, pfEffect [(int)EFFECT.IDLE].layer);
					}
					BlockObject block = getBlock(px, py);
					block.RemoveEffect(this, true);
					block.SetEffect(this, obj);
					
					info.effect = obj;
					// Rewrites the same count only to refresh the new label.
					info.setBlastCount(info.blast_count);
				}
			}
		}
	}

	// フィールド変化中
	public override bool IsChangeField()
	{
		return isChangeField;
	}

	// ターン早送り
	public void TurnQuick( int count, int turn, System.Action<BlockObject> showEffect ) {
		// Limits the steps to the first count entries, never past the list.
		count = Mathf.Min( wbList.Count, count );

		// Turns are capped at the highest remaining counter, or 0 when empty, so no more steps are
		// scheduled than any breath needs.
		turn = Mathf.Min( wbList.Select(o => o.getBlastCount()).DefaultIfEmpty(0).Max(), turn );

		// すぐにターンを進める
		UpdateField( count, 0, showEffect );

		// ターンを進める
		isChangeField = true;
		int i;
		// Example: turn 3 schedules steps with a third SetEvent argument of 45, 90 and 135, and
		// the flag reset below also uses 135, because i ends equal to turn.
		for ( i = 0; i < turn; i++ ) {
			GameSystem.Instance.field.SetEvent( (n) => {
				UpdateField( count, 1 );
			}, 0, 45 * (i+1), true);
		}
		GameSystem.Instance.field.SetEvent( (n) => {
			isChangeField = false;
		}, 0, 45 * i, true);
	}

	// 魔女の息を生成
	public void CreateWitchBreathe(int x, int y, int damage, ELEMENT element, int blastCount)
	{
		// Stays changed for later breaths too.
		blastCountMax = blastCount;

		if (setAttackBreathe(getBlock(x, y),damage, element)) {
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_majyo_appear", 0);
		}
	}
}
