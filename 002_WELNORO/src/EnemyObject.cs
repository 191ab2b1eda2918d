/*
 * Holds one enemy's stats, hit points and on-screen display, and runs its turn-by-turn behaviour
 * from a map action table. On each turn, SetActionInfo looks up the current action block's entry
 * for the turn counter, shows its warning and places lock-on markers. On attack turns it also
 * stores the attack details and schedules delayed field events (zoom, cut-in, then invoke_set_lock
 * for the attack itself) before nextActionBlock moves the table on. SkipActionInfo replays the
 * same walk without markers, voices or events to rebuild state, and Update counts down queued
 * voice lines each frame. Death and FirstAttack release the marker group and reset the table
 * position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class EnemyObject : MonoBehaviour {
	/// <summary>
	/// Frame delays loaded into WaitVoice; Update decrements them once per frame and plays the
	/// voice when one reaches zero.
	/// </summary>
	private const int voiceLongWaitFrame = 22;		// 22フレームまち
	private const int voiceShortWaitFrame = 14;		// 14フレームまち
	
	public EnemyDisp enemy_disp;
	private EnemyManager enemy_manager;
	private EnemyAttackManager enemy_atk_manager;

	public Action<int, int> OnDamage;

	/// <summary>
	/// Setting Element also updates the display's element sprite, but only while
	/// IsElementSpriteUpdate is true and a display is attached.
	/// </summary>
	public ELEMENT Element { get {
			return element;
		} set {
			element = value;
			if( IsElementSpriteUpdate ) {
				if( enemy_disp != null ) {
					enemy_disp.SetElement( value );
				}
			}
		}
	}
	public int GUID { get; set; }
	public int EnemyID { get; set; }
	public int ImageID { get; set; }
	public EnemiesData.CATEGORY Category { get; set; }
	public int ActionTID { get; set; }
	public int MaxHitpoint { get; set; }
	public int Hitpoint { get; set; }
	public int BaseAttack { get; set; }
	public int DustAttack { get; set; }
	public int PoisonAttack { get; set; }
	public int DustHeal { get; set; }
	public int ScorePoint { get; set; }
	public int SpecialTargetFlag { get; set; }
	public float HitpointEstimate { get; set; }
	public int DropID { get; set; }
	public int DispAttackTurn { get; set; }

	private ELEMENT element;

	/// <summary>
	/// Position in the action table: actionBlockIndex selects the block, actionBlockTurn is matched
	/// against each turn entry's id, actionBlockTurnTotal is the block's length in turns and
	/// actionBlockLoopCount the repeats left before the table advances.
	/// </summary>
	private int actionBlockIndex;
	private int actionBlockTurn;
	private int actionBlockTurnTotal;
	private int actionBlockLoopCount;
	private MapData.ActionBlock actionBlock;
	private MapData.ActionTable actionTable;

	/// <summary>
	/// Attack captured by SetActionInfo and read later by invoke_set_cutin and invoke_set_lock,
	/// which run as delayed field events rather than inside the same call.
	/// </summary>
	private int actionBlockAtkID;
	private string actionBlockAtkName;
	private int actionBlockAtkParam;
	private string actionBlockAtkParamStr;
	private ELEMENT actionBlockAtkElem = ELEMENT.NONE;

	public int ActionCount;
	public GameObject AttackTarget = null;
	[UnityEngine.SerializeField]
    [UnityEngine.HideInInspector]
	public int blockMarkerGUID = -1;
	/// <summary>
	/// One countdown per WAIT_VOICE value before VO_COUNT, indexed by that value and created in
	/// Awake.
	/// </summary>
	public List<int> WaitVoice = new List<int>();			// 攻撃發言予約カウンター

	public enum WAIT_VOICE {				// 攻撃時喋りの種類
		VO_SHORT,
		VO_LONG,
		VO_COUNT
	};
	private bool bStarted = false;

	public int poisonTurnLeft = 0;
	public int poisonDmg = 0;
	public int poisonRate = 0;

	// 状態異常耐性（両手を開いても足りない？一応、全ての状態異常を対象に、装備で異常を耐性持てるようにしておく事にする。重複有効
	public int[] DefElement = new int[5];

	public bool IsElementSpriteUpdate = true;

	/// <summary>
	/// Returns the score removed along with the hit points. With HP 100 of 100 and ScorePoint 50,
	/// point 30 gives HP 70, ScorePoint 20 and a return of 30, while point 200 clamps HP to 0 and
	/// ScorePoint to 0 and returns 50. While EnemyGuard is on, HP stops at 1. A negative point
	/// raises HP up to MaxHitpoint, skips OnDamage and leaves the score unchanged.
	/// </summary>
	public int subHitpoint(int point) {
		var old_hp = Hitpoint;

		Hitpoint -= point;
		Hitpoint = Mathf.Clamp(Hitpoint,0,MaxHitpoint);

		if (SingletonMonoBehaviour<GameSystem>.Instance.EnemyGuard) {
			if (Hitpoint <= 0) {
				Hitpoint = 1;
			}
		}

		// The death sound plays only on the change from positive to zero HP, not on further hits
		// at zero.
		if (old_hp > 0 && Hitpoint <= 0)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Die");
		}

		if(point >= 0)
			if (OnDamage != null) OnDamage(GUID, Hitpoint);

		// HPが減ってたら、スコアも合わせて減らす
		int score = ScorePoint;
		var deling_hp = old_hp - Hitpoint;
		ScorePoint = Mathf.Max(ScorePoint-(int)Mathf.Max(deling_hp,0),0);

		return (score-ScorePoint);
	}

	// HP回復
	public void addHitpoint(int point) {
		Hitpoint += point;
		Hitpoint = Mathf.Clamp(Hitpoint,0,MaxHitpoint);
	}
	// HP全回復
	public void resetHp() {
		Hitpoint = MaxHitpoint;
	}

	// HPパーセンテージ
	public float getHitpointRate() {
		return ((float)Hitpoint/(float)MaxHitpoint);
	}

	public bool isNoHp() {
		return (Hitpoint <= 0);
	}
	/// <summary>
	/// isNoHp reads hit points, while isDeath only turns true once Death() has run.
	/// </summary>
	public bool isDeath() {
		return DeathFlag;
	}
	private bool DeathFlag = false;

	// BOSS判定
	public bool isBoss() {
		return (Category == EnemiesData.CATEGORY.BOSS);
	}

	/// <summary>
	/// Managers are cached from GameSystem; current and maximum HP both start at 10000 until other
	/// code assigns them.
	/// </summary>
	void Awake() {
		enemy_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager;
		enemy_atk_manager = SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager;

		Hitpoint = MaxHitpoint = 10000;


		// 喋り対策のカウンター変数領域
		WaitVoice.Clear();
		for(int i=0; i<(int)WAIT_VOICE.VO_COUNT; i++) {
			WaitVoice.Add(0);
		}
	}

	/// <summary>
	/// Fills the gauge and shows the first action block's turn count when the enemy has a table;
	/// with ActionTID 0 or no table the countdown is hidden.
	/// </summary>
	public void Init()
	{
		enemy_disp.SetGaugeFill(1.0f);
		if (ActionTID != 0) {
			MapData.ActionTable actT = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			if (actT != null) {
				dispNextTurn(actT.actionBlocks[0].totalTurn, true);
			} else {
				dispNextTurn(0, false);
			}
		} else {
			dispNextTurn(0, false);
		}
	}

	public void Release()
	{
        if (enemy_disp != null)
        {
            enemy_disp.Release();
        }

		enemy_disp = null;
	}

	/// <summary>
	/// Runs its setup only once. SkipActionInfo sets bStarted beforehand, so an enemy restored by
	/// skipping keeps the table position it rebuilt and does not play its start voice.
	/// </summary>
	void Start () {

		if (!bStarted) {
			bStarted = true;

			actionBlockIndex = 0;
			actionBlockTurn = 0;
			actionBlockTurnTotal = 0;
			actionBlockLoopCount = 0;
			actionBlock = null;
			actionTable = null;

			actionBlockAtkID = 0;
			actionBlockAtkParam = 0;
			actionBlockAtkParamStr = null;
			actionBlockAtkElem = ELEMENT.NONE;
			
			//------------------------------------------------------------
			// ステージ開始SE
			SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceStart");
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Counters at 0 stay idle; a counter set to 14 plays its voice on the 14th Update after it
		// was set.
		update_DispHitPoint();

		// 喋り制御部分
		for(int i=0; i<(int)WAIT_VOICE.VO_COUNT; i++) {
			if(WaitVoice[i] > 0) {
				if(--WaitVoice[i] == 0) {
					switch((WAIT_VOICE)i) {
					case WAIT_VOICE.VO_SHORT:
						// 攻撃前のショート喋り
						SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceAtk_short");
						break;
					case WAIT_VOICE.VO_LONG:
						// 攻撃前のロング喋り
						SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(EnemyID, "voiceAtk_long");
						break;
					}
				}
			}
		}
	}

	// 表示ゲージ更新
	void update_DispHitPoint() {
		if (enemy_disp != null) {
			enemy_disp.SetGaugeCount(Hitpoint);
			enemy_disp.SetGaugeFill(getHitpointRate());
		}
	}

	// 行動ロジックイベントイメージ
	private void invoke_set_zoom(int param) {
		// ズームイベント設定
		SingletonMonoBehaviour<RootViewController>.Instance.ZoomEvent();
	}
	/// <summary>
	/// Shows the enemy skill cut-in with the display name stored for actionBlockAtkName; if the
	/// attack data has no such entry, nothing is shown. The param value is not read.
	/// </summary>
	private void invoke_set_cutin(int param) {
		string skillName = null;
		if( SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.ContainsKey( actionBlockAtkName ) ) {
			skillName = SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[ actionBlockAtkName ].name;
		}
		if( skillName == null ) {
			return;
		}

		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartEnemySkillCutIn( skillName );
	}
	/// <summary>
	/// Carries out the stored attack. Direct attacks go straight to SetDirectAttack. Otherwise the
	/// over-dive skill manager may pick a guard skill (other than a status guard) whose Invoke
	/// returns 1 for this attack, and then only its cut-in is shown. Without one, the attack is
	/// sent to every marked cell.
	/// </summary>
	private void invoke_set_lock(int param) {
		if( enemy_atk_manager.IsDirectAttack( actionBlockAtkID ) ) {
			SetDirectAttack();
		} else {
			var enemyInvokeSkill = SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.FirstOrDefaultWithProbability< GuardEnemyAttack_Base >(
				x => !( x is GuardEnemyAttack_StatusBase ) && ( x.Invoke( actionBlockAtkID ) == 1 )
			);

			if( enemyInvokeSkill != null ) {
				// スキル表示
				SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartOverDiveSkillCutIn( enemyInvokeSkill.skill_name );
			} else {
				// セットで指定したマスに攻撃
				enemy_atk_manager.SetEnemyAttackStart( actionBlockAtkID, actionBlockAtkParam, actionBlockAtkParamStr, actionBlockAtkElem, GUID );
				List<int> posList = new List<int>();
				// GetMarker fills posList with flattened x, y pairs, hence the step of two: [3, 5,
				// 4, 5] targets cells (3,5) and (4,5).
				enemy_manager.blockMarker.GetMarker( posList, blockMarkerGUID );
				for( int i = 0; i < posList.Count; i += 2 ) {
					enemy_atk_manager.SetEnemyAttack( posList[i], posList[i + 1], actionBlockAtkID, GUID );
				}
				enemy_atk_manager.SetEnemyAttackEnd( actionBlockAtkID );
			}
		}

		// The marker group is released on every path, whether the attack was blocked or not.
		enemy_manager.blockMarker.RemoveMarkerGUID( blockMarkerGUID );
		blockMarkerGUID = -1;
	}
	private void invoke_set_turn( int param ) {
		// 次ターン表示更新
		dispNextTurn( actionBlockTurnTotal, true );
	}
	/// <summary>
	/// Restarts the table from its first block and runs the opening turn without cut-in; firstTurn
	/// stops SetActionInfo from also scheduling a delayed turn-count event, since the count is
	/// shown here. Always returns false.
	/// </summary>
	public bool FirstAttack() {
		// 攻撃力表示もリセットしておく
		if(blockMarkerGUID != -1) {
			enemy_manager.blockMarker.RemoveMarkerGUID(blockMarkerGUID);
			blockMarkerGUID = -1;
		}

		actionTable = null;
		actionBlock = null;
		actionBlockIndex = 0;
		actionBlockTurn = 0;
		actionBlockLoopCount = 0;

		SetActionInfo(false, true);

		if (actionBlockTurnTotal > 0) {
			dispNextTurn(actionBlockTurnTotal, true);
		} else {
			dispNextTurn(actionBlockTurnTotal, false);
		}

		return false;
	}

	// テーブルでの登場
	private void initActionBlock(MapData.ActionTable actT)
	{
		actionTable = actT;
		actionBlockIndex = 0;
		actionBlockTurn = 0;
		actionBlock = actionTable.actionBlocks[actionBlockIndex];
		actionBlockTurnTotal = actionBlock.totalTurn;
		actionBlockLoopCount = actionBlock.loopCount;
	}

	// テーブルでの行動進行
	private bool nextActionBlock()
	{
		bool bNext = false;
		// ループ数消化
		if ((--actionBlockLoopCount) > 0) {
			// データを再度利用
			actionBlockTurn = 1;
			return true;
		}

		bool condition = checkCondition();
		// A negative JumpIndex result means no jump, so the next block in order is used.
		var i = actionTable.JumpIndex(actionBlockIndex, condition);
		if (i>=0) {
			actionBlockIndex = i;
		} else {
			actionBlockIndex++;
		}
		if (actionBlockIndex < actionTable.actionBlocks.Count) {
			// 最後に達していない場合は次のデータを利用
			bNext = true;
		}

		// Past the last block all table state is cleared and false is returned; the next
		// SetActionInfo then finds actionBlock null and reloads the table from its first block.
		if (bNext) {
			// 次のブロックを利用
			actionBlock = actionTable.actionBlocks[actionBlockIndex];
			actionBlockTurnTotal = actionBlock.totalTurn;
			actionBlockLoopCount = actionBlock.loopCount;
			actionBlockTurn = 1;
			return true;
		} else {
			// 敵出現停止
			actionTable = null;
			actionBlock = null;
			actionBlockIndex = 0;
			actionBlockTurn = 0;
			actionBlockLoopCount = 0;
			return false;
		}
	}

	/// <summary>
	/// Reads the current block's condition string. "hp_N" is true only while HP is below N, so
	/// hp_500 gives true at HP 400 and false at HP 600. "tutorial" is true until the tutorial is
	/// finished. "hpsnd_N" or "hpsnd_N_B" acts like hp_N and, when it passes, also fades to BGM B.
	/// No condition, or any other text, gives true.
	/// </summary>
	private bool checkCondition()
	{
		var cond = actionTable.Condition(actionBlockIndex);
		if (cond == null) return true;

		if (cond.Contains("hp_"))
		{
			var str = cond.Remove(0, 3);
			var num = int.Parse(str);

			if (num <= Hitpoint) return false;
		}
		else if (cond.Contains("tutorial")) {
			return !SaveData.Data.bTutorialEnd;
		}
		else if (cond.Contains("hpsnd_"))
		{
			string[] str = cond.Split(new char[] { '_' });

			var num = int.Parse( str[1] );
			if (num <= Hitpoint) return false;

			//BGMがok
			if ( str.Length>2 )
			{
				var bgmid = int.Parse(str[2]);
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgmid,SoundManager.BGM_CONNECT.FADE,null,0,null);
			}
		}

		// 以上の条件に合致しなければ、現ブロックを詠む
		return true;
	}

	// 攻撃行動数だけカウントする（fieldのgetRecordSetupで使用）
	private void skipActionInfo(bool bLastUpdate)
	{
		ActionCount++;

		if (actionBlock == null) {
			MapData.ActionTable actT = null;
			if (ActionTID != 0) {
				actT = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			}
			if (actT != null && actT.actionBlocks.Count > 0) {
				initActionBlock(actT);
			}
		}

		if (actionBlock != null) {
			// 次ターン数表示更新
			if (actionBlockTurnTotal > 0 && bLastUpdate) {
				dispNextTurn(actionBlockTurnTotal - actionBlockTurn, true);
			}

			//------------------------------------------------------------
			// 行動の取得
			var turn = actionBlock.turn.Find(x => x.id == actionBlockTurn);
			if (turn != null) {
				// ターン数をアップ
				actionBlockTurn++;

				// 予告表示
				if (bLastUpdate) {
					enemy_manager.attackInfo.SetWarning(turn.warning, EnemyID, GUID);
					enemy_manager.attackInfo.SetBalloon(turn.balloon, EnemyID);
				}

				// 攻撃行動ID取得
				var actName = turn.actionName==null ? turn.action : turn.actionName;
				// Non-negative action IDs count as attack turns and advance the table; for
				// negative ones only the turn counter moves on.
				int actionID = enemy_atk_manager.AttackID(getActionID(actName));

				// 攻撃ターン
				if (actionID >= 0) {
					// 次の行動を構築（行動が終了したら敵出現停止）
					if (nextActionBlock()) {
						// ターン数表示
						if (actionBlockTurnTotal == 0) {
							// たまたまターン数が０だったら、発動しているってことだけ送る
							if (bLastUpdate) {
								dispNextTurn(0, false);
							}
						} else {
							// ターン数表示更新
							if (bLastUpdate) {
								dispNextTurn(actionBlockTurnTotal, true);
							}
						}
					}
				}
			} else {
				// ターン数をアップ
				actionBlockTurn++;

				// 予告非表示
				if (bLastUpdate) {
					enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
					enemy_manager.attackInfo.SetBalloon(null, EnemyID);
				}
			}
		}
	}

	/// <summary>
	/// Maps an attack name to its prog_id from the attack data; null and unknown names give null,
	/// and "none" is passed through unchanged for AttackID to resolve.
	/// </summary>
	private string getActionID(string name)
	{
		if (name == null) {
			return null;
		} else {
			if (name == "none") {
				return "none";
			} else {
				var attacks = SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks;

				// 攻撃の名前からIDの取得
				if (attacks.ContainsKey(name)) {
					return attacks[name].prog_id;
				} else {
					return null;
				}
			}
		}
	}

	// プレイ情報取得
	// count分だけ次のブロックを実行したかのようなスキップを行う
	public void SkipActionInfo(int count)
	{
		// 最初の次の発言を取るな！
		bStarted = true;

		// 発動する攻撃の場所を取得
		for (int i = 0; i < count; i++) {
			// Only the final replayed turn updates the display, so count 3 runs three table steps
			// and shows the state after the third. An enemy with no HP left has its graphic hidden
			// afterwards.
			skipActionInfo(i == count - 1);
		}
		if( isNoHp() ) {
			enemy_disp.enemy_object.SetActive( false );
		}
	}

	// プレイ情報取得
	public bool SetActionInfo(bool bCutin,bool firstTurn)
	{
		bool ret = false;
		if ( isNoHp() || SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables.Count <= 0 ) {
			return ret;
		}

		ActionCount++;
		if (actionBlock == null) {
			MapData.ActionTable actT = null;
			if (ActionTID != 0) {
				actT = SingletonMonoBehaviour<GameSystem>.Instance.mapData.ActionTables[ActionTID];
			}
			if (actT != null && actT.actionBlocks.Count > 0) {
				initActionBlock(actT);
			}
		}

		if (actionBlock != null) {
			// 次ターン数表示更新
			if (actionBlockTurnTotal > 0) {
				dispNextTurn(actionBlockTurnTotal - actionBlockTurn, true);
			}

			//------------------------------------------------------------
			// 行動の取得
			var turn = actionBlock.turn.Find(x => x.id == actionBlockTurn);
			if (turn != null) {
				// ターン数をアップ
				actionBlockTurn++;

				// 予告表示
				enemy_manager.attackInfo.SetWarning(turn.warning, EnemyID, GUID);
				enemy_manager.attackInfo.SetBalloon(turn.balloon, EnemyID);

				// 攻撃行動ID取得
				var actName = turn.actionName==null ? turn.action : turn.actionName;
				int actionID = enemy_atk_manager.AttackID(getActionID(actName));

				bool lockOn_voice = false;
				// ロックオン
				if (turn.lockOn >= 0) {
					// After the increment, index 0 with turn 1 means the table's very first turn,
					// which gets no lock-on voice.
					if (actionBlockIndex != 0 || actionBlockTurn != 1) {
						WaitVoice[(int)WAIT_VOICE.VO_LONG] = voiceLongWaitFrame;	// ロックオン状態が見えてしまうので、喋りは少し遅らせる
						lockOn_voice = true;
					}

					if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.TargetSets.ContainsKey(turn.lockOn)) {
						blockMarkerGUID = enemy_manager.blockMarker.GetMarkerGUID();					// 表示群をGUIDで扱う

						var tgtSet = SingletonMonoBehaviour<GameSystem>.Instance.mapData.TargetSets[turn.lockOn];
						bool bMarker = ((actionID >= 0) ? false : true);			// 攻撃でないときはマーカー表示にしておく
						if (bMarker && bCutin) {
							//カットイン有の場合はロックオンが光る
							enemy_manager.blockMarker.StartMarker();
						}
						if (tgtSet.type == "position") {
							// 絶対位置で指定
							foreach (var pos in tgtSet.positions) {
								// ロックオンはViewDrawAreaFieldTop無効
								if(pos.y < SingletonMonoBehaviour<GameSystem>.Instance.field.GetValidBottomIndex()) {
									continue;
								}
								// 空白はロックオンしない
								if (SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks[pos.x, pos.y].Test(BlockObject.BLOCK_STATUS.BLOCK_NOBLOCK)) {
									continue;
								}
								enemy_manager.blockMarker.SetMarkerStaticPos(pos.x, pos.y, blockMarkerGUID, bMarker);
							}
						} else if (tgtSet.type == "position_f") {
							// フィールドの絶対位置で指定
							tgtSet.positions.ForEach(pos => {
								enemy_manager.blockMarker.SetMarkerStaticPos(pos.x, pos.y, blockMarkerGUID, bMarker);
							});
						} else if (tgtSet.type.Contains("_d")) {
							// ダイアグで指定
							string _type = tgtSet.type.Substring(0,tgtSet.type.Length-2);
							enemy_manager.blockMarker.SetMarker(_type, tgtSet.num, tgtSet.order, blockMarkerGUID, true, bMarker, true);
						} else if (tgtSet.type == "link") {
							// 連結されたブロックで指定
							enemy_manager.blockMarker.SetMarkerLink(blockMarkerGUID, bMarker, tgtSet.num);
						} else if (tgtSet.type.Contains("_fo")) {
							// 途中から降ってくるブロックで指定
							string _type = tgtSet.type.Substring(0,tgtSet.type.Length-3);
							enemy_manager.blockMarker.SetMarkerForce(_type, tgtSet.num, blockMarkerGUID, true, bMarker, false);
						} else if (tgtSet.type.Contains("_upper")) {
							// 途中から降ってくるブロックで指定
							string _type = tgtSet.type.Substring(0,tgtSet.type.Length-6);
							enemy_manager.blockMarker.SetMarkerUpper(_type, tgtSet.num, blockMarkerGUID, true, bMarker, false);
						} else if (tgtSet.type == "chain") {
							// 連鎖が上がるブロック数が少ない方・多い方で指定
							BlockMarker bm = enemy_manager.blockMarker;
							// Orders "max" and "min" use the chain-only marker; any other order
							// falls back to a "multi" marker with that order.
							switch(tgtSet.order) {
							case "max":
								bm.SetMakerForChainOnly(true, tgtSet.num, blockMarkerGUID, bMarker);
								break;
							case "min":
								bm.SetMakerForChainOnly(false, tgtSet.num, blockMarkerGUID, bMarker);
								break;
							default:
								bm.SetMarker("multi", tgtSet.num, tgtSet.order, blockMarkerGUID, true, bMarker, false);
								break;
							}
						} else {
							// 数、種類、順番で指定
							enemy_manager.blockMarker.SetMarker(tgtSet.type, tgtSet.num, tgtSet.order, blockMarkerGUID, true, bMarker, false);
						}

						// ロックオン音
						if( actionID <= 0 ) {
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("EneLockOn");
						}
					}
				}

				// 攻撃ターン
				if (actionID >= 0) {
					// Zoom is turned off only when the attack data lists the action with cutin
					// off; names missing from the data keep zoom on.
					bool zoomFlag = true;
					if( SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks.ContainsKey( actName ) && !SingletonMonoBehaviour<RootController>.Instance.attackData.Attacks[ actName ].cutin ) {
						zoomFlag = false;
					}

					// ロックオンが入っていなかったら動かさない（通常差分としてロックオンの時は差分への補正が入るので、本当はロックオン時にカウントを動かしてはいけない）
					if (actionID != 0) {
						if (actionBlockIndex != 0 || actionBlockTurn != 1) {
							if (lockOn_voice) {
								WaitVoice[(int)WAIT_VOICE.VO_LONG] = 0;		// 攻撃マーカーがでる時はロングしゃべりはキャンセル
							}
							WaitVoice[(int)WAIT_VOICE.VO_SHORT] = voiceShortWaitFrame;
						}
						// ターン数０
						dispNextTurn(0, true);

						// 各地保存しておく、イベントは遅らせる
						actionBlockAtkID = actionID;											// この攻撃IDはほぼ全員attack_idを指している
						actionBlockAtkName = actName;
						// These actions replace the stored attack ID with a fixed one looked up by
						// name.
						if (turn.action == "mofu") {
							actionBlockAtkID = enemy_atk_manager.AttackID("direct_atk");		// モフ：ダイレクトアタック
						} else if (turn.action == "break_point") {
							actionBlockAtkID = enemy_atk_manager.AttackID("break");				// 歌い節：おかず召喚
						}  else if (turn.action == "allbreak") {
							actionBlockAtkID = enemy_atk_manager.AttackID("break");				// ジャバン:OverDiveSkillズラし
						}
						actionBlockAtkParam = turn.actionParam;
						actionBlockAtkParamStr = turn.actionParamString;
						actionBlockAtkElem = ElementUtil.Element(turn.actionColorParam);
						// At multiplier 1 after a previous zoom attack, zoom fires at frame 24,
						// the cut-in at 36 and the attack at 106 (82+24). Without a previous zoom,
						// zoom fires at once, the cut-in at 12 and the attack at 82, or at 72 when
						// zoom is off.
						if (bCutin) {
							int delay = 0;
							if (zoomFlag) {
								//前のターンがzoom攻撃なら、差分を加える
								if (enemy_manager.IsPrevAttackZoom()) {
									delay += eventZoomDelayFrame;
									SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_zoom, 0, delay);
								} else {
									//最初だけ！
									SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_zoom, 0, 0, false);
								}
							}
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_cutin, actionBlockAtkID, eventCutinDelayFrame + delay);
							int wait_turn = zoomFlag ? eventCutinWaitFrame_Zoom : eventCutinWaitFrame;
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_lock, 0, wait_turn + delay);
						} else {
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_lock, 0, 0, false);
						}
						ret = true;
					}
					enemy_manager.SetPrevAttackZoom( zoomFlag );
					// 次の行動を構築（行動が終了したら敵出現停止）
					if (nextActionBlock()) {
						// ターン数表示
						if (actionBlockTurnTotal == 0) {
							// たまたまターン数が０だったら、発動しているってことだけ送る
							dispNextTurn(0, false);
						} else if (!firstTurn) {
							// ターン数表示更新
							int margin = (enemy_atk_manager.ExtraTurn <= 0 ? eventNextTurnWaitFrame : 0);
							// 追加攻撃中は飛ばない
							SingletonMonoBehaviour<GameSystem>.Instance.field.SetEvent(invoke_set_turn, 0, margin, false);
						}
					}
					// 攻撃アイコン系
					enemy_manager.SetActionBlockAtkID_Last(actionID);								// 最後の攻撃IDを記録
				}
			} else {
				// ターン数をアップ
				actionBlockTurn++;

				// 予告非表示
				enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
				enemy_manager.attackInfo.SetBalloon(null, EnemyID);
			}
		}

		return ret;
	}


	/// <summary>
	/// Damage is BaseAttack times this enemy's power-up rate, truncated, so 99 at rate 1.25 gives
	/// 123. The element sent is the enemy's own Element, not the stored attack element.
	/// </summary>
	public void SetDirectAttack()
	{
		// 直接攻撃
		{
			// 攻撃された際の演出
			if (enemy_disp != null) {
				enemy_disp.StartAttackEffect();
			}
			int enemy_idx = enemy_manager.GetEnemyIndex(GUID);
			int atk_point = BaseAttack;
			float power_up_rate = enemy_atk_manager.GetPowerUpRate(enemy_idx);
			atk_point = (int)(atk_point*power_up_rate);
			SingletonMonoBehaviour<GameSystem>.Instance.field.CreateEffectToLife(enemy_idx, atk_point, Element);
		}
	}

	// 次ターン数の表示
	private void dispNextTurn(int count,bool sw)
	{
		if (enemy_disp != null) {
			enemy_disp.SetNextAttackCount(count, sw);
		}

		DispAttackTurn = count;
	}

	// 死亡した
	public void Death() {
		// 表示を全て削除する
		if(blockMarkerGUID != -1) {
			// Death releases the markers and this enemy's attack blocks, stops the table and sets
			// the flag read by isDeath; HP itself is not changed.
			enemy_manager.blockMarker.RemoveMarkerGUID(blockMarkerGUID);
			blockMarkerGUID = -1;
		}
		enemy_atk_manager.ClearEnemyAttackBlock(enemy_manager.GetEnemyIndex(GUID));

		// 行動停止
		actionTable = null;
		actionBlock = null;
		actionBlockIndex = 0;
		actionBlockTurn = 0;
		actionBlockLoopCount = 0;
		DeathFlag = true;

		// 要素、予告還元
		enemy_manager.attackInfo.SetWarning(null, EnemyID, GUID);
		enemy_manager.attackInfo.SetBalloon(null, EnemyID);
	}

	/// <summary>
	/// True when the turn counter has reached the block length, for example total 3 at turn 3; a
	/// block with total 0 counts as an action turn at turn 0.
	/// </summary>
	public bool IsActionTurn() {
		bool _IsActionTurn = false;
		int _restTurn = actionBlockTurnTotal - actionBlockTurn;

		if( _restTurn == 0 ) {
			_IsActionTurn = true;
		}

		return _IsActionTurn;
	}

	public int GetActionBlockTurnTotal() {
		return actionBlockTurnTotal;
	}

	//-------------------------------------------------------------
	private int eventZoomDelayFrame = (int)(24f*SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int eventCutinDelayFrame = (int)(12f*SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int eventCutinWaitFrame = (int)(72f*SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int eventCutinWaitFrame_Zoom = (int)(82f*SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());		// オーバーヅラスキルが無効にきかせるために、82フレームまで敵画像がゆれる
	private int eventNextTurnWaitFrame = (int)(150f*SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
}
