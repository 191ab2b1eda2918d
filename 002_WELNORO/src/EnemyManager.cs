/*
 * Runs the enemy side of a battle wave. SetEnemy builds each wave from the current wave set,
 * places its anchor objects and attaches shield icons, and createEnemy gives each new enemy the
 * next drop value that DropEnemyCheck shuffled into EnemyDropFlag. A hit arrives in two steps:
 * SetHitDamageStart queues a DamageInfo, and SetHitDamage later finds it by target, scales it
 * through calcDamagePoint, applies HP, score and death effects, and removes it. Update destroys
 * finished guard texts, animates the shield effects that calcDamagePoint queues, and updates
 * blockMarker. Each turn's enemy actions are walked by BeginUpdate followed by repeated
 * UpdateEnemy calls.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public class EnemyManager : SingletonMonoBehaviour<EnemyManager> {
	// 敵モンスター.
	[SerializeField][HideInInspector]
	public List<EnemyObject> enemy_list = new List<EnemyObject>();
	/// <summary>
	/// Replaced with a new instance in Start, and its warning and balloon are reset by
	/// ClearAttackInfo once no enemy is left alive.
	/// </summary>
	[SerializeField][HideInInspector]
	public EnemyAttackInfo attackInfo;
	/// <summary>
	/// Replaced with a new instance in Start and updated every frame by Update.
	/// </summary>
	[SerializeField][HideInInspector]
	public BlockMarker blockMarker;

	// プレハブ参照.
	private GameObject[] pfEffect = new GameObject[(int)EFFECT_ID.MAX];
	/// <summary>
	/// Awake fills only slots 0 to 4 of this array and of pfEffectDmgAll. SetHitDamage picks the
	/// slot by casting the hit element to int, and uses 0 when the element is none.
	/// </summary>
	private GameObject[] pfEffectDmg = new GameObject[7];
	private GameObject[] pfEffectDmgAll = new GameObject[7];

	// マーク.
	private int TargetIndex = 0;
	/// <summary>
	/// TargetIndex is the enemy that hits aim at when the target is negative. TargetIndexForce is
	/// -1 when there is no lock. Otherwise it holds the index the player locked through
	/// selectCallback, and GetTargetEnemyEstimate aims there first. SetHitDamage releases the lock
	/// when that enemy is defeated.
	/// </summary>
	private int TargetIndexForce = -1;

	/// <summary>
	/// One pending hit. SetHitDamageStart queues it and SetHitDamage consumes it.
	/// </summary>
	public class DamageInfo
	{
		public enum EFFECT_KIND
		{
			[Alias("NE")]
			NONE,
			[Alias("NR")]
			NORMAL,
			[Alias("AL")]
			ALL,
			[Alias("PO")]
			POISON,	// 毒ダメージ.
		}
		public EFFECT_KIND effectKind = EFFECT_KIND.NONE;
		/// <summary>
		/// Set only on an entry queued while dmgList is empty. SetHitDamage uses it to decide
		/// whether a surviving enemy plays its damage voice.
		/// </summary>
		public bool firstMoveAttack	= false;
		/// <summary>
		/// SetHitDamageStart replaces a negative value with TargetIndex before queuing, so queued
		/// entries normally hold a real index.
		/// </summary>
		public int target = -1;
		public ELEMENT dmg_element = ELEMENT.NONE;
		public ATTACK_TYPE attackType = ATTACK_TYPE.UNKNOWN;
	};
	/// <summary>
	/// SetHitDamage matches entries by target with Find. When two entries wait for the same target,
	/// the earlier-queued one is consumed first.
	/// </summary>
	private List<DamageInfo> dmgList = new List<DamageInfo>();
	/// <summary>
	/// Update destroys an entry only after it has no children left, and it removes at most one
	/// entry per frame.
	/// </summary>
	private List<GameObject> deleteList = new List<GameObject>();

	// 防御エフェクト管理.
	private class DefInfo
	{
		public EFFECT_ID id = EFFECT_ID.NONE;
		public ELEMENT elem = ELEMENT.NONE;
		public int def = 0;
		public int index = -1;
		/// <summary>
		/// The meaning depends on the list that holds the entry. In defListHit it counts down the
		/// frames until the effect is spawned. In a DefTarget list it is the blink phase from 0 to
		/// 89, and a negative value keeps the icon dark until it counts back up to 0.
		/// </summary>
		public int frame = 0;
		public GameObject effect = null;
	}
	/// <summary>
	/// The shield icons of one enemy slot. current is the index of the single icon that update_def
	/// is blinking right now.
	/// </summary>
	private class DefTarget
	{
		public int current = 0;
		public List<DefInfo> def_list = new List<DefInfo>();
	}
	/// <summary>
	/// These values index pfEffect, and MAX sets that array's size.
	/// </summary>
	private enum EFFECT_ID
	{
		NONE	= -1,
		DMG		= 0,

		GUARD_RING	= 1,
		GUARD_TXT	= 2,

		DEF_BOTTOM_BOSS	= 3,
		DEF_BOTTOM_ZAKO	= 4,
		DEF_BOSS		= 5,
		DEF_ZAKO		= 6,
		DEF_BREAK_BOSS	= 7,
		DEF_BREAK_ZAKO	= 8,
		MAX = 9,
	};
	private enum SEQ
	{
		ENEMY_ATK_CHECK,
		ENEMY_ATK_START,
		ENEMY_ATK_WAIT,
		ENEMY_ATK_ACTIVE,
		ENEMY_ATK_END,
	};
	/// <summary>
	/// Kept parallel to enemy_list by slot index. An entry stays null until SetEnemy creates it,
	/// and update_def sets it back to null once that slot's enemy has no HP.
	/// </summary>
	private DefTarget[] defTarget = new DefTarget[5];
	private const int TargetCountMax = 5;
	/// <summary>
	/// Frame spacing between block effects queued for the same enemy. The third block on one enemy,
	/// queued while the first two are still pending, waits 2 * 18 = 36 frames.
	/// </summary>
	private const int DefInterval = 18;
	/// <summary>
	/// Shield block and break effects waiting to be spawned. calcDamagePoint adds to it, and
	/// update_def spawns and removes the entries.
	/// </summary>
	private List<DefInfo> defListHit = new List<DefInfo>();
	/// <summary>
	/// Frame spacing between break effects for the same enemy. With two already pending, the next
	/// one waits 2 * 10 = 20 frames.
	/// </summary>
	private const int DefBreakInterval = 10;

	// カウンター.
	public int EnemyWaveCount {get; set;}		// ウェーブ数
	public int EnemyWaveCountMax {get; set;}	// ウェーブ数
	/// <summary>
	/// DropEnemyCheck sets this to the number of wave sets that are not marked extra.
	/// </summary>
	public int EnemyWaveCountMaxDisp {get; set;}// ウェーブ数(表示上)
	public int EnemyWaveCountLocal {get; set;}	// ウェーブ数
	/// <summary>
	/// Raised only by AddTurn. SetHitDamage logs it plus one, so the score log counts turns from 1.
	/// </summary>
	public int EnemyTotalTurn;					// ターン数
	/// <summary>
	/// Rebuilt by SetEnemy as the sum of MaxHitpoint over the enemies created for the wave.
	/// </summary>
	public int EnemyTotalHP {get; set;}			// 敵の最大HP

	private int guid = 0;
	/// <summary>
	/// Post-increment returns the current value and then advances it. After setGUID(10), the next
	/// two enemies get GUIDs 10 and 11.
	/// </summary>
	public int getGUID(){return this.guid++;}
	public void setGUID(int id){this.guid = id;}

	/// <summary>
	/// Only stored and returned through SetPrevAttackZoom and IsPrevAttackZoom.
	/// </summary>
	private bool bPrevAttackZoom = false;

	// エフェクトアニメ.
	public enum SPECIAL_EFT
	{
		NONE = 0,
		/// <summary>
		/// Used as a bit in EnemyObject.SpecialTargetFlag. calcDamagePoint tests it to apply the
		/// leader skill SpRate on hits.
		/// </summary>
		DMG_R_SP,
	};

	/// <summary>
	/// Loads every effect prefab once and resets the wave, drop and damage state. It also routes
	/// ButtonsObject taps on this same GameObject to selectCallback, which changes the target.
	/// </summary>
	void Awake()
	{
		pfEffect[(int)(EFFECT_ID.DMG)]		= Resources.Load( "dmg_value" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.GUARD_RING)]	= Resources.Load( "chara/dmg_guard_ring" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.GUARD_TXT)]	= Resources.Load( "chara/dmg_guard_txt" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_BOTTOM_BOSS)]	= Resources.Load( "INGame/FX_Shield_bottom_boss" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_BOTTOM_ZAKO)]	= Resources.Load( "INGame/FX_Shield_bottom_zako" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_BOSS)]		= Resources.Load( "INGame/FX_Shield_boss" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_ZAKO)]		= Resources.Load( "INGame/FX_Shield_zako" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_BREAK_BOSS)]	= Resources.Load( "INGame/FX_Shield_break_boss" ) as GameObject;
		pfEffect[(int)(EFFECT_ID.DEF_BREAK_ZAKO)]	= Resources.Load( "INGame/FX_Shield_break_zako" ) as GameObject;

		pfEffectDmg[0]		= Resources.Load( "INGame/FX_AT_White_Simple" ) as GameObject;
		pfEffectDmg[1]		= Resources.Load( "INGame/FX_AT_Red_Simple" ) as GameObject;
		pfEffectDmg[2]		= Resources.Load( "INGame/FX_AT_Blue_Simple" ) as GameObject;
		pfEffectDmg[3]		= Resources.Load( "INGame/FX_AT_Green_Simple" ) as GameObject;
		pfEffectDmg[4]		= Resources.Load( "INGame/FX_AT_Purple_Simple" ) as GameObject;

		pfEffectDmgAll[0]	= Resources.Load( "INGame/FX_AT_White_All" ) as GameObject;
		pfEffectDmgAll[1]	= Resources.Load( "INGame/FX_AT_Red_All" ) as GameObject;
		pfEffectDmgAll[2]	= Resources.Load( "INGame/FX_AT_Blue_All" ) as GameObject;
		pfEffectDmgAll[3]	= Resources.Load( "INGame/FX_AT_Green_All" ) as GameObject;
		pfEffectDmgAll[4]	= Resources.Load( "INGame/FX_AT_Purple_All" ) as GameObject;

		enemy_list.Clear();
		EnemyWaveCountMax = 1;
		EnemyWaveCount = 0;
		EnemyWaveCountLocal = 0;
		EnemyDropIndexWaveStart = 0;
		EnemyDropIndex = 0;
		dmgList.Clear();
		bPrevAttackZoom = false;

		ButtonsObject button_objects = this.gameObject.GetComponent<ButtonsObject>();
		if( button_objects != null )
		{
			// 選択が動くようにボタンクラスを使った
			button_objects.callBack = selectCallback;
		}
	}

	// Start is called before the first frame update.
	void Start()
	{
		// These are built here rather than in the field initializers, so any serialized values are
		// replaced when the scene starts.
		attackInfo = new EnemyAttackInfo();
		blockMarker = new BlockMarker();
	}

	/// <summary>
	/// Clamps the wave index to the last wave set before reading its display number. With 3 wave
	/// sets and EnemyWaveCount at 5, it returns WaveSets[2].no.
	/// </summary>
	public int EnemyWaveCountDisp
	{
		get
		{
			var wave = EnemyWaveCount;
			if (SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets.Count <= wave) {
				wave = SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets.Count - 1;
			}
			return SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets[wave].no;
		}
	}


	/// <summary>
	/// Holds one drop value per enemy across all wave sets, in wave order: 0 means no drop and a
	/// positive value names the drop. createEnemy reads the values in order through EnemyDropIndex.
	/// </summary>
	[HideInInspector]
	public List<int> EnemyDropFlag = new List<int>();	//!< ドラゴンドロップ
	/// <summary>
	/// SetEnemy records EnemyDropIndex here before the wave's enemies consume their entries.
	/// </summary>
	[HideInInspector]
	public int EnemyDropIndexWaveStart = 0;				//!< ドラゴンドロップ:Wave内開始
	[HideInInspector]
	public int EnemyDropIndex = 0;						//!< ドラゴンドロップ:Index

	/// <summary>
	/// Builds the drop slots. The first drop in the range max(extraWaveSetLevel, 2) to 4 is
	/// reserved as the priority value (drop + 1), and every other drop goes into a local pool as
	/// drop + 1. For example, with drops {1,3,2} and a threshold of 2, the pool is {2,3} and 4 is
	/// reserved. The reserved value goes to the first enemy of the first extra wave. If there is no
	/// extra wave, it joins the pool, and each pool value then lands in a random empty slot.
	/// Entries are appended after any already in EnemyDropFlag.
	/// </summary>
	public void DropEnemyCheck(List<int>drops, bool bCleard) {
		bool isObtained = false;
		List<int> enemyDropFlag = new List<int>();
		var value = 1;

 		int extraWaveSetLevel = Mathf.Max(SingletonMonoBehaviour<RootController>.Instance.mapData.Info.extraWaveSetLevel, 2);
		for(int i = 0; i < drops.Count; i++) {
			if (drops[i] >= extraWaveSetLevel && drops[i] <= 4 && isObtained == false) {
				value = drops[i] + 1;
				isObtained = true;
			} else {
				enemyDropFlag.Add(drops[i] + 1);
			}
		}

		// ドロップ抽選処理.
		SingletonMonoBehaviour<RootController>.Instance.mapData.UpdateEnemyWave(isObtained);
		EnemyWaveCountMaxDisp = 0;
		// The wave counters are reset here, so this is expected to run before the first SetEnemy
		// call.
		EnemyWaveCountMax = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count;
		EnemyWaveCount = 0;
		// 抽選枠を作成.
		foreach (var wave in SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets) {
			if (wave.extra) {
				for (int i = 0; i < wave.enemies.Count; i++) {
					if (i == 0 && isObtained == true) {
						// 優先ドロップ.
						EnemyDropFlag.Add(value);
						isObtained = false;
					} else {
						EnemyDropFlag.Add(0);
					}
				}
			} else {
				EnemyWaveCountMaxDisp += 1;
				for (int i = 0; i < wave.enemies.Count; i++) {
					EnemyDropFlag.Add(0);
				}
			}
		}
		// The reserved value is still held only when no extra wave took it, so it is shuffled in
		// like any other drop.
		if (isObtained == true) {
			enemyDropFlag.Add(value);
		}

		// With no slots at all, the pooled drops are discarded.
		if (0 < EnemyDropFlag.Count) {
			for (int i = 0; i < enemyDropFlag.Count; i++) {
				// Starts at a random slot and scans forward with wraparound to the first empty
				// slot. With flags [0,4,0,0] and pos 1, index 1 is taken, so the value goes to
				// index 2. When no slot is empty, the value is dropped.
				int pos = Random.Range(0, EnemyDropFlag.Count);
				for(int j = 0; j < EnemyDropFlag.Count; j++) {
					int ind = (pos + j) % EnemyDropFlag.Count;
					if (EnemyDropFlag[ind] == 0) {
						EnemyDropFlag[ind] = enemyDropFlag[i];
						break;
					}
				}
			}
		}
	}

	// Update is called once per frame.
	void Update()
	{
		// エフェクト削除.
		for( int i=0; i<deleteList.Count; i++ )
		{
			// The break after RemoveAt destroys at most one object per frame and keeps the loop
			// from skipping the entry that shifted into index i.
			if( deleteList[i].transform.childCount == 0 )
			{
				GameObject g = deleteList[i];
				GameObject.Destroy( g );
				deleteList.RemoveAt( i );
				break;
			}
		}

		// 防御力表示.
		update_def();

		// 状態異常表示.
		blockMarker.Update();
	}

	// 防御力ゲージの表示更新.
	private void update_def()
	{
		for( int i=0; i<defListHit.Count; i++ )
		{
			DefInfo p = defListHit[i];
			// The pre-decrement means an entry queued with frame 0 spawns on the next update, and
			// one queued with 18 spawns on the 18th update.
			if( --p.frame <= 0 )
			{
				EFFECT_ID id = defListHit[i].id;
				ELEMENT element = defListHit[i].elem;
				int index = defListHit[i].index;
				GameObject root = enemy_list[index].enemy_disp.GetPanelGauge();

				if( root != null )
				{
					GameObject effect = NGUITools.AddChild(root, pfEffect[(int)id]);
					defListHit[i].effect = effect;

					if( effect != null )
					{
						Color color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)element];

						// Tints the six shield ring images of the spawned effect with the element
						// color.
						for( int j=1; j<=6; j++ )
						{
							string path = "pos/ring_img/shield_0" + j + "/img";
							MenuUtil.WidgetColor(effect, path, color);
						}
					}
				}
			}
		}

		// 消しちゃう.
		for( int i=defListHit.Count-1; i>=0; i-- )
		{
			// Walks backward so that removals do not shift entries not yet visited. Every entry
			// with a frame at or below zero was handled in the first pass.
			if( defListHit[i].frame <= 0 )
			{
				defListHit.Remove( defListHit[i] );
			}
		}

		// 防御力情報.
		for( int i=0; i<TargetCountMax; i++ )
		{
			if (enemy_list.Count <= i) {
				continue;
			}
			if (enemy_list[i] == null) {
				continue;
			}

			if( defTarget[i] != null )
			{
				// Once the slot's enemy has no HP, its icons are destroyed and the slot is
				// cleared, so later frames skip it.
				if( enemy_list[i].isNoHp() )
				{
					var listDef = defTarget[i].def_list;
					foreach (var def in listDef)
					{
						if (def.effect != null)
						{
							Destroy(def.effect);
							def.effect = null;
						}
					}

					defTarget[i].def_list.Clear();
					defTarget[i] = null;
					continue;
				}

				for( int j=0; j<defTarget[i].def_list.Count; j++ )
				{
					// The inner loop only finds the icon at index current. The other icons in the
					// slot are left as they are.
					int current = defTarget[i].current;

					if( j == current )
					{
						DefInfo p = defTarget[i].def_list[j];
						Color c = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)p.elem];

						// A negative frame, set by a shield break in calcDamagePoint, keeps the
						// icon invisible while it counts up to 0.
						if( p.frame < 0 )
						{
							p.frame++;
							c.a = 0f;
							MenuUtil.WidgetColor(p.effect, "icon", c);
						}
						else
						{
							// Alpha follows sin(frame / 90 * pi): 0 at frame 0, 1 at frame 45 and
							// back near 0 at frame 89. When the phase wraps to 0, the next icon in
							// the slot starts blinking. With two icons, each one shows for 90
							// frames in turn.
							p.frame = ( p.frame + 1 ) % 90;
							c.a = Mathf.Sin( ( (float)p.frame / 90f ) * Mathf.PI );
							MenuUtil.WidgetColor(p.effect, "icon", c);

							if( p.frame == 0 )
							{
								defTarget[i].current = ( current + 1 ) % defTarget[i].def_list.Count;
							}
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Assigned by SetEnemy. position_update, the position lookups and GetEnemyConnectPos need
	/// SetEnemy to have run first.
	/// </summary>
	GameObject enemyConnect = null;
	/// <summary>
	/// The enemy count of the current wave. selectCallback ignores taps while it is 1 or less.
	/// </summary>
	int enemyCountWave = 0;

//----------
	public void SetEnemy()
	{
		if (0 < enemy_list.Count)
		{
			ReleaseEnemy( );
		}

		enemyConnect = GameObject.Find("Enemy_Connecters");

		for( int i=0; i<TargetCountMax; i++ )
		{
			// The "0{0}" format with i + 1 gives the anchor names 01 to 05 for the five slots.
			GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", (i+1) ) ).gameObject;
			if( obj != null )
			{
				obj.SetActive(false);
			}
		}

		// 敵画像設定（ボスのみ）.
		GameObject obj2 = GameObject.Find( "Boss_Connect_11" );
		if( obj2 != null )
		{
			obj2.SetActive(false);
		}

		int def_element = -1;
		EnemyTotalHP = 0;

		EnemyDropIndexWaveStart = EnemyDropIndex;
		var waveSets = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[EnemyWaveCount];
		if (waveSets != null && waveSets.enemies.Count > 0) {
			enemyCountWave = waveSets.enemies.Count;
			position_update(waveSets.enemies.Count);
			for (int i = 0; i < waveSets.enemies.Count; i++)
			{
				var enemyId = waveSets.enemies[i].enemyID;
				var actionTableId = waveSets.enemies[i].actionTableID;
				// エネミーの雛形から、エネミーを生成する.
				EnemiesData.EnemyData enemy_info = SingletonMonoBehaviour<GameSystem>.Instance.enemyData.EnemySets[enemyId];
				if( enemy_info != null )
				{
					var enemy_pos_obj		= get_position_object2( i, waveSets.enemies.Count, enemy_info.category );
					var enemy_pos_obj_atk	= get_position_object_atk2( i, waveSets.enemies.Count, enemy_info.category );

					def_element = (int)ElementUtil.Element( enemy_info.attribution );
					EnemyObject enemy = createEnemy( enemy_pos_obj, enemy_pos_obj_atk, enemyId, actionTableId, enemy_info.imageID, (ELEMENT)def_element, enemy_info.enemyLife, enemy_info.Category );
					if( enemy != null )
					{
						// ステータスを.
						enemy.BaseAttack	= enemy_info.baseAttack;
						enemy.DustAttack	= enemy_info.dustAttack;
						enemy.PoisonAttack	= enemy_info.poisonAttack;
						enemy.DustHeal		= enemy_info.dustHeal;
						enemy.SpecialTargetFlag = 0;

						// When either event type string contains "dmg_sp", the DMG_R_SP bit is
						// set, and calcDamagePoint then applies the leader skill SpRate to real
						// hits on this enemy.
						string sp_str_01 = (string)enemy_info.event_type_01;
						string sp_str_02 = (string)enemy_info.event_type_02;
						if (((sp_str_01 != null) && sp_str_01.Contains("dmg_sp")) ||
							((sp_str_02 != null) && sp_str_02.Contains("dmg_sp"))) {
							enemy.SpecialTargetFlag |= (int)SPECIAL_EFT.DMG_R_SP;
						}

						// Copies one shield value per element, five in all, into the enemy.
						// calcDamagePoint reads them by element index.
						System.Array.Copy( enemy_info.def, 0, enemy.DefElement, 0, 5 );

						enemy_list.Add( enemy );

						// 防御力情報.
						if( defTarget[i] == null )
						{
							defTarget[i] = new DefTarget();
						}
						// For each element with a positive shield, a bottom shield icon is
						// attached under the enemy's panel root, tinted with the element color and
						// labeled with the shield value. The icon goes into defTarget for the wave
						// position i, where update_def blinks it.
						for( int def_tmp=0; def_tmp<5; def_tmp++ )
						{
							if( 0 < enemy_info.def[def_tmp] )
							{
								DefInfo defInfo = new DefInfo();
								defInfo.id = enemy.isBoss() ? EFFECT_ID.DEF_BOTTOM_BOSS : EFFECT_ID.DEF_BOTTOM_ZAKO;
								defInfo.elem = (ELEMENT)def_tmp;
								defInfo.index = i;
								defInfo.def = enemy_info.def[def_tmp];

								GameObject root = enemy_list[i].enemy_disp.GetPanelRoot();
								if( root != null )
								{
									defInfo.effect = NGUITools.AddChild(root, pfEffect[(int)defInfo.id]);
									Color color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[def_tmp];
									MenuUtil.WidgetColor(defInfo.effect, "icon", color);

									GameObject obj = defInfo.effect.transform.Find( "icon/shield_value" ).gameObject;
									if( obj != null )
									{
										UILabel label = obj.GetComponent<UILabel>();
										label.text = defInfo.def.ToString();
										label.color = color;
									}

									defTarget[i].def_list.Add( defInfo );
								}
							}
						}

						// EnemyTotalHP sums only the enemies that were actually created.
						EnemyTotalHP += enemy.MaxHitpoint;
					}
				}
			}
		}

		// ドロップアイテム指定.
		if (0 < waveSets.wave_gems.Count) {
			// An empty gem list passes null instead of the list itself.
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.SetGems(waveSets.wave_gems);
		} else {
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.SetGems(null);
		}

		// 敵の攻撃パターンを生成.
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.CreateEnemyAttack();

		// Each new wave aims at the first enemy and clears any lock the player set.
		TargetIndex = 0;
		TargetIndexForce = -1;

		SingletonMonoBehaviour<GameSystem>.Instance.playScore.WaveStart(waveSets.no, waveSets.extra);
	}

	// エネミーの配置処理.
	private void position_update( int count )
	{
		switch( count )
		{
			case 1:
				{
					GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_{0:D2}", 1) ).gameObject;
					obj.transform.localPosition = new Vector2( 0, 0 );
				}
				break;
			case 2:
				{
					for( int i=0; i<2; i++ )
					{
						GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_{0:D2}", (i+1) ) ).gameObject;
						obj.transform.localPosition = new Vector2( -120+(i*240), 0 );
					}
				}
				break;
			case 3:
				{
					for( int i=0; i<3; i++ )
					{
						GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_{0:D2}", (i+1) ) ).gameObject;
						obj.transform.localPosition = new Vector2( -170+(i*170), 0 );
					}
				}
				break;
			case 4:
				{
					for( int i=0; i<4; i++ )
					{
						GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_{0:D2}", (i+1) ) ).gameObject;
						obj.transform.localPosition = new Vector2( -195+(i*130), 0 );
					}
				}
				break;
			case 5:
				{
					for( int i=0; i<5; i++ )
					{
						GameObject obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_{0:D2}", (i+1) ) ).gameObject;
						obj.transform.localPosition = new Vector2( -220+(i*110), 0 );
					}
				}
				break;
		}

	}

	/// 敵の登場位置トランスフォーム取得.
	private GameObject get_position_object2(int index, int count, int category)
	{
		GameObject position_obj = null;

		if( 0 == category )
		{
			GameObject parent = GameObject.Find("Boss_Connecters");
			position_obj = parent.transform.Find( "Boss_Connect_11" ).gameObject;
			if( position_obj != null )
			{
				position_obj.SetActive(true);
			}
		}
		else
		{
			position_obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}", (index+1) ) ).gameObject;
			if( position_obj != null )
			{
				position_obj.SetActive(true);
			}
		}

		return( position_obj );
	}

	// 敵の攻撃トランスフォーム取得.
	private GameObject get_position_object_atk2(int index, int count, int category)
	{
		GameObject position_obj = null;

		if( 0 == category )
		{
			position_obj = GameObject.Find( "boss_atk_11" );
		}
		else
		{
			position_obj = enemyConnect.transform.Find( string.Format( "ip4_offset/Enemy_Connect_0{0}/enemy_atk_0{1}", (index+1), (index+1) ) ).gameObject;
		}

		return( position_obj );
	}

//----------
	/// 敵オブジェクト生成.
	private EnemyObject createEnemy(GameObject parentObj, GameObject attackObj, int enemyID, int actionTID, int imageID, ELEMENT element, int hitpoint, EnemiesData.CATEGORY category)
	{
		GameObject obj = new GameObject("EnemyObject");
		obj.AddComponent<EnemyObject>();

		EnemyObject enemy = obj.GetComponent<EnemyObject>();
		if( enemy != null )
		{
			enemy.enemy_disp = new EnemyDisp();
			enemy.enemy_disp.Load( imageID, parentObj, attackObj, category );
			enemy.GUID			= getGUID();	// 識別用ユニークID
			enemy.Category		= category;
			enemy.MaxHitpoint	= hitpoint;
			enemy.Hitpoint		= hitpoint;
			enemy.ScorePoint	= hitpoint;
			enemy.Element		= element;
			enemy.EnemyID		= enemyID;
			enemy.ActionTID		= actionTID;
			enemy.transform.parent = this.transform;
			enemy.AttackTarget	= attackObj;

			enemy.Init();

			//--------
			// とりトレしようね.
			if( EnemyDropIndex < EnemyDropFlag.Count ) {
				enemy.DropID = EnemyDropFlag[ EnemyDropIndex++ ];
			} else {
				enemy.DropID = -1;
			}

			if( enemy.isBoss() )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Boss");
			}

			return enemy;
		}

		return null;
	}

	// 敵解放.
	public void ReleaseEnemy()
	{
		foreach( EnemyObject enemy in enemy_list )
		{
			enemy.Release();
			GameObject.Destroy( enemy.gameObject );
		}

		enemy_list.Clear();
	}

	// Main Update.
	public bool UpdateEnemy()
	{
		// Returns true while another enemy still has an action to run this turn.
		return checkAttack();
	}

	/// <summary>
	/// Restarts the per-turn action scan. Without it, checkAttack keeps returning false once it has
	/// finished a previous scan.
	/// </summary>
	public void BeginUpdate() {
		actionAtkIndex = 0;
		actionCheckAtkIndex = 0;
		actionCheckDone = false;
		actionBlockAtkID_Last = 0;
	}

	public void AddTurn() {
		EnemyTotalTurn++;
	}
	public bool EndWave() {
		// True when the current wave is the last one: with EnemyWaveCountMax 3, this is false at
		// wave 0 and true at wave 2. EndWaveCurrent becomes true only after UpdateWaveCount has
		// moved past the last wave.
		return ((EnemyWaveCount + 1 >= EnemyWaveCountMax) ? true : false);
	}
	public bool EndWaveCurrent() {
		return ((EnemyWaveCount >= EnemyWaveCountMax) ? true : false);
	}
	public bool UpdateWaveCount() {
		EnemyWaveCount++;
		EnemyWaveCountLocal++;
		if (EnemyWaveCount >= EnemyWaveCountMax) {
			return true;	// 終了.
		}
		return false;
	}

	// 敵に残HPがあるかどうか.
	public bool CheckEnemyAlive() {
		for (int i = 0; i < enemy_list.Count; i++) {
			if (!enemy_list[i].isNoHp()) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Spawns the damage number under the enemy's attack point. A positive value takes the element
	/// color (none is shown as white), and its size follows ElementUtil.Match: 1.5 for a result of
	/// 1, 0.8 for -1, 2 for 2, otherwise 1. A zero or negative value shows as green healing, so -30
	/// shows "+30".
	/// </summary>
	private void setDamageCount(int index, int point, ELEMENT elem )
	{
		GameObject add_obj = NGUITools.AddChild(enemy_list[index].AttackTarget, pfEffect[0]);

		UILabel label = add_obj.transform.GetChild( 0 ).GetComponent<UILabel>();
		if( point > 0 )
		{
			if( elem == ELEMENT.NONE )
				elem = ELEMENT.WHITE;

			label.text = point.ToString();
			label.color = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)elem];

			switch( ElementUtil.Match( elem, enemy_list[index].Element ) )
			{
				case 1:
					add_obj.transform.localScale = new Vector2( 1.5f, 1.5f );
					break;

				case -1:
					add_obj.transform.localScale = new Vector2( 0.8f, 0.8f );
					break;

				case 2:
					add_obj.transform.localScale = new Vector2( 2f, 2f );
					break;

				default:
					add_obj.transform.localScale = new Vector2( 1f, 1f );
					break;
			}
		}
		else
		{
			label.color = Color.green;
			label.text = string.Format( "+{0}", -point );
		}
	}

	/// 盾エフェクト処理.
	private void createGuardRingEffect( int target_index )
	{
		GameObject gr_obj = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top, pfEffect[(int)(EFFECT_ID.GUARD_RING)] );
		if( gr_obj != null )
		{
			MenuUtil.SetLayer( gr_obj, pfEffect[(int)(EFFECT_ID.GUARD_RING)] );

			Vector3 target_pos = GetEnemyMarkerPos( target_index );
			gr_obj.transform.position = new Vector2( target_pos.x, gr_obj.transform.position.y );
		}
	}

	/// 文字
	private void createGuardTextEffect( Vector2 pos )
	{
		GameObject gte_obj = NGUITools.AddChild( SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top, pfEffect[(int)(EFFECT_ID.GUARD_TXT)] );

		Vector3 p = new Vector3( 1.0f+pos.x,3.0f+pos.y,-10.0f );
		Vector3 pp = SingletonMonoBehaviour<GameSystem>.Instance.field.WorldToScreenPoint( p );
		pp.x = -320 + pp.x;
		pp.y = pp.y-1136;

		if( gte_obj != null )
		{
			gte_obj.transform.localPosition = pp;
			deleteList.Add( gte_obj );
		}
	}

	public void StartPoisonEffect(int target)
	{
		enemy_list[target].enemy_disp.StartPoisonEffect(); // 毒エフェクト再生.
	}

	/// <summary>
	/// Zeroes all three poison values, so CheckPoisoned stops ticking on this enemy.
	/// </summary>
	public void ClearPoisonEffect(int target)
	{
		EnemyObject enemy = enemy_list[target];
		enemy.poisonDmg = 0;
		enemy.poisonRate = 0;
		enemy.poisonTurnLeft = 0;
		enemy.enemy_disp.ClearPoisonEffect(); // 毒エフェクト消去.
	}

	/// 指定したターゲット敵にダメージアニメ再生.
	public void StartDamageEffect( int target )
	{
		enemy_list[target].enemy_disp.StartDamageEffect();
	}

	/// <summary>
	/// Sums HP over every enemy in the list and is true when the total is above zero.
	/// </summary>
	public bool CheckEnemyHitpointAll()
	{
		float count = 0;
		for( int i=0; i<enemy_list.Count; i++ )
		{
			count += enemy_list[i].Hitpoint;
		}
		return (count <= 0) ? false : true;
	}

	/// <summary>
	/// A negative index means TargetIndex. An index past the end falls back to the last enemy, and
	/// an empty list gives Vector3.zero. GetEnemyDispPos and GetEnemyMarkerPos resolve the index
	/// the same way.
	/// </summary>
	public Vector3 GetEnemyTargetPos(int index)
	{
		if (index < 0) {
			index = this.TargetIndex;
		}
		if( index < enemy_list.Count )
		{
			return( enemy_list[index].AttackTarget.transform.position );
		}
		return (0 < enemy_list.Count) ? enemy_list[enemy_list.Count - 1].AttackTarget.transform.position : Vector3.zero;
	}
	public Vector3 GetEnemyDispPos(int index)
	{
		if (index < 0) {
			index = this.TargetIndex;
		}
		if( index < enemy_list.Count )
		{
			return( enemy_list[index].enemy_disp.enemy_object.transform.position );
		}
		return (0 < enemy_list.Count) ? enemy_list[enemy_list.Count - 1].enemy_disp.enemy_object.transform.position : Vector3.zero;
	}
	public Vector3 GetEnemyMarkerPos(int index)
	{
		if (index < 0) {
			index = this.TargetIndex;
		}
		if( index < enemy_list.Count )
		{
			return( enemy_list[index].enemy_disp.target_marker.transform.position );
		}
		return (0 < enemy_list.Count) ? enemy_list[enemy_list.Count - 1].enemy_disp.target_marker.transform.position : Vector3.zero;
	}

	int actionAtkIndex = 0;
	int actionCheckAtkIndex = 0;
	/// <summary>
	/// The turn's action scan: actionCheckAtkIndex is where the next scan resumes, actionAtkIndex
	/// is the enemy currently acting, and actionCheckDone ends the scan.
	/// </summary>
	bool actionCheckDone = false;	// 今回の敵の行動チェック終了.

	int actionBlockAtkID_Last = 0;

	// 現在のモンスターのスキル発動ブロック数を調べる.
	private bool checkAttack()
	{
		if( actionCheckDone )	return( false );
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.RandomPosStatusStart();

		for( int i=actionCheckAtkIndex; i<enemy_list.Count; i++ )
		{
			if( enemy_list[i].SetActionInfo( true, false ) )
			{
				actionAtkIndex = i;
				actionCheckAtkIndex = i+1;
				return true;
			}
		}
		actionCheckDone = true;
		return( false );
	}

	/// <summary>
	/// Triggers FirstAttack on every enemy in list order and always returns false.
	/// </summary>
	public bool FirstAttack()
	{
		SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.RandomPosStatusStart();

		for( int i=0; i<enemy_list.Count; i++ )
		{
			enemy_list[i].FirstAttack();
		}
		return( false );
	}

	//----------
	public void SetHitDamageStart(int target, int point, DamageInfo.EFFECT_KIND effectKind, ELEMENT element, ATTACK_TYPE AttackType)
	{
		if( target < 0 )
		{
			target = TargetIndex;
		}
		if( point < 0 )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneSkill_dustheel_recovery");
		}
		if( point == 0 )
		{
			return;
		}

		DamageInfo info = new DamageInfo();
		info.target = target;
		info.dmg_element = element;
		info.effectKind	 = effectKind;
		info.attackType  = AttackType;
		if (this.dmgList.Count <= 0) {
			info.firstMoveAttack = true;
		}
		this.dmgList.Add( info );
	}

	// 各ヒット
	public void SetHitDamage(int target, Vector2 pos, int point, int enemyIndex, int diverIndex)
	{
		if( target < 0 ) target = TargetIndex;
		DamageInfo info = dmgList.Find((x) => (x.target == target));
		if (info == null) {
			return;
		}
		int _target = info.target;
		if( _target < 0 )
		{
			_target = TargetIndex;
		}

		// Element none maps to slot 0 of the effect prefabs.
		ELEMENT gemElement = ElementUtil.IsNone(info.dmg_element) ? 0 : info.dmg_element;

		if( info.effectKind == DamageInfo.EFFECT_KIND.NORMAL )
		{
			Vector3 pos01 = SingletonMonoBehaviour<GameFieldParam>.Instance.NguiWP2WP( GetEnemyTargetPos( _target ) );
			SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect3D( pos01, pfEffectDmg[(int)gemElement] );
		}
		else if( info.effectKind == DamageInfo.EFFECT_KIND.ALL )
		{
			// The effect for an attack on all enemies sits at the average attack point of every
			// listed enemy, defeated ones included.
			Vector3 target_pos = new Vector3(0f, 0f, 0f);
			for (int i = 0; i < this.enemy_list.Count; i++) {
				target_pos += this.GetEnemyTargetPos(i);
			}
			target_pos *= (1f/this.enemy_list.Count);

			Vector3 pos02 = SingletonMonoBehaviour<GameFieldParam>.Instance.NguiWP2WP( target_pos );
			SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect3D( pos02, pfEffectDmgAll[(int)gemElement] );
		}
		else if( info.effectKind == DamageInfo.EFFECT_KIND.POISON )
		{
			// 毒ダメージバウンドはエフェクトなしに.
			StartPoisonEffect( _target ); // 毒エフェクト再生.
			// Poison hits only play the poison effect and the damage animation. Zeroing the point
			// skips the guard check, the number and the HP change.
			point = 0;
		}


		// 防御エフェクト.
		bool isGuard = false;
		// The guard check runs only for a positive point on an index inside the list.
		if( (_target < enemy_list.Count) && (point > 0) )
		{
			if( SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsEnemyGuard(_target) )
			{
				isGuard = true;
			}
		}

		if( !isGuard )
		{
			StartDamageEffect( _target );	// ダメージエフェクト再生.
		}

		// ドラゴンダメージ.
		if( _target < enemy_list.Count )
		{
			EnemyObject enemy = enemy_list[_target];

			if( isGuard )
			{
				createGuardTextEffect( pos );
				createGuardRingEffect( _target );

				// SE.
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("AttackGuard");
			}
			else if( point > 0 )
			{
				//----------
				// 数字表示.
				int point_disp = calcDamagePoint(_target, info.dmg_element, point, true);
				// The isHit flag makes calcDamagePoint apply the special and critical rates and
				// queue the shield block or break effects.
				setDamageCount( _target, point_disp, info.dmg_element );

				// 実際に減るHP.
				int realPoint = Mathf.Min(point_disp, enemy.Hitpoint);
				var scoreInfo = SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcScore(
					point_disp, realPoint, info, enemy);	// スコア計算.
				long enemyPoint = 0;
				if (scoreInfo != null)
				{
					// スコアログ出し込んでいないので、今回のスコアを計算.
					enemyPoint = scoreInfo.Sum((kv) => {
						return kv.Value;
					});
				}
				// Both the turn and the combo count are logged from 1.
				SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.AddPuzzleScoreLog(
					EnemyTotalTurn + 1, SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.continuityCount + 1,
					info.attackType, info.effectKind, point_disp, point_disp - realPoint, enemyPoint,
					enemyIndex, diverIndex);	// 通常コンボ時のスコアを記録.

				// ドラゴンダメージ.
				if ( enemy.isDeath() ) {
					// 攻撃を受けて倒されるのは二重計上を防ぐために記録だけして個別ポイントの加算は行わない.
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddDamageLog(0, point_disp, enemy.MaxHitpoint
						, info.dmg_element, info.attackType);
				} else {
					// The value subHitpoint returns is passed to the score bonus and the damage
					// log as the remaining life.
					int cur_life = enemy.subHitpoint(point_disp);

					SingletonMonoBehaviour<GameSystem>.Instance.playScore.DamageScoreBonus(cur_life, point_disp, enemy.MaxHitpoint
						, info.dmg_element, info.attackType);
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddDamageLog(cur_life, point_disp, enemy.MaxHitpoint
						, info.dmg_element, info.attackType);

					if( enemy.Hitpoint <= 0 )
					{
						// Releases the player's lock when the defeated enemy is the locked one, so
						// targeting can move on.
						if (_target == this.TargetIndexForce) {
							this.TargetIndexForce = -1;
						}
						// StartCoroutine runs EnemyDead up to its first yield right away. With no
						// counter attacker pending, the death effects and the drop therefore start
						// before the retarget loop below.
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.EnemyBreakBonus(enemy.Category, enemy.MaxHitpoint);
						// 上書き前に女神演出をチェックする.
						SingletonMonoBehaviour<GameSystem>.Instance.field.NotifyDeadGoddess(_target);

						// 処理終了.
						StartCoroutine(this.EnemyDead(enemy, _target));

						// 死亡したら次のモンスターに照準
						for (int i = 0; this.TargetIndexForce < 0 && i < this.enemy_list.Count; i++) {
							// Runs only while no lock is set. It advances TargetIndex cyclically,
							// at most Count times, until it reaches an enemy with HP left. With
							// three enemies, target 0 defeated, 1 already dead and 2 alive, it
							// moves 0 to 1 to 2.
							this.TargetIndex = (this.TargetIndex + 1) % this.enemy_list.Count;
							if (0 < this.enemy_list[this.TargetIndex].Hitpoint) {
								break;
							}
						}
					} else {
						// The damage voice plays only for the first queued hit of a batch, and
						// only when the enemy has no action this turn.
						if (info.firstMoveAttack && this.enemy_list[_target].IsActionTurn() == false) {
							// 戦闘後に行動計算を行う敵のみ. 死亡してなくて攻撃もしない場合に「こしゃくな！」を鳴らす.
							SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(enemy.EnemyID, "voiceDmg");
						}
					}
				}
			}
			else if( point < 0 )
			{
				// Healing: the number shows as green "+n", and subHitpoint receives the negative
				// value.
				setDamageCount( _target, point, ELEMENT.NONE );
				enemy.subHitpoint( point );
			}
		}
		

		// Removed after processing in every branch, so IsDamageCountEnd turns true once all queued
		// hits are applied.
		dmgList.Remove( info );

		// With no enemy left that GetEnemyAliveList counts as alive, the attack warning and
		// balloon are cleared.
		if (this.GetEnemyAliveList().Count <= 0)
		{
			this.ClearAttackInfo();
		}
	}

	/// <summary>
	/// Waits five seconds when the counter attack list is not empty, then plays the defeat voice,
	/// clears the poison effect and the counter icon, hides the marker and runs the death. A
	/// positive DropID spawns a treasure box and is then set to -1, so the same enemy cannot drop
	/// twice.
	/// </summary>
	private IEnumerator EnemyDead(EnemyObject enemy, int target_index)
	{
		// オートマタのようなカウンター持ちボスが居たとき.
		EnemyAttackCounterAttack eaCounterAttack = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.eatkLists[ (int)EnemyAttackManager.ATTACK_TYPE.COUNTER_ATTACK ] as EnemyAttackCounterAttack;
		if (0 < eaCounterAttack.counterList.Count) {
			// 5秒待つ.
			yield return new WaitForSeconds(5.0f);
		}

		// DEAD SE.
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(enemy.EnemyID, "voiceLose");

		if( 1 <= enemy_list.Count )
		{
			ClearPoisonEffect(target_index);
			eaCounterAttack.DeleteIcon(enemy.GUID);
			enemy.enemy_disp.SetTargetMarker( false );
			enemy.enemy_disp.StartDeathEffect();
			enemy.Death();

			// ドロップ演出.
			if (0 < enemy.DropID) {
				SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.DropBox(target_index, enemy.DropID);
				enemy.DropID = -1;
			}
		}
		yield return null;
	}

	/// <summary>
	/// True once SetHitDamage has consumed every hit that SetHitDamageStart queued.
	/// </summary>
	public bool IsDamageCountEnd()
	{
		return( (dmgList.Count <= 0) ? true : false );
	}

	// 攻撃属性の取得/表示.
	public ELEMENT GetAttackElement()
	{
		// Reads the enemy that checkAttack last selected. The default applies when that index is
		// past the end of the list.
		return( (actionAtkIndex < enemy_list.Count) ? enemy_list[actionAtkIndex].Element : ELEMENT.NONE );
	}

	public float GetDustAttackPoint()
	{
		return( (actionAtkIndex < enemy_list.Count) ? enemy_list[actionAtkIndex].DustAttack : 0 );
	}

	public float GetDustHealPoint()
	{
		return( (actionAtkIndex < enemy_list.Count) ? enemy_list[actionAtkIndex].DustHeal : 0 );
	}

	/// ゲーム終了.
	public void Win()
	{
		foreach( EnemyObject enemy in enemy_list )
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(enemy.EnemyID, "voiceWin");
		}
	}

	/// 敵生存リスト取得.
	public List<int> GetEnemyAliveList()
	{
		List<int> ret = new List<int>();
		for( int i=0; i<enemy_list.Count; i++ )
		{
			if( !enemy_list[i].isDeath() )
			{
				ret.Add(i);
			}
		}
		return( ret );
	}

	/// GUID から、敵を取得.
	public EnemyObject GetEnemy( int guid )
	{
		foreach( EnemyObject enemy in enemy_list )
		{
			if( enemy.GUID == guid )
			{
				return( enemy );
			}
		}
		return( null );
	}

	/// GUID から、敵のindexを取得.
	public int GetEnemyIndex( int guid )
	{
		for( int i=0; i<enemy_list.Count; i++ )
		{
			if( enemy_list[i].GUID == guid )
				return i;
		}
		return -1;
	}

	//----------
	/// GUID から、攻撃力を取得.
	public int GetEnemyPower( int guid )
	{
		EnemyObject enemy = GetEnemy( guid );
		if( enemy != null )
		{
			return( enemy.DustAttack );
		}
		return( 0 );
	}

	/// GUID から、回復力を取得.
	public int GetEnemyHeal( int guid )
	{
		EnemyObject enemy = GetEnemy( guid );
		if( enemy != null )
		{
			return( enemy.DustHeal );
		}
		return( 0 );
	}

	// GUID から、属性を取得.
	public ELEMENT GetEnemyElement( int guid )
	{
		EnemyObject enemy = GetEnemy( guid );
		if( enemy != null )
		{
			return( enemy.Element );
		}
		return( ELEMENT.NONE );
	}

	// GUID から、毒発動力を取得.
	public int GetEnemyPoisonPower( int guid )
	{
		EnemyObject enemy = GetEnemy( guid );
		if( enemy != null )
		{
			return( enemy.PoisonAttack );
		}
		return( 0 );
	}
	
	// ボスか.
	public bool IsBoss( int guid )
	{
		EnemyObject enemy = GetEnemy( guid );
		if( enemy != null )
		{
			return( enemy.isBoss() );
		}
		return( false );
	}
	//----------
//----------
	/// 弱点、耐性のダメージ補正を行ったポイントを返す.(盾破壊判定).
	private int calcDamagePoint( int index, ELEMENT elem, int dmg, bool isHit=false )
	{
		// A zero hit returns at once, so no shield effect is queued for it.
		if( dmg == 0 ) return( 0 );

		// 弱点、耐性の計算.
		int point = dmg;
		switch( ElementUtil.Match( elem, enemy_list[index].Element ) )
		{
			case 1:	// 弱点.
				point = (int)( (float)dmg * SingletonMonoBehaviour<GameSystem>.Instance.DamageRateWeak );
				break;

			case -1: // 耐性.
				point = (int)( (float)dmg * SingletonMonoBehaviour<GameSystem>.Instance.DamageRateResist );
				break;

			case 2:	// 弱点＋紫パネル.
				point = (int)( (float)dmg * SingletonMonoBehaviour<GameSystem>.Instance.DamageRatePurpleWhite );
				break;
		}

		// Estimation calls leave isHit false, so the estimates skip the special and critical rates
		// and queue no shield effects.
		if( isHit )
		{
			// ドラゴン対象スキル.
			if( (enemy_list[index].SpecialTargetFlag & (int)SPECIAL_EFT.DMG_R_SP) != 0 )
			{
				float sp_rate = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill.InvokeGetRate<AtkSpRate>(s => s.SpRate());
				point = (int)(point * sp_rate);
			}

			// クリティカル計算.
			bool isWeak = ElementUtil.IsWeak(elem, enemy_list[index].Element);
			float critical_rate = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.leaderSkill.InvokeGetRate<CriticalAtk>(s => s.CriticalAtkRate(isWeak));
			point = (int)(point * critical_rate);
		}

		// 盾.
		// RINGダメージには割合ダメージだとかかわらないように.
		if( elem >= ELEMENT.LIFE || elem < ELEMENT.WHITE )
		{
			return( point );
		}

		int defSize = enemy_list[index].DefElement[(int)elem];
		if( defSize > 0 )
		{
			// Only a point strictly above the shield breaks it. A point of 100 against a shield of
			// 100 is blocked and becomes 1.
			if( point > defSize )
			{
				if( isHit )
				{

					// The count of this enemy's effects still pending sets the delay, so several
					// hits in a row spread their effects out.
					int count = 0;
					foreach( DefInfo d in defListHit )
					{
						if( d.index == index )
						{
							count++;
						}
					}
					DefInfo defInfo = new DefInfo();
					defInfo.id = enemy_list[index].isBoss() ? EFFECT_ID.DEF_BREAK_BOSS : EFFECT_ID.DEF_BREAK_ZAKO;
					defInfo.elem = elem;
					defInfo.def = defSize;
					defInfo.index = index;
					defInfo.frame = count * DefBreakInterval;
					defListHit.Add( defInfo );

					// Sets the matching element icon of this enemy's slot to -16, which update_def
					// shows as 16 dark frames before blinking resumes.
					for (int i = 0; i < 5; i++) {
						if (defTarget[i] != null && index == i) {
							foreach (DefInfo d in defTarget[i].def_list)
							{
								if (d.effect != null && d.elem == elem) {
									d.frame = -16;	// 暗く表示する時間.
								}
							}
						}
					}
				}
			}
			else
			{
				point = 1;

				if( isHit )
				{
					int count = 0;
					foreach( DefInfo d in defListHit )
					{
						if( d.index == index )
						{
							count++;
						}
					}
					DefInfo defInfo = new DefInfo();
					defInfo.id = enemy_list[index].isBoss() ? EFFECT_ID.DEF_BOSS : EFFECT_ID.DEF_ZAKO;
					defInfo.elem = elem;
					defInfo.def = defSize;
					defInfo.index = index;
					defInfo.frame = count * DefInterval;
					defListHit.Add( defInfo );
				}
			}
		}

		return( point );
	}
	//----------
	public void GetTargetEnemyEstimateBegin() {
		for (int i = 0; i < this.enemy_list.Count; i++) {
			this.enemy_list[i].HitpointEstimate = this.enemy_list[i].Hitpoint;
		}
	}
	/// <summary>
	/// One candidate for targeting: dp is the predicted damage and idx is the enemy index.
	/// </summary>
	public class DamageEstimate
	{
		public int dp;
		public int idx;
		public DamageEstimate(int _dp, int _idx)
		{
			this.dp = _dp;
			this.idx = _idx;
		}
	}
	/// <summary>
	/// Both lists are cleared and refilled on each GetTargetEnemyEstimate call. The first holds
	/// enemies the hit would kill and the second holds enemies it would not.
	/// </summary>
	List<DamageEstimate> damageEstimateList = new List<DamageEstimate>();
	List<DamageEstimate> damageEstimateListNC = new List<DamageEstimate>();
	/// <summary>
	/// Picks the target of one hit and deducts the predicted damage from that enemy's estimate. A
	/// locked enemy with estimate left wins. Otherwise, among enemies the hit would kill, it keeps
	/// those with the smallest DispAttackTurn and takes the highest damage. For example, A(turn 2),
	/// B(turn 1, 40 damage) and C(turn 1, 70 damage) give C. Failing that, it takes the hit leaving
	/// the least HP. If no estimate is left, it returns the first enemy with real HP, else 0.
	/// </summary>
	public int GetTargetEnemyEstimate(ELEMENT elem, int dmg)
	{
		if (0 <= this.TargetIndexForce && 0 < this.enemy_list[this.TargetIndexForce].HitpointEstimate) {
			this.enemy_list[this.TargetIndexForce].HitpointEstimate -= this.calcDamagePoint( this.TargetIndexForce, elem, dmg );
			return this.TargetIndexForce;
		}
		int _target = 0;
		int _dmg = 0;

		this.damageEstimateList.Clear();
		this.damageEstimateListNC.Clear();
		for (int i = 0; i < this.enemy_list.Count; i++) {
			if (0 < this.enemy_list[i].HitpointEstimate) {
				// 属性ダメージ計算.
				int dmgEx = this.calcDamagePoint( i, elem, dmg );
				// An estimate that drops to exactly 0 counts as not killed, because only a
				// negative remainder qualifies.
				if ((int)this.enemy_list[i].HitpointEstimate - dmgEx < 0) {
					// 倒せる敵一覧を作成する.
					this.damageEstimateList.Add(new DamageEstimate(dmgEx, i));
				} else {
					this.damageEstimateListNC.Add(new DamageEstimate(dmgEx, i));
				}
			}
		}

		if (0 < this.damageEstimateList.Count) {
			int actTurn = -1;

			// 一番早く行動するモンスターを倒す.
			foreach (var estm in this.damageEstimateList) {
				EnemyObject enemy = this.enemy_list[estm.idx];
				if (enemy.DispAttackTurn <= actTurn || actTurn < 0) {
					actTurn = enemy.DispAttackTurn;
				}
			}

			for (int i = this.damageEstimateList.Count - 1; 0 <= i; i--) {
				var estm = this.damageEstimateList[i];
				EnemyObject enemy = this.enemy_list[estm.idx];
				if (actTurn < enemy.DispAttackTurn) {
					this.damageEstimateList.Remove(estm);
				}
			}

			_target = this.damageEstimateList[0].idx;
			_dmg = this.damageEstimateList[0].dp;
			if (2 <= this.damageEstimateList.Count) {
				for (int i = 1; i < this.damageEstimateList.Count; i++) {
					// より威力の高い物で倒す.
					if (_dmg < this.damageEstimateList[i].dp) {
						_dmg = this.damageEstimateList[i].dp;
						_target = this.damageEstimateList[i].idx;
					}
				}
			}

			this.enemy_list[_target].HitpointEstimate -= _dmg;
			return _target;
		} else if (0 < this.damageEstimateListNC.Count) {
			_target = this.damageEstimateListNC[0].idx;
			_dmg = this.damageEstimateListNC[0].dp;

			// Drops candidates whose damage is below the first candidate's damage. With damage
			// values 30, 20 and 40, only 30 and 40 remain.
			for (int i = this.damageEstimateListNC.Count - 1; 0 <= i; i--) {
				var estm = this.damageEstimateListNC[i];
				if (_dmg > estm.dp) {
					this.damageEstimateListNC.Remove(estm);
				}
			}

			_target = this.damageEstimateListNC[0].idx;
			_dmg = this.damageEstimateListNC[0].dp;
			if (2 <= this.damageEstimateListNC.Count) {
				// 残りHPが最小になるものを選ぶ.
				float min_hp = this.enemy_list[this.damageEstimateListNC[0].idx].HitpointEstimate;
				for (int i = 0; i < this.damageEstimateListNC.Count; i++) {
					var estm = this.damageEstimateListNC[i];
					EnemyObject enemy = this.enemy_list[estm.idx];
					float new_hp = enemy.HitpointEstimate - estm.dp;
					if (min_hp > new_hp) {
						min_hp = new_hp;
						_dmg = estm.dp;
						_target = estm.idx;
					}
				}
			}

			this.enemy_list[_target].HitpointEstimate -= _dmg;
			return _target;
		}

		_target = 0;
		for (int i = 0; i < this.enemy_list.Count; i++) {
			if (0 < this.enemy_list[i].Hitpoint) {
				return i;
			}
		}
		return 0;
	}

	/// GameFieldから選択処理を定義する.
	private void selectCallback( int idx, int param )
	{
		if (this.enemyCountWave <= 1) {
			// ターゲットは1種しかいない場合選択出来ないようにする.
			return;
		}
		if (this.enemy_list.Count < idx) {
			// 敵の数より、大きい場合は選択を行わない.
			return;
		}

		bool permission = true;
		// イベントチェック.
		if (SingletonMonoBehaviour<EventManager>.Instance.IsSelectEvent())
		{
			// 指定index通りでなければスキップ.
			if (SingletonMonoBehaviour<EventManager>.Instance.SelectIndex != idx-1)
			{
				return;
			}
		}
		else if (SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent)
		{
			// 発動中はターゲットの選択を禁止する.
			permission = false;
		}

		int new_index = idx-1;
		EnemyObject enemy = this.enemy_list[new_index];
		if( ! enemy.isDeath() && permission )
		{
			if (SingletonMonoBehaviour<EventManager>.Instance.IsSelectEvent()) {
				// 選択パネルを消し込む.
				SingletonMonoBehaviour<EventManager>.Instance.Touch(-3);
			}

			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("InGame", 2);

			if( this.TargetIndex != new_index )
			{
				// 対象が違っていたら.
				this.enemy_list[this.TargetIndex].enemy_disp.SetTargetMarker( false );

				this.TargetIndex = new_index;
				this.enemy_list[this.TargetIndex].enemy_disp.SetTargetMarker( true );
				this.TargetIndexForce = TargetIndex;
			}
			else
			{
				// 同一だったら.
				if( this.enemy_list[this.TargetIndex].enemy_disp.IsTargetMarker() )
				{
					// OFFへ
					this.enemy_list[this.TargetIndex].enemy_disp.SetTargetMarker( false );
					this.TargetIndexForce = -1;
				}
				else
				{
					// ONへ.
					this.enemy_list[this.TargetIndex].enemy_disp.SetTargetMarker( true );
					this.TargetIndexForce = TargetIndex;
				}
			}
		}
	}

	/// コンボ時の全選択処理を定義する.
	public void SelectTargetAll( bool bAll )
	{
		for( int i=0; i<enemy_list.Count; i++ )
		{
			if( bAll )
			{
				if( enemy_list[i].Hitpoint > 0 )
				{
					// combo中は全部表示.
					enemy_list[i].enemy_disp.SetTargetMarker( true );
				}
			}
			else
			{
				if( enemy_list[i].Hitpoint > 0 )
				{
					if( TargetIndexForce == i )
					{
						enemy_list[i].enemy_disp.SetTargetMarker( true );
					}
					else
					{
						enemy_list[i].enemy_disp.SetTargetMarker( false );
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the world position of anchor slot index + 1, counting from 0 like enemy_list.
	/// </summary>
	public Vector3 GetEnemyConnectPos( int index )
	{
		GameObject obj = enemyConnect.transform.Find( string.Format("ip4_offset/Enemy_Connect_0{0}", (index+1) ) ).gameObject;
		return obj.transform.position;
	}
	//----------
	public void DebugEnemyLife(int life)
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.DebugOption) {
			foreach( EnemyObject enemy in this.enemy_list ) {
				if ( 0 < enemy.Hitpoint ) {
					enemy.Hitpoint = life;
				}
			}
		}
	}

	public bool IsPrevAttackZoom() {
		return( bPrevAttackZoom );
	}
	public void SetPrevAttackZoom(bool isZoom){
		bPrevAttackZoom = isZoom;
	}

	// 指定indexのモンスターインスタンス取得処理.
	public EnemyObject GetEnemyObjectByIndex(int index)
	{
		if( index < 0 )
		{
			index = TargetIndex;
		}
		if( index < enemy_list.Count )
		{
			return( enemy_list[index] );
		}
		return( null );
	}

	// 毒拡散未使用判定対策.
	public void SetActionBlockAtkID_Last(int atkID) {
		if (!SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager.IsAttackNone(atkID)) {
			this.actionBlockAtkID_Last = atkID;
		}
	}
	public int GetActionBlockAtkID_Last() {
		return this.actionBlockAtkID_Last;
	}
	//--------------------
	//--------------------
	//--------------------
	/// 毒確認系.
	public bool CheckPoisoned()
	{
		List<int> enemyAliveList = GetEnemyAliveList();
		if( 0 < enemyAliveList.Count ) {
			int total = 0;
			int deadCount = 0;
			foreach(int guid in enemyAliveList) {
				// The loop values are indices from GetEnemyAliveList, used here to index
				// enemy_list.
				EnemyObject enemy = enemy_list[guid];
				if(!enemy.isNoHp() && 0 < enemy.Hitpoint && 0 < enemy.poisonTurnLeft) {
					enemy.poisonTurnLeft--;

					int damage = 0;
					damage = (int)( enemy.Hitpoint * ( (float)enemy.poisonRate/100f ));

					// ダメージ計算
					damage += enemy.poisonDmg;

					// マイナスだったら処理しない.
					if( 0 < damage ) {
						enemy.enemy_disp.SetPoisonEffect();
						enemy.addHitpoint( -damage );
						setDamageCount( guid, damage, ELEMENT.PURPLE );
						total += damage;
					}

					if( enemy.Hitpoint == 0 ) {
						deadCount++;
						ClearPoisonEffect( guid );
						enemy.enemy_disp.SetTargetMarker( false );
						enemy.enemy_disp.StartDeathEffect();
						enemy.Death();
						SingletonMonoBehaviour<GameSystem>.Instance.field.NotifyDeadGoddess(guid);

						// ドロップ演出.
						if ( 0 < enemy.DropID ) {
							SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.DropBox( guid, enemy.DropID );
							enemy.DropID = -1;
						}
					}
					if( enemy.poisonTurnLeft == 0 ) {
						ClearPoisonEffect( guid );
					}
				}
			}
			if (0 < total) {
				// The poison total feeds the poison bonus only when it is positive.
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.EnemyPoisonBonus(total, total);
			}
			if (0 < deadCount && this.GetEnemyAliveList().Count <= 0)
			{
				this.ClearAttackInfo();
				return true;
			}
		}
		return false;
	}

	/// ドラゴンスキルで設定された毒効果を１体のドラゴンの上塗りもしくは、初期化をする
	public void SetPoisonToEnemy(DiverObject diver, EnemyObject enemy)
	{
		// データの存在確認
		if(!enemy.isNoHp()) {
			// Overwrites any poison already on the enemy rather than stacking it, and caps the
			// rate at 99. An enemy with no HP left is not changed.
			enemy.poisonTurnLeft = diver.poisonTurnLeft;
			enemy.poisonRate = (diver.poisonRate > 99) ? 99 : diver.poisonRate;
			enemy.poisonDmg = diver.poisonDmg;
		}
	}
	//--------------------
	//--------------------
	//--------------------
	public void ClearAttackInfo()
	{
		// Clears the attack warning and balloon by passing null with -1 indices.
		this.attackInfo.SetWarning(null, -1, -1);
		this.attackInfo.SetBalloon(null, -1);
	}
};
