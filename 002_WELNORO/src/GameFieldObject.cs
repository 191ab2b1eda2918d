/*
 * Runs one puzzle battle scene as a per-frame state machine. Awake finds scene objects by name and
 * registers them on the shared GameSystem; Start and Initialize load the stage, rewards, divers
 * and goddess, and choose between a fresh start and resuming saved play. Update passes touch input
 * to UpdateGameField, which runs queued delayed events and then handles the current GameStatus:
 * the player links adjacent gems, a release breaks them, charges divers and resolves combos,
 * divers attack, enemies take their turn, waves advance, and win, lose or continue popups appear.
 * SetNextState with the WAIT status, GameWaitCount and GameStatusNext is the common way to pause
 * between steps, and popup callbacks resume the flow by writing GameStatus. selList holds the
 * current chain and ComboCtx its split into combo groups; CalcBlockCombo recomputes both after
 * every change.
 */
using UnityEngine;

using Gallerex.Sdk;
using Gallerex.Sdk.Util;
using System.Collections.Generic;
using System.Linq;
using Beltelio.Lobi.SDK;


public class GameFieldObject : SingletonMonoBehaviour<GameFieldObject> {
	/// <summary>
	/// Frame threshold for a tap. INPUT raises blockPanelCounter once per touching frame until it
	/// reaches 16, and a release while the counter is still below 16 opens the trap info popup for
	/// the tapped cell.
	/// </summary>
	const int c_blockPanelCount = 16;
	const ELEMENT GODDESS_ALL_ELEMENT = ELEMENT.MULTI;
	/// <summary>
	/// Length of a SHUFFLE state before time scaling. With c_shuffle_row_count at 4 and a scale of
	/// 1, the countdown reads 34 down to 1 and hits a multiple of 4 at 32, 28, … 4, which rerolls
	/// exactly rows 0 to 7.
	/// </summary>
	const int c_shuffle_total_count = 34;
	const int c_shuffle_row_count = 4;
	/// <summary>
	/// Lowest selectable row, used by IsRange, TouchRegisterBlock and the tap check. The goddess
	/// value of 1 takes row 0 out of play, and GoddessCountdown restores the default once the
	/// goddess disappears.
	/// </summary>
	const int c_default_valid_bottom = 0;
	const int c_goddess_valid_bottom = 1;
	private GameResourceManager grm;

	GameObject battleTextRoot;
	GameObject battleNum;
	GameObject damageParam;
	GameObject[] blockPanel = new GameObject[1]; //!< ポップアップするギミックパネル
	BlockPanelObject blockPanelObj; //!< ポップアップするギミックパネル
	int blockPanelCounter = 0;
	bool blockPanelEnable = false;

	[SerializeField] private GameObject		m_lobiObject;//!< LOBI記録ボタン
	private UISprite						m_imageSprite;//!< ボタン画像スプライト設定用UISpriteコンポーネント	
	private GameObject						m_imageText;//!< ボタン文字アニメーション用GameObject	
	private bool canContinueRec = false;

	Camera	cam;	//!< カメラ・カルク
	Camera	camNGUI;//!< カメラ・NGUI

	GameFieldParam gp; //!< StaticクラスだとUnityEditorで保持できないので変数で用意する
	public EnemyManager 		enemy_manager;		//!< 敵マネージャ（シーン内に存在するオブジェクトはここで作る）
	public EnemyAttackManager 	enemy_atk_manager;	//!< 攻撃マネージャ（シーン内に存在するオブジェクトはここで作る）

	[SerializeField]				//!< ゲーム状態：メインループで遷移する
	private GAME_STATUS				m_GameStatus;
	private GAME_STATUS				GameStatusNext;
	private int						GameWaitCount;
	/// <summary>
	/// Frames between successive enemy attack blocks in BLOCK_DELETING_ENEMY. Like every timing
	/// field here, it is scaled by getMulTime once, when the component is constructed. The
	/// TimeScaleController singleton must therefore exist by then, and later scale changes do not
	/// reach these values.
	/// </summary>
	private int						GameBlockFallWaitCount = (int)(8f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	/// <summary>
	/// This field and the next two have no initializer and are not assigned here, so they stay 0.
	/// The states that pass them to SetNextState therefore move on one frame later through WAIT.
	/// </summary>
	private int						GameWait_EneAtkEndToTurnEnd;
	private int						GameWait_BlkChkToInputPre;
	private int						GameWait_BlkChkToTurnAdd;
	private int						GameWait_BlockToPlayer 					= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerChargeEff 				= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerChargeNon 				= (int)(10f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_ComboCharge 					= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerToEnemyPre 				= (int)(12f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerToEnemy 					= (int)(16f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerToEnemyDirect 			= (int)(90f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_PlayerToEnemyDirectCombo 		= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_EneAtkEndToEneAtkPre 			= (int)(10f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_EneAtkEndToWaveEnd 			= (int)(60f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	private int						GameWait_CountUp 					= (int)(20f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_EnemyDead  				= (int)(60f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	private int						GameWait_WinWait 					= (int)(40f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	//ブロックのあたり判定の距離。width,heightで考える。1は界隈の半分。
	public float BlockTouchDistL = 45f;
	/// <summary>
	/// Chooses the test point for diagonal moves. TouchRegisterBlock multiplies it by 0.70710856,
	/// so the default 0.9 puts the point about 0.636 of the way from the previous block toward the
	/// diagonal candidate.
	/// </summary>
	public float BlockTouchDistC = 0.9f;
	/// <summary>
	/// Tighter radius, multiplied by gp.rateH. Stepping back onto the tail of the chain, or onto
	/// the block before it, needs the finger this close instead of within BlockTouchDistL.
	/// </summary>
	public float BlockTouchDistS = 30f;
	/// <summary>
	/// How many entries from the tail of selList can be touched to cut the chain back; 3 means the
	/// last three entries.
	/// </summary>
	public int BlockTouchCancelNum = 3;

	/// <summary>
	/// Block most recently added or backtracked to. It is left out of the candidate scan and is the
	/// origin for diagonal interpolation; it is cleared on release and by ResetBlockList.
	/// </summary>
	BlockObject touchObjectOld;
	/// <summary>
	/// Every entry carries BLOCK_CONNECT while it is listed. CalcBlockCombo must run after each
	/// change so ComboCtx, the charge estimates and the counter UI match the chain.
	/// </summary>
	public List<BlockObject> selList = new List<BlockObject>(); //!< 選択中リスト
	/// <summary>
	/// Filled from outside with the blocks an enemy attack will hit. ENEMY_ATK_CHECK moves to
	/// BLOCK_DELETE_ENEMY while this list is non-empty, and BLOCK_DELETING_ENEMY consumes it from
	/// the front.
	/// </summary>
	public List<BlockObject> enemyAttackBlockselList = new List<BlockObject>(); //敵のブロック攻撃で破壊するブロックのリスト

	/// <summary>
	/// Rebuilt in BLOCK_DELETE_DIVER from the blocks of every ComboInfo, before the chain is
	/// consumed.
	/// </summary>
	public List<BlockObject> selectedBlocks = new List<BlockObject>(); //!< スキル用選択ブロックリスト

	/// <summary>
	/// Element of the last linked block. It is reset to MULTI when the chain is empty, so the first
	/// gem touched sets the element.
	/// </summary>
	ELEMENT selListElement = ELEMENT.MULTI;
	/// <summary>
	/// Elements that SHUFFLE leaves untouched. Shuffle replaces the reference, and the list stays
	/// in effect for later shuffles, including ShuffleBySkill, until Shuffle is called again.
	/// </summary>
	List<ELEMENT> ignoreElemList = new List<ELEMENT>();

	/// <summary>
	/// Combo number labels taken from blocks as their groups resolve. They are all destroyed at the
	/// start of BLOCK_ATTACK, BLOCK_ATTACK_NOW or BLOCK_ATTACK_POISON.
	/// </summary>
	public List<GameObject> numberList = new List<GameObject>();


	GemLine gemLine; //!< 繋ぎラインを表示するオブジェクト
	GemLineMask gemLineMask; //!< 繋ぎラインのマスク用オブジェクト

	int c_cutInStartTime_Diver 		= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	int c_cutInStartTime_Enemy 		= (int)(30f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	/// <summary>
	/// Loaded into GameWaitCount by nextStatusGoddessCutIn.
	/// </summary>
	int c_cutInGoddessTime	   		= (int)(80f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	int c_goddessAfterWait_EnemyDie	= (int)( 2f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	int c_goddessDiverAfterWait_EnemyAlive	= (int)(13f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());
	int c_goddessEnemyAfterWait_EnemyAlive	= (int)(18f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulTime());

	/// <summary>
	/// Added to by SetEvent. UpdateGameField counts each entry down once per frame. While any entry
	/// has seqStop set, only drawing runs and the state switch is skipped.
	/// </summary>
	public List<GameFieldEvent> gameEvent = new List<GameFieldEvent>();	//!< 遅延イベントリスト
	/// <summary>
	/// Packed coordinates of blocks an event requires. While the list is non-empty, a release
	/// counts as a move only if the chain length equals the list length.
	/// </summary>
	public List<int> HilightBlocks = new List<int>();						//!< ハイライト中のブロック

	///////////////////////////////////////////////////////////////
	/// ここから下はUNITYで数字を設定するから
	///////////////////////////////////////////////////////////////
	[SerializeField]		//!< Unityで設定する背景地面格子
	public BgGrid bgGrid;
	[SerializeField]		//!< Unityで設定する背景黒遮蔽
	public BgMask bgMask;
	[SerializeField]		//!< Unityで設定する背景ブルーム遮蔽
	public BgBloom bgBloom;
	[SerializeField]		//!< Unityで設定する背景ブルーム遮蔽
	public BgRange bgRange;

	bool isBreakMode;

	/// <summary>追加：ガチャ確保繋ぎ用</summary>
	GameObject popup_dcshop;

	/// <summary>
	/// True on a first attempt: a normal stage not yet cleared, or a special stage with no clears.
	/// It enables the stage_start, wave_start and wave_end event requests.
	/// </summary>
	bool	b_wave_event = false;
	int		wave_event_id = -1;
	/// <summary>
	/// wave_event_start, wave_event_start_l and wave_event_end hold the last wave numbers an event
	/// was started for. The states that request events run more than once per wave, and these
	/// values make each wave's start and end event fire once.
	/// </summary>
	int		wave_event_start = -1;
	int		wave_event_start_l = -1;
	int		wave_event_end = -1;
	/// <summary>
	/// When true, CalcBlockComboDamage and BLOCK_DELETING_DIVER charge every diver from the five
	/// attack elements counted together, instead of only the divers that match each gem's element.
	/// </summary>
	public bool b_calc_damage_any = false;

	GameObject count_connect;
	/// <summary>
	/// Chain length last shown on the counter. CalcBlockCombo rewrites the labels and the gauge
	/// only when selList.Count differs from it, and the reset paths set it back to 0.
	/// </summary>
	int count_connect_num = 0;
	Animator m_AnimatorCountConnect;

	GameObject frame_gauge;
	Animator m_AnimatorFrameGauge;
	/// <summary>
	/// Widgets collected in Awake from the gauge children 01 to 18. CalcBlockCombo colors entries
	/// idx*2 and idx*2+1 for the idx-th linked gem, so a chain of three colors widgets 0 to 5.
	/// </summary>
	List<UIWidget> frame_gauge_w = new List<UIWidget>();

	/// <summary>
	/// Next row that SHUFFLE rerolls; nextStatusShuffle resets it to 0.
	/// </summary>
	int shuffle_row_index = 0;
	public bool b_skill_shuffle = false;

	int valid_bottom_index = c_default_valid_bottom;
	/// <summary>
	/// Set every frame SKILL_ATK runs and cleared in INPUT_PRE. While it is set, isSkillTurn is
	/// true, which skips turn counting and the enemy phase, and CalcBlockCombo treats the whole
	/// chain as one element-less group.
	/// </summary>
	bool b_used_skill = false;

	/// <summary>
	/// Set by CounterAttack and cleared when the counter hit lands in attackEnemyDelegate. While it
	/// is set, TURN_END waits, ENEMY_ATK_CHECK lets no enemy act, and dead divers are locked
	/// instead of going to continue.
	/// </summary>
	bool isDiverSkillCounter = false;
		
	///////////////////////////////////////////////////////////////
	/// ここから下は商品用の設定
	///////////////////////////////////////////////////////////////
	public ComboInfoLists ComboCtx = new ComboInfoLists();
	[HideInInspector] public int playBgmID_Now = 0;
	[HideInInspector] public int playBgmID_Prev = 0;
	/// <summary>
	/// Carries a requested track across states. Extra waves store their bgmID here,
	/// ENEMY_WAVE_FREEZE plays it, and the value is then set back to playBgmID_Prev.
	/// </summary>
	[HideInInspector] public int playBgmID_Req = 0;
	int		waitBGM_Count = 0;
	/// <summary>
	/// Fallback limit for WAIT_BGM_CHANGE: if the measure-synced callback has not changed the state
	/// after this many frames, the wait ends on its own.
	/// </summary>
	int		waitBGM_CountMax = 480;
	GAME_STATUS WaitBGM_NextGameStatus = GAME_STATUS.NONE;

	GameObject diagram;
	/// <summary>
	/// Visibility last applied. DispDiagram touches the object only when the saved flag differs,
	/// unless it is forced.
	/// </summary>
	bool dispDiagram = true;

	GameObject wave_turn_num;
	/// <summary>
	/// CWBCBList and CWBPList are parallel queues. BLOCK_DELETING_ENEMY calls callback 0 with
	/// parameter 0 for each consumed attack block and removes both heads, and clears both lists
	/// when the attack list is used up.
	/// </summary>
	public List<System.Action<EnemyAttackMeteo.CreateWitchBreatheParam>> CWBCBList = new List<System.Action<EnemyAttackMeteo.CreateWitchBreatheParam>>();
	public List<EnemyAttackMeteo.CreateWitchBreatheParam> CWBPList = new List<EnemyAttackMeteo.CreateWitchBreatheParam>();
	GameObject wave_turn_count;

	/// <summary>
	/// Life-gauge particles in flight. Each CreateEffectToLife or CreateEffectToLifeForRatio call
	/// adds one, and lifeChargeDelegate removes one on arrival. INPUT saves only at 0, and
	/// INPUT_PRE_WAIT holds until it reaches 0.
	/// </summary>
	int lifeChargeDelegateCount = 0;

	/// <summary>
	/// Cleared when Initialize leaves for another scene; Update then returns before doing any work.
	/// </summary>
	bool StartReady = true;
	/// <summary>
	/// Frames the FirstMask object stays visible; UpdateGameField hides it when this reaches 0.
	/// </summary>
	int FirstDrawCount = 3;

	bool savePlayData = true; //<! OnApplicationQuit で再開データを削除するかどうか

	bool savedInCurrentTurn = false; //ターン中にデータを保存した場合はtrue:アプリのクラッシュなどの緊急時のみデータを保存する

	public System.Action OnDiverSkillEnded;
	/// <summary>
	/// Invoked by DiverDamageEffect after each damage label is spawned.
	/// </summary>
	public System.Action OnDiverDamaged;

	/// <summary>
	/// These four widgets are filled by SetDropUpUI from GemManager's ColorDropUp values.
	/// </summary>
	[SerializeField] private GameObject	DropUpObject;	//!< ドロップアップ表示ルート
	[SerializeField] private UILabel	DropUpTurn;		//!< ドロップアップ残りターン
	[SerializeField] private UISprite	DropUpFrame;	//!< ドロップアップ枠
	[SerializeField] private UISprite	DropUpJem;		//!< ドロップアップ宝石

	//! デバッグ用ブロック移動
	public bool MoveBlockTest;
	/// <summary>
	/// With MoveBlockTest on, Update places the block at posX, posY at MoveBlockPosition every
	/// frame, before any other check.
	/// </summary>
	public int posX;
	public int posY;
	public Vector2 MoveBlockPosition = Vector2.zero;

	#region Goddess

	public Camera Cam
	{
		get { return this.cam; }
	}

	public Camera CamNGUI
	{
		get { return this.camNGUI; }
	}

	/// <summary>
	/// Writing this switches the state that UpdateGameField handles next. Popup and effect
	/// callbacks write it to resume the flow.
	/// </summary>
	public GAME_STATUS GameStatus 
	{
		get
		{
			return m_GameStatus;
		}
		set
		{
			m_GameStatus = value;
		}
	}

	#region Goddess・女神

	public int goddessContinueCount
	{
		get
		{
			return this.goddessManager.continuityCount;
		}
		set
		{
			this.goddessManager.continuityCount = value;
		}
	}

	public GoddessSkill GoddessSkill
	{
		get
		{
			return this.goddessManager.goddessSkill;
		}
	}

	/// <summary>
	/// True while the goddess has turns left.
	/// </summary>
	public bool GoddessSkillExecuted
	{
		get
		{
			return this.goddessManager.lastTurn > 0;
		}
	}

	#endregion

	#region isWaveUpdate

	/// <summary>
	/// Set in TURN_ADD when every enemy is down. ENEMY_WAVE_END then releases the wave and walks on
	/// instead of adding a turn, and clears the flag.
	/// </summary>
	public bool isWaveUpdate
	{
		get;
		set;
	}

	#endregion

	#region GemManeger・宝石

	public GameFieldGemManager GemManager // NOTE: 名前を LeadGemManager と類似させる為に PluralNoun として扱う
	{
		get
		{
			return GameFieldGemManager.Instance;
		}
	}

	#endregion

	#region InputManager・入力

	public GameFieldInputManager InputManager
	{
		get
		{
			return GameFieldInputManager.Instance;
		}
	}

	#endregion

	#region EffecterManager・演出

	public GameFieldEffectManager EffectManager
	{
		get
		{
			return GameFieldEffectManager.Instance;
		}
	}

	#endregion

	#region TreasureManager・宝箱出現

	/// <summary>
	/// These properties only forward to the scene's manager singletons; nothing is cached here.
	/// </summary>
	private GameFieldTreasureManager
		treasureManager {
		get {
			return GameFieldTreasureManager.Instance;
		}
	}

	#endregion

	#region GoddessManager

	private GameFieldGoddessManager
		goddessManager {
		get {
			return GameFieldGoddessManager.Instance;
		}
	}

	#endregion

	#region BackGroundManager

	private GameFieldBackgroundManager
		backgroundManager {
		get {
			return GameFieldBackgroundManager.Instance;
		}
	}

	#endregion

	#region CutInManager・カットイン

	private GameFieldCutInManager
		cutinManager {
		get {
			return GameFieldCutInManager.Instance;
		}
	}

	#endregion

	#region DiverManager

	public GameFieldDiverManager
		diverManager {
		get {
			return GameFieldDiverManager.Instance;
		}
	}

	#endregion

	#region StageGimmickManager

	private GameFieldStageGimmickManager
		stageGimmickManager {
		get {
			return GameFieldStageGimmickManager.Instance;
		}
	}

	#endregion

	#region UIManager・UI

	private GameFieldUIManager
		uiManager {
		get {
			return GameFieldUIManager.Instance;
		}
	}

	#endregion

	#region DebugManager・デバック

	public GameFieldDebugManager
		debugManager {
		get {
			return GameFieldDebugManager.Instance;
		}
	}

	#endregion

	#endregion

	#region OverDiveSkillManager

	/// <summary>
	///	ODスキルマネージャ
	/// </summary>
	public GameFieldOverDiveSkillManager
		odSkillManager
	{
		get
		{
			return GameFieldOverDiveSkillManager.Instance;
		}
	}

	#endregion

	/// <summary>
	/// Runs before Start. It resolves scene objects by exact name, resets GameSystem and stores the
	/// shared panels on it. Initialize and the state machine rely on these references.
	/// </summary>
	void Awake()
	{
		//	便宜上;
		this.grm = UnitySingleton<GameResourceManager>.Instance;

		this.gp	= SingletonMonoBehaviour<GameFieldParam>.Instance;
		this.gp.offset_ly = 152;

		// 宝石

		GemManager.Initialize();

		// GameObject.Find returns only active objects, so these objects must be active at Awake
		// for the GetComponent calls to have a target.
		cam = GameObject.Find("CameraCalc").GetComponent<Camera>();
		camNGUI = GameObject.Find("NGUICamera").GetComponent<Camera>();

		gemLine = GameObject.Find("GemLine").GetComponent<GemLine>();
		gemLineMask = gemLine.transform.Find("Mask").GetComponent<GemLineMask>();

		//カウントアップ
		battleTextRoot = GameObject.Find("battle_txt_root");
		battleNum = GameObject.Find("battle_num");

		diagram = GameObject.Find("diagram");

		damageParam = Resources.Load("INGame/dmg_param") as GameObject;

		// エフェクト読み込み
		EffectManager.Load();

		// ゲームシステム初期化
		SingletonMonoBehaviour<GameSystem>.Instance.Reset();
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft			= GameObject.Find("Panel_BottomLeft");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center			= GameObject.Find("Panel_Center_Center");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top                   = GameObject.Find("Panel_Top");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_TopBottom             = GameObject.Find("Panel_TopBottom");
		SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom				= GameObject.Find("Panel_Bottom");
		SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject				= GameObject.Find("RootGameObject");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Top					= GameObject.Find("Anchor_Top");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center				= GameObject.Find("Anchor_Center");
		SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Bottom				= GameObject.Find("Anchor_Bottom");
		SingletonMonoBehaviour<GameSystem>.Instance.PanelGemTop 				= GameObject.Find("PanelGemTop");
		SingletonMonoBehaviour<GameSystem>.Instance.PanelGemBottom 				= GameObject.Find("PanelGemBottom");

		count_connect							= GameObject.Find("count_connect");
		m_AnimatorCountConnect					= count_connect.GetComponent<Animator>();

		frame_gauge								= GameObject.Find("BG_Flame_Gauge");
		m_AnimatorFrameGauge					= frame_gauge.GetComponent<Animator>();
		// Children named 01 through 18 (D2 formatting) are visited in order, and every child
		// widget is appended, so the index order follows gauge slot order.
		for(int idx=1;idx<=18;idx++) {
			Transform parent = frame_gauge.transform.Find( string.Format("{0:D2}",idx));
			for(int ichild=0;ichild<parent.childCount;ichild++) {
				frame_gauge_w.Add( parent.GetChild(ichild).GetComponent<UIWidget>() );
			}
		}

		blockPanel[0] = Resources.Load("INGame/popup_window_trap_root") as GameObject;

		// Forced once so the diagram matches the saved flag, whatever the default of dispDiagram.
		DispDiagram(true);

		// Extra layout scaling and sizing for the 5:8 aspect mode.
		if (RootViewController.aspect5x8)
		{
			MenuUtil.Scale(this.frame_gauge, null, 1.06f * RootViewController.fr, 1f);
			MenuUtil.Position(GameObject.Find("wave_root"),	null, RootViewController.lx, 0);
			MenuUtil.WidgetSize(GameObject.Find("Stage_Mask"), null, RootViewController.fw, 40);
			MenuUtil.WidgetSize(GameObject.Find("FirstMask"), null, RootViewController.fw, RootViewController.fh);
		}

		// 天候コールバックの初期化
		CWBCBList.Clear();
		// Both weather queues start empty before any enemy attack can fill them.
		CWBPList.Clear();
	}

	void Start()
	{
		// When resumeEvent is set, saved event state is restored and the resume data cleared
		// before Initialize runs. Initialize skips its own resume path while resumeEvent is
		// non-empty.
		if (!string.IsNullOrEmpty(SaveData.Data.resumeEvent)) //強制終了して再開したときイベント内容を復元する
		{
			SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreEventResumeData();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);
		}
		Initialize(false);
	}

	//! 初期化
	public void Initialize(bool Reload = false)
	{
		// Loads the stage and prepares per-play state. With Reload false it enters RESUME when
		// saved data exists and Resume succeeds. Reload true skips that check and gemLoad. A
		// normal stage without stageInfo leaves for the stage select scene and returns early.
		GlobalParamObject system = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		GameStatus = GAME_STATUS.NONE;
		GameStatusNext = GAME_STATUS.NONE;

		SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteDataFirst();
		// Resume requires all of these: no event resume pending, saved data present, not a reload,
		// and a successful Resume call; Resume is called only when the earlier checks pass.
		if( string.IsNullOrEmpty(SaveData.Data.resumeEvent) //強制終了してイベント内容を復元するとき再開シーンは行わない
		    && SingletonMonoBehaviour<GameSystem>.Instance.playData.IsExistData(false) && !Reload && SingletonMonoBehaviour<GameSystem>.Instance.playData.Resume()){
			GameStatus = GAME_STATUS.RESUME;
		}

		//ステージ番号のカラー
		Color? color = null;

		// Only ranking stages restyle the wave label. The EIGHTEEN type swaps the sprite; the
		// ELEMENT type moves the label, adds an element badge and picks the stage number color.
		switch (system.SpecialStageType)
		{
			case (int)StageType.Substory:
				break;

			case (int)StageType.Ranking:
				switch ((RankingType)system.SpecialRankingType)
				{
					case RankingType.EIGHTEEN:
						UISprite wave_label = GameObject.Find("wave_label").GetComponent<UISprite>();
						wave_label.spriteName = "label_02";
						UIWidget wave_widget = wave_label.GetComponent<UIWidget>();
						wave_widget.MakePixelPerfect();
						break;

					case RankingType.ELEMENT:
						// Indexed by SpecialRankingAttribution, so that value is expected to be 0
						// to 4, in the same order as the element cases below.
						string[] element_name = { "w", "r", "b", "g", "p"};
						switch ((ELEMENT)system.SpecialRankingAttribution)
						{
							case ELEMENT.WHITE:
								color = new Color(0x70 / 255.0f, 0x70 / 255.0f, 0x70 / 255.0f);
								break;
							case ELEMENT.RED:
								color = new Color(0xFF / 255.0f, 0x38 / 255.0f, 0x38 / 255.0f);
								break;
							case ELEMENT.BLUE:
								color = new Color(0x22 / 255.0f, 0x4E / 255.0f, 0xF2 / 255.0f);
								break;
							case ELEMENT.GREEN:
								color = new Color(0x2F / 255.0f, 0xC1 / 255.0f, 0x31 / 255.0f);
								break;
							case ELEMENT.PURPLE:
								color = new Color(0xC9 / 255.0f, 0x11 / 255.0f, 0xD4 / 255.0f);
								break;
						}
						GameObject element_wave_label = GameObject.Find("wave_label");
						Transform wave_label_trans = element_wave_label.transform;
						wave_label_trans.localPosition = new Vector3(-285,wave_label_trans.localPosition.y,wave_label_trans.localPosition.z);
						UISprite wave_label2 = element_wave_label.GetComponent<UISprite>();
						wave_label2.spriteName = "label_03_base";
						UIWidget wave_widget2 = wave_label2.GetComponent<UIWidget>();
						wave_widget2.MakePixelPerfect();

						UISprite wave_label_element = GameObject.Find("wave_label_element").GetComponent<UISprite>();
						wave_label_element.gameObject.SetActive(true);
						wave_label_element.enabled = true;
						wave_label_element.spriteName = "label_03_"+element_name[system.SpecialRankingAttribution];
						UIWidget wave_widget3 = wave_label_element.GetComponent<UIWidget>();
						wave_widget3.MakePixelPerfect();
						break;
				}
				break;
		}

		// Stages that chose no color get the default, so color.Value is valid from here on,
		// including for the turn UI further down.
		if (!color.HasValue)
		{
			color = new Color(0xEC / 255.0f, 0x00 / 255.0f, 0x5C / 255.0f);
		}
		GameObject.Find("stageNum_mat").GetComponent<UIWidget>().color = color.Value;

		// Map data is loaded by stage type: substory, other special stages, or normal stages by
		// their set name.
		if (system.SpecialStageType != (int)StageType.Normal)
		{
			if (system.SpecialStageType == (int)StageType.Substory)
			{
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSubstory("substory_stage_" + system.EventStageName);
			}
			else
			{
				SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromNameSp("stage_" + system.EventStageName);
			}
		}
		else
		{
			// A normal stage without stageInfo stops here, so none of the managers below are
			// initialized.
			if (system.stageInfo == null)
			{
				StartReady = false;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpStage");
				return;
			}

			SingletonMonoBehaviour<RootController>.Instance.mapData.LoadFromName(system.stageInfo.set);
		}

		// The field, its parameters, the master data and the managers are registered on GameSystem
		// for other components to reach.
		enemy_manager = GameObject.Find("EnemyManager").GetComponent<EnemyManager>();
		enemy_atk_manager = GameObject.Find("EnemyAttackManager").GetComponent<EnemyAttackManager>();
		SingletonMonoBehaviour<GameSystem>.Instance.field = this;
		SingletonMonoBehaviour<GameSystem>.Instance.param = gp;
		SingletonMonoBehaviour<GameSystem>.Instance.diverData = SingletonMonoBehaviour<RootController>.Instance.diverData;
		SingletonMonoBehaviour<GameSystem>.Instance.skillData = SingletonMonoBehaviour<RootController>.Instance.skillData;
		SingletonMonoBehaviour<GameSystem>.Instance.enemyData = SingletonMonoBehaviour<RootController>.Instance.enemyData;
		SingletonMonoBehaviour<GameSystem>.Instance.mapData = SingletonMonoBehaviour<RootController>.Instance.mapData;

		SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager = enemy_manager;
		SingletonMonoBehaviour<GameSystem>.Instance.enemy_atk_manager = enemy_atk_manager;

		if (!Reload)
		{
			// Gem assets are loaded on the first initialize only.
			GemManager.gemLoad();
		}

		// 抽選
		if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			// Offline only, treasure boxes are rolled locally. Random.Range(0, 100) returns 0 to
			// 99, so a drop rate of 30 passes on rolls 0 through 30. Box indices 0 to 3 go into
			// dropBoxs.
			system.dropBoxs.Clear();

			if (system.stageInfo != null)
			{
				MapData.StageReward reward = system.stageInfo.reward;
				if (reward != null)
				{
					if (reward.treasure_box1_drop_rate >= Random.Range(0, 100))
					{
						system.dropBoxs.Add(0);
					}

					if (reward.treasure_box2_drop_rate >= Random.Range(0, 100))
					{
						system.dropBoxs.Add(1);
					}

					if (reward.treasure_box3_drop_rate >= Random.Range(0, 100))
					{
						system.dropBoxs.Add(2);
					}

					if (reward.treasure_box4_drop_rate >= Random.Range(0, 100))
					{
						system.dropBoxs.Add(3);
					}
				}
			}
		}

		if (system.stageInfo != null)
		{
			MapData.StageReward reward = system.stageInfo.reward;
			if (reward != null)
			{
				system.dropBoxsImage.Clear();

				// Icons follow the order of dropBoxs. Entries of 10 or more map to icon 10; others
				// ask the reward for that box's icon.
				foreach (int dropBox in system.dropBoxs)
				{
					if (dropBox >= 10)
					{
						system.dropBoxsImage.Add(10);
					}
					else
					{
						system.dropBoxsImage.Add(reward.treasureBoxIcon(dropBox));
					}
				}
			}
		}

		if (system.SpecialStageType != (int)StageType.Normal)
		{
			// Special stages discard that list and take icons from the server start response,
			// ranking or normal, for each box flagged as dropped.
			system.dropBoxsImage.Clear();

			if (system.SpecialStageType == (int)StageType.Ranking)
			{
				if (SCAPI_GameStartRanking.Data.TREASURE_BOX1_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
				}

				if (SCAPI_GameStartRanking.Data.TREASURE_BOX2_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
				}

				if (SCAPI_GameStartRanking.Data.TREASURE_BOX3_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
				}

				if (SCAPI_GameStartRanking.Data.TREASURE_BOX4_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStartRanking.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
				}
			}
			else
			{
				if (SCAPI_GameStart.Data.TREASURE_BOX1_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox1Reward.treasurebox_icon);
				}

				if (SCAPI_GameStart.Data.TREASURE_BOX2_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox2Reward.treasurebox_icon);
				}

				if (SCAPI_GameStart.Data.TREASURE_BOX3_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox3Reward.treasurebox_icon);
				}

				if (SCAPI_GameStart.Data.TREASURE_BOX4_DROP == true)
				{
					system.dropBoxsImage.Add(SCAPI_GameStart.Data.REWARD_ITEM_DATAS.treasurebox4Reward.treasurebox_icon);
				}
			}
		}

		enemy_manager.DropEnemyCheck(system.dropBoxsImage, SaveData.IsClearStage(system.stageNo));

		if (!SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(); // DIVERマスタデータを常に更新させる
		}

		diverManager.Initialize(Reload);

		GoddessesData.GoddessData GoddessdData;
		// setGoddess 0 selects the fixed data entry 99; any other value indexes GoddessDataSets
		// directly.
		if (SaveData.Data.setGoddess == 0)
		{
			GoddessdData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[99];
		}
		else
		{
			GoddessdData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
		}

		goddessManager.Initialize(GoddessdData);

		system.getElement.Clear();

		// Preloads every voice clip of each enemy that appears in any wave. Enemy IDs missing from
		// EnemySets are skipped.
		foreach (MapData.WaveSet ws in SingletonMonoBehaviour<RootController>.Instance.mapData.WaveSets)
		{
			foreach (MapData.Enemy en in ws.enemies)
			{
				int key = en.enemyID;

				if (SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets.ContainsKey(key))
				{
					EnemiesData.EnemyData enemyData = SingletonMonoBehaviour<RootController>.Instance.enemyData.EnemySets[key];
					//enemyに設定されている全ボイスをロード。
					if (enemyData.voiceStart != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceStart", enemyData.voiceStart);
					if (enemyData.voiceWin != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceWin", enemyData.voiceWin);
					if (enemyData.voiceLose != null)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceLose", enemyData.voiceLose);

					foreach (string dmg in enemyData.voiceDmg)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceDmg", dmg);
					foreach (string longAtk in enemyData.voiceAtk_long)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceAtk_long", longAtk);
					foreach (string shortAtk in enemyData.voiceAtk_short)
						SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(key, "voiceAtk_short", shortAtk);
				}
			}
		}

		goddessManager.SetupVoice();

		if (system.SpecialStageType != (int)StageType.Normal)
		{
			// b_wave_event and wave_event_id decide whether story events are requested during this
			// play.
			if (system.EventClearCount <= 0)
			{
				b_wave_event = true;
				wave_event_id = system.EventStageID;
			}
		}
		else //ストーリー初チャレンジのときストーリーをリストに加える
		{
			if (!SaveData.IsClearStage(system.stageNo))
			{
				b_wave_event = true;
				wave_event_id = system.stageNo;
			}
		}

		//ステージ効果のデータ（不透明度のデータ含む）をリセット
		stageGimmickManager.Initialize();

		// Start events are sent to analytics only when the analytics switch is on.
		if (SCAPI_Analystycs.enable)
		{
			MetapsAnalyticsScript.TrackEvent("PlayStage", "StartCount");
			AppsFlyerScript.TrackEvent("Play", "Start", system.stageNo);
			AppsFlyerScript.TrackEvent("PlayStage", "StartCount");
		}

		// コンティニュー回数
		system.GameContinueCount = 0;

		//ターン数制限ありの時ターン数表示
		if (TurnRule())
		{
			// Turn-limited stages show the remaining-turn UI, with the same stage number color.
			// The count prefab loaded below is used by BLOCK_START_FIRST and TURN_ADD.
			Transform waveTurnParent = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Top.transform.Find("wave_turn_root");
			if (waveTurnParent != null)
			{
				waveTurnParent.Find("stageNum_mat").GetComponent<UIWidget>().color = color.Value;
				waveTurnParent.gameObject.SetActive(true);
				wave_turn_num = waveTurnParent.Find("turn_num").gameObject;

				if (RootViewController.aspect5x8)
				{
					MenuUtil.Position(GameObject.Find("wave_turn_root"), null, RootViewController.lx, 0);
				}
			}
			wave_turn_count = Resources.Load("INGame/turn_count") as GameObject;
		}
		{
			// Without the record button only the button setup is skipped; score setup still runs.
			LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
			// Recording starts at once only when the tutorial is done, the stage has no IP flag,
			// recording is allowed and permitted, and this is not a resume. In that case the
			// button shows the on sprite; otherwise it shows the off sprite.
			if(m_lobiObject == null)
			{
			}
			else if(lobi.IsRecordButtonDraw() == false)
			{
				m_lobiObject.SetActive(false);
			}else
			{

				Transform imageTransform = m_lobiObject.transform;//!< ボタン画像トランスフォーム

				m_imageText	= imageTransform.Find("button_txt").gameObject;

				// RECORD_TYPES maps EnableRecordIds 0 or 1 to the off or on sprite.
				LobiWrapper.RecordType[]RECORD_TYPES = {LobiWrapper.RecordType.OFF, LobiWrapper.RecordType.GO};
				int EnableRecordIds = 0;
				if(SaveData.Data.bTutorialEnd)
				{
					if(system.EventStageIPFlag == false && SaveData.Data.canLobiRecord == true)
					{
						if( SaveData.Data.isLobiRecordPermit && GameStatus != GAME_STATUS.RESUME)
						{
							//記録が送られるのでユーザーのIPのフィルタリングする
							diverManager.diver_manager.SetIPFiltering(true);
							lobi.RecordStart();
							EnableRecordIds = 1;
							lobi.CreateTurmButtonAnimation(m_imageText);
						}else
						{
							diverManager.diver_manager.SetIPFiltering(false);
						}
					}
				}
				m_imageSprite   = imageTransform.Find("button_image").GetComponent<UISprite>();
				m_imageSprite.spriteName = lobi.GetRecordFileName(RECORD_TYPES[EnableRecordIds]);

				#region Button Listener

				ButtonObject buttonObject	= m_lobiObject.GetComponent<ButtonObject>();
				// Accepted only in INPUT. While not recording, it opens the confirmation and moves
				// to the record-check state, which polls the result. While recording, it stops,
				// posts the movie and resets the button.
				buttonObject.callBack = delegate(int dummy1, int dummy2 )
				{
					if (GameStatus != GAME_STATUS.INPUT) return;
					GameStatus = GameFieldObject.GAME_STATUS.LOBI_RECORD_CHECK;
					if(lobi.isRecording == false)
					{
						lobi.ConfirmationRecord(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center);
					}else
					{
						lobi.RecordStop();
						lobi.PostMovie(LobiWrapper.PostType.EN_ROUTE);
						diverManager.diver_manager.SetIPFiltering(false);
						m_imageSprite.spriteName = lobi.GetRecordFileName(RECORD_TYPES[0]);

						lobi.DestroyTurmButtonAnimation(m_imageText);
					}

				};

				#endregion

			}
		}
		// Scores are reset last, with the client coefficient taken from the ranking or normal
		// start response.
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.InitScore();
		SCAPI_GameStart._CLIENT_COEFFICIENT client_coefficient = (
				system.SpecialStageType == (int)StageType.Ranking ?
						SCAPI_GameStartRanking.Data.CLIENT_COEFFICIENT
						: SCAPI_GameStart.Data.CLIENT_COEFFICIENT);
		SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.Initialize(client_coefficient);
	}


	/*** 中断データからの再開 */
	private void ResumeInitialize()
	{
		//ドロップアップ用UI初期化
		SetDropUpUI(false);

		// BGM再生
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Now, SoundManager.BGM_CONNECT.IMMIDIATE, null);

		// Rebuilds the display that RESUME_UPDATE needs after RestoreData: music, wave banner,
		// wave background, pause button and field gimmicks, all using the restored wave counters.
		MapData.WaveSet wave = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
		SetWave(enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp, wave.type == "boss", wave.extra);

		backgroundManager.SetWaveBg(enemy_manager.EnemyWaveCount);

		uiManager.ResetPauseButton(PauseButtonCallback);

		//ステージギミック初期化
		stageGimmickManager.VisibleMoveField();
	}

	/// <summary>
	/// True only from the moment Initialize chooses resume until the next UpdateGameField frame,
	/// which moves RESUME to RESUME_UPDATE.
	/// </summary>
	public bool IsResumeStart()
	{
		return (GameStatus == GAME_STATUS.RESUME);
	}

	/*** ゲーム場初期設定 */
	bool isFirstSetup = true;
	/// <summary>
	/// Builds the gem field. It is reached from FIELD_MAKE and RESUME_UPDATE and clears
	/// isFirstSetup, so only the first FIELD_MAKE picks BLOCK_START_FIRST.
	/// </summary>
	void CreateField()
	{
		isFirstSetup = false;

		// Stage seeds fix the random sequence. gemRandom applies only while the stage is not yet
		// cleared; gemSeed is set afterwards, so it wins whenever both are positive.
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom > 0 && !SaveData.IsClearStage(SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo))
		{
			UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemRandom;
		}
		if (SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed > 0)
		{
			UnityEngine.Random.seed = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.gemSeed;
		}

		// Default gem rates are set before the OD skills adjust probabilities and stats, and both
		// happen before GemManager.CreateField rolls the gems.
		GemManager.SetDefaultRates();
		odSkillManager.Invoke<GemProbabilityUp_Base>(0);
		odSkillManager.Invoke<DiverStatusUp_FixedValue_Base>(0);
		odSkillManager.Invoke<DiverStatusUp_PercentageValue_Base>(0);
		odSkillManager.Invoke<DiverSkillCharge_All>(0);

		GemManager.CreateField();

		// Enemy attacks placed in advance by the map's init sets, each at cell x, y with attack
		// number status.
		int initCount = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets.Count;
		for (int i = 0; i < initCount; i++)
		{
			int x = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].x;
			int y = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].y;
			int eatkNo = SingletonMonoBehaviour<GameSystem>.Instance.mapData.InitSets[i].status;
			enemy_atk_manager.SetEnemyAttack(x, y, eatkNo);
		}

		MapData.FieldInfo fieldInfo = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info;

		// The background grid mesh covers the 7 by 9 field.
		bgGrid.CreateMesh(ref GemManager.fieldBlocks, 7, 9);
		bgGrid.SetImage(SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.FrontImageName);
		bgGrid.SetImage(fieldInfo.FrontImageName);

		backgroundManager.SetBackImage();

		backgroundManager.SetWaveBg(0);
	}

	#region Event

	/// <summary>
	/// Clears BLOCK_CONNECT on each chained block, empties the chain, and resets the element and
	/// the previous touch. It then recomputes combos, so estimates and labels go back to the empty
	/// case.
	/// </summary>
	void ResetBlockList()
	{
		for (int i = 0; i < selList.Count; i++)
		{
			selList[i].Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
		}
		selList.Clear();
		selListElement = ELEMENT.MULTI;
		touchObjectOld	= null;
		CalcBlockCombo();
	}

	#endregion

	/// <summary>
	/// 背景格子メッシュを作る
	/// </summary>
	public void CreateBgMesh()
	{
		// Rebuilds the grid mesh from the current fieldBlocks; GoddessCountdown calls this after
		// the goddess disappears.
		bgGrid.CreateMesh(ref GemManager.fieldBlocks, 7, 9);
		bgGrid.ReBuild();
	}

	#region Attack, Heal Effect

	/// <summary>
	/// 敵を攻撃するエフェクトを生成
	/// </summary>
	public void CreateEffectToEnemy(int diverIndex, int enemyIndex, int point, GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
	{
		// A particle travels from the diver's face to the enemy. Damage is applied only when it
		// arrives, through attackEnemyDelegate.
		Vector3 src_pos = diverManager.diver_manager.Diver(diverIndex).GetFacePosition();
		Vector3 dest_pos = enemy_manager.GetEnemyTargetPos(enemyIndex);

		EffectManager.CreateEffectToTarget(effectId, src_pos, dest_pos, effectElement,
			() => { attackEnemyDelegate(enemyIndex, dest_pos, point, enemyIndex, diverIndex); }
		);
	}

	/// <summary>
	/// 敵を攻撃するエフェクトを生成
	/// </summary>
	public void CreateEffectToEnemy(int x, int y, int enemyIndex, int point, GameFieldEffectManager.EFFECT_ID effectId, ELEMENT effectElement)
	{
		// Same as the diver overload, but the particle starts from grid cell x, y and the hit gets
		// diverIndex -1.
		Vector3 src_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		Vector3 dest_pos = enemy_manager.GetEnemyTargetPos(enemyIndex);

		EffectManager.CreateEffectToTarget(effectId, src_pos, dest_pos, effectElement,
			() => { attackEnemyDelegate(enemyIndex, dest_pos, point, enemyIndex, -1); }
		);
	}

	/// <summary>
	/// Runs when an attack particle lands. It applies the hit, counts a turn if a counter attack
	/// was pending, clears that flag, and lowers CalcOneTurnKillCountCount, which AttackEnemy
	/// raises once per launched hit.
	/// </summary>
	void attackEnemyDelegate(int EnemyIndex, Vector3 TargetPos, int Point, int enemyIndex, int diverIndex)
	{
		enemy_manager.SetHitDamage(EnemyIndex, TargetPos, Point, enemyIndex, diverIndex);
		if (isDiverSkillCounter)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
		}

		isDiverSkillCounter = false;
		SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount--;
	}

	/// <summary>
	/// ディバを攻撃するエフェクトを生成
	/// </summary>
	void CreateEffectToDiver(int x, int y, int diverIndex, int point, DiverObject.ELEMENT_TYPE Type = 0)
	{
		// A block-to-diver charge particle. On arrival, the main or sub charge label updates
		// depending on Type.
		DiverObject counter_diver = diverManager.diver_manager.Diver(diverIndex);
		GameFieldEffectManager.EFFECT_ID e_id = GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER;
		Vector3 src_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		Vector3 target_pos = counter_diver.GetFacePosition();
		ELEMENT element = counter_diver.GetElement(Type);


		SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(e_id, src_pos, target_pos, element,
			() => {
				if( Type == DiverObject.ELEMENT_TYPE.MAIN) {
					attackChargeDiverDelegate(target_pos, point, diverIndex);
				} else {
					attackChargeDiverDelegateSub(target_pos, point, diverIndex);
				}
			}
		);
	}

	/// <summary>
	/// Shows the main charge number. LabelNumber gets ChargePoint minus point (not below 0) and
	/// point, over GameWait_CountUp frames: a ChargePoint of 150 after a 40 hit passes 110 and 40.
	/// An idle or finished label gets the combo trigger; any other state gets start. A point of 0
	/// or less does nothing.
	/// </summary>
	void attackChargeDiverDelegate(Vector3 pos, int point, int param)
	{
		if (point > 0)
		{
			GameObject effect = diverManager.diver_manager.Diver(param).ChargeNumber;
	
			int dispValue = Mathf.Max(diverManager.diver_manager.Diver(param).ChargePoint - point, 0);
			UILabel lstLabel0 = MenuUtil.LabelNumber(effect, "pos/charge_value", dispValue, point, GameWait_CountUp);
			lstLabel0.color   = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).Element];

			Animator anim = effect.GetComponent<Animator>();
			if( anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle")
			 || anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end")
			) {
				MenuUtil.SetTrigger(effect, null, "combo");
			} else {
				MenuUtil.SetTrigger(effect, null, "start");
			}		
			diverManager.diver_manager.Diver(param).FaceIcon.Attack(true);
		}
	}

	/// <summary>
	/// Same as the main version, using ChargePointSub, ElementSub and the sub label.
	/// </summary>
	void attackChargeDiverDelegateSub(Vector3 pos, int point, int param)
	{
		if (point > 0)
		{
			GameObject effect = diverManager.diver_manager.Diver(param).ChargeNumberSub;
	
			int dispValue = Mathf.Max(diverManager.diver_manager.Diver(param).ChargePointSub - point, 0);
			UILabel lstLabel0 = MenuUtil.LabelNumber(effect, "pos/charge_value", dispValue, point, GameWait_CountUp);
			lstLabel0.color   = SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementColors[(int)diverManager.diver_manager.Diver(param).ElementSub];

			Animator anim = effect.GetComponent<Animator>();
			if( anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_idle")
			 || anim.GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Base Layer.charge_end")
			) {
				MenuUtil.SetTrigger(effect, null, "combo");
			} else {
				MenuUtil.SetTrigger(effect, null, "start");
			}		
			diverManager.diver_manager.Diver(param).FaceIcon.Attack(true);
		}
	}


	/// <summary>
	/// ライフゲージに対してのエフェクト
	/// </summary>
	public void CreateEffectToLife(int x, int y, int point,ELEMENT element,GameFieldEffectManager.EFFECT_ID effectId = GameFieldEffectManager.EFFECT_ID.PTCL_A,
		System.Action playDamageSE = null)
	{
		// Sign convention: a negative point is damage and a positive one is a heal;
		// lifeChargeDelegate acts only on negatives. BLOCK_DELETING_ENEMY passes -atk, and block
		// heals pass the heal amount.
		GameFieldEffectManager.EFFECT_ID e_id = effectId;
		Vector3 src_pos = SingletonMonoBehaviour<GameFieldParam>.Instance.getGridScreenToWorldPoint(x, y);
		Vector3 dest_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;

		PtclMoveTarget ptcl = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(e_id, src_pos, dest_pos, element,
			() => { });

		ptcl.random_circle	= 0.00f;

		ptcl.AttackPoint	= point;	// アタックポイント
		ptcl.callBackParam	= (int)element;
		ptcl.callBack = 
			delegate (Vector3 vPos, int vPoint, int vParam) 
			{ 
				lifeChargeDelegate(vPos, vPoint, vParam); 
			};

		// Matched by the decrement in lifeChargeDelegate when the particle arrives.
		lifeChargeDelegateCount++;		
	}

	/// <summary>
	/// ライフゲージに対してのエフェクト
	/// </summary>
	public void CreateEffectToLife(int enemyIndex, int point,ELEMENT element)
	{
		// Callers pass positive damage here; AttackPoint negates it so lifeChargeDelegate treats
		// it as damage.
		GameFieldEffectManager.EFFECT_ID e_id = GameFieldEffectManager.EFFECT_ID.ENEMY_TO_LIFE;
		Vector3 src_pos = enemy_manager.GetEnemyTargetPos(enemyIndex);
		Vector3 dest_pos = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;

		PtclMoveTarget ptcl = SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffectToTarget(e_id, src_pos, dest_pos, element,
			() => { });

		ptcl.random_circle	= 0.00f;

		ptcl.AttackPoint	= -point;	// アタックポイント
		ptcl.callBackParam	= (int)element;
		ptcl.callBack = 
			delegate (Vector3 vPos, int vPoint, int vParam) 
			{ 
				// ◇◇◇エフェクトからのコールバック関数
				lifeChargeDelegate(vPos, vPoint, vParam); 
			};

		lifeChargeDelegateCount++;		
	}


	/// <summary>
	/// ライフゲージに対してのエフェクト
	/// </summary>
	public void CreateEffectToLifeForRatio(int enemyIndex, int point,ELEMENT elem)
	{
		#region Enemy To Life
		// Three particles fly from the enemy to the life gauge. Only the first carries the damage
		// callback and is counted in lifeChargeDelegateCount; the other two are visuals with delay
		// 0.1 and 0.2.
		GameObject obj_Ptcl						= (GameObject)UnityEngine.Object.Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		Vector3 src_pos							= enemy_manager.GetEnemyTargetPos(enemyIndex);
		PtclMoveTarget ptcl						= obj_Ptcl.GetComponent<PtclMoveTarget>();

		// Positions are converted from NGUI world space to screen space and back into the calc
		// camera at depth -4, so each particle moves in that camera's space.
		src_pos									= camNGUI.WorldToScreenPoint(src_pos);
		obj_Ptcl.transform.parent				= SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		obj_Ptcl.transform.position				= cam.ScreenToWorldPoint(new Vector3(src_pos.x, src_pos.y, -4));

		Vector3 dest_pos		 				= SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
		
		dest_pos				 				= camNGUI.WorldToScreenPoint(dest_pos);
		ptcl.TargetPos 							= cam.ScreenToWorldPoint(new Vector3(dest_pos.x, dest_pos.y, -4));
		ptcl.random_circle 						= 0.00f;
		ptcl.AttackPoint 						= -point;	// アタックポイント
		ptcl.callBackParam 						= (int)elem;
		ptcl.callBack 							= 
			delegate (Vector3 vPos, int vPoint, int vParam) 
			{ 
				lifeChargeDelegate(vPos, vPoint, vParam); 
			};

		lifeChargeDelegateCount++;		
		#endregion

		#region ★
		obj_Ptcl								= (GameObject)UnityEngine.Object.Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		ptcl 									= obj_Ptcl.GetComponent<PtclMoveTarget>();
		
		obj_Ptcl.transform.parent				= SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		obj_Ptcl.transform.position				= cam.ScreenToWorldPoint(new Vector3(src_pos.x, src_pos.y, -4));
		ptcl.TargetPos 							= cam.ScreenToWorldPoint(new Vector3(dest_pos.x, dest_pos.y, -4));	
		ptcl.delay								= 0.1f;
		#endregion

		#region ★★
		obj_Ptcl								= (GameObject)UnityEngine.Object.Instantiate(EffectManager.EffectEtoLForBlock, Vector3.zero, Quaternion.identity);
		ptcl 									= obj_Ptcl.GetComponent<PtclMoveTarget>();

		obj_Ptcl.transform.parent				= SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		obj_Ptcl.transform.position				= cam.ScreenToWorldPoint(new Vector3(src_pos.x, src_pos.y, -4));
		ptcl.TargetPos 							= cam.ScreenToWorldPoint(new Vector3(dest_pos.x, dest_pos.y, -4));	
		ptcl.delay								= 0.2f;
		#endregion
	}

	/// <summary>
	/// enemyを起点としてつけるエフェクト
	/// </summary>
	/// <param name="enemyIndex">Enemy index.</param>
	public void CreateDrainEffect(int enemyIndex)
	{
		#region Enemy To Life
		// Visual only: no attack point, no callback, and not counted in lifeChargeDelegateCount.
		// The target is offset from the gauge by 0.35 right and 0.15 down.
		GameObject obj_Ptcl						= (GameObject)UnityEngine.Object.Instantiate(EffectManager.EffectBtoD[0], Vector3.zero, Quaternion.identity);
		Vector3 src_pos							= enemy_manager.GetEnemyTargetPos(enemyIndex);
		PtclMoveTarget ptcl						= obj_Ptcl.GetComponent<PtclMoveTarget>();

		src_pos									= camNGUI.WorldToScreenPoint(src_pos);
		obj_Ptcl.transform.parent				= SingletonMonoBehaviour<GameSystem>.Instance.RootGameObject.transform;
		obj_Ptcl.transform.position				= cam.ScreenToWorldPoint(new Vector3(src_pos.x, src_pos.y, -4));

		Vector3 dest_pos		 				= SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom.transform.Find("life_guage").gameObject.transform.position;
		
		dest_pos.x = dest_pos.x + (float)(0.35f);
		dest_pos.y = dest_pos.y - (float)(0.15f);
		
		dest_pos				 				= camNGUI.WorldToScreenPoint(dest_pos);
		ptcl.TargetPos 							= cam.ScreenToWorldPoint(new Vector3(dest_pos.x, dest_pos.y, -4));
		ptcl.AttackPoint 						= 0;	// アタックポイント
		ptcl.callBackParam 						= 0;
		#endregion


	}

	/// <summary>
	/// ダイバーの反撃する際のエフェクトの呼び出し
	/// </summary>
	/// <param name="elem">Attack element</param>
	/// <param name="dmg">damage</param>
	public void CounterAttack(ELEMENT elem, int dmg)
	{
		// Picks a target, starts the hit at once, launches a particle from grid position 3, -1,
		// and sets isDiverSkillCounter. That flag holds TURN_END and stops enemy actions until the
		// particle lands.
		int counter_enemy_index	= enemy_manager.GetTargetEnemyEstimate(elem, dmg);

		enemy_manager.SetHitDamageStart(counter_enemy_index, dmg, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, elem, ATTACK_TYPE.SKILL);
		CreateEffectToEnemy(3, -1, counter_enemy_index, dmg, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
		//サウンド再生主
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_counter");

		isDiverSkillCounter = true;
	}

	/// <summary>
	/// Applies enemy damage as it reaches the life gauge. The steps run in order: leader guard
	/// rate, diver guard, goddess damage cut while she has turns, then OD mitigation percent.
	/// Example: -200 becomes 200, a rate of 0.8 gives 160, and 25 percent mitigation removes 40,
	/// leaving 120.
	/// </summary>
	void lifeChargeDelegate(Vector3 pos, int point, int param, System.Action playDamageSE = null)
	{
		if (point < 0)
		{
			// ダメージ値を正の値にする
			point = -point;

			float leaderRate = diverManager.leaderSkill.InvokeGetRate<DamageGuard>(s => s.GuardRate((ELEMENT)param));

			point = (int)(point * leaderRate);

			point = diverManager.diver_manager.Guard(point, (ELEMENT)param);

			if (goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT && goddessManager.lastTurn > 0)
			{
				point = (int)(point * goddessManager.goddessSkill.ToBehave<DamageCut>().CutDamage());
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_barriar");
			}

			// ODスキル(GemDefence)で軽減した割合と軽減値
			int mitigateDmg = odSkillManager.Invoke<DamageMitigate_Base>( (int)param);

			mitigateDmg += odSkillManager.InvokeMaxValue<GNOD_GemDefence_Base>( (int)param );

			// mitigateDmg is an integer percent, so 25 becomes 0.25; the mitigated amount is
			// truncated before it is subtracted.
			float mitigateRate = mitigateDmg / 100f;
			int mitigated = (int)( point * mitigateRate );
			point -= mitigated;

			// ODスキル(GemDefence)
			if( mitigateRate > 0f ){
				diverManager.StartLeaderSkillDefenceAnimation();
			}

			// ガードしたポイントが0以下ならダメージを与えない
			if (point > 0)
			{
				diverManager.diver_manager.SetDamagePoint(point, (ELEMENT)param);

				if (playDamageSE == null)
				{
					// Plays damage sound variant 0, 1 or 2 at random, unless a custom sound
					// callback was given.
					int rand = UnityEngine.Random.Range(0, 3);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Damage", rand);
				}
				else
				{
					playDamageSE();
				}
			}

			// The survive skill and the counter check run even when the guards brought the damage
			// to 0.
			odSkillManager.Invoke<DiverSurvive>( 0 );

			diverManager.diver_manager.Counter();
		}

		// Decremented for heals too, matching the increment made when the particle was created.
		lifeChargeDelegateCount--;
	}


	/// <summary>
	/// ダイバーのダメージ表示エフェクト
	/// </summary>
	/// <param name="pos">Position.</param>
	/// <param name="point">Point.</param>
	public void DiverDamageEffect(Vector2 pos, int point)
	{

		// 青斜め
		GameObject dmgObj = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, damageParam);
		// The damage number prefab is spawned under the center panel at the given local position.
		NGUITools.SetLayer(dmgObj, damageParam.layer);
		dmgObj.transform.localPosition = pos;
		MenuUtil.LabelText(dmgObj, "dmg_value", point.ToString());

		DelegateExtension.Exec(OnDiverDamaged);
	}

	/// <summary>
	/// Columns 0 to 6 and rows from the valid bottom up to 8. With the goddess bottom of 1, row 0
	/// is out of range.
	/// </summary>
	public bool IsRange(int px, int py)
	{
		int valid_bottom = GetValidBottomIndex();
		if( px < 0 || px >= 7 ||py < valid_bottom || py >= 9 )
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Spawns PfEffect entry 6 over cell x, y; RandomChangeBlock and the trailing multi conversion
	/// call it before changing a block.
	/// </summary>
	public void LookBlock(int x, int y)
	{
		GameObject lstObject3 = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[6]);
		lstObject3.transform.localPosition = SingletonMonoBehaviour<GameFieldParam>.Instance.getLocalPosition( x,  y);
	}

	/// <summary>
	/// Collects each block in fieldBlocks whose IsNormal is true, scanning column by column.
	/// </summary>
	public List<BlockObject> GetConvertibleBlock()
	{
		List<BlockObject> convertibleBlocks =  new List<BlockObject>();
		
		BlockObject[,] fieldBlocks = SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.fieldBlocks;
		int cellLengthX = fieldBlocks.GetLength(0);
		int cellLengthY = fieldBlocks.GetLength(1);
		
		for (int cx = 0; cx < cellLengthX; cx++)
		{
			for (int cy = 0; cy < cellLengthY; cy++)
			{
				BlockObject fieldBlock = fieldBlocks[cx, cy];
				if (fieldBlock.IsNormal())
				{
					convertibleBlocks.Add(fieldBlock);
				}
			}				
		}

		return convertibleBlocks;
	}
	
	/// <summary>
	/// Turns num randomly chosen blocks into elm without repeats, removing each pick from the
	/// caller's list. num must not be larger than the list's count.
	/// </summary>
	public void RandomChangeBlock(List<BlockObject> convertibleBlocks, int num, ELEMENT elm)
	{
		for (int i = 0; i < num; i++)
		{
			int index = Random.Range (0, convertibleBlocks.Count);
			int x = convertibleBlocks [index].GetX ();
			int y = convertibleBlocks [index].GetY ();
			SingletonMonoBehaviour<GameSystem>.Instance.field.LookBlock (x, y);
			SingletonMonoBehaviour<GameSystem>.Instance.field.GemManager.ChangeBlockElementOnly(x, y, elm);
			convertibleBlocks.Remove (convertibleBlocks [index]);
		}
	}
	#endregion

	#region Game Field

	/// <summary>
	/// 同じ属性のブロックか判定
	/// </summary>
	/// <returns><c>true</c>, if same element was ised, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	bool is_same_element(BlockObject obj)
	{
		// Element rule for linking: NONE never links, and locked blocks link only if guarded or
		// powered up. An empty chain resets selListElement to MULTI before the ElementUtil.Equal
		// comparison.
		if( obj.getElement() == ELEMENT.NONE ) {
			return false;
		}

		//固定ギミックブロック
		if (obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !obj.Test(BlockObject.BLOCK_STATUS.BLOCK_GUARD) &&
		    obj.Test(BlockObject.BLOCK_STATUS.BLOCK_LOCK) && !obj.Test(BlockObject.BLOCK_STATUS.BLOCK_POWER_UP)) {
			return false;
		}

		if( selList.Count == 0 ) {
			selListElement = ELEMENT.MULTI;
		}
		if( ElementUtil.Equal(selListElement, obj.getElement()) ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 繋げれるか判定
	/// </summary>
	/// <returns><c>true</c>, if link block was ised, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	bool is_link_block(BlockObject obj)
	{
		// The first pick always links. Later picks must be one of the 8 neighbours of the chain's
		// last block; from 3,4 that is any cell with x from 2 to 4 and y from 3 to 5.
		if( obj.getElement() == ELEMENT.NONE ) {
			return false;
		}

		if( selList.Count == 0 ) {
			return true;
		}

		BlockObject selObj = selList[ selList.Count - 1 ];
		int sx = selObj.GetX();
		int sy = selObj.GetY();
		int tx = obj.GetX();
		int ty = obj.GetY();

		if( Mathf.Abs(sx - tx) <= 1 && Mathf.Abs(sy - ty) <= 1 ) {
			return true;
		}

		return false;
	}

	/// <summary>
	/// 繋げてるかブロック
	/// </summary>
	/// <returns><c>true</c>, if selist register block was ised, <c>false</c> otherwise.</returns>
	/// <param name="obj">Object.</param>
	public bool is_sellist_register_block(BlockObject obj)
	{
		// Linear search by reference over the whole chain.
		for( int i = 0; i < selList.Count; i++ ) {
			if( selList[i] == obj ) {
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// 末尾から指定されたカウント数の中から繋げてるかブロック
	/// </summary>
	/// <returns>末尾からの位置。見つからなければ -1</returns>
	/// <param name="obj">Object.</param>
	int is_sellist_register_block_ridx(BlockObject obj, int ridx)
	{
		// Searches only the last ridx entries and returns the distance from the tail. With 5
		// entries and ridx 3 it scans indices 2 to 4; index 4 returns 0 and index 2 returns 2.
		int sridx = Mathf.Max(selList.Count - ridx, 0);
		for( int i = sridx; i < selList.Count; i++ ) {
			if( selList[i] == obj ) {
				return (selList.Count - 1) - i;
			}
		}
		return -1;
	}

	//! 繋げ判定
	void TouchRegisterBlock(float px, float py)
	{
		// Extends or shortens the chain from a touch position. It first tries to add the nearest
		// new linkable block; if none qualifies, it tries to cut back to a recently linked block.
		Vector2 pos	= new Vector2(px, py);

		// ブロック抽出
		int tx = (int)((px - gp.offset_x) / gp.bwidth);
		// Cell under the finger: with offset_x 0 and bwidth 100, a px of 250 gives column 2.
		// Candidates are that cell and its 8 neighbours.
		int ty = (int)((py - gp.offset_y) / gp.bheight);

		float rate = gp.rateH;


		int valid_bottom = GetValidBottomIndex();
		List<BlockObject> extractionBlocks = new List<BlockObject>();
		for (int i = ty - 1; i <= ty + 1; i++) {
			for (int j = tx - 1; j <= tx + 1; j++) {
				// Candidates stay inside columns 0 to 6 and rows valid_bottom to 7. The previous
				// touch, other elements and item blocks are excluded, and during an in-game event
				// MARKED blocks are excluded too.
				if (j >= 0 && j < 7 && i >= valid_bottom && i < 8) {
					BlockObject obj = GemManager.fieldBlocks[j, i];
					// 既にタッチされてる判定
					if (obj != touchObjectOld && is_same_element(obj)
					    && (!obj.Test(BlockObject.BLOCK_STATUS.BLOCK_ITEM))) {
						if (SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent) {
							if (!obj.Test(BlockObject.FIELD_STATUS.MARKED)) {
								extractionBlocks.Add(obj);
							}
						} else {
							extractionBlocks.Add(obj);
						}
					}
				}
			}
		}
		

		// マルチ宝石だけドラッグしている時は、違う属性宝石に乗ったときに変換出来るようにする
		bool multiTest = MultiTestOnly() && selList.Count > 0;
		// 繋げる判定（一番近い中央）
		int registerIndex = -1;
		// Starting search radius. Each qualifying candidate at or under it shrinks it, so the
		// nearest one wins, and a tie goes to the later candidate.
		float minDst_C = BlockTouchDistL * rate;
		for (int i = 0; i < extractionBlocks.Count; i++) {
			bool isHit = true;
			// While the chain holds only MULTI blocks, only MULTI candidates can be added.
			if (multiTest) {
				isHit = extractionBlocks[i].getElement() == ELEMENT.MULTI ? true : false;
			}
			if (is_link_block(extractionBlocks[i])	// 接続可能判定
				&& is_sellist_register_block(extractionBlocks[i]) == false	// 既に登録済み判定
			    && isHit)
			{	// 選んでるブロックの属性とマルチブロック判定
				float dst = Vector2.Distance(get_block_pos(extractionBlocks[i].GetX(), extractionBlocks[i].GetY()), pos);
				int dx_dy = 0;
				if (touchObjectOld != null)
				{
					// dx times dy is 1 or -1 only for a diagonal neighbour of the previous touch.
					// For those, the distance is measured to a point between the two centers
					// instead of to the candidate's center.
					dx_dy = ( extractionBlocks[i].GetX() - touchObjectOld.GetX() ) * ( extractionBlocks[i].GetY() - touchObjectOld.GetY() );
					if ( Mathf.Abs(dx_dy)==1 )
					{
						//２点間の補間判定をする。補間距離はBlockTouchDistC.
						Vector2 pos1 = get_block_pos(extractionBlocks[i].GetX(), extractionBlocks[i].GetY());
						Vector2 pos0 = get_block_pos(touchObjectOld.GetX(), touchObjectOld.GetY());
						float rate_0_1 = 0.70710856f * BlockTouchDistC;
						Vector2 posC = new Vector2( Mathf.Lerp(pos0.x, pos1.x, rate_0_1), Mathf.Lerp(pos0.y, pos1.y, rate_0_1) );
						dst = Vector2.Distance(posC, pos);
					}
				}
				if (dst <= minDst_C) {
					minDst_C = dst;
					registerIndex = i;
				}
			}
		}

		if (registerIndex >= 0) {
			BlockObject blockObj = extractionBlocks[registerIndex];
			// On adding, the previous tail gets select_dx and select_dy toward the new block, the
			// chain element becomes the new block's element, and the trace sound index is the new
			// length minus one.
			selList.Add(blockObj);
			if (2 <= selList.Count) {
				BlockObject selObjP = selList[selList.Count - 2];
				BlockObject selObjN = selList[selList.Count - 1];
				selObjP.select_dx = selObjN.GetX() - selObjP.GetX();
				selObjP.select_dy = selObjN.GetY() - selObjP.GetY();
				selObjP.select_count = 24;
			}
			selListElement = blockObj.getElement();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Trace", (selList.Count - 1));
			blockObj.Set(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
			CalcBlockCombo();
			touchObjectOld = blockObj;
		}
		else {
			// 繋げてるブロックを選択した時。（最後から指定範囲の繋げてるブロックから最短で戻る）
			registerIndex = -1;
			minDst_C = BlockTouchDistL * rate;
			for (int i = 0; i < extractionBlocks.Count; i++) {
				// Backtrack search: only entries among the last BlockTouchCancelNum of the chain
				// count.
				int ridx = is_sellist_register_block_ridx(extractionBlocks[i], BlockTouchCancelNum);
				if (ridx >= 0)
				{
					bool f_hit = true;	//	末尾とその一つ前は近い時だけ判定する

					int bx = extractionBlocks[i].GetX();
					int by = extractionBlocks[i].GetY();
					float dst = Vector2.Distance(get_block_pos(bx, by), pos);

					// The tail (ridx 0) and the block before it (ridx 1) need the finger within
					// BlockTouchDistS; older entries only need the normal radius.
					if( ridx <= 1 && dst > BlockTouchDistS * rate) {
						f_hit = false;
					}

					if( dst <= minDst_C && f_hit) {
						minDst_C = dst;
						registerIndex = i;
					}
				}
			}
			

			if (registerIndex >= 0) {
				BlockObject blockObj = extractionBlocks[registerIndex];
				// Cutting back needs at least two entries. Entries after the touched block lose
				// BLOCK_CONNECT, lose their combo labels unless they are enhanced multis, get
				// select_dx and select_dy pointing back, and are removed. Example: with 6 entries,
				// touching index 3 removes indices 4 and 5.
				if (0 < (selList.Count - 1)) {
					int j = 0;
					for (j = 0; j < selList.Count; j++) {
						if (selList[j] == blockObj) {
							break;
						}
					}
					int n = selList.Count - (j + 1);
					for (int i = 0; i < n; i++) {
						BlockObject blockObj1 = selList[i + j + 1];
						blockObj1.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
						if (blockObj1.combo_number != null && blockObj1.specialPow <= ComboCtx.ComboDefaultPow) {
							GameObject.Destroy(blockObj1.combo_number);
							blockObj1.combo_number = null;
						}
						if (1 <= i + j + 1) {
							BlockObject blockObjN = selList[i + j + 1];
							BlockObject blockObjP = selList[i + j];
							blockObjN.select_dx = blockObjP.GetX() - blockObjN.GetX();
							blockObjN.select_dy = blockObjP.GetY() - blockObjN.GetY();
							blockObjN.select_count = 24;
						}
					}
					selList.RemoveRange((j + 1), n);
					CalcBlockCombo();
					touchObjectOld = blockObj;
					selListElement = blockObj.getElement();
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Trace", (selList.Count - 1));
				}
			}
			// Recomputed whether or not a backtrack happened, so previews follow the current
			// chain.
			CalcBlockCombo();
		}
	}

	/// <summary>
	/// ブロックの位置を得る
	/// </summary>
	public Vector2 get_block_pos(int x, int y)
	{
		// Center of a cell in touch space: offset + x × bwidth + bwidth / 2. With offset_x 10 and
		// bwidth 80, x = 2 gives 210.
		Vector2 lstVector = new Vector2(
				gp.offset_x + (x * gp.bwidth) + (gp.bwidth  / 2),
				gp.offset_y + (y * gp.bheight)+ (gp.bheight / 2)
			);
		return lstVector;
	}

	/// <summary>
	/// The same point converted to world space at depth dist through the root camera.
	/// </summary>
	public Vector3 get_block_pos_3d(int x, int y, float dist)
	{
		Vector2 vpos = get_block_pos(x,y);
		return ScreenToWorldPoint( new Vector3(vpos.x, vpos.y, dist) );
	}


	public Vector3 WorldToScreenPoint(Vector3 pos)
	{
		return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.WorldToScreenPoint(pos);
	}

	public Vector3 ScreenToWorldPoint(Vector3 pos)
	{
		return SingletonMonoBehaviour<RootViewController>.Instance.camRoot.ScreenToWorldPoint(pos);
	}


	void BreakGem_CheckItem(int x, int y)
	{
		if (x < 0 || x >= 7 || y < 0 || y >= 9)
		{
			return;
		}

		//消えるブロック判定で消費されています
	}

	//! マルチ色判定
	int MultiTest()
	{
		// Returns how many MULTI gems a long single-element chain earns. Only when some entry is
		// still connected and the chain holds no MULTI is the count divided by ComboBlockNum. With
		// ComboBlockNum 5, 11 gems give 2 and 4 gems give 0.
		int multi_num = 0;
		int n = 0;
		int MaximumN = 0;
		bool isSelected = false;
		if (selList.Count > 0)
		{
			foreach (BlockObject item in selList)
			{
				if (item.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT))
				{
					isSelected = true;
				}

				if (item.getElement() == ELEMENT.MULTI)
				{
					multi_num++;
					n = 0;
				}
				else
				{
					n++;
					MaximumN = Mathf.Max(MaximumN, n);
				}
			}
		}

		if (!isSelected) return 0;

		int multi_gem_num = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ComboBlockNum;
		if (MaximumN >= multi_gem_num && multi_num <= 0)
		{
			return MaximumN/multi_gem_num;
		}
		return 0;
	}

	//! マルチ色判定
	public bool MultiTestOnly()
	{
		// True when every entry is MULTI, and also for an empty chain.
		if (selList.Count > 0)
		{
			foreach (BlockObject item in selList)
			{
				if (item.getElement() != ELEMENT.MULTI)
				{
					return false;
				}
			}
		}
		return true;
	}


	//! 18マッチ判定
	bool Test18()
	{
		//	導出マスタから変換
		if (selList.Count >= SingletonMonoBehaviour<RootController>.Instance.gameSystemData.Goddess18Num)
		{
			// A chain at or above Goddess18Num qualifies; BLOCK_DELETE_DIVER uses this to summon
			// the goddess.
			return true;
		}
		return false;
	}

	public bool InGameGoddess()
	{
		return this.goddessManager.InGameGoddess();
	}

	private bool IsGoddessExist()
	{
		return this.goddessManager.IsGoddessExist();
	}

	/// <summary>
	/// Stores the packed coordinates and also forces that block's element to elem.
	/// </summary>
	public void AddHilightBlock(int x, int y, ELEMENT elem)
	{
		HilightBlocks.Add(BlockObject.PackedXY(x, y));
		GemManager.fieldBlocks[x, y].element = elem;
	}

	public void ClearHilightBlock()
	{
		HilightBlocks.Clear();
	}

	public bool ExistHilightBlock()
	{
		return HilightBlocks.Count > 0 ? true : false;
	}

	/// <summary>
	/// Measure-synced music callback. param carries the next state as an int: ENEMY_WAVE_DISP
	/// passes 54, which is ENEMY_WAVE_DISP_WAIT_MEASURE.
	/// </summary>
	void ChangeBGMCallback(int param)
	{
		GameStatus = (GAME_STATUS)param;
	}

	/// <summary>
	/// Drops the chain and every preview it drives: estimates, active elements, enemy targeting,
	/// counter animations and labels. It is called when the finger leaves the field and when the
	/// app pauses during INPUT.
	/// </summary>
	void InputSequenceCancel()
	{
		ResetBlockList();
		// チャージ状況をリセット
		diverManager.diver_manager.ClearChargePointEstimate(false);
		diverManager.diver_manager.ClearDiversActiveElement();
		// ターゲットされている敵をリセット
		enemy_manager.SelectTargetAll(false);

		//フィールドを暗くする
		m_AnimatorCountConnect.SetBool("get_multi", false);
		m_AnimatorCountConnect.SetInteger("get_gem", 0);
		m_AnimatorFrameGauge.SetInteger("gem_count", 0);

		MenuUtil.LabelText(count_connect, "Label_count", string.Empty);
		MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
		count_connect_num = 0;
	}

	/// <summary>
	/// Per-frame core. It counts down the mask, runs delayed events, updates divers and score,
	/// handles one state in the switch, then calls DrawUpdate. Each frame handles a single state;
	/// most states change GameStatus and are picked up on the next frame.
	/// </summary>
	void UpdateGameField()
	{

		// 最初の数フレームはマスクで隠す
		if (FirstDrawCount > 0)
		{
			FirstDrawCount--;
			if (FirstDrawCount <= 0)
			{
				GameObject targetObj = GameObject.Find("FirstMask");
				if (targetObj != null)
				{
					targetObj.SetActive(false);
				}
			}
		}

		// イベント描画停止処理
		bool seqStop = false;
		// Walks backwards so Remove does not skip entries. seqStop is read before the countdown,
		// so an event that fires this frame still blocks the state switch for this frame.
		for (int i = gameEvent.Count - 1; 0 <= i; i--)
		{
			if (gameEvent[i].seqStop)
			{
				seqStop = true;
			}
			gameEvent[i].delayCount--;
			if (gameEvent[i].delayCount <= 0)
			{
				if (gameEvent[i].callBack != null)
				{
					gameEvent[i].callBack(gameEvent[i].param);
				}
				gameEvent.Remove(gameEvent[i]);
			}
		}
		if( goddessManager.isSequenceStop )
		{
			seqStop = true;
		}

		diverManager.diver_manager.update();
		SingletonMonoBehaviour<GameSystem>.Instance.playScore.UpdateScore();

		//! イベント描画停止時は以下の処理を通らない
		if (seqStop)
		{
			// Only drawing runs while stopped, so GameWaitCount and other state timers do not
			// advance.
			DrawUpdate();
			return;
		}

		// INPUT pre-check, run every frame. If no diver is alive, all divers are locked while a
		// counter attack is pending; otherwise the flow goes to continue. A diver whose skill has
		// started takes over through SKILL_ATK if no skill attack is already running.
		if (GameStatus == GAME_STATUS.INPUT)
		{
			//ダイバーが生存しているかどうか
			if (!diverManager.diver_manager.CheckDiversAlive())
			{
				if (isDiverSkillCounter)
				{
					diverManager.diver_manager.SetDiversLockAll(true);
				}
				else
				{
					nextStatusContinue();
				}
			}
			else
			{
				DiverObject diver = diverManager.diver_manager.CheckDiversSkillStarted();
				// スキルの発動
				if(diver != null && diverManager.skillAttackDiver == null)
				{
					diverManager.diver_manager.SetSkillAtk(true);
					diverManager.skillAttackDiver = diver;
					SetSkillFaceIcon(diverManager.diver_manager.DiverIndex(diverManager.skillAttackDiver));
					GameStatus = GAME_STATUS.SKILL_ATK;
				}
			}
		}

		switch (GameStatus)
		{
			// 中断データからの再開
			case GAME_STATUS.RESUME:
				// RESUME lasts one frame, so IsResumeStart reports true until this point.
				GameStatus = GAME_STATUS.RESUME_UPDATE;
				break;

			// 中断データの復元
			case GAME_STATUS.RESUME_UPDATE:
				// Resume restores saved data over a newly created field, then goes straight to
				// INPUT_PRE without the wave intro.
				CreateField();
				SingletonMonoBehaviour<GameSystem>.Instance.playData.RestoreData();
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.Enable18(goddessManager.goddessExist);
				ResumeInitialize();
				GameStatus = GAME_STATUS.INPUT_PRE;
				break;

			// ポップアップを閉じるまで待つ
			case GAME_STATUS.WAIT_POPUP:
				// Like WAIT, but also destroys the shop popup when the time runs out; the continue
				// success path and the shop close callback use it.
				GameWaitCount--;
				if (GameWaitCount <= 0)
				{
					GameStatus = GameStatusNext;
					if (popup_dcshop != null)
					{
						Destroy(popup_dcshop);
						popup_dcshop = null;
					}
				}
				break;

			// BGM切り替え待ち
			case GAME_STATUS.WAIT_BGM_CHANGE:
				// Ends the music wait even if ChangeBGMCallback never fires, and cancels the
				// pending callback so it cannot switch state later.
				waitBGM_Count--;
				if (waitBGM_Count <= 0)
				{
					GameStatus = WaitBGM_NextGameStatus;
					SingletonMonoBehaviour<SoundManager>.Instance.CancelBGM_Callback();
				}
				break;

			// 待ち
			case GAME_STATUS.WAIT:
				// Generic delay set up by SetNextState: counts GameWaitCount down, then switches
				// to GameStatusNext.
				GameWaitCount--;
				if (GameWaitCount <= 0)
				{
					GameWaitCount = 0;
					GameStatus = GameStatusNext;
				}
				break;

			// 待ち 指定無し
			case GAME_STATUS.WAIT2:
				// Stays until something else writes GameStatus.
				break;

			// シャッフル中
			case GAME_STATUS.SHUFFLE:
				{
					// One row is rerolled on each frame where the countdown is a multiple of
					// c_shuffle_row_count; rows stop after 7.
					if (GameWaitCount % c_shuffle_row_count == 0)
					{
						int row = shuffle_row_index;
						if (row < 8)
						{
							for (int column = 0; column < 7; column++)
							{
								// Blocks whose element is in ignoreElemList keep it; the others
								// get a new element from get_element.
								if (!ignoreElemList.Contains(GemManager.fieldBlocks[column, row].getElement()))
								{
									int newElement = GemManager.get_element();
									GemManager.ChangeBlockElementOnly(column, row, (ELEMENT)newElement);
								}
							}
							shuffle_row_index++;
						}
					}
					GameWaitCount--;
					if (GameWaitCount <= 0)
					{
						// If the rerolled field still has nothing deletable, ChangeBlock_One is
						// called before the next state.
						if (!GemManager.CheckDeleteBlock())
						{
							GemManager.ChangeBlock_One();
						}
						GameStatus = GameStatusNext;
					}
				}
				break;

			// 何もしない
			case GAME_STATUS.NONE:
				// First frame of a fresh start; a first attempt also requests the stage_start
				// event.
				GameStatus = GAME_STATUS.FIELD_MAKE;

				if (b_wave_event == true)
				{
					// < ウェーブ開始
					SingletonMonoBehaviour<EventManager>.Instance.Start("stage_start", wave_event_id, 0, 0);
				}
				break;

			// 画面作成
			case GAME_STATUS.FIELD_MAKE:
				// The status is chosen before CreateField clears isFirstSetup.
				GameStatus = isFirstSetup ? GAME_STATUS.BLOCK_START_FIRST : GAME_STATUS.BLOCK_START;
				CreateField();

				// Stage music starts at once; the wave states below may switch it later.
				playBgmID_Prev = SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo;
				playBgmID_Now = playBgmID_Prev;
				SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(SingletonMonoBehaviour<RootController>.Instance.mapData.Info.bgmNo, SoundManager.BGM_CONNECT.IMMIDIATE);
				break;

			// ブロック（スタート中）
			case GAME_STATUS.BLOCK_START_FIRST:
			case GAME_STATUS.BLOCK_START:
				// Gravity step shared by several states: check items, check moves, start moves,
				// then spawn new blocks. UpdateMovingBlock returning false means the field has
				// settled.
				GemManager.CheckItemBlock();
				GemManager.CheckMoveBlock();
				GemManager.StartMoveBlock();
				GemManager.OrderNewBlock();
				if (GemManager.UpdateMovingBlock() == false)
				{
					if (GameStatus == GAME_STATUS.BLOCK_START_FIRST)
					{
						// Only the first start shows the remaining-turn count, fires the
						// game-start OD effects, sets up the pause button and shows moving-field
						// gimmicks.
						if (TurnRule())
						{
							int rest = RestTurn();
							GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, wave_turn_count);
							MenuUtil.SetLayer(effect, wave_turn_count.layer);
							MenuUtil.LabelText(effect, "count_scale/count_value", rest.ToString());
						}
						odSkillManager.InvokeEffect(OverDiveSkillTiming.GameStart);
						uiManager.ResetPauseButton(PauseButtonCallback);
						stageGimmickManager.VisibleMoveField();
					}
					GameStatus = GAME_STATUS.ENEMY_WAVE_DISP;
				}
				break;

			// 敵ウェーブ終了
			case GAME_STATUS.ENEMY_WAVE_END:
				// While treasure boxes are still being shown, this state repeats each frame.
				SingletonMonoBehaviour<EventManager>.Instance.End(0);

				// ドロップボックスがある場合、ここで立ち止まる
				if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox())
				{
					break;
				}

				// If the wave was not cleared, this behaves like a normal turn. If it was, the
				// wave is released, a first attempt requests wave_end once, and the walk to the
				// next wave begins.
				if (isWaveUpdate == false)
				{
					GameStatus = GAME_STATUS.TURN_ADD;
					diverManager.diver_manager.SetDiversLockAll(true);
				}
				else
				{
					isWaveUpdate = false;

					enemy_manager.ReleaseEnemy();

					GameStatus = GAME_STATUS.ENEMY_WAVE_WALK_START;

					if (b_wave_event == true)
					{
						if(wave_event_end != enemy_manager.EnemyWaveCountDisp)
						{
							// < ウェーブ終了
							SingletonMonoBehaviour<EventManager>.Instance.Start("wave_end", wave_event_id, enemy_manager.EnemyWaveCountDisp, 0);
							wave_event_end = enemy_manager.EnemyWaveCountDisp;
						}
						
					}
					enemy_manager.EnemyWaveCountLocal = 0;
				}
				break;

			case GAME_STATUS.ENEMY_WAVE_WALK_START:
				// The background scrolls to the next wave, then a 10-frame wait leads to the wave
				// display.
				backgroundManager.SetWaveBg(enemy_manager.EnemyWaveCount, false);
				SetNextState(GAME_STATUS.ENEMY_WAVE_DISP, 10, GAME_STATUS.WAIT);break;

			// 敵ウェーブ始め
			case GAME_STATUS.ENEMY_WAVE_DISP:
				MapData.WaveSet wave = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
				// Extra waves only request their music for after the freeze. Other waves with a
				// bgmID switch music on the next measure and wait up to waitBGM_CountMax frames.
				// Without a bgmID, a pending request is played instead. If no music change was
				// queued, a plain 40-frame wait follows.
				if (wave.extra)
				{
					// 特殊にのディスプレイ表示はBGMには関係無しに表示される
					playBgmID_Req = wave.bgmID;
					GameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
				}
				else
				{
					if (wave.bgmID >= 0)
					{
						playBgmID_Prev = wave.bgmID;
						playBgmID_Now = playBgmID_Prev;
						if (SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(wave.bgmID, SoundManager.BGM_CONNECT.MEASURE, ChangeBGMCallback, 54))
						{
							GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
							WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
							waitBGM_Count = waitBGM_CountMax;
						}
					}
					else if (playBgmID_Req > 0)
					{
						playBgmID_Now = playBgmID_Req;
						if (SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Req, SoundManager.BGM_CONNECT.MEASURE, ChangeBGMCallback, 54))
						{
							GameStatus = GAME_STATUS.WAIT_BGM_CHANGE;
							WaitBGM_NextGameStatus = GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE;
							waitBGM_Count = waitBGM_CountMax;
						}
						playBgmID_Req = 0;
					}
					if (GameStatus != GAME_STATUS.WAIT_BGM_CHANGE)
					{
						SetNextState(GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE, 40, GAME_STATUS.WAIT);
					}
				}
				break;

			// 敵ウェーブ始め小節待ち
			case GAME_STATUS.ENEMY_WAVE_DISP_WAIT_MEASURE:
				// SetWave returns true only for extra waves. Those freeze for 270 frames scaled by
				// getMulBaseTime before their music starts.
				wave = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
				if (SetWave(enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountMaxDisp,
				    wave.type == "boss", wave.extra))
				{
					SingletonMonoBehaviour<SoundManager>.Instance.ResetBGM();
					GameStatus = GAME_STATUS.ENEMY_WAVE_FREEZE;
					GameWaitCount = 270;
					GameWaitCount = (int)(270f * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime());
				}
				else
				{
					GameStatus = GAME_STATUS.ENEMY_WAVE_START;
				}
				break;

			// ウェーブ表示後フリーズ状態
			case GAME_STATUS.ENEMY_WAVE_FREEZE:
				GameWaitCount--;
				if (GameWaitCount <= 0)
				{
					// The requested track starts at once, and the request falls back to the
					// previous stage track.
					playBgmID_Now = playBgmID_Req;
					SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(playBgmID_Req, SoundManager.BGM_CONNECT.IMMIDIATE);
					playBgmID_Req = playBgmID_Prev;

					GameStatus = GAME_STATUS.ENEMY_WAVE_START;
				}
				break;

			// 敵ウェーブ始め
			case GAME_STATUS.ENEMY_WAVE_START:
				enemy_manager.SetEnemy();
				stageGimmickManager.WaveStart();
				SetNextState(GAME_STATUS.ENEMY_WAVE_START_WAIT, 20, GAME_STATUS.WAIT);
				break;
			
			// 敵ウェーブ始め待ち
			case GAME_STATUS.ENEMY_WAVE_START_WAIT:
				// The first enemy attack is set up, and the field goes through the gravity check
				// into INPUT_PRE.
				enemy_manager.FirstAttack();
				GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
				GemManager.fieldBlackMask = false;
				// OD heals, charge and multi gem skills fire only from the second wave on, where
				// EnemyWaveCount is 1 or more; the effects are shown for every wave.
				if ( 1 <= enemy_manager.EnemyWaveCount ) {
					odSkillManager.Invoke<Heal_PercentageValue>( OverDiveSkillTiming.WaveMoved, 0 );
					odSkillManager.Invoke<Heal_FixedValue>( OverDiveSkillTiming.WaveMoved, 0 );
					odSkillManager.Invoke<DiverSkillCharge_Single>( 0 );

					GNOD_GemMulti_Base.Invoke( odSkillManager );
				}
				odSkillManager.InvokeEffect( OverDiveSkillTiming.WaveMoved );
				break;
			
			// The gimmick's completion callback hands control to the gravity check. Until it
			// fires, this case calls RunMoveField again on every frame; the cannon and black hole
			// cases work the same way.
			case GAME_STATUS.MOVE_FLOOR:
				// フィールド移動演出
				stageGimmickManager.RunMoveField( () => {
					GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
					enemy_atk_manager.UnbindObject();
				} );
				break;
			
			case GAME_STATUS.CANNON:
				// 大砲演出
				stageGimmickManager.RunCannon( () => {
					GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
					enemy_atk_manager.UnbindObject();
				} );
				break;
			
			case GAME_STATUS.BLACK_HOLE:
				// ブラックホール
				stageGimmickManager.RunBlackHole( () => {
					GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
					enemy_atk_manager.UnbindObject();
				} );
				break;
			
			// 入力前処理
			case GAME_STATUS.INPUT_PRE:
				// Start-of-input setup. Turn-once gimmicks come first, except on a skill turn.
				// Otherwise the field is shuffled when no deletable group exists, and per-turn
				// flags, estimates, skill state and counters are reset.
				SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcScoreBonus();
				// フィールド移動ギミックが有効ならば移動
				if( stageGimmickManager.isTurnOnceMoveField && !isSkillTurn() && 0 < SingletonMonoBehaviour<RootController>.Instance.mapData.MoveFloorList.Count ) {
					GameStatus = GAME_STATUS.MOVE_FLOOR;
				} else if( stageGimmickManager.isTurnOnceCannon && !isSkillTurn() ) { // 大砲
					GameStatus = GAME_STATUS.CANNON;
				} else if( stageGimmickManager.isTurnOnceBlackHole && !isSkillTurn() ) { // ブラックホール
					enemy_atk_manager.BindObject();
					GameStatus = GAME_STATUS.BLACK_HOLE;
				} else {
					if (!GemManager.CheckDeleteBlock())
					{
						nextStatusShuffle(GAME_STATUS.INPUT);
					}
					else
					{
						GameStatus = GAME_STATUS.INPUT;
						SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount = 0;
					}
					enemy_atk_manager.EndField();
					enemy_manager.SetPrevAttackZoom(false);
					diverManager.diver_manager.SetDiversLockAll(false);
					// チャージ状況をリセット
					diverManager.diver_manager.ClearChargePointEstimate(false);
					diverManager.diver_manager.ClearDiversActiveElement();

					//スキルがアクティブでないターン終了時はfalse
					if (!goddessManager.goddessSkill.IsSkillOneShot())
					{
						goddessManager.goddessSkill.SetSkillStart(false);
					}

					goddessManager.goddessSkill.skillActivateOneTurn = false;
					
					if (b_wave_event == true)
					{
						// A first attempt requests wave_start once per wave and local turn count;
						// the event is skipped for extra waves.
						if(wave_event_start != enemy_manager.EnemyWaveCountDisp + 1 || wave_event_start_l != enemy_manager.EnemyWaveCountLocal + 1)
						{
							bool isExtra = true;

							if (SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets.Count > enemy_manager.EnemyWaveCount)
							{
								MapData.WaveSet wave1 = SingletonMonoBehaviour<GameSystem>.Instance.mapData.WaveSets[enemy_manager.EnemyWaveCount];
								if (wave1.extra)
								{
									isExtra = false;
								}
							}

							if (isExtra)
							{
								// < ウェーブ開始
								SingletonMonoBehaviour<EventManager>.Instance.Start("wave_start", wave_event_id, enemy_manager.EnemyWaveCountDisp + 1, enemy_manager.EnemyWaveCountLocal + 1);
								wave_event_start = enemy_manager.EnemyWaveCountDisp + 1;
								wave_event_start_l = enemy_manager.EnemyWaveCountLocal + 1;
							}
						}
					}
					if (b_used_skill)
					{
						b_used_skill = false;
					}

					b_skill_shuffle = false;
					SetSkillSETag(string.Empty);
					blockPanelCounter = 0;
					blockPanelEnable = false;
					savedInCurrentTurn = false;
				}
				break;

			// lobi記録確認画面
			case GAME_STATUS.LOBI_RECORD_CHECK:
			{
				// Polls the recording confirmation. When it closes, input resumes, and recording
				// starts if the player agreed.
				LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
				if(lobi.IsRecoredCheckExit() == false)
				{
					GameStatus = GameFieldObject.GAME_STATUS.INPUT;
					if( lobi.canRecored)
					{
						//記録が送られるのでユーザーのIPのフィルタリングする
						diverManager.diver_manager.SetIPFiltering(true);
						m_imageSprite.spriteName = lobi.GetRecordFileName(LobiWrapper.RecordType.GO);
						lobi.CreateTurmButtonAnimation(m_imageText);
						lobi.RecordStart();
					}
				}
			}
				break;
			
			// 入力中
			case GAME_STATUS.INPUT:
				// If every enemy is already down, the turn ends without input.
				if (!enemy_manager.CheckEnemyAlive())
				{
					GameStatus = GAME_STATUS.TURN_ADD;
					diverManager.diver_manager.SetDiversLockAll(true);
				}
				else
				{
					// Resume data is written at most once per turn, and only when
					// lifeChargeDelegateCount is 0.
					if (!savedInCurrentTurn && lifeChargeDelegateCount <= 0)
					{
						SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
						SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
						savedInCurrentTurn = true;
					}

					if (InputManager.Touch) {
						TouchRegisterBlock(InputManager.TouchPosition.x, InputManager.TouchPosition.y);

						bgRange.gameObject.SetActive(false);
						if (count_connect != null) {
							// fx is clamped to 0..6 to place the counter over the finger. fy is
							// not clamped, and moving past row 8.5 or below -1.5 cancels the
							// chain.
							float fx = (InputManager.TouchPosition.x - gp.offset_x) / gp.bwidth - 0.5f;
							fx = Mathf.Clamp(fx, 0, 6);

							float fy = (InputManager.TouchPosition.y - gp.offset_y) / gp.bheight - 0.5f;
							count_connect.transform.localPosition = gp.getLocalPosition(fx, fy);

							//一番下が-1、一番ウエが8
							if (fy >= 8.5f || fy <= -1.5f) {
								InputSequenceCancel();
							}
						}
						// The multi spawn preview shows while the chain would earn a MULTI gem,
						// per MultiTest.
						bool bMultiColor = (0 < MultiTest()) ? true : false;
						m_AnimatorCountConnect.SetBool("spawn_multi", bMultiColor);

						if (selList.Count <= 0) {
							diverManager.diver_manager.ClearChargePointEstimate(true);
							diverManager.diver_manager.ClearDiversActiveElement();
						} else {
							diverManager.diver_manager.UpdateDiversActiveElement();
						}

						// Counts touching frames up to c_blockPanelCount to tell a tap from a
						// drag.
						if (blockPanelCounter < c_blockPanelCount) {
							blockPanelCounter++;
							blockPanelEnable = true;
						}
					} else {
						// Release handling: the counter display is cleared, then the chain is
						// either merged, accepted or discarded.
						bgRange.gameObject.SetActive(true);
						m_AnimatorCountConnect.SetBool("get_multi", false);
						m_AnimatorCountConnect.SetInteger("get_gem", 0);
						m_AnimatorFrameGauge.SetInteger("gem_count", 0);
						MenuUtil.LabelText(count_connect, "Label_count", string.Empty);
						MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
						count_connect_num = 0;

						// 黒宝石は２つ以上繋ぐ
						if (2 <= selList.Count && MultiTestOnly()) {
							// Linking two or more MULTI blocks merges them into one MULTI at the
							// last block's cell. specialPow adds up the enhanced ones and adds
							// ComboAddPow for each default one after the first: three default
							// blocks give 2 × ComboAddPow, and one enhanced block of P plus two
							// default give P + 2 × ComboAddPow.
							int x = 0;
							int y = 0;
							int f_pow = 0;
							bool bSpecialCons = false;
							for (int i = 0; i < selList.Count; i++) {
								if (selList[i].specialPow > ComboCtx.ComboDefaultPow) {
									f_pow += selList[i].specialPow;
									bSpecialCons = true;
								}
							}
							for (int i = 0; i < selList.Count; i++) {
								x = selList[i].GetX();
								y = selList[i].GetY();
								if (selList[i].specialPow <= ComboCtx.ComboDefaultPow) {
									if (bSpecialCons) {
										f_pow += ComboCtx.ComboAddPow;
									} else {
										bSpecialCons = true;
									}
								}
								// 選ばれたブロックを壊す
								GemManager.BreakGem(x, y, true);
								GemManager.ReleaseBlockObject(x, y);
							}

							// マルチ色の繋げの場合はマルチ色のブロックを作る
							bool bCreateFlag = true;
							BlockObject obj = GemManager.CreateBlockObject(x, y, (int)ELEMENT.MULTI, Vector2.zero, bCreateFlag);
							obj.InitStat();
							obj.specialPow = f_pow;
							// A merge is not a turn; the flow returns through the gravity check to
							// INPUT_PRE.
							GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;

							// A merge that used all highlighted blocks ends the event sound and
							// clears the highlights.
							if( HilightBlocks.Count > 0 && selList.Count == HilightBlocks.Count ) {
								//ビィッって音を停止する
								SingletonMonoBehaviour<EventManager>.Instance.End(0);
								ClearHilightBlock();
							}
							selList.Clear();
							CalcBlockCombo();

							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CreateCombo", 0);
							break;
						}
						// When highlights exist, a chain of any other length is treated as
						// invalid.
						bool HilightEventFlag = true;

						// ハイライトが全選択されていない場合は「有効な(開発者が考えた)」繋げでは無くなるのでディバ攻撃はしない
						if( HilightBlocks.Count > 0 ) {
							if( selList.Count != HilightBlocks.Count ) {
								HilightEventFlag = false;
							}
						}

						// Valid release: the chain reaches GemDeleteNum and matches any highlight.
						// Its length is logged in deleteGemCount, divers are locked, and per-turn
						// skill and gimmick flags are reset.
						if (SingletonMonoBehaviour<GameSystem>.Instance.GemDeleteNum <= selList.Count && HilightEventFlag ) {
							GemManager.deleteGemCount.Add(selList.Count);

							//無限にディバが連鎖攻撃出来るのでイベントに影響がでないように設定
							SingletonMonoBehaviour<EventManager>.Instance.End(1);
							ClearHilightBlock();

							GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;
							diverManager.diver_manager.SetDiversLockAll(true);
							diverManager.diver_manager.ResetCurrentTurnInSkillUsed();
							stageGimmickManager.TurnOnceReset();
						} else {
							// Invalid release: the chain and its previews are dropped, including
							// the heal estimate.
							ResetBlockList();

							// チャージ状況をリセット
							diverManager.diver_manager.ClearChargePointEstimate(false);
							diverManager.diver_manager.ClearDiversActiveElement();
							diverManager.diver_manager.HealPointEstimate= 0;
							

							// 短いタップなら選ばれたギミックかどうかチェック
							if (blockPanelEnable && blockPanelCounter < c_blockPanelCount) {

								// Short tap: the cell under the release point is checked for a
								// trap type, and a popup describing it moves the state to
								// BLOCK_POPUP.
								Vector2 pos = new Vector2( InputManager.TouchPosition.x, InputManager.TouchPosition.y);
								int tx = (int)((pos.x - gp.offset_x) / gp.bwidth);
								int ty = (int)((pos.y - gp.offset_y) / gp.bheight);
								int valid_bottom = GetValidBottomIndex();
								if (tx >= 0 && tx < 7 && ty >= valid_bottom && ty < 8) {
									BlockObject obj = GemManager.fieldBlocks[tx, ty];

									TrapUtil.TRAP_TYPE trap_type = TrapUtil.GetTrapType(tx, ty, obj);
									if (trap_type != TrapUtil.TRAP_TYPE.NONE) {
										GameObject p = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Anchor_Center, blockPanel[0]);
										MenuUtil.SetLayer(p, blockPanel[0].layer);
										blockPanelObj = p.GetComponent<BlockPanelObject>();
										blockPanelObj.SetBlockInfo(trap_type);
										GameStatus = GAME_STATUS.BLOCK_POPUP;
									}
								}
							}
						}

						// Reset after each release so the next touch starts a new tap count.
						blockPanelCounter = 0;
						blockPanelEnable = false;
						touchObjectOld = null;
					}
				}
				break;

			// ギミック表示中
			case GAME_STATUS.BLOCK_POPUP:
				// Input resumes only after the popup reports it has ended and endBlockPanelObject
				// destroys it.
				if (blockPanelObj != null && blockPanelObj.IsEnd()) {
					endBlockPanelObject();
					GameStatus = GAME_STATUS.INPUT;
				}
				break;

			// ディバのブロック削除主
			case GAME_STATUS.BLOCK_DELETE_DIVER:
				// Recomputed with the final chain so ComboCtx matches what is about to break.
				CalcBlockCombo();
				
				// エンジェルザウルスで全宝石として設定したので,DC削除判定を行う前に初期化する.
				diverManager.diver_manager.ClearChargePointEstimate(false);

				ComboCtx.All = false;

				bool isSeal = diverManager.diver_manager.IsCondition(DiverManager.PlayerCondition.SealGoddess);

				// The goddess appears for a long enough chain when her skill is active, enabled in
				// save data, this is not a skill turn, and the divers are not sealed.
				if (Test18() && goddessManager.goddessSkill.SkillActive && SaveData.Data.bEnable18 && !b_used_skill && !isSeal)
				{
					goddessManager.Appear(() => { });
				}

				// The real charges are rebuilt from zero in BLOCK_DELETING_DIVER.
				diverManager.diver_manager.ClearChargePoint();
				selectedBlocks.Clear();
				foreach (ComboInfo comboInfo in ComboCtx.ComboInfoList)
				{
					foreach (BlockObject block in comboInfo.blocks)
					{
						selectedBlocks.Add(block);
					}
				}
				// 末尾にマルチ色の宝石がある場合は数を減らしておく
				if (selList.Count >= SingletonMonoBehaviour<RootController>.Instance.gameSystemData.ComboBlockNum)
				{
					// A long single-element chain turns its last block into a MULTI gem that stays
					// on the field. That block leaves the chain and the first combo group before
					// anything breaks; bombs and locked blocks are exempt.
					BlockObject multiObj = selList[selList.Count - 1];
					if (!multiObj.Test(BlockObject.BLOCK_STATUS.BLOCK_BOMB | BlockObject.BLOCK_STATUS.BLOCK_LOCK))
					{
						int push = MultiTest();
						if (0 < push)
						{
							enemy_atk_manager.CheckBlockDelete(multiObj.GetX(), multiObj.GetY());

							LookBlock(multiObj.GetX(), multiObj.GetY());
							GemManager.ChangeBlockMulti(multiObj.GetX(), multiObj.GetY(), ELEMENT.MULTI);
							multiObj.specialPow = ComboCtx.ComboDefaultPow;
							multiObj.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT);
							selList.RemoveAt(selList.Count - 1);
							ComboInfo comboData = ComboCtx.ComboInfoList[0];
							comboData.blocks.Remove(multiObj);
						}
					}
				}

				// add_judg counts MULTI blocks for scoring; targetElement is true once any linked
				// element has a main or sub diver.
				int add_judg = 0;
				bool targetElement = false;
				List<int> activedDiverIndex = new List<int>();
				List<int> activedDiverIndexSub = new List<int>();
				foreach (BlockObject obj in selList)
				{
					if (obj.getElement() == ELEMENT.MULTI)
					{
						add_judg++;
					}
					if (!targetElement)
					{
						diverManager.diver_manager.GetDiversIndex(obj.getElement(), ref activedDiverIndex, ref activedDiverIndexSub);
						if (0 < activedDiverIndex.Count || 0 < activedDiverIndexSub.Count)
						{
							targetElement	= true;
						}
					}
				}
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.DeleteGem(selList.Count, add_judg, targetElement);
				GNOD_GemCollection_Action.CollectGems( selList );
				selList.Clear();
				// Goes straight to the leader skill step, with no wait.
				SetNextState(GAME_STATUS.BLOCK_DELETE_LEADERSKILL, -1, GAME_STATUS.WAIT);
				break;

			// ディバのブロック削除リーダースキル時
			case GAME_STATUS.BLOCK_DELETE_LEADERSKILL:
				// フィールドに変化を持たせる系統はここでやる
				{
					// Leader skills that change the field run once here, before any block breaks.
					diverManager.leaderSkill.Invoke<FieldChange>(cb => cb.FieldChangeSkill());
					GameStatus = GAME_STATUS.BLOCK_DELETING_DIVER;
				}
				break;

			// ディバのブロック削除中
			case GAME_STATUS.BLOCK_DELETING_DIVER:
				// When every group's charge is used up, the state resolves what remains and waits
				// before BLOCK_COMBO.
				if (ComboCtx.ChargeEmpty())
				{
					ComboCtx.ResetEvent();

					GameStatus = GAME_STATUS.WAIT;
					GameStatusNext = GAME_STATUS.BLOCK_COMBO;
					if (!isSkillTurn())
					{
						// Combo leader skills do not apply on a skill turn.
						diverManager.leaderSkill.Invoke<ComboRate>(cb => cb.Combo());
					}
					ComboCtx.ClearNone();

					int chain = 0;
					ComboInfo defaultComboInfo;
					// Pops default-pow groups and breaks each one's first block, counting one
					// chain per group. At this point those blocks are the MULTI blocks left behind
					// by the breaking pass below.
					while ((defaultComboInfo = ComboCtx.PopDefault()) != null)
					{
						if (defaultComboInfo.blocks.Count > 0)
						{
							BlockObject firstBlock = defaultComboInfo.blocks[0];
							if (firstBlock.combo_number != null)
							{
								MenuUtil.SetTrigger(firstBlock.combo_number, null, "end");
								numberList.Add(firstBlock.combo_number);
								firstBlock.combo_number = null;
							}
							GemManager.BreakGem(firstBlock.GetX(), firstBlock.GetY(), true);
							GemManager.ReleaseBlockObject(firstBlock.GetX(), firstBlock.GetY());
						}
						chain++;
					}

					SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddChain(chain);

					// A shorter wait follows when nothing is left to charge or combo; a longer one
					// follows when combos or skill rates remain.
					if (ComboCtx.Empty())
					{
						GameWaitCount = GameWait_PlayerChargeNon;
					}
					else if (0 < ComboCtx.TotalComboCount() || 0f < ComboCtx.TotalComboSkillRate())
					{
						GameWaitCount = GameWait_PlayerChargeEff;
					}
					else
					{
						GameWaitCount = GameWait_PlayerChargeNon;
					}
					diverManager.skillBlockDeleteDiver = null;
				}
				else
				{
					// One pass breaks each remaining non-MULTI block of each group and charges
					// divers once per group. comboInfo.num is zeroed after the group's first
					// processed block, so later blocks only send zero-point particles.
					float comboAddRatio = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
					int num = 0;
					// num totals the five attack element counts; the any-element formula uses it.
					for (int j = 0; j <= 4; j++)
					{
						num += ComboCtx.ElementCount[j];
					}
					int comboCount = 0;
					ComboInfo comboInfo = ComboCtx.Get();
					while (comboInfo != null)
					{
						comboCount += comboInfo.num;
						for (int i = comboInfo.blocks.Count - 1; 0 <= i; i--)
						{
							BlockObject obj = comboInfo.blocks[i];
							// A MULTI left in a group sets ComboCtx.All, which makes the next
							// attack hit every enemy, and the MULTI itself waits for the default
							// pop. During a skill block delete it breaks like any gem.
							if (obj.Equal(ELEMENT.MULTI) && diverManager.skillBlockDeleteDiver == null)
							{
								ComboCtx.All = true;
							}
							else
							{
								obj.Clear(BlockObject.BLOCK_STATUS.BLOCK_CONNECT | BlockObject.BLOCK_STATUS.BLOCK_CHARGE);
								int x = obj.GetX();
								int y = obj.GetY();
								GemManager.BreakGem(x, y, true);
								if (diverManager.skillBlockDeleteDiver != null) {
									if( diverManager.skillBlockDeleteDiver.skill != null ) {
										diverManager.skillBlockDeleteDiver.skill.BlockDeleting();
									}

									if( comboInfo.num > 0 ) {
										if( diverManager.skillBlockDeleteDiver.skill.SkillElement() == ELEMENT.LIFE ) {
											// Skill heal: Healpoint × (1 + dmgRateGem × (num -
											// 1)), truncated, then multiplied by the skill's
											// element power.
											int heal = (int)(diverManager.skillBlockDeleteDiver.Healpoint * (1 + (comboAddRatio * (comboInfo.num - 1)))) * diverManager.skillBlockDeleteDiver.skill.SkillElementPower();
											diverManager.diver_manager.ChargePoint += heal;
											CreateEffectToLife(x, y, heal, ELEMENT.LIFE);
										} else {
											// Skill field attack: AttackPower × (1 + dmgRateGem ×
											// (num - 1)). For example, 100 × (1 + 0.1 × 3) = 130
											// for 4 blocks, charged at AttackPowerSkillRate.
											int point = (int)(diverManager.skillBlockDeleteDiver.AttackPower * (1 + (comboAddRatio * (comboInfo.num - 1))));
											if (0f < diverManager.skillBlockDeleteDiver.AttackPowerSkillRate) {
												CreateEffectToDiver(x, y, diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver), point, DiverObject.ELEMENT_TYPE.MAIN);
											}
											diverManager.skillBlockDeleteDiver.ChargePoint += (int)(point * diverManager.skillBlockDeleteDiver.AttackPowerSkillRate);
										}
									} else {
										if (0f < diverManager.skillBlockDeleteDiver.AttackPowerSkillRate) {
											CreateEffectToDiver(x, y, diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver), 0, DiverObject.ELEMENT_TYPE.MAIN);
										}
									}
								}
								else {
									List<int> list_diver = new List<int>();
									List<int> list_diver_sub = new List<int>();

									// The any-element mode charges every diver, but only for gems
									// that ElementUtil.IsLessThanPurpleSub accepts.
									bool bCalcDamageAnyElement = IsCalcDamageAnyElement() && ElementUtil.IsLessThanPurpleSub(obj.element);
									if( bCalcDamageAnyElement )
									{
										diverManager.diver_manager.GetDiversIndexAll( ref list_diver );
									}
									else
									{
										diverManager.diver_manager.GetDiversIndex(obj.element, ref list_diver, ref list_diver_sub);
									}

									ELEMENT ElementGoddess = this.goddessManager.IsGoddessExist() ? GetNowSetGoddessElement() : ELEMENT.NONE;

									for(var type = DiverObject.ELEMENT_TYPE.MAIN; type < DiverObject.ELEMENT_TYPE.MAX; type++ )
									{
										var actedDiverIndex = type == DiverObject.ELEMENT_TYPE.MAIN ? list_diver : list_diver_sub;
										foreach(var did in actedDiverIndex)
										{
											int point	= 0;

											if( comboInfo.num > 0 ) {
												DiverObject diver = diverManager.diver_manager.Diver(did);
												ELEMENT element = diver.GetElement(type);
												int totalElement	= diver.GetChargePointTotalElement(type);
												float addRatio	= RateUpSkill.AtkRate(element, diver.DiverType);

												// Charge is computed only the first time this
												// diver's element gets points this turn, while the
												// total is still 0. The formula is AttackPower × (1
												// + rate × (element count - 1)) × addRatio, then the
												// buff percent and flat bonus, the goddess boost,
												// and OD results when positive. Example: 100, rate
												// 0.1 and count 5 give 140; a 150 buff with +20
												// gives 230.
												if( totalElement <= 0 ) {

													if( bCalcDamageAnyElement ) {
														point = (int)(diver.AttackPower * (1 + (comboAddRatio * (num - 1))) * addRatio * goddessManager.goddessSkill.GetRate());
													}else {
														point = (int)(diver.AttackPower * (1 + (comboAddRatio * (ComboCtx.ElementCount[(int)element] - 1))) * addRatio);
													}
													if (0 < diver.buffTurnLeft) {
														point = (int)(point * ((float)diver.buffAtkRate * 0.01));
														point = point + diver.buffAtkDmg;
													}
													if (ElementGoddess == diver.Element || ElementGoddess == GODDESS_ALL_ELEMENT) {
														point = goddessManager.GetEighteenPowerUpDamage(point);
													}
													// ODスキル(DiverStatusUp_FixedValue_Attack、DiverStatusUp_PercentageValue_Attack)
													int fix_pow = odSkillManager.Invoke<DiverStatusUp_FixedValue_Attack>( s => s.targetDiverIndex == did, point);
													if( fix_pow > 0 ) {
														point = fix_pow;
													}
													int ratio_pow = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Attack>( s => s.targetDiverIndex == did, point);
													if( ratio_pow > 0 ) {
														point = ratio_pow;
													}

													diver.SetChargePointTotalElement(type, totalElement +point);
												}
												// The charge is added even when point stayed 0, and
												// the particle is sent either way.
												diver.SetChargePoint(type, diver.GetChargePoint(type) + point);
											}
											CreateEffectToDiver(x, y, did, point, type);
										}
									}
									// LIFE gems add one heal per group: LeaderHealRate of
									// Healpoint × (1 + rate × (num - 1)), replaced by positive OD
									// results.
									if (obj.element == ELEMENT.LIFE && comboInfo.num > 0) {
										int heal = diverManager.LeaderHealRate((int)(diverManager.diver_manager.Healpoint * (1 + (comboAddRatio * (comboInfo.num - 1)))));
										// ODスキル(DiverStatusUp_FixedValue_Heal、DiverStatusUp_PercentageValue_Heal)
										int fix_heal = odSkillManager.Invoke<DiverStatusUp_FixedValue_Heal>(heal);
										if( fix_heal > 0 ) {
											heal = fix_heal;
										}
										int ratio_heal = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Heal>(heal);
										if( ratio_heal > 0 ) {
											heal = ratio_heal;
										}

										diverManager.diver_manager.ChargePoint += heal;
										if( 0 < heal ) {
											CreateEffectToLife(x, y, heal, ELEMENT.LIFE);
										}
									}
								}

								// Zeroed after the first processed block, so the group's other
								// blocks add no further points.
								comboInfo.num		= 0;
								comboInfo.heal_num	= 0;


								GemManager.ReleaseBlockObject(x, y);
								comboInfo.blocks.Remove(obj);
							}
						}
						// Continues with the next group of the same element flow that ComboCtx.Get
						// returns.
						comboInfo = ComboCtx.Get(comboInfo.element);
					}
					// A skill sound tag set for this turn replaces the disappear sound.
					if (diverManager.skillSETag != string.Empty)
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE(diverManager.skillSETag);
					}
					else
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Disappear", ComboCtx.EventCount++);
					}

					// If groups still hold charge, the state loops back through WAIT, using the
					// combo time from TimeScaleController instead of GameWait_BlockToPlayer. With
					// no counted blocks, the state simply repeats next frame.
					if (comboCount > 0)
					{
						if (!ComboCtx.ChargeEmpty())
						{
							SetNextState(GAME_STATUS.BLOCK_DELETING_DIVER, GameWait_BlockToPlayer, GAME_STATUS.WAIT);
							GameWaitCount = SingletonMonoBehaviour<TimeScaleController>.Instance.getComboTime();
						}
					}
				}
				break;

			// ディバのブロック削除コンボ
			case GAME_STATUS.BLOCK_COMBO:
				// Resolves one combo group per GameWait_ComboCharge frames. When none are left,
				// the charge numbers are cleared and the attack begins.
				if (ComboCtx.Empty())
				{
					diverManager.DeleteChargeNumber();
					SetNextState(GAME_STATUS.BLOCK_ATTACK, GameWait_PlayerToEnemyPre, GAME_STATUS.WAIT);
				}
				else
				{
					var comboInfo = ComboCtx.Pop();
					// Groups with skill power charge the divers' skills and count a combo.
					if (comboInfo.skillPow > 0)
					{
						diverManager.CalcSkillPow(comboInfo);
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddCombo();
					}
	
					if (comboInfo.blocks.Count > 0)
					{
						var firstBlock = comboInfo.blocks[0];
						if (firstBlock.combo_number != null)
						{
							Animator anim				= firstBlock.combo_number.GetComponent<Animator>();
							anim.SetBool("active", false);
							numberList.Add(firstBlock.combo_number);
							firstBlock.combo_number		= null;
						}
						GemManager.BreakGem(firstBlock.GetX(), firstBlock.GetY(), true);
						GemManager.ReleaseBlockObject(firstBlock.GetX(), firstBlock.GetY());

						// マルチ宝石の生命力集計
						diverManager.CalcBreakMultiGem(comboInfo);
					}

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("CmbSkillChain", ComboCtx.EventCount++);
					SetNextState(GAME_STATUS.BLOCK_COMBO, GameWait_ComboCharge, GAME_STATUS.WAIT);
				}
				break;

			// 毒攻撃指定
			case GAME_STATUS.BLOCK_ATTACK_POISON:
				
				// コンボ数の削除
				foreach (GameObject comboNum in numberList) {
					// Poison turn: the combo labels go, then each diver with poison turns left
					// poisons one enemy or all of them, and the charges are cleared.
					Destroy(comboNum);
				}
				numberList.Clear();

				enemy_manager.GetTargetEnemyEstimateBegin();

				// 毒攻撃
				for (int i = 0; i < diverManager.diver_manager.GetDiverNum(); i++) {
					DiverObject diver = diverManager.diver_manager.Diver(i);
					if( 0 < diver.poisonTurnLeft ) {
						bool isAttackAll = diver.poisonTarget.Contains("all");

						AttackEnemyPoison(diver, isAttackAll);
					}
				}

				diverManager.diver_manager.ClearPoison();
				

				// チャージ状況をリセット
				diverManager.diver_manager.ClearChargePoint();
				diverManager.diver_manager.ClearDiversActiveElement();

				// The wait is the direct attack wait plus 90 frames, scaled again by SetNextState.
				SetNextState(GAME_STATUS.BLOCK_ATTACK_NOW_CHECK, (GameWait_PlayerToEnemyDirect + 90), GAME_STATUS.WAIT);
				break;

			// ディバのブロック攻撃直撃
			case GAME_STATUS.BLOCK_ATTACK:		//! チャージ攻撃始まり
			case GAME_STATUS.BLOCK_ATTACK_NOW:	//! ディバスキル攻撃途中
				// コンボ数の削除
				foreach (GameObject comboNum in numberList) {
					// Shared by the normal charge attack and each step of a multi-hit skill
					// attack.
					Destroy(comboNum);
				}
				numberList.Clear();

				// Heal is the total heal charge plus its combo part, skipped when GameSystem
				// forbids healing.
				if (!SingletonMonoBehaviour<GameSystem>.Instance.NoHeal)
				{
					// 回復
					int heal = diverManager.diver_manager.ChargePoint + diverManager.diver_manager.ChargePointCombo;
					if (heal > 0)
					{
						diverManager.diver_manager.SetHealPoint(heal, false);
					}
				}

				// どこから呼ばれたか
				ATTACK_TYPE attack_type = b_used_skill ? ATTACK_TYPE.SKILL : ATTACK_TYPE.NORMAL;

				// The attack type is SKILL on a skill turn. Target estimation restarts before any
				// hit is queued.
				enemy_manager.GetTargetEnemyEstimateBegin();

				bool isAtk = false;
				// 攻撃
				for (int i = 0; i < diverManager.diver_manager.GetDiverNum(); i++) {
					DiverObject diver = diverManager.diver_manager.Diver(i);
					// Main and sub elements attack separately, each with its own combo charge
					// added.
					if (0 < diver.ChargePoint) {
						isAtk = true;
						int charge_main = diver.ChargePoint + diver.ChargePointCombo;
						AttackEnemy(diver.Index, diver.Element, charge_main, ComboCtx.All, attack_type);
					}
					if (0 < diver.ChargePointSub) {
						isAtk = true;
						int charge_sub = diver.ChargePointSub + diver.ChargePointComboSub;
						AttackEnemy(diver.Index, diver.ElementSub, charge_sub, ComboCtx.All, attack_type, false);
					}
				}

				// チャージ状況をリセット
				diverManager.diver_manager.ClearChargePoint();
				diverManager.diver_manager.ClearDiversActiveElement();

				// After a normal attack with the goddess present, the damage cut skill shows its
				// barrier.
				if (GameStatus == GAME_STATUS.BLOCK_ATTACK && goddessManager.goddessStart )
				{
					if (goddessManager.goddessSkill.Skill == GoddessSkill.SKILL.DAMAGE_CUT)
					{
						goddessManager.goddessSkill.ToBehave<DamageCut>().BarrierEffect();
					}
				}
				else if (GameStatus == GAME_STATUS.BLOCK_ATTACK_NOW)
				{
					// Multi-hit skills wait a shorter time between hits while more hits remain.
					if( 0 < diverManager.skillAttackDiverAttackCount && diverManager.skillAttackDiver != null )
					{
						GameWaitCount = GameWait_PlayerToEnemyDirectCombo;
					}else
					{
						GameWaitCount = GameWait_PlayerToEnemyDirect;
					}
					GameStatus = GAME_STATUS.WAIT;
					GameStatusNext = GAME_STATUS.BLOCK_ATTACK_NOW_CHECK;
				}
				else
				{
					if (isAtk)
					{
						int dest_wait		= 0;
						int G_ID			= 30;//ビームのIDが30事を示しています
						EnemyAttackCounterAttack	eac	= enemy_atk_manager.eatkLists[G_ID] as EnemyAttackCounterAttack;

						// Ten extra frames are added when the counter attack list in eatkLists
						// entry 30 holds anything.
						if (eac.counterList.Count > 0) {
							dest_wait += 10;
						}
						SetNextState(GAME_STATUS.BLOCK_CHECK, (GameWait_PlayerToEnemy+dest_wait), GAME_STATUS.WAIT);
					}
					else {
						// With no charge at all, the block check starts immediately.
						SetNextState(GAME_STATUS.BLOCK_CHECK, -1, GAME_STATUS.WAIT);
					}

				}
				break;

			// ディバのブロック攻撃中
			case GAME_STATUS.BLOCK_ATTACK_NOW_CHECK:
				{
					// Ends the turn early if every enemy is down. Otherwise it counts down hits:
					// AttackCount 3 gives hits at counts 3, 2, 1 and 0 after the first, so 4
					// further hits in total, each recharged to the stored power.
					if (!enemy_manager.CheckEnemyAlive())
					{
						GameStatus = GAME_STATUS.TURN_ADD;
						diverManager.skillAttackDiver = null;
						diverManager.skillAttackDiverAttackCount	= 0;
					}
					else {
						diverManager.skillAttackDiverAttackCount--;
						if (0 <= diverManager.skillAttackDiverAttackCount && diverManager.skillAttackDiver != null ) {

							// 連続攻撃の次の攻撃
							diverManager.skillAttackDiver.ChargePoint = diverManager.skillAttackDiverAttackPower;
							GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
						}
						else {
							GameStatus = GAME_STATUS.INPUT_PRE;
							diverManager.skillAttackDiver = null;
							diverManager.skillAttackDiverAttackCount	= 0;
							// スキルを使用していたらターンを加算
							if( isSkillTurn() ) {
								SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
							}
						}
					}
				}
				break;

			// ブロックチェックで入力前へ
			case GAME_STATUS.BLOCK_CHECK_TO_INPUT:// 敵の攻撃できた時
				// After settling, the flow shuffles first if nothing can be deleted; otherwise it
				// waits GameWait_BlkChkToInputPre before INPUT_PRE.
				GemManager.CheckItemBlock();
				GemManager.CheckMoveBlock();
				GemManager.StartMoveBlock();
				GemManager.OrderNewBlock();
				if (GemManager.UpdateMovingBlock() == false) {
					if( !GemManager.CheckDeleteBlock() ) {
						nextStatusShuffle(GAME_STATUS.INPUT_PRE);
					} else {
						SetNextState(GAME_STATUS.INPUT_PRE, GameWait_BlkChkToInputPre, GAME_STATUS.WAIT);
					}
				}
				break;

			// ブロックチェック
			case GAME_STATUS.BLOCK_CHECK:
				// Same gravity step as above, but it leads to TURN_ADD and clears enemy targeting
				// first.
				enemy_manager.SelectTargetAll(false);
				GemManager.CheckItemBlock();
				GemManager.CheckMoveBlock();
				GemManager.StartMoveBlock();
				GemManager.OrderNewBlock();
				if (GemManager.UpdateMovingBlock() == false) {
					if( !GemManager.CheckDeleteBlock() ) {
						nextStatusShuffle(GAME_STATUS.TURN_ADD);
					} else {
						SetNextState(GAME_STATUS.TURN_ADD, GameWait_BlkChkToTurnAdd, GAME_STATUS.WAIT);
					}
				}
				break;


			// 敵のブロック攻撃リセット
			case GAME_STATUS.RESET_GAME:
				// Clears the whole field and rebuilds it through FIELD_MAKE, which now leads to
				// BLOCK_START.
				GemManager.AllDeleteFieldBlock();
				GameStatus = GAME_STATUS.FIELD_MAKE;
				break;

			// 味方ターンの加算・ダイバースキルゲージ加算
			case GAME_STATUS.TURN_ADD:
				// Waits until enemy damage counting has finished before the turn is counted.
				if (!enemy_manager.IsDamageCountEnd()) break;
				for (int i = 0; i < diverManager.diver_manager.GetDiverNum(); i++) {
					GameObject effect = diverManager.diver_manager.Diver(i).ChargeNumber;
					Animator anim = effect.GetComponent<Animator>();
					if( anim.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.charge_end") ) {
						MenuUtil.SetTrigger(diverManager.diver_manager.Diver(i).ChargeNumber, null, "end");
					}

					GameObject effectSub = diverManager.diver_manager.Diver(i).ChargeNumberSub;
					Animator animSub = effectSub.GetComponent<Animator>();
					if( animSub.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash("Base Layer.charge_end") ) {
						MenuUtil.SetTrigger(diverManager.diver_manager.Diver(i).ChargeNumberSub, null, "end");
					}
					
					// Buffs tick down only while no goddess skill is running; when a buff reaches
					// 0 its display is hidden.
					if (!goddessManager.goddessSkill.IsSkillStarted())
					{
						DiverObject diver = diverManager.diver_manager.Diver(i);
						if (0 < diver.buffTurnLeft) {
							diver.buffTurnLeft--;
							diver.SetBuffMsg(diver.buffTurnLeft, false);
						}
						if (diver.buffTurnLeft == 0) {
							//バフ表示を消す
							diver.HideBuffMsg();
						}
					}
				}
				// The score turn is added on every pass, skill turns included.
				SingletonMonoBehaviour<GameSystem>.Instance.playScore.AddTurn();
				// The goddess diver-after skill may take over once per turn, before the turn
				// counters advance.
				if (goddessManager.InGameGoddess() && !b_used_skill && goddessManager.goddessSkill.IsSkillDiverAfter() && !goddessManager.goddessSkill.skillActivateOneTurn && enemy_manager.CheckEnemyAlive())
				{
					GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START;
					break;
				}

				// Skill turns do not advance gauges, enemy turns, the turn display, gem turns or
				// the drop-up UI.
				if (!isSkillTurn())
				{
					diverManager.diver_manager.AddDiverSkillGauge(1);
					enemy_manager.AddTurn();
					SetTurn();
					GemManager.AddTurn();
					SetDropUpUI(true);
				}

				diverManager.diver_manager.SetDiversActiveElement(ELEMENT.NONE);

				// If no diver is alive, the continue flow starts.
				if (!diverManager.diver_manager.CheckDiversAlive())
				{
					nextStatusContinue();
					break;
				}

				//勝利したかどうか
				if (!enemy_manager.CheckEnemyAlive()) {
					// When every enemy is down and UpdateWaveCount returns true, the flow heads to
					// WIN through WIN_BOX_WAIT if boxes dropped, otherwise WIN_WAIT. Otherwise a
					// seqStop event pauses the machine for GameWait_EnemyDead frames, the field is
					// darkened, and the enemy-phase end routes to ENEMY_WAVE_END.
					isWaveUpdate = true;
					//次のウェーブがある時
					if (enemy_manager.UpdateWaveCount()) {
						//宝箱ドロップしていたら
						if( SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.dropBoxList.Count > 0 ) {
							SetNextState(GAME_STATUS.WIN_BOX_WAIT, 90, GAME_STATUS.WAIT);
						} else {
							SetNextState(GAME_STATUS.WIN_WAIT, 30, GAME_STATUS.WAIT);
						}
						break;
					} else {
						//敵を倒した後にゲージを動かさないため
						if (GameWait_EnemyDead > 0)
						{
							SetEvent(null, 0, GameWait_EnemyDead, true);
						}
						GemManager.fieldBlackMask = true;
					}
				}
				//スキルが発動中かどうか
				if (isSkillTurn()) {
					// A skill turn skips the enemy attack phase and goes to its end handling.
					GameStatus = GAME_STATUS.ENEMY_ATK_END;
				}
				else {
					//5b(ターン数制限)
					if (TurnRule())
					{
						// Turn limit: 0 turns left goes to continue. The count is shown at 3, 2
						// and 1 left and at every multiple of 10, for example 20 and 10.
						int rest = RestTurn();
						if (rest <= 0)
						{
							nextStatusContinue();
							break;
						}
						if (rest <= 3 || rest % 10 == 0)
						{
							GameObject effect = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, wave_turn_count);
							MenuUtil.SetLayer(effect, wave_turn_count.layer);
							MenuUtil.LabelText(effect, "count_scale/count_value", rest.ToString());
						}
					}
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
					GameWaitCount = 0;
				}
				break;

			// 敵ターンの準備
			case GAME_STATUS.ENEMY_ATK_CHECK_PRE:
				// After the countdown, the enemy turn begins. If poison was applied, the flow
				// returns to TURN_ADD instead.
				GameWaitCount--;
				if (GameWaitCount <= 0) {
					GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;

					//敵のターン始まりの開始
					enemy_manager.BeginUpdate();
					enemy_atk_manager.BeginField();
					// The turn goes back to TURN_ADD when CheckPoisoned reports poison was
					// applied.
					if( enemy_manager.CheckPoisoned() ) {	// 毒が適用された場合は戻る. NOTE::毒不本意判定
						GameStatus = GAME_STATUS.TURN_ADD;
					}
				}
				break;

			// 敵ターンの抽選
			case GAME_STATUS.ENEMY_ATK_CHECK:
				// エクストラターンの処理
				if (enemy_atk_manager.ExtraTurn > 0) {
					// If the enemy owning an extra turn has no HP left, the extra turn is dropped
					// and input resumes.
					EnemyObject enemy	= enemy_manager.GetEnemy(enemy_atk_manager.ExtraTurnEnemyGUID);
					if( enemy.isNoHp() ) {
						enemy_atk_manager.ExtraTurn = 0;
						enemy_atk_manager.ExtraTurnEnemyGUID = 0;
						GameStatus = GAME_STATUS.INPUT;
						break;
					}
				}

				// Priority order: queued attack blocks, then field attacks, then a goddess skip.
				// After that, enemies act one at a time while each UpdateEnemy call reports work,
				// and post-field attacks follow.
				if (enemyAttackBlockselList.Count > 0)
				{
					GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
				}
				else if (enemy_atk_manager.UpdateField())
				{
					GameStatus = GAME_STATUS.BLOCK_DELETE_ENEMY;
				}
				else if( isSkipEnemyAttack() ) {
					GameStatus = GAME_STATUS.ENEMY_ATK_END;
					goddessManager.skipEnemyAttackReq = false;
				}
				else
				{
					// No enemy acts while a counter attack is still in flight.
					if( !isDiverSkillCounter && enemy_manager.CheckEnemyAlive() && enemy_manager.UpdateEnemy() ){
						break;
					}else if (enemy_atk_manager.UpdateFieldAfter())
					{
						break;
					}
					else
					{
						GameStatus = GAME_STATUS.ENEMY_ATK_END;
					}
				}
				break;

			// 敵ターンのブロック攻撃リセット
			case GAME_STATUS.BLOCK_DELETE_ENEMY:
				// The attack block countdown starts at 0, so the first block is released on the
				// next frame.
				GameWaitCount = 0;
				GameStatus = GAME_STATUS.BLOCK_DELETING_ENEMY;
				break;

			// 敵ターンのブロック攻撃中
			case GAME_STATUS.BLOCK_DELETING_ENEMY:
				if (enemyAttackBlockselList.Count > 0)
				{
					// Each countdown releases one in-range attack block. Entries outside IsRange
					// are dropped in the same loop, each still consuming one weather callback
					// pair.
					GameWaitCount--;
					if (GameWaitCount <= 0)
					{
						GameWaitCount = GameBlockFallWaitCount;
						while (enemyAttackBlockselList.Count > 0 )
						{
							int x = enemyAttackBlockselList[0].GetX();
							int y = enemyAttackBlockselList[0].GetY();
							if (IsRange(x, y)) {
								int atk = GemManager.fieldBlocks[x, y].enemy_power;
								ELEMENT element = GemManager.fieldBlocks[x, y].enemy_element;
								//BlockObject.BLOCK_STATUSの宣言はEnemyAttackManager.cs参照
								if (GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_ENEMY_HEAL))
								{
									// Enemy heal blocks pass the negative power as damage to the
									// owning enemy instead of hurting the divers.
									enemy_manager.SetHitDamageStart(enemy_manager.GetEnemyIndex(GemManager.fieldBlocks[x, y].enemy_guid), -atk, EnemyManager.DamageInfo.EFFECT_KIND.NONE, ELEMENT.NONE, ATTACK_TYPE.HEAL);
									CreateEffectToEnemy(x, y, enemy_manager.GetEnemyIndex(GemManager.fieldBlocks[x, y].enemy_guid), -atk, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
								}
								else
								{
									CreateEffectToLife(x, y, -atk, element, GemManager.fieldBlocks[x, y].attackEffect, GemManager.fieldBlocks[x, y].playDamageSE);
								}

								//BreakGemと関数を見たほうが良い
								if (!GemManager.fieldBlocks[x, y].Test(BlockObject.BLOCK_STATUS.BLOCK_CANT_BREAK))
								{
									// Breakable blocks run their break callback and are removed
									// only if IsBreakAttackAfterBlock is true.
									if (GemManager.fieldBlocks[x, y].cbBreak != null)
									{
										GemManager.fieldBlocks[x, y].cbBreak(x, y);
									}
									if( GemManager.fieldBlocks[x, y].IsBreakAttackAfterBlock() ) {
										GemManager.BreakGem(x, y, true);
										GemManager.ReleaseBlockObject(x, y);
									}
								}

								//天候用// ウィッチのブレス
								if(CWBCBList.Count > 0 && CWBPList.Count > 0)
								{
									CWBCBList[0](CWBPList[0]);
									CWBCBList.RemoveAt(0);
									CWBPList.RemoveAt(0);
								}

								enemyAttackBlockselList.RemoveAt(0);
								break;
							}

							//天候用// ウィッチのブレス
							if(CWBCBList.Count > 0 && CWBPList.Count > 0)
							{	
								CWBCBList[0](CWBPList[0]);
								CWBCBList.RemoveAt(0);
								CWBPList.RemoveAt(0);
							}

							enemyAttackBlockselList.RemoveAt(0);
						}
					}
					// When the list is used up, the enemy phase resumes its checks and the weather
					// queues are emptied.
					if (enemyAttackBlockselList.Count <= 0) {
						GameStatus = GAME_STATUS.ENEMY_ATK_CHECK;
						CWBCBList.Clear();
						CWBPList.Clear();	// 一応、天候終了
					}
				}
				else {
					GameStatus = GAME_STATUS.BLOCK_CHECK;
				}
				break;

			// 敵ターンの終わり
			case GAME_STATUS.ENEMY_ATK_END:
				// Ends the field attack of eatkLists entry 22 before the field settles.
				enemy_atk_manager.eatkLists[22].EndField();

				GemManager.CheckItemBlock();
				GemManager.CheckMoveBlock();
				GemManager.StartMoveBlock();
				GemManager.OrderNewBlock();
				if (GemManager.UpdateMovingBlock() == false) {

					// エクストラターンがあれば
					if (enemy_atk_manager.ExtraTurn > 0) {
						// An extra turn replays the enemy phase after
						// GameWait_EneAtkEndToEneAtkPre frames, with one more local turn.
						enemy_atk_manager.ExtraTurn--;
						enemy_manager.EnemyWaveCountLocal++;
						GameStatus = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
						GameWaitCount = GameWait_EneAtkEndToEneAtkPre;
						break;
					}
					// The local turn counter advances only on normal turns.
					if (!isSkillTurn())
					{
						enemy_manager.EnemyWaveCountLocal++;
					}
					//ターン終わりの敵が全滅した場合
					if (!enemy_manager.CheckEnemyAlive()) {
						// If the enemies died during the enemy turn, turn-start OD heals and
						// effects fire before the wave end.
						odSkillManager.Invoke<Heal_PercentageValue>( OverDiveSkillTiming.TurnStart, 0 );
						odSkillManager.Invoke<Heal_FixedValue>( OverDiveSkillTiming.TurnStart, 0 );

						GNOD_GemMulti_Base.Invoke( odSkillManager );
						odSkillManager.InvokeEffect(OverDiveSkillTiming.TurnStart);

						SetNextState(GAME_STATUS.ENEMY_WAVE_END, GameWait_EneAtkEndToWaveEnd, GAME_STATUS.WAIT);
						diverManager.diver_manager.SetDiversLockAll(true);
						break;
					}

					// A normal turn ends after GameWait_EneAtkEndToTurnEnd frames.
					SetNextState(GAME_STATUS.TURN_END, GameWait_EneAtkEndToTurnEnd, GAME_STATUS.WAIT);
				}
				break;

			// ターン終了
			case GAME_STATUS.TURN_END:
				// The state is held while a counter attack is in flight; the goddess enemy-after
				// skill may take over once per turn.
				if (isDiverSkillCounter) {
					break;
				} else if (goddessManager.InGameGoddess() && !b_used_skill && diverManager.diver_manager.CheckDiversAlive() && goddessManager.goddessSkill.IsSkillEnemyAfter() && !goddessManager.goddessSkill.skillActivateOneTurn)
				{
					GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START;
					break;
				}

				// Goes through INPUT_PRE_WAIT so that turn-start OD effects wait for life
				// particles.
				GameStatus = GAME_STATUS.INPUT_PRE_WAIT;

				SingletonMonoBehaviour<EventManager>.Instance.End(0);
				break;

			// While treasure boxes are still being shown, the state repeats, then the win wait
			// follows.
			case GAME_STATUS.WIN_BOX_WAIT:
				// ドロップボックスがある場合、ここで立ち止まる
				if (SingletonMonoBehaviour<GameFieldTreasureManager>.Instance.CheckDropBox()) {
					break;
				}
				SetNextState(GAME_STATUS.WIN_WAIT, 10, GAME_STATUS.WAIT);
				break;

			case GAME_STATUS.WIN_WAIT:
			{
				// A first attempt requests wave_end for the final wave once, before the win
				// screen.
				if (b_wave_event == true)
				{
					if(wave_event_end != enemy_manager.EnemyWaveCountDisp + 1)
					{
						// < ウェーブ終了
						SingletonMonoBehaviour<EventManager>.Instance.Start("wave_end", wave_event_id, enemy_manager.EnemyWaveCountDisp + 1, 0);
						wave_event_end = enemy_manager.EnemyWaveCountDisp + 1;
					}
					
				}
				 SetNextState(GAME_STATUS.WIN, GameWait_WinWait, GAME_STATUS.WAIT);
				 break;
			}

			// ■追加
			// <勝利
			// <敗北
			case GAME_STATUS.WIN:
			case GAME_STATUS.LOSE:
				// ブロック詠唱中の場合は除去
				if (blockPanelObj != null) {
					endBlockPanelObject();
				}

				// WIN and LOSE run once: divers are disabled, music stops, and the status is
				// parked at END. Further changes come from popup or button callbacks.
				diverManager.diver_manager.SetDiversDisableAll();

				// Win: clear bonus, stage clear bookkeeping, and a clear screen with tips and a
				// result button.
				if (GameStatus == GAME_STATUS.WIN) {
					//報酬ボーナス加算
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.ClearBonus();

					SingletonMonoBehaviour<MenuSystem>.Instance.StageCleard();

					GameObject bgm = (GameObject)Resources.Load("GameClear");
					GameObject box = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, bgm);

					if (RootViewController.aspect5x8)
					{
						MenuUtil.Scale(box, "clear_logo_v2/logo_rot/logo_img", 1.12f * RootViewController.fr, 1.12f * RootViewController.fr);
					}

					MenuUtil.SetLayer(box, bgm.layer);
					ButtonObject buttonObject = box.GetComponent<ButtonObject>();
					buttonObject.callBack = ButtonCallback;
					// Parameter 2 routes the clear screen's button to the result branch of
					// ButtonCallback.
					buttonObject.callBackParam = 2;
					buttonObject.enableBack();

					string title = null;
					string txt = null;
					SingletonMonoBehaviour<MenuSystem>.Instance.tips.GetTipsGameClear(out title, out txt);
					MenuUtil.LabelText(box, "tips/tips_labels/tips_title", title);
					MenuUtil.LabelText(box, "tips/tips_labels/tips_txt", txt);

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("GameClear");
				}
				else {
					// Lose: the first callback posts or offers the recording; the second moves a
					// stage number of 0 or below to 1, sends analytics, exits and sets END_WAIT.
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("GameClear", 1);	// 敗北ジングルを鳴らす
					enemy_manager.Win();
					uiManager.OpenPopupGameOver(() =>
					{
						LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;

						//記録中ならムービーを記録し終了
						if(LobiRecBridge.IsCapturing())
						{
							lobi.RecordStop();
							lobi.PostMovie(LobiWrapper.PostType.LOSE);
						}else
						{
							lobi.SeeThePlayVideos(false);
						}

						//音の再生
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

					}, ( ) =>
					{
						// Same fallback as in ButtonCallback: a stage number of 0 or less is
						// treated as stage 1, and the story is unlocked from the start.
						if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
						{
							SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;	//! NOTICE! 敗走クリアでは敗走を１ステージ目とする

							SingletonMonoBehaviour<EventManager>.Instance.Request("unlock_stg", 1, 0); //ストーリーを最初から開始できるようにする

							SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
						}

						if (SCAPI_Analystycs.enable)
						{
							MetapsAnalyticsScript.TrackEvent("PlayStage", "GameOver");
							AppsFlyerScript.TrackEvent("Play", "GameOver", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
							AppsFlyerScript.TrackEvent("PlayStage", "GameOver");
						}

						SingletonMonoBehaviour<GameSystem>.Instance.Exit();
						//終了待ち解除
						GameStatus = GAME_STATUS.END_WAIT;
					});
				}

				SingletonMonoBehaviour<SoundManager>.Instance.StopBGM();
				GameStatus = GAME_STATUS.END;
				break;

			//! [OverMatch Skill] Diver凸
			case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_START:
			{
				// Marks the goddess as used for this turn. She acts only while her skill's enemy
				// check passes, and an already started skill only counts down, without a cut-in.
				goddessManager.goddessSkill.skillActivateOneTurn = true;
				if (goddessManager.goddessSkill.IsCheckEnemyAlive())
				{
					GameStatus = GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT;
					if (!goddessManager.goddessSkill.IsSkillStarted())
					{
						goddessManager.goddessSkill.SetSkillStart(true);
						goddessManager.UseDiverAfterSkill(() =>
						{
							//! 追加攻撃で死亡する問題が有ったので先にゲームステータスコントロールを実装
							GameStatus = GAME_STATUS.BLOCK_CHECK;

							// The extra attack runs only if enemies remain; returning early also
							// skips GoddessCountdown for this use.
							if (goddessManager.addAttackReq)
							{
								if (!enemy_manager.CheckEnemyAlive())
								{
									return;
								}
								enemy_manager.GetTargetEnemyEstimateBegin();
								AttackEnemyGoddess(goddessManager.goddessSkill.GetAttackElement(), goddessManager.goddessSkill.GetAttackPoint());
							}

							if (!goddessManager.goddessSkill.IsSkillDiverStatus())
							{
								GoddessCountdown();
							}
						});
					}
					else
					{
						// A running skill skips the cut-in, updates the wait message and counts
						// down.
						GameStatus = GAME_STATUS.TURN_ADD;
						goddessManager.UpdateWaitMessage();
						goddessManager.NotCutinTurnActivate();
						GoddessCountdown();
					}
				}
				else
				{
					GameStatus = GAME_STATUS.TURN_ADD;
				}
				break;
			}
			//! [OverMatch Skill] EnemyAfter凸
			case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_START:
			{
				// Same flow as the diver-after case, but it returns to ENEMY_ATK_END.
				goddessManager.goddessSkill.skillActivateOneTurn = true;
				if (goddessManager.goddessSkill.IsCheckEnemyAlive())
				{
					GameStatus = GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT;
					if (!goddessManager.goddessSkill.IsSkillStarted())
					{
						goddessManager.goddessSkill.SetSkillStart(true);
						goddessManager.UseEnemyAfterSkill(() =>
						{
							if (!goddessManager.goddessSkill.IsSkillDiverStatus())
							{
							}
							goddessManager.UpdateWaitMessage();
							GameStatus = GAME_STATUS.ENEMY_ATK_END;
							GoddessCountdown();
						});
					}
					else
					{
						GameStatus = GAME_STATUS.ENEMY_ATK_END;
						goddessManager.UpdateWaitMessage();
						goddessManager.NotCutinTurnActivate();
						GoddessCountdown();
					}
				}
				else
				{
					GameStatus = GAME_STATUS.ENEMY_ATK_END;
				}
				break;
			}

			//! [OverMatch Skill] Diver前 敵後 表示待ち
			case GAME_STATUS.GODDESS_ATK_DIVER_AFTER_WAIT:
			// Held until the goddess callbacks write GameStatus.
			case GAME_STATUS.GODDESS_ATK_ENEMY_AFTER_WAIT:
				break;

			//! ディバのスキル攻撃中
			case GAME_STATUS.SKILL_ATK:
				// Polls the running skill each frame and maps its result to the next state. A
				// missing skill diver goes back to INPUT_PRE.
				if (diverManager.skillAttackDiver != null)
				{
					// スキル発動中
					Skill.RESULT result = diverManager.skillAttackDiver.UpdateSkill();
					switch (result)
					{
						case Skill.RESULT.IDLE:
							break;

						case Skill.RESULT.DIVER_ATK_RANDOM:
						{
							ComboCtx.All = false;
							// 再攻撃設定
							diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
							diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;
							diverManager.diver_manager.SetSkillAtk(false);
							GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
							break;
						}
						case Skill.RESULT.DIVER_ATK_RANDOM_ALL:
						{
							ComboCtx.All = true;
							diverManager.skillAttackDiverAttackCount = diverManager.skillAttackDiver.skill.AttackCount();
							diverManager.skillAttackDiverAttackPower = diverManager.skillAttackDiver.ChargePoint;
							diverManager.diver_manager.SetSkillAtk(false);
							GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
							break;
						}
						// Poison ends the skill here and sets b_used_skill directly before the
						// poison attack.
						case Skill.RESULT.DIVER_ATK_POISON:
						{
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							GameStatus = GAME_STATUS.BLOCK_ATTACK_POISON;

							b_used_skill = true;
							break;
						}
						case Skill.RESULT.DIVER_ATK_ALL:
						{
							ComboCtx.All = true;
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
							break;
						}
						case Skill.RESULT.DIVER_ATK:
						{
							ComboCtx.All = false;
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
							break;
						}
						case Skill.RESULT.FIELD:
						{
							// Field skills break blocks through BLOCK_DELETE_DIVER, with
							// skillBlockDeleteDiver selecting the skill formulas there.
							diverManager.skillAttackDiver.UpdateSkillField();
							GameStatus = GAME_STATUS.BLOCK_DELETE_DIVER;
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillBlockDeleteDiver = diverManager.skillAttackDiver;
							diverManager.skillAttackDiver =  null;
							break;
						}
						case Skill.RESULT.MOVE_BLOCK:
							// Skills that only move blocks go to the gravity check.
							GameStatus = GAME_STATUS.BLOCK_CHECK_TO_INPUT;
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							selList.Clear();
							break;
						case Skill.RESULT.DIRECT:
						case Skill.RESULT.END:
							// Direct and finished skills end without attacking and clear the
							// chain.
							GameStatus = GAME_STATUS.INPUT_PRE;
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							selList.Clear();
							break;
						case Skill.RESULT.END_DO_NOTHING:
							// The status is unchanged here; on the next frame skillAttackDiver is
							// null, so the state moves to INPUT_PRE.
							diverManager.diver_manager.SetSkillAtk(false);
							diverManager.skillAttackDiver = null;
							selList.Clear();
							break;
					}
				}
				else
				{
					GameStatus = GAME_STATUS.INPUT_PRE;
				}

				// Set on every SKILL_ATK frame, so the turn counts as a skill turn until INPUT_PRE
				// clears it.
				b_used_skill = true;
				break;

			// ■追加
			// コンティニュー不可
			case GAME_STATUS.LOSE_CONTINUE_DISABLE :
				// Continue is not allowed: the lose UI and a notice lead straight to LOSE.
				GameStatus = GAME_STATUS.POPUP_UI;
				uiManager.OpenLoseUI(() =>
				{
					uiManager.OpenPopupDisableContinue(() =>
					{
						GameStatus = GAME_STATUS.LOSE;

						stopAndPostMovie(LobiWrapper.PostType.LOSE);
					});
				});
				break;

			// ターンオーバーチェック
			case GAME_STATUS.TURN_OVER_CHECK :
				// Out of turns: savePlayData is cleared so quitting now deletes the resume data.
				GameStatus = GAME_STATUS.POPUP_UI;
				savePlayData = false;

				uiManager.OpenLoseUI(() =>
				{
					uiManager.OpenPopupTurnOver(() =>
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						GameStatus = GAME_STATUS.LOSE;

						stopAndPostMovie(LobiWrapper.PostType.LOSE);
					});
				});
				break;

			// UI待機
			case GAME_STATUS.POPUP_UI:
				// Idle until a popup callback writes GameStatus.
				break;

			// ■追加
			// <コンティニュー
			// <コンティニュー表示処理
			case GAME_STATUS.CONTINUE:
				// Stages numbered 0 or below skip the continue offer and lose directly.
				if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
				{
					GameStatus = GAME_STATUS.LOSE;
				}
				else
				{
					GameStatus = GAME_STATUS.POPUP_UI;
					uiManager.OpenLoseUI(() =>
					{
						GameStatus = GAME_STATUS.CONTINUE_YN_ST;
					});
				}
				break;

			// コンティニューYNを開く
			case GAME_STATUS.CONTINUE_YN_ST:
				// Accepting goes to the shop or to the reconfirm popup depending on the chosen
				// mode; declining leads to the give-up prompt.
				GameStatus = GAME_STATUS.POPUP_UI;
				uiManager.OpenPopupContinue(() =>
				{
					GameStatus = uiManager.selectedMode == GameFieldUIManager.ContinueMode.BuyDrop
					             ? GAME_STATUS.CONTINUE_DCSHOP_ST : GAME_STATUS.CONTINUE_RECONFIRM_ST;
				},() => 
				{
					GameStatus = GAME_STATUS.GIVE_UP_YN_ST;
				});
				break;

			// コンティニューYNチェック終了
			case GAME_STATUS.CONTINUE_YN_SERVER_CHECK:
				// Waits for the server. A failed result goes back to the continue offer, and this
				// frame ends without drawing.
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
					//! コンティニュー選択確定！
					selList.Clear();

					if (SCAPI_ShopContinue.Data.RESULT != (int)GameResultType.SUCCESS)
					{
						GameStatus = GAME_STATUS.CONTINUE;
						return;
					}
					else
					{
						// Success: full HP, 30 frames through WAIT_POPUP, then the gravity check,
						// with analytics, score and resume data updated.
						SetNextState(GAME_STATUS.BLOCK_CHECK_TO_INPUT, 30, GAME_STATUS.WAIT_POPUP);
						//ディバHPを全回復
						diverManager.diver_manager.SetHealPoint(diverManager.diver_manager.MaxHitpoint, false);

						uiManager.CloseLoseUI();

						if (SCAPI_Analystycs.enable)
						{
							// コンティニュー回数
							MetapsAnalyticsScript.TrackEvent("PlayStage", "ContinueCount");
							AppsFlyerScript.TrackEvent("Play", "Continue", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
							AppsFlyerScript.TrackEvent("PlayStage", "ContinueCount");
						}
						SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueCount++;

						// コンティニューシグナルを送信
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.Continue();
						SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
						SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
						// コンティニュー時にデータをリセット
						SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.ScoreReset();

						// リトライIPログを送る
						SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.PutContinueLog();

						//エクストラターン中なら敵ターン開始から再開する
						if (enemy_atk_manager.ExtraTurn > 0) {
							// A continue during an extra turn resumes at the enemy turn instead of
							// input, and the wait ends at once.
							enemy_atk_manager.ExtraTurn--;
							enemy_manager.EnemyWaveCountLocal++;
							GameStatusNext = GAME_STATUS.ENEMY_ATK_CHECK_PRE;
							GameWaitCount = 0;
						}
					}
				}
				break;

			// コンティニューを終了, ギブアップを終了の遷移
			case GAME_STATUS.GIVE_UP_YN_ST:
				// Giving up goes to LOSE and posts any recording; cancelling reopens the continue
				// offer.
				GameStatus = GAME_STATUS.POPUP_UI;

				uiManager.OpenPopupGiveUp(() =>
				{
					GameStatus = GAME_STATUS.LOSE;

					stopAndPostMovie(LobiWrapper.PostType.LOSE);
				}, () =>
				{
					GameStatus = GAME_STATUS.CONTINUE_YN_ST;
				});
				break;

			// コンティニュー再確認
			case GAME_STATUS.CONTINUE_RECONFIRM_ST:
				// Confirming spends a ticket or drops and sends the matching server request before
				// the server check; cancelling reopens the continue offer.
				GameStatus = GAME_STATUS.POPUP_UI;

				uiManager.OpenPopupContinueConfirm(() =>
				{
					GameStatus = GAME_STATUS.CONTINUE_YN_SERVER_CHECK;

					switch (uiManager.selectedMode)
					{
						case GameFieldUIManager.ContinueMode.UseItem:
							SaveData.ItemInfo info = SaveData.FindItem((int)ShopItemID.CONTINUE_TICKET);
							SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE, info.ID, 1);
							SaveData.SubItem((int)ShopItemID.CONTINUE_TICKET, 1);
							break;

						case GameFieldUIManager.ContinueMode.UseDrop:
							SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_CONTINUE);
							SaveData.SubDC(1);
							break;
					}
					SaveData.Save();
				}, () =>
				{
					GameStatus = GAME_STATUS.CONTINUE_YN_ST;
				});
				break;

			// DCショップ
			case GAME_STATUS.CONTINUE_DCSHOP_ST:
				// Opens the shop. Its close callback returns to the continue offer after 30 frames
				// of WAIT_POPUP, which then destroys the popup.
				GameObject shop_obj = (GameObject)Resources.Load("menu_dc_shop_root");
				popup_dcshop = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_Center_Center, shop_obj);
				MenuUtil.SetLayer(popup_dcshop, shop_obj.layer);

				MenuDCShopRoot col = popup_dcshop.GetComponent<MenuDCShopRoot>();
				if (col != null) {
					col.callBack = delegate(int _, int __) {
						SetNextState(GAME_STATUS.CONTINUE_YN_ST, 30, GAME_STATUS.WAIT_POPUP);

						MenuUtil.SetBool(popup_dcshop, null, "switch", false);
										
						// キャンセルボタンＳＥ再生主
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					};
					col.callBackParam = (int)GAME_STATUS.CONTINUE_DCSHOP;
				}
				MenuUtil.SetBool(popup_dcshop, null, "switch", true);

				GameStatus = GAME_STATUS.CONTINUE_DCSHOP;
				break;

			case GAME_STATUS.CONTINUE_DCSHOP:
				break;

			// 入力前に少し待たせる
			case GAME_STATUS.INPUT_PRE_WAIT:
				// Turn-start OD heals and effects wait until no life particle is in flight.
				if ( 0 < lifeChargeDelegateCount ) {
					break;
				}

				odSkillManager.Invoke<Heal_PercentageValue>( OverDiveSkillTiming.TurnStart, 0 );
				odSkillManager.Invoke<Heal_FixedValue>( OverDiveSkillTiming.TurnStart, 0 );

				GNOD_GemMulti_Base.Invoke( odSkillManager );
				odSkillManager.InvokeEffect(OverDiveSkillTiming.TurnStart);
				GameStatus = GAME_STATUS.INPUT_PRE;
				break;
		}

		DrawUpdate();
	}

	void DrawUpdate()
	{
		// Runs on every frame, including stopped ones: gem drawing, the chain line, then gimmick
		// drawing.
		GemManager.DrawUpdate();

		gemLine.BeginPoint();
		// A segment is drawn only between consecutive entries that are both connected and
		// adjacent.
		for(int s_idx=1;s_idx<selList.Count;s_idx++) {
			// 選択の間にあるものが抜け番ならつながっていないことにする。
			if( selList[s_idx-1].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT)
			 && selList[s_idx  ].Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT)) {
				int x0 = selList[s_idx-1].GetX();
				int y0 = selList[s_idx-1].GetY();
				int x1 = selList[s_idx  ].GetX();
				int y1 = selList[s_idx  ].GetY();
				if( Mathf.Abs(x0-x1)<=1 && Mathf.Abs(y0-y1)<=1) {
					gemLine.SetPoint(GemManager.fieldBlocks[x0, y0].position3D, GemManager.fieldBlocks[x1, y1].position3D);
				}
			}
		}
		gemLine.EndPoint();
		gemLineMask.SetMesh(gemLine.GetMesh());

		switch (GameStatus)
		{
			// Gimmick drawing is skipped before the field exists.
			default:
				// ステージギミック演出更新
				stageGimmickManager.DrawUpdateMoveField();
				break;

			// DrawUpdateから
			case GAME_STATUS.NONE:
			case GAME_STATUS.FIELD_MAKE:
			case GAME_STATUS.BLOCK_START_FIRST:
				break;
		}
	}

	/// <summary>
	/// Plays the shuffle animation and sound and starts SHUFFLE for c_shuffle_total_count frames,
	/// after which after_status follows.
	/// </summary>
	void nextStatusShuffle(GAME_STATUS after_status, bool is_skill = false)
	{
		GameObject effect = GameObject.Find("Effect_shuffle");
		Animator anim = effect.GetComponent<Animator>();
		anim.SetTrigger("start");

		//　シャッフル音を鳴らす
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("InGame", (int)SoundManager.InGameSE.SHUFFLE);
		SetNextState(after_status, c_shuffle_total_count, GAME_STATUS.SHUFFLE);
		shuffle_row_index = 0;
		b_skill_shuffle = is_skill;
	}

	/// <summary>
	/// Shuffles for a skill, reusing the current ignoreElemList, and returns to INPUT_PRE.
	/// </summary>
	public void ShuffleBySkill()
	{
		//! ■スキルをフラグから検索する
		bool isSkill = true;
		nextStatusShuffle(GAME_STATUS.INPUT_PRE, isSkill);
	}

	/// <summary>
	/// Stores the list by reference; later shuffles keep using it.
	/// </summary>
	public void Shuffle(List<ELEMENT> ignoreElementList)
	{
		ignoreElemList = ignoreElementList;
		nextStatusShuffle(GAME_STATUS.INPUT_PRE);
	}

	/// <summary>
	/// Saves resume data, except for ranking stages that are out of turns. After 80 frames it goes
	/// to the turn-over, continue or no-continue flow.
	/// </summary>
	void nextStatusContinue()
	{
		if (RestTurn() > 0 || SingletonMonoBehaviour<GlobalParamObject>.Instance.SpecialStageType != (int)StageType.Ranking)
		{
			SingletonMonoBehaviour<GameSystem>.Instance.playData.WriteData();
			SingletonMonoBehaviour<GameSystem>.Instance.playData.Suspend();
		}

		// Being out of turns takes priority over the continue setting.
		if (TurnRule() && RestTurn() <= 0)
		{
			SetNextState(GAME_STATUS.TURN_OVER_CHECK, 80, GAME_STATUS.WAIT);
		}
		else if (SingletonMonoBehaviour<GlobalParamObject>.Instance.GameContinueEnable)
		{
			SetNextState(GAME_STATUS.CONTINUE, 80, GAME_STATUS.WAIT);
		}
		else
		{
			SetNextState(GAME_STATUS.LOSE_CONTINUE_DISABLE, 80, GAME_STATUS.WAIT);
		}
	}

	/// <summary>
	/// Sets the state directly; the wait is loaded into GameWaitCount without going through WAIT.
	/// </summary>
	void nextStatusGoddessCutIn(GAME_STATUS next_status)
	{
		GameStatus		= next_status;
		GameWaitCount	= c_cutInGoddessTime;
	}

	/// <summary>
	/// Leader skills react to the goddess while she has turns. When the countdown reaches 0 she
	/// disappears, and the grid and bottom row are restored.
	/// </summary>
	void GoddessCountdown()
	{
		if (goddessManager.lastTurn > 0) {
			diverManager.leaderSkill.Invoke<GoddessPresent>(cb => cb.Present());
		}

		goddessManager.Countdown();
		if (goddessManager.lastTurn <= 0)
		{
			goddessManager.Disappear(() =>
			{
				CreateBgMesh();
				SetDefailtValidBottomIndex();
			});
		}
	}

	/// <summary>
	/// ギミック表示を終了処理
	/// </summary>
	void endBlockPanelObject()
	{
		// Destroys the trap popup and resets the tap counter; callers check that blockPanelObj is
		// not null.
		Destroy(blockPanelObj.gameObject);
		blockPanelObj = null;
		blockPanelCounter = 0;
		blockPanelEnable = false;
	}

	/// <summary>
	/// Only in INPUT: clears MARKED on rows 0 to 7, empties the chain and, if a touch is active,
	/// cancels it and runs one extra UpdateGameField before the caller opens its popup.
	/// </summary>
	void selectBlockCancel()
	{
		if (GameStatus == GAME_STATUS.INPUT)
		{
			for (int y = 0; y < 8; y++)
			{
				for (int x = 0; x < 7; x++)
				{
					GemManager.fieldBlocks[x, y].Clear(BlockObject.FIELD_STATUS.MARKED);
				}
			}
			selList.Clear();
			
			if( InputManager.Touch ) {
				InputManager.Cancel();
				UpdateGameField();
			}
		}	
	}



	/// <summary>
	/// Input is read only in INPUT with gem touch enabled; otherwise it is cancelled each frame.
	/// Outside in-game events, the whole field updates; during other events only divers update.
	/// </summary>
	void Update()
	{
		//デバッグ用：インスペクタで指定した位置のブロックを移動する
		if (MoveBlockTest)
		{
			GemManager.SetPositionBlockObject(posX, posY, MoveBlockPosition);
		}

		if (!StartReady) return;

		DispDiagram();

		// The diagram is refreshed even while GameSystem is inactive.
		if (!SingletonMonoBehaviour<GameSystem>.Instance.IsActive())
		{
			return;
		}

		if (GameStatus == GAME_STATUS.INPUT)
		{
			if (SingletonMonoBehaviour<GameSystem>.Instance.GemTouch)
			{
				InputManager.UpdateSelf();
			}
			else
			{
				InputManager.Cancel();
			}
		}
		else
		{
			InputManager.Cancel();
		}

		if (!SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() || SingletonMonoBehaviour<GameSystem>.Instance.InGameEvent)
		{
			UpdateGameField();
		}
		else if (SingletonMonoBehaviour<GameSystem>.Instance.IsEvent())
		{
			if (diverManager.diver_manager != null)
			{
				diverManager.diver_manager.update();
			}
		}
	}

	/// <summary>
	/// Removes combo labels from unconnected blocks, keeping those of enhanced MULTIs, and removes
	/// connect labels from non-MULTI blocks other than selLatest; null removes them all.
	/// </summary>
	void calcBlockComboCheck(BlockObject selLatest)
	{
		for (int y = 0; y < 9; y++) {
			for (int x = 0; x < 7; x++) {
				BlockObject block = GemManager.fieldBlocks[x, y];
				if (ELEMENT.MULTI == block.element) {
					if (block.specialPow > ComboCtx.ComboDefaultPow) {
						continue;
					}
					if (!block.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && block.combo_number != null) {
						GameObject.Destroy(block.combo_number);
						block.combo_number = null;
					}
				}
				else {
					if (!block.Test(BlockObject.BLOCK_STATUS.BLOCK_CONNECT) && block.combo_number != null) {
						GameObject.Destroy(block.combo_number);
						block.combo_number = null;
					}
					if (selLatest != block && block.connect_number != null) {
						GameObject.Destroy(block.connect_number);
						block.connect_number = null;
					}
				}
			}						
		}
	}

	//! コンボボーナス計算
	void CalcBlockComboDamage(out int dmg, out int heal)
	{

		// Computes the preview damage and heal for the current ComboCtx. It also fills each
		// diver's ChargePointEstimate and active elements, and stores the result for critical
		// prediction.
		float dmgRate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateGem;
		float dmgRateC = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;

		int rdmg = 0;
		int rheal = 0;

		diverManager.diver_manager.ClearChargePointEstimate(true);
		diverManager.diver_manager.BeginDiversActiveElement();

		ComboCtx.ResetElementCount();

		float extraComboRate = 0f;
		// Counts gems per element, skipping non-gems and blocks in a void field. Enhanced MULTIs
		// add their specialPow to extraComboRate.
		foreach (ComboInfo comboInfo in ComboCtx.ComboInfoList) {
			foreach (BlockObject block in comboInfo.blocks) {
				if (!ElementUtil.IsGem(block.element)) {
					continue;
				}

				// 女神妨害の影響
				if( enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()) ) {
					continue;
				}
				ComboCtx.ElementCount[(int)block.element]++;
				if (block.element == ELEMENT.MULTI && block.specialPow > ComboCtx.ComboDefaultPow) {
					extraComboRate += block.specialPow;
				}
			}
		}

		// 女神のエレメント
		int ElementGoddess = (int)(goddessManager.InGameGoddess() ? GetNowSetGoddessElement() : ELEMENT.NONE);		

		// Any-element mode: every diver is charged from the five attack element counts combined,
		// scaled by the goddess rate.
		if( IsCalcDamageAnyElement() )
		{
			int iComboCountAll = 0;
			for (int i = 0; i <= 4; i++) {
				iComboCountAll += ComboCtx.ElementCount[i];
				diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
			}
			if( 0 < iComboCountAll )
			{
				// 属性に対するダメージ
				float goddessRate = goddessManager.goddessSkill.GetRate();
				List<int> actedDiverIndex = new List<int>();
				diverManager.diver_manager.GetDiversIndexAll(ref actedDiverIndex);
				foreach(var did in actedDiverIndex )
				{
					var diver	= diverManager.diver_manager.Diver(did);
					float addRate = RateUpSkill.AtkRate(diver.Element, diver.DiverType);
					// Example: power 100, rate 0.1 and 6 gems in total give 150 before addRate and
					// the goddess rate.
					int point = (int)(diver.AttackPower * (1 + (dmgRate * (iComboCountAll - 1))) * addRate * goddessRate);

					// 女神の属性ならダメージアップ
					if (ElementGoddess == (int)diver.Element || ElementGoddess == (int)GODDESS_ALL_ELEMENT) {
						point = goddessManager.GetEighteenPowerUpDamage(point);
					}

					// ChargePointEstimate per diver drives the preview; rdmg is the shown total,
					// and positive OD results replace that running total.
					diver.ChargePointEstimate += point;
					rdmg	+= point;

					// ODスキル(DiverStatusUp_FixedValue_Attack、DiverStatusUp_PercentageValue_Attack)
					int fix_pow = odSkillManager.Invoke<DiverStatusUp_FixedValue_Attack>( s => s.targetDiverIndex == did, rdmg);
					if( fix_pow > 0 ) {
						rdmg = fix_pow;
					}
					int ratio_pow = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Attack>( s => s.targetDiverIndex == did, rdmg);
					if( ratio_pow > 0 ) {
						rdmg = ratio_pow;
					}
				}
			}

			// 回復
			if (0 < ComboCtx.ElementCount[5]) {
				// Index 5 holds the heal count in both branches; heals are Healpoint × (1 + rate ×
				// (count - 1)).
				rheal	+= (int)(diverManager.diver_manager.Healpoint * (1 + (dmgRate * (ComboCtx.ElementCount[5] - 1))));
								// ODスキル(HealStatusUp_FixedValue、HealStatusUp_PercentageValue)
				int fix_heal	= odSkillManager.Invoke<DiverStatusUp_FixedValue_Heal>(rheal);
				if( fix_heal > 0 ) {
					rheal	= fix_heal;
				}
				int ratio_heal	= odSkillManager.Invoke<DiverStatusUp_PercentageValue_Heal>(rheal);
				if( ratio_heal > 0 ) {
					rheal	= ratio_heal;
				}
			}

		}else
		{
			// Per-element mode: index 5 is the heal, and indices 0 to 4 charge the divers whose
			// main or sub element matches.
			for (int i = 0; i < 6; i++)
			{
				if (0 < ComboCtx.ElementCount[i])
				{
					if (i == 5)
					{
						rheal	+= diverManager.LeaderHealRate((int)(diverManager.diver_manager.Healpoint * (1 + (dmgRate * (ComboCtx.ElementCount[i] - 1)))));
										// ODスキル(HealStatusUp_FixedValue、HealStatusUp_PercentageValue)
						int fix_heal	= odSkillManager.Invoke<DiverStatusUp_FixedValue_Heal>(rheal);
						if( fix_heal > 0 ) {
							rheal	= fix_heal;
						}
						int ratio_heal	= odSkillManager.Invoke<DiverStatusUp_PercentageValue_Heal>(rheal);
						if( ratio_heal > 0 ) {
							rheal	= ratio_heal;
						}
					}else
					{
						List<int> list_diver = new List<int>();
						List<int> list_diver_sub = new List<int>();
						diverManager.diver_manager.GetDiversIndex((ELEMENT)i, ref list_diver, ref list_diver_sub);
						foreach(var did in list_diver )
						{
							var diver	= diverManager.diver_manager.Diver(did);
							float addRate = RateUpSkill.AtkRate(diver.Element, diver.DiverType);
							int point = (int)(diver.AttackPower * (1 + (dmgRate * (ComboCtx.ElementCount[i] - 1))) * addRate);
							// 女神の属性ならダメージアップ
							if (ElementGoddess == i || ElementGoddess == (int)GODDESS_ALL_ELEMENT) {
								point = goddessManager.GetEighteenPowerUpDamage(point);
							}

							diver.ChargePointEstimate += point;
							rdmg	+= point;
							// ODスキル(DiverStatusUp_FixedValue_Attack、DiverStatusUp_PercentageValue_Attack)
							int fix_pow = odSkillManager.Invoke<DiverStatusUp_FixedValue_Attack>( s => s.targetDiverIndex == did, rdmg);
							if( fix_pow > 0 ) {
								rdmg = fix_pow;
							}

							int ratio_pow = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Attack>( s => s.targetDiverIndex == did, rdmg);
							if( ratio_pow > 0 ) {
								rdmg = ratio_pow;
							}
						}

						foreach(var did in list_diver_sub )
						{
							var diver	= diverManager.diver_manager.Diver(did);
							float addRate = RateUpSkill.AtkRate(diver.ElementSub, diver.DiverType);
							int point = (int)(diver.AttackPower * (1 + (dmgRate * (ComboCtx.ElementCount[i] - 1))) * addRate);
							// 女神の属性ならダメージアップ
							if (ElementGoddess == i || ElementGoddess == (int)GODDESS_ALL_ELEMENT) {
								point = goddessManager.GetEighteenPowerUpDamage(point);
							}

							diver.ChargePointEstimate += point;
							rdmg	+= point;
							// ODスキル(DiverStatusUp_FixedValue_Attack、DiverStatusUp_PercentageValue_Attack)
							int fix_pow = odSkillManager.Invoke<DiverStatusUp_FixedValue_Attack>( s => s.targetDiverIndex == did, rdmg);
							if( fix_pow > 0 ) {
								rdmg = fix_pow;
							}

							int ratio_pow = odSkillManager.Invoke<DiverStatusUp_PercentageValue_Attack>( s => s.targetDiverIndex == did, rdmg);
							if( ratio_pow > 0 ) {
								rdmg = ratio_pow;
							}
						}
					}
					// Only elements with at least one gem become active for the divers.
					diverManager.diver_manager.SetDiversActiveElement((ELEMENT)i);
				}
			}
		}

		diverManager.diver_manager.EndDiversActiveElement();

		// During a skill, the face icon of the skill's block-delete diver is highlighted.
		if (b_used_skill)
		{
			if (diverManager.skillBlockDeleteDiver != null)
			{
				SetSkillFaceIcon(diverManager.diver_manager.DiverIndex(diverManager.skillBlockDeleteDiver));
			}
		}
		// Enhanced multis raise both totals. Damage 200 with dmgRateCombo 0.5 and extraComboRate 2
		// gains 200 and becomes 400.
		rdmg	+= (int)(rdmg * dmgRateC * extraComboRate);
		rheal	+= (int)(rheal * dmgRateC * extraComboRate);

		dmg		= rdmg;
		heal	= rheal;

		// ※ダメージのクリティカル判定のためにここで入れる
		CriticalAtk.predictionDmg = dmg;
	}

	/// <summary>
	/// Splits selList into ComboCtx groups, then refreshes the damage preview, enemy targeting and
	/// the counter UI. Every chain change calls this.
	/// </summary>
	public void CalcBlockCombo(){

		ComboCtx.Reset();

		// Empty chain: labels and estimates are cleared and combo leader checks reset; nothing
		// else runs.
		if (selList.Count <= 0) {
			calcBlockComboCheck(null);

			// 回復だけクリアされないのでここで呼んでおく
			diverManager.diver_manager.ClearChargePointEstimate(false);
			diverManager.leaderSkill.Invoke<ComboRate>(cb => cb.ResetComboCheck());
			return;
		}

		bool hasMulti = false;
		int extraComboRate = 0;

		ComboInfo tempInfo = new ComboInfo();

		// On a skill turn the whole chain becomes one group with element NONE, and the damage
		// preview and counter UI are not updated.
		if( b_used_skill ) {
			tempInfo.element = ELEMENT.NONE;
			tempInfo.num = selList.Count;
			foreach (BlockObject block in selList) {
				tempInfo.blocks.Add(block);
			}
			ComboCtx.ComboInfoList.Add(tempInfo);
		}else {
		// MULTI blocks split the chain. R R M B B gives [R R] with element R and num 2, then [M B
		// B] with element B, num 2 and multi_level taken from M. A leading MULTI first adds an
		// empty group with element MULTI.
		ELEMENT lastElement = selList[0].element;

		foreach (BlockObject block in selList) {
			if (block.element == ELEMENT.MULTI) {
				hasMulti = true;

				// 女神「全滅の無」の影響下でなければ強化マルチを加算する
				if( !enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()) ) {
					extraComboRate += block.specialPow;
				}

				tempInfo.element = lastElement;
				ComboCtx.ComboInfoList.Add(tempInfo);
				tempInfo = new ComboInfo();

				tempInfo.blocks.Add(block);
				if( !enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()) ) {
					tempInfo.multi_level = block.specialPow;
				}
				lastElement = ELEMENT.NONE;

				// Enhanced MULTIs without a label get a combo label at their cell.
				if (block.combo_number == null && block.specialPow - ComboCtx.ComboDefaultPow > 0) {
					GameObject tmpOb = NGUITools.AddChild(SingletonMonoBehaviour<GameSystem>.Instance.Panel_BottomLeft, EffectManager.PfEffect[3]);
					MenuUtil.SetLayer(tmpOb, EffectManager.PfEffect[3].layer);
					MenuUtil.SetTrigger(tmpOb, null, "start");
					MenuUtil.LabelText(tmpOb, "combo_num", string.Empty);
					tmpOb.transform.localPosition = gp.getLocalPosition(block.GetX(), block.GetY());
					block.combo_number = tmpOb;
				}
			}
			else {
				// 女神「全滅の無」の影響下なら属性数は加算しない
				if( !enemy_atk_manager.IsVoidField(block.GetX(), block.GetY()) ) {
						tempInfo.num++;
				}

				tempInfo.blocks.Add(block);
				lastElement = block.element;
			}
		}

		tempInfo.element = lastElement;
		ComboCtx.ComboInfoList.Add(tempInfo);

		int dmg;
		int heal;

		CalcBlockComboDamage(out dmg, out heal);
		diverManager.diver_manager.HealPointEstimate = heal;
		// The combo rate shown is 1 + extraComboRate × dmgRateCombo: 3 and 0.5 give the label
		// x2.5.
		float combo_rate = 1.0f + extraComboRate * SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
		if (count_connect != null)
		{
			// The counter UI is updated only in INPUT and only when the chain length has changed.
			if (GameStatus == GAME_STATUS.INPUT)
			{
				// マルチ
				if (hasMulti)
				{
					if (extraComboRate > 0)
					{
						m_AnimatorCountConnect.SetBool("get_multi", true);
					}
					else
					{
						m_AnimatorCountConnect.SetBool("get_multi", false);
					}
					// With a MULTI in the chain, every enemy is targeted if any damage is
					// predicted.
					enemy_manager.SelectTargetAll(0 < dmg ? true : false);
				}
				else
				{
					m_AnimatorCountConnect.SetBool("get_multi", false);
					enemy_manager.SelectTargetAll(false);
				}

				int work = selList.Count;
				bool is_connect_count_change_flag				= (count_connect_num != work) ? true : false;
				count_connect_num								= work;
				if( is_connect_count_change_flag )
				{
					BlockObject last_block						= selList[selList.Count - 1];
					MenuUtil.LabelText(count_connect, "Label_count", count_connect_num.ToString());

					// The total shows damage in white or heal in green. When both exist, the last
					// linked gem decides: a LIFE gem shows the heal.
					if( dmg == 0 && heal == 0 ) {
						MenuUtil.LabelText(count_connect, "Label_total", string.Empty);
					} else if( dmg != 0 && heal != 0 ) {
						if( last_block.element == ELEMENT.LIFE ) {
							MenuUtil.LabelTextColor(count_connect, "Label_total", heal.ToString(), Color.green);
						} else {
							MenuUtil.LabelTextColor(count_connect, "Label_total", dmg.ToString(), Color.white);
						}
					} else if( dmg != 0 ) {
						MenuUtil.LabelTextColor(count_connect, "Label_total", dmg.ToString(), Color.white);
					} else {
						MenuUtil.LabelTextColor(count_connect, "Label_total", heal.ToString(), Color.green);
					}

					if (0 < ComboCtx.ComboInfoList.Count) {
						if( extraComboRate != 0 ) {
							MenuUtil.LabelText(count_connect, "Combo/Label_Combo", "x" + combo_rate.ToString("f1"));
						} else {
							MenuUtil.LabelText(count_connect, "Combo/Label_Combo", string.Empty);
						}
					} else {
						MenuUtil.LabelText(count_connect, "Combo/Label_Combo", string.Empty);
					}

					m_AnimatorCountConnect.SetInteger("get_gem", count_connect_num);
					m_AnimatorFrameGauge.SetInteger("gem_count", count_connect_num);

					// The gauge is colored only up to 18 gems, matching the 18 slots collected in
					// Awake.
					if( count_connect_num <= 18 ) {
						for( int idx = 0; idx < count_connect_num; idx++ ) {
							Color elm		= SingletonMonoBehaviour<GlobalParamObject>.Instance.ElementGaugeColors[(int)selList[idx].element];
							frame_gauge_w[idx*2].color   = elm;
							frame_gauge_w[idx*2+1].color = elm;
						}
					}
				}
			}
		}
			// Combo leader skills check the new chain after the preview, on non-skill turns.
			diverManager.leaderSkill.Invoke<ComboRate>(cb => cb.ComboCheck());
		}
	}

	bool isNotCountTurn()
	{
		return 
			goddessManager.skipEnemyAttackReq || (b_used_skill == true);
	}

	/// <summary>
	/// True while the goddess has requested that enemy attacks be skipped; ENEMY_ATK_CHECK clears
	/// the request when it uses it.
	/// </summary>
	bool isSkipEnemyAttack() {
		return goddessManager.skipEnemyAttackReq;
	}

	/// <summary>
	/// Same as b_used_skill; see that field for what a skill turn skips.
	/// </summary>
	bool isSkillTurn()
	{
		return (b_used_skill == true);
	}

	#endregion

	#region Turn Configuration

	/// <summary>
	/// A positive gameTurn in the map info makes the stage turn-limited.
	/// </summary>
	bool TurnRule()
	{
		int turn = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
		return (turn > 0 ? true : false);
	}

	/// <summary>
	/// Turns left, not below 0: gameTurn 30 with 27 turns used gives 3.
	/// </summary>
	int RestTurn()
	{
		int turn = SingletonMonoBehaviour<GameSystem>.Instance.mapData.Info.gameTurn;
		return Mathf.Max((turn - enemy_manager.EnemyTotalTurn), 0);
	}

	/// <summary>
	/// Writes the remaining turns to the label created by Initialize for turn-limited stages.
	/// </summary>
	void SetTurn()
	{
		if (wave_turn_num != null)
		{
			MenuUtil.LabelText(wave_turn_num, null, RestTurn().ToString());
		}
	}

	/// <summary>
	/// Shows the wave banner as count/countMax, for example 2/5. Extra waves blank the main text,
	/// use the ex trigger and return true so the caller freezes; other waves play the wave sound
	/// and return false.
	/// </summary>
	bool SetWave(int count, int countMax, bool isBoss, bool extra)
	{
		SetTurn();
		if (extra)
		{
			MenuUtil.LabelText(battleTextRoot, "BATTLE_txt", string.Empty);
			MenuUtil.LabelText(battleNum, null, string.Format("{0}/{1}", count, countMax));
			MenuUtil.SetTrigger(battleTextRoot, null, "panel_ex");
			return true;
		}

		MenuUtil.LabelText(battleTextRoot, "BATTLE_txt", string.Format("{0}/{1}", count, countMax));
		MenuUtil.LabelText(battleNum, null, string.Format("{0}/{1}", count, countMax));
		if (isBoss) {
			MenuUtil.SetTrigger(battleTextRoot, null, "panel_boss");
		}
		else {
			MenuUtil.SetTrigger(battleTextRoot, null, "panel_wave");
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("InGame", (int)SoundManager.InGameSE.MOVED_WAVE);
		return false;
	}

	#endregion


	/// <summary>
	/// Button handler. param 0 carries debug shortcuts and is ignored once the game has ended, 1
	/// exits, and 2 goes to the result screen; 1 and 2 run once, blocked by END_WAIT.
	/// </summary>
	void ButtonCallback(int idx, int param)
	{
		if (param == 0)
		{
			// With the debug flags: an instant win during input, or an attack that brings enemy
			// life down through BLOCK_ATTACK_NOW.
			if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.GAME_CLEAR))
			{
				if(GameStatus == GAME_STATUS.INPUT) {
					GameStatus = GAME_STATUS.WIN;
					return ;
				}
			}
			if (SaveData.TestDebugFlag(SaveData.DEBUG_FLAG.ENEMY_BREAK))
			{
				//デバッグ用を数点加筆
				enemy_manager.DebugEnemyLife(1);
				diverManager.diver_manager.Diver(0).ChargePoint = 100;
				ComboCtx.All = true;
				GameStatus = GAME_STATUS.BLOCK_ATTACK_NOW;
				return;
			}
		}

		if (GameStatus == GAME_STATUS.END && param == 0) return;

		// A stage number of 0 or less is moved to stage 1, and the story is unlocked from the
		// start.
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo <= 0)
		{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = 1;	//! NOTICE! 敗走クリアでは敗走を１ステージ目とする

			SingletonMonoBehaviour<EventManager>.Instance.Request("unlock_stg", 1, 0); //ストーリーを最初から開始できるようにする

			SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = 0;
		}

		if (param == 0)
		{
		}
		else if (param == 1)
		{
			// Exit: analytics, leaving the game, END_WAIT, then the OK sound.
			if (GameStatus != GAME_STATUS.END_WAIT)
			{
				if (SCAPI_Analystycs.enable)
				{
					MetapsAnalyticsScript.TrackEvent("PlayStage", "ClearCount");
					AppsFlyerScript.TrackEvent("Play", "Clear", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
					AppsFlyerScript.TrackEvent("PlayStage", "ClearCount");
				}

				SingletonMonoBehaviour<GameSystem>.Instance.Exit();
				//終了待ち解除
				GameStatus = GAME_STATUS.END_WAIT;

				//エンドボタンの音の再生
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		else if (param == 2)
		{
			// Result: if scores count, the score may be the sum of the puzzle score and bonus
			// entries; otherwise it is set to 0 and any recording is posted as a win. The result
			// screen opens after an optional score log upload.
			if (GameStatus != GAME_STATUS.END_WAIT)
			{
				// リザルトページのボタンはリザルトに移行させるしスコア制限に引っかかったスコアだと表示しないとしてtrueでサーバーに送ります
				if (SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.IsScoreOn())
				{
					// Setting this keeps OnDestroy from stopping the recording.
					canContinueRec = true;

					if(SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.UseNewScore())
					{
						SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score = 
							SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScore
								.Select(d=>d.Value).Sum()
							+ SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.GetPuzzleScoreBonus
								.Select(d=>d.Value).Sum();
					}
				}
				else
				{
					//倍率変わってマイナスなるかもしれないので初期化しておく
					SingletonMonoBehaviour<GameSystem>.Instance.playScore.ScoreInfo.score = 0;

					//AWAKEの事だとスコアに影響が出ないのでこちらで行います
					stopAndPostMovie(LobiWrapper.PostType.WIN);
				}

				if (SCAPI_Analystycs.enable)
				{
					MetapsAnalyticsScript.TrackEvent("PlayStage", "ClearCount");
					AppsFlyerScript.TrackEvent("Play", "Clear", SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo);
					AppsFlyerScript.TrackEvent("PlayStage", "ClearCount");
				}

				// With log monitoring, the result screen opens only after the ranking score log
				// coroutine finishes.
				if (SingletonMonoBehaviour<GameSystem>.Instance.playScore.IsLogMonitor())
				{
					if(SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.UseNewScore())
					{
						StartCoroutine(SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.RequestRankingScoreLog(()=> {
							SingletonMonoBehaviour<GameSystem>.Instance.Result();
					    }));
					}else
					{
						StartCoroutine(SingletonMonoBehaviour<GameSystem>.Instance.playScore.RequestRankingScoreLog(()=> {
								SingletonMonoBehaviour<GameSystem>.Instance.Result();
						}));
					}

				}else
				{
					SingletonMonoBehaviour<GameSystem>.Instance.Result();
				}

				//終了待ち解除
				GameStatus = GAME_STATUS.END_WAIT;

				//リザルトボタンの音の再生
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
	}

	/// <summary>
	/// A positive delay queues the event for UpdateGameField; a delay of 0 or less calls cbe at
	/// once, so a null callback is only safe with a positive delay.
	/// </summary>
	public void SetEvent(callbackEvent cbe, int param, int delayCount, bool seqStop = true)
	{
		if (delayCount > 0)
		{
			GameFieldEvent wk = new GameFieldEvent();
			wk.delayCount = delayCount;
			wk.callBack = cbe;
			wk.param = param;
			wk.seqStop = seqStop;
			gameEvent.Add(wk);
		}
		else
		{
			cbe(param);
		}
	}

	public int GetValidBottomIndex()
	{
		return valid_bottom_index;
	}

	/// <summary>
	/// Sets the lowest row used by IsRange and the touch checks.
	/// </summary>
	public void SetValidBottomIndex(int index)
	{
		valid_bottom_index = index;
	}

	public void SetDefailtValidBottomIndex()
	{
		valid_bottom_index = c_default_valid_bottom;
	}

	public void SetGoddessValidBottomIndex()
	{
		valid_bottom_index = c_goddess_valid_bottom;
	}

	/// <summary>
	/// Forwards an enemy death to the goddess skill, if one is set.
	/// </summary>
	public void NotifyDeadGoddess(int target_index)
	{
		if (goddessManager.goddessSkill != null)
		{
			goddessManager.goddessSkill.EnemyDead(target_index);
		}
	}

	/// <summary>
	/// Without bForce, the object is touched only when the saved flag differs from the last applied
	/// state.
	/// </summary>
	public void DispDiagram(bool bForce = false)
	{
		bool isDispFlag	= !SaveData.TestFlag(SaveData.SYSTEM_FLAG.HIDE_ATB);
		if( !bForce ) {
			if( dispDiagram != isDispFlag ) {
				dispDiagram = isDispFlag;
				diagram.SetActive(dispDiagram);
			}
		}
		else {
			dispDiagram = isDispFlag;
			diagram.SetActive(dispDiagram);
		}
	}

	public void SetSkillSETag(string tag)
	{
		diverManager.skillSETag = tag;
	}

	/// <summary>
	/// Resets the active elements and then highlights only the given diver's skill element.
	/// </summary>
	public void SetSkillFaceIcon(int diverIndex)
	{
		diverManager.diver_manager.BeginDiversActiveElement();
		diverManager.diver_manager.EndDiversActiveElement();
		diverManager.diver_manager.SetDiverSkillActiveElement(diverIndex);
		diverManager.diver_manager.EndDiversActiveElement();
	}

	/// <summary>
	/// Overwrites a column's bottom status only when it is already something other than NONE.
	/// </summary>
	public void SetBlockStatusBottom(int x, BlockObject.BLOCK_STATUS status)
	{
		if (GemManager.bottomBlockStatus[x] != BlockObject.BLOCK_STATUS.NONE)
		{
			GemManager.bottomBlockStatus[x] = status;
		}
	}

	/// <summary>
	/// Works only in INPUT and outside events. It cancels the touch and opens the pause popup,
	/// whose choices lose, resume, or resume and open the OD skill list.
	/// </summary>
	private void PauseButtonCallback()
	{
		if( SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() || SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent())
		{
			return;
		}

		if (GameStatus != GAME_STATUS.INPUT)
		{
			return;
		}

		selectBlockCancel();

		uiManager.OpenPopupPause(
			() => {
				SingletonMonoBehaviour<EventManager>.Instance.Reset();
				GameStatus = GAME_STATUS.LOSE;

				stopAndPostMovie(LobiWrapper.PostType.LOSE);
			},
			() => {
				GameStatus = GAME_STATUS.INPUT;
			},
			() => {
				GameStatus = GAME_STATUS.INPUT;

				SingletonMonoBehaviour<GameSystem>.Instance.field.OnClickOverDiveSkillButton();
			}
		);

		GameStatus = GAME_STATUS.POPUP_UI;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Same guards as pause: it cancels the touch, lists the OD skills, and returns to INPUT when
	/// the popup closes.
	/// </summary>
	public void OnClickOverDiveSkillButton()
	{
		if (SingletonMonoBehaviour<GameSystem>.Instance.IsEvent() || SingletonMonoBehaviour<EventManager>.Instance.IsGameEvent())
		{
			return;
		}

		if (GameStatus != GAME_STATUS.INPUT)
		{
			return;
		}

		selectBlockCancel();

		var popup = uiManager.OpenPopupOverDiveSkillList(
			() => {
				GameStatus = GAME_STATUS.INPUT;
			}
		) as PopupInGameOverDiveSkill;

		popup.Setup(odSkillManager.overDiveSkillList);

		GameStatus = GAME_STATUS.POPUP_UI;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// アプリケーションフォーカス取得状態切替時
	/// </summary>
	/// <param name="pauseStatus"></param>
	private void OnApplicationPause(bool pauseStatus)
	{
		// フォーカス取得中断時にブロック入力が途中で終わっていたらキャンセルする（ビューが靄ったままになるので）
		if (pauseStatus)
		{
			// Pausing during INPUT cancels the chain. Recording is then stopped on both pause and
			// resume, and on resume the record button goes back to the off display.
			if (GameStatus == GAME_STATUS.INPUT)
			{
				InputSequenceCancel();
			}
		}

		LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;

		if (lobi == null)
		{
			return;
		}

		//	中断時はLOBIの記録を停止する
		//  任意で回復できないので再開させません
		lobi.RecordStop();
		diverManager.diver_manager.SetIPFiltering(false);

		//戻ってきた時に記録ボタンを記録オフの表示に戻します
		if (pauseStatus == false)
		{
			if (m_lobiObject == null)
			{
				return;
			}

			if(lobi.IsRecordButtonDraw())
			{
				if (m_imageSprite != null) {
					m_imageSprite.spriteName = lobi.GetRecordFileName(LobiWrapper.RecordType.OFF);//!< 記録状態オフ
				}

				lobi.DestroyTurmButtonAnimation(m_imageText);
			}
		}
	}

	/// <summary>
	/// ゲーム終了時に呼ばれる
	/// </summary>
	private void OnApplicationQuit()
	{
		// 再開データを削除する場合
		if (savePlayData == false)
		{
			// Deletes the resume data only after TURN_OVER_CHECK has cleared savePlayData.
			SingletonMonoBehaviour<GameSystem>.Instance.playData.ClearData(true);
		}
	}

	private void OnDestroy()
	{
		//クリア後、リザルト画面に遷移しなかった場合、記録を止めます
		if(SingletonMonoBehaviour<GameSystem>.Instance != null
			&& SingletonMonoBehaviour<GameSystem>.Instance.m_lobi != null
			&& canContinueRec == false)
		{
			// Runs when the scene is destroyed without the result button having set
			// canContinueRec.
			SingletonMonoBehaviour<GameSystem>.Instance.m_lobi.RecordStop();
		}
	}

	public void CalcDamageAnyElement(bool isOn)
	{
		b_calc_damage_any = isOn;
	}

	public bool IsCalcDamageAnyElement()
	{
		return b_calc_damage_any;
	}

	/// <summary>
	/// Maps the goddess attribution 1 to 5 to WHITE, RED, BLUE, GREEN and PURPLE, and 99 to MULTI;
	/// with no goddess set it returns NONE, and any other value gives RED.
	/// </summary>
	public static ELEMENT	GetNowSetGoddessElement()
	{
		if (SaveData.Data.setGoddess == 0)
		{
			return ELEMENT.NONE;
		}
		switch (SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess].attribution)
		{
			case 1:		return ELEMENT.WHITE;
			case 2:		return ELEMENT.RED;
			case 3:		return ELEMENT.BLUE;
			case 4:		return ELEMENT.GREEN;
			case 5:		return ELEMENT.PURPLE;
			case 99:	return ELEMENT.MULTI;
		}
		return ELEMENT.RED;
	}

	/// <summary>
	/// プレイヤーの状態を与える
	/// </summary>
	/// <param name="condition"></param>
	public void AddPlayerCondition(DiverManager.PlayerCondition condition)
	{
		diverManager.diver_manager.AddPlayerCondition(condition);
	}

	/// <summary>
	/// プレイヤーの状態を解除する
	/// </summary>
	/// <param name="condition"></param>
	public void RemovePlayerCondition(DiverManager.PlayerCondition condition)
	{
		diverManager.diver_manager.RemovePlayerCondition(condition);
	}

	/// <summary>
	/// 18マッチチャンスのフラッシュタイムを返す
	/// </summary>
	/// <returns></returns>
	public float GetEighteenFlashTime()
	{
		// Continuity count 1 gives 1.0, and 6 gives 0.9.
		return 1.0f - ((goddessManager.continuityCount - 1) * 0.02f);
	}

	public int GetGoddessTurnCount()
	{
		return goddessManager.lastTurn;
	}

	/// <summary>
	/// Returns the live list, not a copy.
	/// </summary>
	public List<ELEMENT> GetignoreElemList()
	{
		//シャッフルしないリストを返す
		return ignoreElemList;
	}

	/// <summary>
	/// Stores the drop-up settings on GemManager with both remaining and maximum turns set to
	/// EnableTurn, then shows the UI.
	/// </summary>
	public void ColorDropUp(int EnableTurn, List<ELEMENT> ElementList, GameSystemData.GemElementRate RateData, List<ELEMENT> TargetElementList)
	{
		GemManager.ColorDropUpSurplusTurn = GemManager.ColorDropUpSurplusMaxTurn = EnableTurn;
		GemManager.ColorDropUpRateData = RateData;
		GemManager.ColorDropUpResultElementList = ElementList;
		GemManager.ColorDropUpTargetElementList = TargetElementList;
		SetDropUpUI();
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("dvrskl_counter"); //音の再生
	}


	/// <summary>
	/// ドロップアップ表示を更新する
	/// </summary>
	private void SetDropUpUI(bool bSkipSprite = false)
	{
		// Shown while turns remain. The gem sprite and frame color follow the first target element
		// unless bSkipSprite is set, and the label reads remaining/max, for example 3/5.
		if (GemManager.ColorDropUpSurplusTurn > 0)
		{
			DropUpObject.SetActive(true);
			if (!bSkipSprite)
			{
				switch (GemManager.ColorDropUpTargetElementList[0])
				{
					case ELEMENT.WHITE:
						DropUpJem.spriteName = "h_light";
						DropUpFrame.color = new Color(0.3424f, 0.3451f, 0.3126f);
						break;

					case ELEMENT.RED:
						DropUpJem.spriteName = "h_red";
						DropUpFrame.color = new Color(0.505f, 0.2257f, 0.2693f);
						break;

					case ELEMENT.BLUE:
						DropUpJem.spriteName = "h_blue";
						DropUpFrame.color = new Color(0.2532f, 0.2857f, 0.4611f);
						break;

					case ELEMENT.GREEN:
						DropUpJem.spriteName = "h_green";
						DropUpFrame.color = new Color(0.2726f, 0.4622f, 0.2652f);
						break;

					case ELEMENT.PURPLE:
						DropUpJem.spriteName = "h_dark";
						DropUpFrame.color = new Color(0.3973f, 0.1037f, 0.499f);
						break;

					case ELEMENT.LIFE:
						DropUpJem.spriteName = "h_life_p";
						DropUpFrame.color = new Color(0.4434f, 0.4731f, 0.0835f);
						break;
				}
			}
			DropUpTurn.text = GemManager.ColorDropUpSurplusTurn + "/" + GemManager.ColorDropUpSurplusMaxTurn;
		}
		else
		{
			ReSetDropUpUI();
		}
	}

	private void ReSetDropUpUI()
	{
		DropUpObject.SetActive(false);
	}

	/// <summary>
	/// Three turns plus the num of each GoddessTurnPlus leader skill; two listeners of 1 give 5.
	/// </summary>
	public int GetGoddessTurn()
	{
		int iTurn = 3;
		List<GoddessTurnPlus> goddessTurnListeners = diverManager.leaderSkill.ToBehave<GoddessTurnPlus>();
		for (int i = 0; i < goddessTurnListeners.Count; i++)
		{
			iTurn += goddessTurnListeners[i].num;
		}
		return iTurn;
	}

	/// <summary>
	/// A delay of 0 or more enters waitStatus with the delay scaled by getMulBaseTime, and
	/// GameStatusNext follows once it runs out. A negative delay switches immediately. GameWait_*
	/// fields are already scaled by getMulTime, so they get both scales.
	/// </summary>
	void SetNextState(GAME_STATUS nextState, int delayCount = -1, GAME_STATUS waitStatus = GAME_STATUS.WAIT)
	{
		if (0 <= delayCount)
		{
			GameStatus = waitStatus;
			GameStatusNext = nextState;
			GameWaitCount = delayCount;
			GameWaitCount = (int)(delayCount * SingletonMonoBehaviour<TimeScaleController>.Instance.getMulBaseTime());
		}
		else
		{
			GameStatus = nextState;
			GameWaitCount = 0;
		}
	}

	/// <summary>
	/// Hit-all gives every alive enemy the damage; only the first hit uses the ALL effect kind.
	/// Each launched hit raises CalcOneTurnKillCountCount, which attackEnemyDelegate lowers on
	/// arrival.
	/// </summary>
	private void AttackEnemy(int diverIndex, ELEMENT diverElement, int damage, bool isAttackAll, ATTACK_TYPE atttackType, bool isMainElement = true)
	{
		if (isAttackAll)
		{
			List<int> moveEnemyList = enemy_manager.GetEnemyAliveList();
			EnemyManager.DamageInfo.EFFECT_KIND effKind = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
			foreach (int enemyIndex in moveEnemyList)
			{
				enemy_manager.SetHitDamageStart(enemyIndex, damage, effKind, diverElement, atttackType);
				CreateEffectToEnemy(diverIndex, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement);
				effKind = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
				SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount += 1;
			}
		}
		else
		{
			int enemyIndex = enemy_manager.GetTargetEnemyEstimate(diverElement, damage);
			enemy_manager.SetHitDamageStart(enemyIndex, damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, diverElement, atttackType);
			CreateEffectToEnemy(diverIndex, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diverElement);
			SingletonMonoBehaviour<GameFieldPuzzleScoreManager>.Instance.CalcOneTurnKillCountCount += 1;
		}
	}

	/// <summary>
	/// With an AddAttack behaviour, every alive enemy with HP gets a hit with damage -1; otherwise
	/// one estimated target with HP takes the damage, and a NONE element is shown as WHITE.
	/// </summary>
	private void AttackEnemyGoddess(ELEMENT goddessElement, int damage)
	{
		// 女神の追加攻撃は全体にヒット
		if( goddessManager.goddessSkill.ToBehave<AddAttack>() != null ) {
			List<int> moveEnemyList = enemy_manager.GetEnemyAliveList();
			EnemyManager.DamageInfo.EFFECT_KIND effKind = EnemyManager.DamageInfo.EFFECT_KIND.ALL;
			foreach (int enemyIndex in moveEnemyList)
			{
				if( 0 < enemy_manager.enemy_list[enemyIndex].Hitpoint ){
					enemy_manager.SetHitDamageStart(enemyIndex, -1, effKind, goddessElement, ATTACK_TYPE.GODDESS);
					CreateEffectToEnemy(3, 1, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.PTCL_A, ELEMENT.WHITE);
					effKind = EnemyManager.DamageInfo.EFFECT_KIND.NONE;
				}
			}
		} else {
			int enemyIndex = enemy_manager.GetTargetEnemyEstimate(goddessElement, damage);
			if( 0 < enemy_manager.enemy_list[enemyIndex].Hitpoint ) {
				enemy_manager.SetHitDamageStart(enemyIndex, damage, EnemyManager.DamageInfo.EFFECT_KIND.NORMAL, goddessElement, ATTACK_TYPE.GODDESS);

				goddessElement = (ElementUtil.IsNone(goddessElement)) ? ELEMENT.WHITE : goddessElement;
				CreateEffectToEnemy(3, 1, enemyIndex, damage, GameFieldEffectManager.EFFECT_ID.BLOCK_TO_DIVER, goddessElement);
			}
		}
	}

	/// <summary>
	/// Poison hits deal 1 point with the POISON effect and send a particle carrying 0; enemies are
	/// poisoned before the hit is queued.
	/// </summary>
	private void AttackEnemyPoison(DiverObject diver, bool isAttackAll)
	{
		EnemyManager.DamageInfo.EFFECT_KIND effKind = EnemyManager.DamageInfo.EFFECT_KIND.POISON;
		if( isAttackAll )
		{
			List<int> list_enemy	= enemy_manager.GetEnemyAliveList();
			foreach(var eid  in list_enemy )
			{
				EnemyObject enemy	= enemy_manager.enemy_list[eid];
				enemy_manager.SetPoisonToEnemy(diver, enemy);
				enemy_manager.SetHitDamageStart(eid, 1, effKind, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
				CreateEffectToEnemy(diver.Index, eid, 0, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
			}
		}
		else
		{
			int enemyIndex	= enemy_manager.GetTargetEnemyEstimate(ELEMENT.PURPLE, 1);
			EnemyObject enemy	= enemy_manager.enemy_list[enemyIndex];
			enemy_manager.SetPoisonToEnemy(diver, enemy);
			enemy_manager.SetHitDamageStart(enemyIndex, 1, effKind, ELEMENT.PURPLE, ATTACK_TYPE.NORMAL);
			CreateEffectToEnemy(diver.Index, enemyIndex, 0, GameFieldEffectManager.EFFECT_ID.DIVER_TO_ENEMY, diver.Element);
		}
	}

	/// <summary>
	/// Stops and posts only when recording is usable, the stage has no IP flag and a capture is
	/// running.
	/// </summary>
	void stopAndPostMovie(LobiWrapper.PostType postType)
	{
		LobiWrapper lobi = SingletonMonoBehaviour<GameSystem>.Instance.m_lobi;
		if( lobi.CanUseRecord()
			&& SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageIPFlag==false
			&& LobiRecBridge.IsCapturing()) {
			lobi.RecordStop();
			lobi.PostMovie(postType);
		}
	}

	/// <summary>
	/// One entry of gameEvent: frames left, the int passed to the callback, and whether it halts
	/// the state machine while pending.
	/// </summary>
	public class GameFieldEvent
	{
		public int delayCount;
		public int param;
		public callbackEvent callBack;
		public bool seqStop;
	}

	/// <summary>
	/// Callback type for SetEvent; it receives the stored param.
	/// </summary>
	public delegate void callbackEvent(int param);

	/// <summary>
	/// ゲーム状態。基本的にはユーザータッチ待ちか動作中の遷移で成立している。
	/// </summary>
	public enum GAME_STATUS
	{
		/// <summary>
		/// Values are cast to and from int: ChangeBGMCallback receives 54, and the shop stores
		/// CONTINUE_DCSHOP as callbackParam. The numbers must therefore stay as they are.
		/// </summary>
		NONE = 0,
		FIELD_MAKE = 1,
		BLOCK_START_FIRST = 2,
		BLOCK_START = 3,
		RESUME = 4,
		RESUME_UPDATE = 5,
		MOVE_FLOOR = 6,
		CANNON = 7,
		BLACK_HOLE = 8,
		INPUT_PRE = 9,									//! ☆入力前処理
		
		INPUT = 10,                                     //! ☆入力中
		BLOCK_POPUP = 11,                               //! 陣作動中
		SHUFFLE = 12,
		BLOCK_DELETE_ENEMY = 13,                        //! ☆敵のブロック攻撃リセット
		BLOCK_DELETING_ENEMY = 14,                      //! ☆敵のブロック攻撃中
		BLOCK_DELETE_DIVER = 15,                        //! ☆ディバのブロック攻撃リセット
		BLOCK_DELETE_LEADERSKILL = 16,
		BLOCK_DELETING_DIVER = 17,
		BLOCK_COMBO = 18,                               //! ☆ディバのブロックコンボ
		BLOCK_ATTACK = 19,                              //! ☆ディバのブロック攻撃直撃
		BLOCK_ATTACK_NOW = 20,                          //! ☆ディバスキル攻撃途中
		BLOCK_ATTACK_NOW_CHECK = 21,                    //! ☆ディバのブロック攻撃中
		BLOCK_ATTACK_POISON = 22,                       //! ☆毒攻撃
		BLOCK_CHECK_TO_INPUT = 23,                      //	[OverMatch]入力に戻る
		BLOCK_CHECK = 24,                               //! ☆ブロックチェック
		RESET_GAME = 25,                                //! ☆敵のブロック攻撃リセット
		TURN_ADD = 26,                                  //! ☆味方ターンの加算・ダイバースキルゲージ加算
		TURN_END = 27,						//! ☆ターン終了
		ENEMY_ATK_CHECK_PRE = 28,                       //! ☆敵ターンの準備
		ENEMY_ATK_CHECK = 29,                           //! ☆敵ターンの抽選
		ENEMY_ATK_END = 30,                             //! ☆敵ターンの終わり
		SKILL_ATK = 31,
		WIN_BOX_WAIT = 32,			// ドロップボックスの確認
		WIN_WAIT = 33,						//! ■勝利
		WIN = 34,                                       //! ■勝利
		LOSE = 35,                                      //! ■敗北
		CONTINUE = 36,                                  //! ■コンティニュー
		CONTINUE_YN_ST = 37,				//! ■コンティニュー
		CONTINUE_RECONFIRM_ST = 38,			//! ■リコンファーム(メニューアイテム)
		CONTINUE_YN_SERVER_CHECK = 39,
		GIVE_UP_YN_ST = 40,                             //! ■ギブアップ
		TURN_OVER_CHECK = 41,				//! ■ターンオーバー
		LOSE_CONTINUE_DISABLE = 42,
		CONTINUE_DCSHOP_ST = 43,			//! ■DCショップ
		CONTINUE_DCSHOP = 44,				//! ■DCショップ待ち
		WAIT = 45,                                      //! ☆待ち
		WAIT2 = 46,                                     //! ☆待ち 指定無し
		WAIT_BGM_CHANGE = 47,
		WAIT_POPUP = 48,
		POPUP_UI = 49,
		END = 50,                                       //! ■終了
		END_WAIT = 51,
		ENEMY_WAVE_WALK_START = 52,
		ENEMY_WAVE_DISP = 53,
		/// <summary>
		/// Passed as the literal 54 to PlayBGM in ENEMY_WAVE_DISP and cast back in
		/// ChangeBGMCallback.
		/// </summary>
		ENEMY_WAVE_DISP_WAIT_MEASURE = 54,
		ENEMY_WAVE_START = 55,
		ENEMY_WAVE_START_WAIT = 56,
		ENEMY_WAVE_END = 57,
		ENEMY_WAVE_FREEZE = 58,					//! ウェーブ表示後のフリーズ状態
		GODDESS_ATK_DIVER_AFTER_START = 59,
		GODDESS_ATK_DIVER_AFTER_WAIT = 60,
		GODDESS_ATK_ENEMY_AFTER_START = 61,
		GODDESS_ATK_ENEMY_AFTER_WAIT = 62,
		LOBI_RECORD_CHECK = 63,

		INPUT_PRE_WAIT = 64,
	}
}
