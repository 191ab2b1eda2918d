/*
 * Runs the special quest selection menus as a per-frame state machine: Update dispatches on Seq,
 * and each screen handler treats SubSeq 0 as its init step and then polls. Server responses, read
 * from static SCAPI results, are copied into five EventInfo lists, one per event kind, which are
 * filled once and reused while non-empty. Button callbacks move between screens through
 * ChangeScreen, which does nothing during the WAITE delay. Popups store the pressed button index
 * so UpdatePopup can run the matching action. selectStage and selectLevel index the list chosen by
 * getSpecialType, and setStageInfo copies the chosen stage into GlobalParamObject before briefing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// イベントクエスト選択シーン[ Action_005 ]
/// </summary>
public class MenuSpecialRoot : MonoBehaviour
{
	// シーケンス
	private enum SEQ
	{
		/// <summary>
		/// POPUP and WAITE are negative and END is 99999, keeping them apart from the screen states
		/// counted up from SC_CHECK. Update has no case for END, so once a transition sets it
		/// nothing is handled here until Seq is reset, as QuestLevelForceMove does.
		/// </summary>
		POPUP   = -10,
		WAITE   = -1,		// 待ち＋シーケンス遷移
		SC_CHECK= 0,
		TOP,
		TERM_MASTER_SELECT,
		TERM_LEVEL_SELECT,
		TERM_RECOLLECTION,
		WEEK_MASTER_SELECT,
		WEEK_LEVEL_SELECT,
		KEY_LOCK_MASTER_SELECT,
		KEY_LOCK_LEVEL_SELECT,
		SUBSTORY_MASTER_SELECT,
		SUBSTORY_LEVEL_SELECT,
		SUBSTORY_CONDITION_POPUP,
		SUBSTORY_RECOLLECTION,
		CHALLENGE_MASTER_SELECT,
		CHALLENGE_LEVEL_SELECT,
		CHALLENGE_RECOLLECTION,
		SC_REQ_AP_HEAL,
		SC_REQ_AP_HEAL_ITEM,
		SC_REQ_KEY_ITEM,
		SC_REQ_DFRAME,
		SC_REQ_TERM_MASTER_UPDATE,
		SC_REQ_TERM_LEVEL_UPDATE,
		SC_REQ_WEEK_MASTER_UPDATE,
		SC_REQ_WEEK_LEVEL_UPDATE,
		SC_REQ_KEY_LOCK_MASTER_UPDATE,
		SC_REQ_KEY_LOCK_LEVEL_UPDATE,
		SC_REQ_SUBSTORY_MASTER_UPDATE,
		SC_REQ_SUBSTORY_LEVEL_UPDATE,
		SC_REQ_CHALLENGE_MASTER_UPDATE,
		SC_REQ_CHALLENGE_LEVEL_UPDATE,
		END = 99999,
	};

	// ポップアップ
	public enum POPUP_ID
	{
		/// <summary>
		/// Stored in PopupID as an int and compared through casts in InitPopup; each id picks a
		/// popup layout, its texts and the actions placed in the four button slots.
		/// </summary>
		NONE = 0,
		NETWORK_ERROR,
		CARD_OVER,
		AP_EMPTY,
		COST_APMAX_OVER,
		CARD_FRAME_BUY,
		CARD_FRAME_BUY_OK,
		CARD_FRAME_BUY_OVER,
		AP_HEAL_OK,
		UPDATE_STAGE_INFO,
		KEY_NOT_HAVE,
		CONFIRM_BUY_KEY,
		CONFIRM_USE_KEY,
		KEY_BUY_OK,
	};
	public enum SceneTag
	{
		/// <summary>
		/// Arguments to ChangeScreen. The BACK_TO_LEVEL tags re-enter a level screen at SubSeq 1
		/// and skip its init. The REQUEST tags only switch Seq to the matching SC_REQ state. The
		/// flow tags at the end leave this menu by setting SEQ.END.
		/// </summary>
		SPECIAL_TOP = 0,
		TERM_MASTER_SELECT,
		TERM_LEVEL_SELECT,
		TERM_BACK_TO_LEVEL,
		TERM_RECOLLECTION,
		WEEK_MASTER_SELECT,
		WEEK_LEVEL_SELECT,
		WEEK_BACK_TO_LEVEL,
		KEY_LOCK_MASTER_SELECT,
		KEY_LOCK_LEVEL_SELECT,
		KEY_LOCK_BACK_TO_LEVEL,
		SUBSTORY_MASTER_SELECT,
		SUBSTORY_LEVEL_SELECT,
		SUBSTORY_BACK_TO_LEVEL,
		SUBSTORY_RECOLLECTION,
		CHALLENGE_MASTER_SELECT,
		CHALLENGE_LEVEL_SELECT,
		CHALLENGE_BACK_TO_LEVEL,
		CHALLENGE_RECOLLECTION,
		REQUEST_AP_HEAL,
		REQUEST_AP_HEAL_TIME,
		REQUEST_DIVER_FRAME,
		REQUEST_KEY_ITEM,
		REQUEST_TERM_MASTER_UPDATE,
		REQUEST_TERM_LEVEL_UPDATE,
		REQUEST_WEEK_MASTER_UPDATE,
		REQUEST_WEEK_LEVEL_UPDATE,
		REQUEST_KEY_LOCK_MASTER_UPDATE,
		REQUEST_KEY_LOCK_LEVEL_UPDATE,
		REQUEST_SUBSTORY_MASTER_UPDATE,
		REQUEST_SUBSTORY_LEVEL_UPDATE,
		REQUEST_CHALLENGE_MASTER_UPDATE,
		REQUEST_CHALLENGE_LEVEL_UPDATE,
		BACK_TO_HOME,
		GO_TO_SHOP,
		GO_TO_POWER_UP,
		GO_TO_DIVER_VIEW,
		GO_TO_BRIEFING,
		GO_TO_DREAM_MASTERS,
	};
	public enum TIME_EVENT
	{
		/// <summary>
		/// Values 1 to 7 are the same keys used for iconTable in Awake and for the per-level event
		/// dictionaries built by the level list builders, so one event_id selects both its icon
		/// prefab and its branch in setTimeEventIcon.
		/// </summary>
		NONE = 0,
		GOBBLE_UP_AP_DOWN,		// 魚影AP数値UP
		GET_COIN_UP,			// 獲得コインUP
		GET_EXP_UP,				// 獲得経験値UP
		GET_DROP_UP_MID,		// 獲得ドロップ数MID
		GET_DROP_UP_BIG,		// 獲得ドロップ数BIG
		GET_TBOX_DROP_UP_MID,	// 獲得宝箱ドロップ数MID
		GET_TBOX_DROP_UP_BIG,	// 獲得宝箱ドロップ数BIG
	};
	private enum SpecialType
	{
		/// <summary>
		/// Derived from the current Seq by getSpecialType and used to pick which of the five event
		/// lists and which screen flow apply; TERM is the fallback for every other state.
		/// </summary>
		NONE = 0,
		TERM,
		WEEK,
		KEY,
		SUBSTORY,
		CHALLENGE,
	};
	public enum PLAY_STATE
	{
		/// <summary>
		/// Set by SetEventMaster from the server group a term entry came from. setStageInfo treats
		/// values of 2 or more as finished and then uses event_entry_end instead of event_close_at
		/// for RankingEndAt.
		/// </summary>
		TYPE_NONE = 0,
		TYPE_PLAYING,
		TYPE_RESULT,
		TYPE_END,
	}

	/// <summary>
	/// Minimum gap, in ServerTime units, between the periodic expiry checks of the master and level
	/// screens; a check runs once ServerTime minus the last check time exceeds it.
	/// </summary>
	public const int request_check_time = 20000;

	/// <summary>
	/// Prefab cloned once per master entry by setSpecialList and SetSubstoryList; the substory path
	/// reads a SpecialListTop component from the clone.
	/// </summary>
	[SerializeField]
	/// <summary>単発バナー用プレハブ</summary>
	private UnityEngine.GameObject masterListObj;

	/// <summary>
	/// Prefab cloned once per level by setLevelList and SetSubstoryLevelList; the substory path
	/// reads a SpecialListDifficulty component from the clone.
	/// </summary>
	[SerializeField]
	/// <summar>レベル選択用</summary>
	private UnityEngine.GameObject levelListObj;

	/// <summary>
	/// Instantiated under this object when a locked substory level is tapped; Update then polls its
	/// SubstoryPopup component until it stops running.
	/// </summary>
	[SerializeField]
	/// サブストーリー条件ダイアログ
	private GameObject m_substoryPopupObject = null;

	/// <summary>バナーの座標X</summary>
	private float grid_sx = 0;
	/// <summary>バナーの座標Y</summary>
	private float grid_sy = 90;
	/// <summary>バナーからバナーの距離Y</summary>
	private float grid_dy = -190;


	////////////////////////////////////////////////////////////////////////

	private SEQ Seq = SEQ.SC_CHECK;
	/// <summary>
	/// State that the WAITE countdown returns to; only SetWait assigns it.
	/// </summary>
	private SEQ BackSeq = SEQ.SC_CHECK;
	/// <summary>
	/// Step within the current Seq. Every screen handler treats 0 as its init step and advances
	/// from there; SetSeqence and callPopup reset it.
	/// </summary>
	private int SubSeq = 0;
	/// <summary>
	/// Frames left in WAITE. Update pre-decrements it and leaves when it drops below zero, so
	/// SetWait with 20 holds for 21 frames.
	/// </summary>
	private int WaitCount = 0;

	/// <summary>
	/// Static, so it outlives this component. Awake clears it, and the term and substory level
	/// builders add stage_id to scenario title pairs. Dictionary.Add throws on a repeated key, so
	/// each stage_id may only be added once per scene.
	/// </summary>
	public static Dictionary<int,string> m_scenarioTitles = new Dictionary<int,string>();
	/// <summary>
	/// Index into the list GetEventList returns for the current Seq, not a master id. It is set by
	/// callBackToLevelSelect, SetReturnDatas and the SetSelect*Stage methods.
	/// </summary>
	private int selectStage = 0;
	/// <summary>
	/// Index into the selected entry's levels, read by setStageInfo and
	/// actionButtonRequestApHealOk. The level screens reset it to 0 after building banners, and
	/// callBackToBriefing sets it from the tapped banner.
	/// </summary>
	private int selectLevel = 0;
	/// <summary>
	/// ServerTime of the last periodic master check. Starting at 0 makes the first check run as
	/// soon as ServerTime exceeds request_check_time.
	/// </summary>
	private long master_check_time = 0;
	/// <summary>
	/// Same role for the periodic checks of the level screens.
	/// </summary>
	private long level_check_time = 0;

	////////////////////////////////////////////////////////////////////////

	// ポップアップ管理
	private int PopupID;
	/// <summary>
	/// Index of the popup button pressed, copied from that button's callBackParam in callBackPopup.
	/// UpdatePopup runs actionButton0 to actionButton3 by this index.
	/// </summary>
	private int ErrorSelect = 0;
	/// <summary>
	/// Filled per popup by InitPopup and cleared before each popup is built, so no action carries
	/// over from an earlier popup.
	/// </summary>
	private Action actionButton0;
	private Action actionButton1;
	private Action actionButton2;
	private Action actionButton3;

	/// <summary>
	/// Screen the player was on when a briefing check opened a popup. getSpecialType reads it while
	/// Seq is POPUP, and GetBackSceneTag turns it into the re-entry tag.
	/// </summary>
	private SEQ m_backSeq;
	/// <summary>
	/// Cached in Awake. This shared object carries the entry state read by the server check (stage
	/// type, last event ids) and receives the chosen stage from setStageInfo.
	/// </summary>
	private GlobalParamObject m_global = null;

	/// <summary>
	/// One list per event kind. Each is filled from its API result only while empty, so later
	/// requests in the same scene keep the first data; each entry's levels follow the same rule.
	/// </summary>
	List<EventInfo> m_termEvents = new List<EventInfo>();
	List<EventInfo> m_weekEvents = new List<EventInfo>();
	List<EventInfo> m_keyLockEvents = new List<EventInfo>();
	List<EventInfo> m_substoryEvents = new List<EventInfo>();
	List<EventInfo> m_challengeEvents = new List<EventInfo>();

	/// <summary>
	/// Rebuilt by the master screen init in the same order as the event list, so entry i matches
	/// banner i during the periodic checks.
	/// </summary>
	private List<BannerData> currentMasterBannerList = new List<BannerData>();	//大目標バナーデータ
	/// <summary>
	/// Rebuilt by the level screen init in level order; the list overload of checkLevelTimeEvent
	/// indexes it by level index.
	/// </summary>
	private List<BannerData> currentLevelBannerList = new List<BannerData>();	//小目標バナーデータ

	/// <summary>
	/// Maps a TIME_EVENT id to the icon prefab cloned for it. Ids 4 and 5 share a prefab, as do 6
	/// and 7; setTimeEventIcon tells them apart only by which arrow child it enables.
	/// </summary>
	private Dictionary<int,GameObject> iconTable = new Dictionary<int, GameObject>();

	/// <summary>
	/// Live only while Seq is SUBSTORY_CONDITION_POPUP; Update destroys the popup and sets this
	/// back to null.
	/// </summary>
	private RailMap.SubstoryPopup m_substoryConditionPopup;

	/// <summary>
	/// Caps both how many events getTimeEventData records per level and the slot range used by
	/// setTimeEventIcon.
	/// </summary>
	private int TIME_EVENT_MAX = 5; //常時発生+イベント時間帯指定を入れて最大５つ

	/// <summary>
	/// One master entry, filled by makeEventMaster, SetWeekMaster or SetSubstoryMasterAPIResult.
	/// Fields a builder does not set keep their defaults; for example, week and substory entries
	/// keep play_state TYPE_NONE and ranking_fix_status 0.
	/// </summary>
	public class EventMasterData {
		public int		id;						//イベントマスターID
		public int		schedule_master_id;		//スケジュールマスターID
		public int		enable_weekday;			//遭遇日 unused
		public string	title;					//ステージ名
		public string	sub_title;				//サブタイトル
		public int		stage_attribution;		//出現属性
		public long		event_start_at;			//開始日
		public long		event_close_at;			//終了日
		/// <summary>
		/// Builders set this to 1 only when the close time is less than 90 whole days away. For
		/// example, 89 days and 23 hours gives 1, and exactly 90 days gives 0.
		/// </summary>
		public int		event_close_time_view_flag = 1;	//タイム表示フラグ(0:非表示/1:表示)
		public long		event_entry_end;		//進行状況
		public int		enable_flag;			//イベントステージフラグ(0:無効 1:表示 2:ランキング停止 3:挑戦停止)
		public int		ip_flag;				//IP表示フラグ (0:IP非公開/ 1:IP表示)
		public string	banner_url;				//サムネイル画像 (バナー用/一覧確認)
		public int		banner_info_enable;		//詳細ボタン表示フラグ (0:JSON情報非表示 1:JSON情報表示)
		public string	banner_info_url;		//[詳細ボタン]イメージ画像URL
		public string	banner_info_link_url;	//[詳細ボタン]リンクURL
		public int		order_no;				//順序
		public bool		isAllStageClear;		//全ステージクリアフラグ
		public int		playCountTotal;			//周回回数
		/// <summary>
		/// Setting this also sets is_lock, to true only for the value 1. is_lock can later be
		/// cleared alone by actionButtonRequestCancel, which leaves the flag unchanged.
		/// </summary>
		public int unlock_key_flag {			//キー保持フラグ
			get { return _unlock_key_flag; }
			set {
				_unlock_key_flag = value;
				is_lock = value == 1;
			}
		}
		public int key_id;						//ロック解除に消費するアイテムID
		public bool isKeyHold;
		public int		master_type;		//0:通常 1:週間 2:期間限定 3:鍵付き 4:サブストーリー 5:チャレンジ
		public int unlock_key_id;			//ロック解除に必要なアイテムのID
		private int _unlock_key_flag;		//ロック解除訪問フラグ
		public bool is_lock;				//ロック中か
		public int unlock_key_shop_item_flag;	//解除アイテム店舗販売フラグ
		public int unlock_key_shop_item_id;		//解除アイテム店舗販売商品ID
		public int unlock_key_shop_item_price;	//解除アイテム店舗購入時の通貨消費量
		public int key_item_amount;			//解除キー消費数
		public bool		opening_flag;		//初回に会話芸イベントがあるか
		public bool		scenario_view_flag;	//イベント中の会話劇イベント発生フラグ
		public int		cur_point;		//ポイントランキング:自分の現在ポイント
		public int		next_point;		//ポイントランキング:次ランクまで or 元ランクまで
		public int		point_ranking;	//ポイントランキング:自分の順位
		public PLAY_STATE	play_state;		//状態
		public bool		score_ranking_flag;		//スコアランキング表示フラグ
		public bool		point_ranking_flag;		//ポイントランキング表示フラグ
		public bool		point_reward_flag;		//ポイント報酬表示フラグ
		public int		ranking_fix_status;		//ランキング確定フラグ
		
	};
	/// <summary>
	/// One level of a master entry, built by the week, term or substory level builders. use_ap is
	/// restored to use_ap_default when an active event with id 1 expires in checkLevelTimeEvent.
	/// </summary>
	public class EventStageLevelData {
		public string	title;				//ステージ名
		public string	sub_title;			//サブタイトル
		public int		stage_id;			//ステージID
		public int		stage_master_id;	//ステージマスタID
		public int		grade_type;			//ステージ難易度タイプ(EASY|NORMAL|HARD)
		public int		use_ap;				//消費AP
		public int		stage_attribution;	//敵属性
		public int		get_coin;			//獲得報酬コイン
		public int		get_rank_exp;		//獲得報酬ランク経験値
		public int		get_diver_exp;		//獲得報酬ダイバー経験値
		public int		playCount;			//このステージでの挑戦回数
		public int		clearCount;			//このステージのクリア回数
		public string	banner;				//バナーURL
		public string	ai;					//AI
		public int		continue_flag;		//コンティニュー禁止フラグ(1:禁止 0:OK)
		public int		continue_cost;		//報酬の通貨
		public int		use_ap_default;		//消費AP default
		public string	scenario_title;		//会話劇タイトル
		public string	scenario_description;	//会話劇概要
		public List<int> scenario_divers;	//限定ダイバー
		public bool isStageUnlock;			//解放指定の条件が満たされているか
		public bool is_challenge_target;	//チャレンジ概要：チャレンジ対像か(0:通常ステージ 1:チャレンジ対象ステージ)
		public int challenge_max_num;		//チャレンジ概要：クリア回数
		public int challenge_cleared_count;	//チャレンジ概要：チャレンジクリア済み回数
		
		/// <summary>
		/// Active time events keyed by TIME_EVENT id, at most TIME_EVENT_MAX entries, filled by
		/// getTimeEventData.
		/// </summary>
		public Dictionary<int,TimeEventData> tevents = new Dictionary<int, TimeEventData>();
	};
	/// <summary>
	/// active starts true when recorded and is switched off by checkLevelTimeEvent once
	/// disable_time has passed; setTimeEventIcon skips inactive entries.
	/// </summary>
	public class TimeEventData {
		public bool	active;
		public int event_id;		//常時発生 TIME_EVENT
		public int event_amount;	//増減量
		public int enable_time;		//有効化の時間
		public int disable_time;	//無効化の時間

		public TimeEventData(){}
	};
	/// <summary>
	/// RequestedTime is the local server time when the master entry was built; checkLevelTimeEvent
	/// takes its day of month as the base day for every disable_time.
	/// </summary>
	public class EventInfo {
		public DateTime RequestedTime;
		public EventMasterData master = new EventMasterData();
		public List<EventStageLevelData> levels = new List<EventStageLevelData>();
	};

	/// <summary>
	/// View handles for one banner. icon_list maps a TIME_EVENT id to its icon clone so
	/// checkLevelTimeEvent can hide an expired event's icon.
	/// </summary>
	private class BannerData {
		public int id;
		public GameObject obj;
		public GameObject timeObj;
		public UILabel timeTxt;
		public Dictionary<int,GameObject> icon_list = new Dictionary<int, GameObject>();
	}

	/// <summary>
	/// Runs before Start. It loads the icon prefabs keyed by TIME_EVENT id, caches the
	/// GlobalParamObject singleton and clears GameCleard. It also empties the static scenario title
	/// table, which every instance shares.
	/// </summary>
	void Awake(){
		iconTable.Add(1,Resources.Load("menu/menu_special/grl_ap") as GameObject);
		iconTable.Add(2,Resources.Load("menu/menu_special/grl_coin") as GameObject);
		iconTable.Add(3,Resources.Load("menu/menu_special/grl_exp") as GameObject);
		iconTable.Add(4,Resources.Load("menu/menu_special/grl_drop") as GameObject);
		iconTable.Add(5,Resources.Load("menu/menu_special/grl_drop") as GameObject);
		iconTable.Add(6,Resources.Load("menu/menu_special/grl_box") as GameObject);
		iconTable.Add(7,Resources.Load("menu/menu_special/grl_box") as GameObject);

		m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		m_global.GameCleard = false;
		m_scenarioTitles.Clear();
	}

	// Use this for initialization
	void Start () {

		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(12, 30);
		// Starts at the first entry. Entering through the server check may move it later via
		// SetReturnDatas.
		selectStage = 0;

	}

	// イベントメインループ
	void Update () {

		// Runs at most one handler per frame. States that share a handler, such as the four
		// master-select states, are told apart inside it through getSpecialType or Seq.
		switch (Seq){
		case SEQ.WAITE:
			// Pre-decrement: with WaitCount 20 the state changes on the 21st frame, then WaitCount
			// is zeroed for the next SetWait.
			if ((--WaitCount) < 0){
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;

		case SEQ.POPUP:
			UpdatePopup();
			break;

		case SEQ.SC_CHECK:
			UpdateServerClientCheck();
			break;

		case SEQ.TOP:
			UpdateSpecialTop();
			break;

		case SEQ.TERM_MASTER_SELECT:
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.CHALLENGE_MASTER_SELECT:
			UpdateSpecialSelect();
			break;

		case SEQ.TERM_LEVEL_SELECT:
		case SEQ.WEEK_LEVEL_SELECT:
		case SEQ.KEY_LOCK_LEVEL_SELECT:
		case SEQ.CHALLENGE_LEVEL_SELECT:
			UpdateLevelSelect();
			break;

		case SEQ.TERM_RECOLLECTION:
		case SEQ.SUBSTORY_RECOLLECTION:
		case SEQ.CHALLENGE_RECOLLECTION:
			UpdateRecollection();
			break;

		// Substory screens have their own handlers because they use their own menus and list
		// components.
		case SEQ.SUBSTORY_MASTER_SELECT:
			UpdateSubstoryMasterSelect();
			break;
		case SEQ.SUBSTORY_LEVEL_SELECT:
			UpdateSubstoryLevelSelect();
			break;

		// All request states share UpdateScReq, which reads Seq to choose both the request it
		// sends and the result it checks.
		case SEQ.SC_REQ_AP_HEAL:
		case SEQ.SC_REQ_AP_HEAL_ITEM:
		case SEQ.SC_REQ_KEY_ITEM:
		case SEQ.SC_REQ_DFRAME:
		case SEQ.SC_REQ_TERM_MASTER_UPDATE:
		case SEQ.SC_REQ_TERM_LEVEL_UPDATE:
		case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
		case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:
		case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
		case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
		case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:
		case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:
		case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:
		case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:
			UpdateScReq();
			break;
		// Polls the condition popup spawned from a locked substory banner. When the popup stops
		// running it is destroyed, and the level screen is re-entered at SubSeq 1, so the existing
		// banners are kept.
		case SEQ.SUBSTORY_CONDITION_POPUP:
			if(!m_substoryConditionPopup.IsRunning()){
				m_substoryConditionPopup.Destroy();
				m_substoryConditionPopup = null;
				ChangeScreen(SceneTag.SUBSTORY_BACK_TO_LEVEL);
			}
			break;
		}

	}

	//----------------------------------------------------------------------
	// ポップアップ

	// ポップアップ設定
	private void callPopup(int popup_id)
	{
		// Switches to POPUP at SubSeq 0 so the next UpdatePopup builds the popup; ErrorSelect is
		// reset to the first button's index.
		PopupID = popup_id;
		Seq = SEQ.POPUP;
		SubSeq = 0;
		ErrorSelect = 0;
	}

	//--------------------------------------------
	// 初期化
	private void InitPopup()
	{
		// Opens a popup layout and finds its clone next to this object by name. It then fills the
		// title and text from MessageData, assigns an action to each button index and finally
		// binds each button's callBackParam to that index.
		GameObject popObj = null;

		// Each OpenPopup number is paired with the clone name searched right after it. Changing
		// one without the other makes Find return null, and reading .gameObject from it then
		// throws.
		switch (PopupID){
		case (int)POPUP_ID.NETWORK_ERROR:
		case (int)POPUP_ID.COST_APMAX_OVER:
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
			Menu.MenuSubRoot.OpenPopup(4);
			popObj = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.CARD_OVER:
			Menu.MenuSubRoot.OpenPopup(6);
			popObj = gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.AP_EMPTY:
		case (int)POPUP_ID.CARD_FRAME_BUY:
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
		case (int)POPUP_ID.CONFIRM_USE_KEY:
			Menu.MenuSubRoot.OpenPopup(5);
			popObj = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
		case (int)POPUP_ID.AP_HEAL_OK:
		case (int)POPUP_ID.KEY_NOT_HAVE:
		case (int)POPUP_ID.KEY_BUY_OK:
			Menu.MenuSubRoot.OpenPopup(9);
			popObj = gameObject.transform.Find("../common_popup_1btn_small(Clone)").gameObject;
			break;
		}

		// All four slots are cleared first, so only the actions assigned below for this PopupID
		// can run.
		actionButton0 = null;
		actionButton1 = null;
		actionButton2 = null;
		actionButton3 = null;

		switch (PopupID) {
		case (int)POPUP_ID.NETWORK_ERROR:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"));
			{
				string text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt") );
				MenuUtil.LabelText(popObj,	"pos/txt",text);
			}
			actionButton0 = actionButtonRequestNetworkErrorCheck;
			break;
		case (int)POPUP_ID.CARD_OVER:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_diver_count_over_title"));
			{
				string text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_error_diver_count_over_txt"),SaveData.GetCardOverNum());
				MenuUtil.LabelText(popObj,	"pos/txt",text);
			}
			actionButton0 = actionButtonRequestCardOverOk1;
			actionButton1 = actionButtonRequestCardOverOk2;
			actionButton2 = actionButtonRequestCardOverOk3;
			actionButton3 = actionButtonRequestCardOverOk4;
			break;
		case (int)POPUP_ID.AP_EMPTY:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"));
			{
				// Text follows the same three-way order as actionButtonRequestApEmptyCancel: item
				// 1001 held, else GetDCNum above 0, else the shop. The two must change together so
				// the label matches what the button does.
				var item1001 = SaveData.FindItem(1001);
				if( item1001 != null && item1001.ItemNum > 0 ){
					MenuUtil.LabelText(popObj,	"pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_txt"));
					MenuUtil.LabelText(popObj,	"pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_ap_heal_btn"));
				}else if( SaveData.GetDCNum() > 0 ){
					MenuUtil.LabelText(popObj,	"pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_txt"));
					MenuUtil.LabelText(popObj,	"pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"));
				}else{
					MenuUtil.LabelText(popObj,	"pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_buy_drop_txt"));
					MenuUtil.LabelText(popObj,	"pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"));
				}
			}
			// Button index 0 is btn_no and index 1 is btn_yes, as bound below. Yes therefore runs
			// actionButtonRequestApEmptyCancel, which heals AP or opens the shop, and no runs
			// actionButtonRequestApEmptyOk, which returns to the earlier screen.
			actionButton0 = actionButtonRequestApEmptyOk;
			actionButton1 = actionButtonRequestApEmptyCancel;
			break;
		case (int)POPUP_ID.COST_APMAX_OVER:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_error_short_ap_title"));
			{
				string text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_apmax_over"));
				MenuUtil.LabelText(popObj,	"pos/txt",text);
			}
			actionButton0 = actionButtonRequestCostApMaxOk;
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_title"));
			if( SaveData.GetDCNum() > 0 ){
				MenuUtil.LabelText(popObj,	"pos/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_use_drop_txt"));
				MenuUtil.LabelText(popObj,	"pos/btn_yes/ok_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_use_drop_btn"));
			}else{
				MenuUtil.LabelText(popObj,	"pos/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_diver_frame_buy_drop_txt"));
				MenuUtil.LabelText(popObj,	"pos/btn_yes/ok_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_go_to_shop_btn"));
			}
			// btn_no, index 0, returns via GetBackSceneTag. btn_yes, index 1, buys the frame, or
			// opens the shop when GetDCNum is not above 0.
			actionButton0 = actionButtonRequestCardFrameBuyCancel;
			actionButton1 = actionButtonRequestCardFrameBuy;
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_extend_diver_title"));
			{
				string text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","sr_extend_diver_txt"),SaveData.Data.CardMax);
				MenuUtil.LabelText(popObj,	"pos/txt",text);
			}
			// The confirmation after a frame purchase reuses the AP heal follow-up, which re-runs
			// the briefing checks for the stored selectLevel.
			actionButton0 = actionButtonRequestApHealOk;
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_title"));
			MenuUtil.LabelText(popObj,	"pos/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_diver_count_over_txt"));
			actionButton0 = actionButtonRequestCardFrameBuyOverOk;
			break;
		case (int)POPUP_ID.AP_HEAL_OK:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_title"));
			MenuUtil.LabelText(popObj,	"pos/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_recovery_ap_txt"));
			actionButton0 = actionButtonRequestApHealOk;
			break;
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_update_stage_info_title"));
			{
				string text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_update_stage_info_txt"));
				MenuUtil.LabelText(popObj,	"pos/txt",text);
			}
			actionButton0 = actionButtonUpdateStageInfo;
			break;
		case (int)POPUP_ID.KEY_NOT_HAVE:
			var master = GetEventList()[selectStage].master;
			MenuUtil.LabelText(popObj,	"pos/title_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_not_have_title"));
			string keyHaveText = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","key_not_have"));
			MenuUtil.LabelText(popObj,	"pos/txt",keyHaveText);
			break;
		case (int)POPUP_ID.CONFIRM_USE_KEY:
			// The message shows key_item_amount. With btn_no on index 0 and btn_yes on index 1,
			// yes runs actionButtonRequestCancel, which clears is_lock and reloads the term
			// levels. No runs actionButtonRequestKeyOpen, which goes back.
			var m2 = GetEventList()[selectStage].master;
			MenuUtil.LabelText(popObj,	"pos/title_txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "lock_quest_title")));
			MenuUtil.LabelText(popObj, "pos/txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "confirm_use_key"),m2.key_item_amount));
			actionButton0 = actionButtonRequestKeyOpen;
			actionButton1 = actionButtonRequestCancel;
			break;
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
			string title = string.Empty;
			string message = string.Empty;
			var m1 = GetEventList()[selectStage].master;
			// Compares GetDCNum with the key's shop price. For example, price 300 with 120 held
			// shows a shortfall of 180, and yes opens the shop; with enough held, yes sends
			// REQUEST_KEY_ITEM. In both branches no goes back through GetBackSceneTag.
			if(SaveData.GetDCNum() < m1.unlock_key_shop_item_price){
				title = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "sr_error_short_drop_title");
				int diff = m1.unlock_key_shop_item_price - SaveData.GetDCNum();
				message = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_and_crystal_not_have"), diff);
				actionButton1 = actionButtonRequestKeyCanceled;
			}else{
				title = SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "key_not_have_title");
				message = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "confirm_buy_key"), m1.unlock_key_shop_item_price);
				actionButton1 = actionButtonRequestKeyBuy;
			}
			actionButton0 = actionButtonRequestCardFrameBuyCancel;
			MenuUtil.LabelText(popObj,	"pos/title_txt", title);
			MenuUtil.LabelText(popObj, "pos/txt", message);
			break;
		// The single OK runs actionButtonRequestCancel, which clears is_lock and reloads the term
		// levels.
		case (int)POPUP_ID.KEY_BUY_OK:
			MenuUtil.LabelText(popObj,	"pos/title_txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "lock_quest_title")));
			MenuUtil.LabelText(popObj,	"pos/txt",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "key_buy_ok")));
			var master3 = GetEventList()[selectStage].master;
			actionButton0 = actionButtonRequestCancel;
			break;
		}
		// ボタンコールバック設定
		switch (PopupID) {
		// Each button's callBackParam becomes ErrorSelect when the button is pressed. In every
		// layout, enableBack is called only on the index 0 button.
		case (int)POPUP_ID.NETWORK_ERROR:
		{
			ButtonObject button = popObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 0;
				button.callBack = callBackPopup;
				button.enableBack();
			}
		}
			break;
		case (int)POPUP_ID.CARD_OVER:
		{
			ButtonObject button = popObj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 0;
				button.callBack = callBackPopup;
				button.enableBack();
			}
			// Indices 1 to 3 lead to frame purchase, power-up and the diver view in sell mode,
			// through actionButtonRequestCardOverOk2 to Ok4. Their labels are set here rather than
			// in the text switch above.
			button = popObj.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 1;
				button.callBack = callBackPopup;
				MenuUtil.LabelText(popObj,"pos/btn_01/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_extend_btn"));
			}
			button = popObj.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 2;
				button.callBack = callBackPopup;
				MenuUtil.LabelText(popObj,"pos/btn_02/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_intension_btn"));
			}
			button = popObj.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 3;
				button.callBack = callBackPopup;
				MenuUtil.LabelText(popObj,"pos/btn_03/txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu","ss_pop_sell_btn"));
			}
		}
			break;
		case (int)POPUP_ID.AP_EMPTY:
		case (int)POPUP_ID.CARD_FRAME_BUY:
		case (int)POPUP_ID.CONFIRM_BUY_KEY:
		case (int)POPUP_ID.CONFIRM_USE_KEY:
		{
			ButtonObject button = popObj.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 0;
				button.callBack = callBackPopup;
				button.enableBack();
			}
			button = popObj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 1;//ERROR_SELECT = 1:OK
				button.callBack = callBackPopup;
			}
		}
			break;
		case (int)POPUP_ID.COST_APMAX_OVER:
		{
			ButtonObject button = popObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 0;
				button.callBack = callBackPopup;
				button.enableBack();
			}
		}
			break;
		case (int)POPUP_ID.CARD_FRAME_BUY_OK:
		case (int)POPUP_ID.CARD_FRAME_BUY_OVER:
		case (int)POPUP_ID.AP_HEAL_OK:
		case (int)POPUP_ID.UPDATE_STAGE_INFO:
		case (int)POPUP_ID.KEY_NOT_HAVE:
		case (int)POPUP_ID.KEY_BUY_OK:
		{
			ButtonObject button = popObj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( button != null ){
				button.callBackParam = 0;
				button.callBack = callBackPopup;
				button.enableBack();
			}
		}
			break;
		}
		// SubSeq 1 keeps UpdatePopup idle until callBackPopup moves it to 2.
		SubSeq++;
	}

	// ポップアップ表示
	private void UpdatePopup()
	{
		// SubSeq 0 locks the menu and builds the popup, 1 waits, and 2 unlocks the menu and runs
		// the chosen action. callBackPopup reaches 2 through a 20-frame WAITE that returns to
		// POPUP, so the action runs 21 frames after the popup was closed.
		switch (SubSeq){
		case 0:
			Menu.Instance.IsLock = true;
			InitPopup();
			break;
		case 1:
			// 選択待ち
			break;
		case 2:
			Menu.Instance.IsLock = false;
			{
				switch (ErrorSelect){
				case 0:	if (actionButton0 != null) {	actionButton0(); }	break;
				case 1:	if (actionButton1 != null) {	actionButton1(); }	break;
				case 2:	if (actionButton2 != null) {	actionButton2(); }	break;
				case 3:	if (actionButton3 != null) {	actionButton3(); }	break;
				}
			}
			break;
		}
	}

	/// 次へでサーバからの返答を受け取るタイプ
	private void InitServerClientCheck(){
		// The entrance request is always sent, and a master list request is added only for the
		// term, week and substory types. For term, TermStageType is passed as the argument, and
		// the result is later copied into the key-lock, challenge or term list by that same
		// TermStageType.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TOP_ENTRANCE);	// [S -> C:???]

		switch( (StageType)m_global.SpecialStageType ){
		case StageType.Term:	SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET,(int)m_global.TermStageType);	break;
		case StageType.Week:	SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);			break;
		case StageType.Substory:SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);			break;
		}
		SubSeq++;
	}

	/// <summary>
	/// Restores the selection on re-entry. selectStage becomes the index of the entry whose
	/// master.id equals m_global.EventMasterID, and selectLevel the index of its level whose
	/// stage_id equals EventStageID; either falls back to 0 without a match. For ids 7, 12 and 9
	/// with EventMasterID 12, selectStage is 1. The list must not be empty, because
	/// list[selectStage] is read even after a miss.
	/// </summary>
	private void SetReturnDatas(List<EventInfo> list){
		selectStage = 0;
		var data = list.Select((value,index) => new { _value = value, _index = index }).FirstOrDefault(info => info._value.master.id == m_global.EventMasterID);
		if(data != null){
			selectStage = data._index;
		}
		selectLevel = 0;
		var levelData = list[selectStage].levels.Select((value,index) => new { _value = value, _index = index }).FirstOrDefault(info => info._value.stage_id == m_global.EventStageID);
		if(levelData != null){
			selectLevel = levelData._index;
		}
	}

	/// <summary>
	/// SubSeq 0 sends the requests. SubSeq 1 waits for them and copies the result into the right
	/// list. SubSeq 2 routes either to the top screen or straight back into the level screen used
	/// last.
	/// </summary>
	private void UpdateServerClientCheck(){
		switch (SubSeq){
		case 0:
			InitServerClientCheck();
			break;
		case 1:
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()){return;}
			// When CheckUpdatePatchFiles reports a pending stage patch, SpecialStageType is reset
			// to 0 and the step returns without advancing, so the check repeats on the next frame.
			if(SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("stage")){
				m_global.SpecialStageType = 0;
				return;
			}

			// Advances only when the matching RESULT is 1; with any other value it stays here and
			// rereads the result every frame.
			switch( (StageType)m_global.SpecialStageType ){
			case StageType.Normal:
				if(SCAPI_EventStageEntrance.Data.RESULT == 1){
					SubSeq++;
				}
				break;
			case StageType.Term:
				if(SCAPI_TermEventStageMaster.Data.RESULT == 1){
					switch(m_global.TermStageType){
					case TermStageType.KeyLocked:	SetEventMaster(m_keyLockEvents);	break;
					case TermStageType.Challenge:	SetEventMaster(m_challengeEvents);	break;
					default:						SetEventMaster(m_termEvents);		break;
					}
					SubSeq++;
				}
				break;
			case StageType.Week:
				if(SCAPI_WeekEventStageMaster.Data.RESULT == 1){
					SetWeekMaster();
					SubSeq++;
				}
				break;
			case StageType.Substory:
				if(SCAPI_SubstoryStageMasterList.Data.RESULT == 1){
					SetSubstoryMasterAPIResult();
					SubSeq++;
				}
				break;
			}
			break;
		case 2:
			if( m_global.SpecialStageType == (int)StageType.Normal ){
				ChangeScreen(SceneTag.SPECIAL_TOP);
			}else{
				switch( (StageType)m_global.SpecialStageType ){
				// Week and substory entries use the master lists filled in step 1, and the default
				// branch covers term entries split by TermStageType. Each path restores the
				// indices first and then requests the levels, so the levels are loaded before the
				// level screen is shown.
				case StageType.Week:	SetReturnDatas(m_weekEvents);						ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);break;
				case StageType.Substory:SetReturnDatas(m_substoryEvents);					ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);break;
				default:
					switch(m_global.TermStageType){
					case TermStageType.KeyLocked:	SetReturnDatas(m_keyLockEvents);		ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);	break;
					case TermStageType.Challenge:	SetReturnDatas(m_challengeEvents);		ChangeScreen(SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE);	break;
					default:						SetReturnDatas(m_termEvents);			ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);		break;
					}
					break;
				}
				// Cleared only after SetReturnDatas has read EventMasterID and EventStageID;
				// reversing the order would lose the position to return to.
				m_global.ClearStageInfo();
			}
			break;
		}
	}

	// order_noの大きい順に大目標ステージをセットする
	private void SetEventMaster( List<EventInfo> list ){
		// Leaves a non-empty list unchanged. Otherwise it appends three server groups in order:
		// ranking entry open (TYPE_PLAYING, close time taken from the entry end), no ranking
		// (state left TYPE_NONE), and ranking entry closed (TYPE_RESULT, entry end kept in
		// event_entry_end). Entries are ordered by descending order_no only within each group,
		// never across groups.
		if( 0 < list.Count ){	return;	}
		if ( 1 < SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.Count ){
			// A group is sorted only when it has two or more items. The sort runs on the SCAPI
			// response list itself, so that response stays reordered for any later reader.
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.Sort(compareOrderEach);
		}
		foreach (var d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA) {
			var info = makeEventMaster(d);
			info.master.play_state = PLAY_STATE.TYPE_PLAYING;
			info.master.event_close_at = d.schedule_entry_end_at; //ランキングが開催されているステージの制限日はエントリー終了日を見る
			list.Add(info);
		}

		if ( 1 < SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.Count ){
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.Sort(compareOrderEach);
		}
		foreach (var d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA) {
			var info = makeEventMaster(d);
			list.Add(info);
		}

		if ( 1 < SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA.Count ){
			SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA.Sort(compareOrderEach);
		}
		foreach (var d in SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_CLOSED_DATA) {
			var info = makeEventMaster(d);
			info.master.play_state = PLAY_STATE.TYPE_RESULT;
			info.master.event_entry_end = d.schedule_entry_end_at;
			list.Add(info);
		}
	}

	/// <summary>
	/// Copies one term master record into a new EventInfo stamped with the current local server
	/// time. The close-time label is shown only when the end is under 90 whole days away, and each
	/// of the three ranking flags becomes true for any value above 0.
	/// </summary>
	private EventInfo makeEventMaster( SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA d ){
		var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
		var info = new EventInfo();
		info.master.id = d.id;
		info.master.schedule_master_id = d.schedule_master_id;
		info.master.enable_weekday = 0;
		info.master.title = d.chapter_title;
		info.master.sub_title = d.stage_name;
		info.master.event_start_at = d.schedule_start_date_time;
		info.master.event_close_at = d.schedule_end_date_time;
		info.master.enable_flag = d.enable_flag;
		var ts = ( SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(d.schedule_end_date_time)) - now;
		info.master.event_close_time_view_flag = ts.Days < 90 ? 1 : 0;
		info.master.ranking_fix_status = d.ranking_fix_status;
		info.master.ip_flag = d.ip_flag;
		info.master.banner_url = d.banner_url;
		info.master.banner_info_enable = d.banner_info_enable;
		info.master.banner_info_url = d.banner_info_url;
		info.master.banner_info_link_url = d.banner_info_link_url;
		info.master.order_no = d.order_no;
		info.master.isAllStageClear = d.isAllStageClear;
		info.master.playCountTotal = d.playCountTotal;
		info.master.isKeyHold = d.isKeyHold;
		info.master.unlock_key_id = d.unlock_key_id;
		// Assigned through the property, so is_lock is set as well.
		info.master.unlock_key_flag = d.unlock_key_flag;
		info.master.unlock_key_shop_item_flag = d.unlock_key_shop_item_flag;
		info.master.unlock_key_shop_item_id = d.unlock_key_shop_item_id;
		info.master.unlock_key_shop_item_price = d.unlock_key_shop_item_price;
		info.master.key_item_amount = d.key_item_amount;
		info.master.master_type = (int)StageType.Term;
		info.RequestedTime = now;
		info.master.score_ranking_flag = 0 < d.score_ranking_flag ? true : false;
		info.master.point_ranking_flag = 0 < d.point_ranking_flag ? true : false;
		info.master.point_reward_flag = 0 < d.point_reward_flag ? true : false;
		return info;
	}

	/// <summary>
	/// Public entry that fills the plain term list; like SetEventMaster, it does nothing once the
	/// list has entries.
	/// </summary>
	public void SetTermMaster(){
		SetEventMaster(m_termEvents);
	}

	/// 週間ステージをセットする
	public void SetWeekMaster(){

		// すでにセットしてあればこなかったことにする
		if (0 < m_weekEvents.Count) {
			return;
		}
		// Copies every week master record. Ranking and key fields keep their defaults, so
		// unlock_key_flag stays 0 and setSpecialList hides the lock and key badges.
		var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
		foreach(var n in SCAPI_WeekEventStageMaster.Data.WEEK_EVENT_STAGE_MASTER_LIST){
			var info = new EventInfo();
			info.master.id = n.id;
			info.master.enable_weekday = 0;
			info.master.title = n.chapter_title;
			info.master.sub_title = n.stage_name;
			info.master.event_start_at = n.event_start_at;
			info.master.event_close_at = n.event_close_at;
			info.master.enable_flag = n.enable_flag;
			var ts = (SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(n.event_close_at)) - now;
			info.master.event_close_time_view_flag = ts.Days < 90 ? 1 : 0;
			info.master.ip_flag = n.ip_flag;
			info.master.banner_url = n.banner_url;
			info.master.banner_info_enable = n.banner_info_enable;
			info.master.banner_info_url = n.banner_info_url;
			info.master.banner_info_link_url = n.banner_info_link_url;
			info.master.playCountTotal = n.playCountTotal;
			info.master.master_type = (int)StageType.Week;
			info.master.isAllStageClear = n.isAllStageClear;
			info.RequestedTime = now;
			m_weekEvents.Add(info);

		}
	}
	
	/// <summary>
	/// Sorts by descending order_no: for a.order_no 5 and b.order_no 3 it returns 3 - 5 = -2, so a
	/// comes first.
	/// </summary>
	static int compareOrder(EventInfo a, EventInfo b) {
		return b.master.order_no - a.master.order_no;
	}

	static int compareOrderEach(SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA a, SCAPI_TermEventStageMaster._TERM_EVENT_STAGE_MASTER_DATA b) {
		return b.order_no - a.order_no;
	}

	/// <summary>
	/// Sorts by descending grade_type and is used on each level list after a level request
	/// succeeds, so index 0 holds the highest grade_type.
	/// </summary>
	static int compareLevel(EventStageLevelData a, EventStageLevelData b) {
		return b.grade_type - a.grade_type;
	}

	/// <summary>
	/// Builds the levels of one week entry from the week grade response when RESULT is 1. Once the
	/// entry has levels it returns the current RESULT without rebuilding, so the call in
	/// InitLevelSelect changes nothing after that. The seven event fields are keyed 1 to 7 in
	/// TIME_EVENT order before getTimeEventData filters them.
	/// </summary>
	private int SetWeekLevelList(EventInfo data){

		// すでにセットしてあればこなかったことにする
		if (0 < data.levels.Count) { return SCAPI_WeekEventStageGrade.Data.RESULT; }
		
		if(SCAPI_WeekEventStageGrade.Data.RESULT == 1){
			foreach (var d in SCAPI_WeekEventStageGrade.Data.WEEK_EVENT_STAGE_GRADE_DATA) {
				var level = new EventStageLevelData();
				level.stage_id = d.stage_id;
				level.stage_master_id = d.stage_master_id;
				level.grade_type = d.grade_type;
				level.use_ap = d.use_ap;
				level.stage_attribution = d.stage_attribution;
				level.get_coin = d.get_coin;
				level.get_rank_exp = d.get_rank_exp;
				level.get_diver_exp = d.get_diver_exp;
				level.playCount = d.playCount;
				level.clearCount = d.clearCount;
				level.banner = d.banner_url;
				level.ai = d.client_ai_file_name;
				level.continue_flag = d.continue_flag;
				level.continue_cost = d.continue_cost;
				level.title = d.chapter_title;
				level.sub_title = d.stage_name;
				level.use_ap_default = d.use_ap_default;

				Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> dic = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
				dic.Add(1, d.event_ap);
				dic.Add(2, d.event_coin);
				dic.Add(3, d.event_exp);
				dic.Add(4, d.event_reward_rate_mid);
				dic.Add(5, d.event_reward_rate_big);
				dic.Add(6, d.event_treasurebox_drop_rate_mid);
				dic.Add(7, d.event_treasurebox_drop_rate_big);

				getTimeEventData(dic,level);

				data.levels.Add(level);
			}
		}
		return SCAPI_WeekEventStageGrade.Data.RESULT;
	}

	/// <summary>
	/// Looks up a plain term entry by master id. It returns -1 when none matches, otherwise the
	/// RESULT from the EventInfo overload.
	/// </summary>
	public int SetTermLevelList(int stageID){

		var info = m_termEvents.FirstOrDefault(i => i.master.id == stageID);
		if (info == null) { return -1; }
		return SetTermLevelList(info);
	}

	/// <summary>
	/// Shared by term, key-lock and challenge entries. When RESULT is 1 it builds the levels,
	/// records each non-empty scenario title in the static table and copies the opening and view
	/// flags that OpeningEventCheck reads. It returns the RESULT so UpdateScReq can treat it like
	/// any other response.
	/// </summary>
	private int SetTermLevelList(EventInfo data){

		// すでにセットしてあればこなかったことにする
		if (0 < data.levels.Count) { return SCAPI_EventStageLevelList_Base.Data.RESULT; }

		if(SCAPI_EventStageLevelList_Base.Data.RESULT == 1){
			SCAPI_EventStageLevelList_Base.EventStageLevelListResult ret = SCAPI_EventStageLevelList_Base.Data;
			foreach(var d in ret.TERM_EVENT_STAGE_GRADE_DATA){
				var level = new EventStageLevelData();
				level.stage_id = d.stage_id;
				level.stage_master_id = d.stage_master_id;
				level.grade_type = d.grade_type;
				level.use_ap = d.use_ap;
				level.stage_attribution = d.stage_attribution;
				level.get_coin = d.get_coin;
				level.get_rank_exp = d.get_rank_exp;
				level.get_diver_exp = d.get_diver_exp;
				level.playCount = d.playCount;
				level.clearCount = d.clearCount;
				level.banner = d.banner_url;
				level.ai = d.client_ai_file_name;
				level.continue_flag = d.continue_flag;
				level.continue_cost = d.continue_cost;
				level.title = d.chapter_title;
				level.sub_title = d.stage_name;
				level.use_ap_default = d.use_ap_default;
				level.scenario_title = d.scenario_title;
				level.scenario_description = d.scenario_desc;
				level.scenario_divers = d.reward_diver_id_list;
				level.is_challenge_target = d.is_challenge_target;
				level.challenge_max_num = d.challenge_max_num;
				level.challenge_cleared_count = d.challenge_cleared_count;
				
				Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> dic = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
				dic.Add(1, d.event_ap);
				dic.Add(2, d.event_coin);
				dic.Add(3, d.event_exp);
				dic.Add(4, d.event_reward_rate_mid);
				dic.Add(5, d.event_reward_rate_big);
				dic.Add(6, d.event_treasurebox_drop_rate_mid);
				dic.Add(7, d.event_treasurebox_drop_rate_big);

				getTimeEventData(dic,level);

				data.levels.Add(level);

				// Only non-empty titles are recorded. Length is read directly, so stages without a
				// title must arrive as an empty string.
				if( 0 < d.scenario_title.Length){
					m_scenarioTitles.Add(d.stage_id,d.scenario_title);
				}
			}
			
			data.master.opening_flag = ret.TERM_EVENT_SCENARIO_OPENING;
			data.master.scenario_view_flag = ret.TERM_EVENT_SCENARIO_VIEW;
		}
		return SCAPI_EventStageLevelList_Base.Data.RESULT; 
	}

	/// <summary>
	/// Copies into info.tevents only the entries whose event_on is set, keyed by the dictionary
	/// key, and stops after TIME_EVENT_MAX of them; with all seven switched on, the first five
	/// enumerated are kept. Each copy is marked active so its icon shows until checkLevelTimeEvent
	/// expires it.
	/// </summary>
	private void getTimeEventData(Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> times, EventStageLevelData info){
		int cnt = 0;
		foreach(var time in times){
			if(time.Value.event_on){
				TimeEventData ep = new TimeEventData();
				ep.event_id = time.Key;
				ep.event_amount = time.Value.effective_amount;
				ep.enable_time = time.Value.enable_time;
				ep.disable_time = time.Value.disable_time;
				ep.active = true;
				info.tevents.Add(ep.event_id,ep);
				cnt++;
			}
			// Checked after every entry, so the loop ends right after the fifth active entry is
			// stored.
			if( cnt == TIME_EVENT_MAX){ break; }
		}
	}

	/// <summary>
	/// Waits until the top menu task runs: while isScreen is false it returns without advancing
	/// SubSeq, so UpdateSpecialTop retries every frame. Once ready it binds the back button to the
	/// home transition.
	/// </summary>
	private void InitSpecialTop()
	{
		if( !isScreen(SceneTag.SPECIAL_TOP) ){
			return;
		}

		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_TOP];

		ButtonObject info = menuObj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( info != null ){
			info.callBack = callBackToHome;
			info.enableBack();
		}

		SubSeq++;
	}

	/// <summary>
	/// Shared by the term, week, key-lock and challenge master screens, which all use
	/// MENU_SPECIAL_SELECT; isScreen with TERM_MASTER_SELECT checks that menu for every kind. The
	/// schedule web view button is shown only for term and the key shop button only for key-lock.
	/// </summary>
	private void InitSpecialSelect()
	{
		if( !isScreen(SceneTag.TERM_MASTER_SELECT) ){
			return;
		}

		Menu.MenuSubRoot.MoveWait = 10;

		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_SELECT];
		GameObject scrollObj = menuObj.transform.Find("scroll_offset/scrollview").gameObject;
		GameObject rankingButtonObj = scrollObj.transform.Find("ranking_button").gameObject;

		if( getSpecialType() == SpecialType.CHALLENGE ){
			MenuUtil.Active(menuObj, "challenge_bg", true);
		}

		ButtonObject info = menuObj.transform.Find("btn_back").GetComponent<ButtonObject>();
		if( info != null ){
			info.callBack = callBackToSpecialTop;
			info.enableBack();
		}

		if( getSpecialType() == SpecialType.TERM ){
			info = menuObj.transform.Find("title/btn_EventSchedule").GetComponent<ButtonObject>();
			if( info != null ){
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				info.callBackParam = 0;
				info.callBack = (_, __) => {
					Menu.MenuSubRoot.OpenPopup(12, SCAPI_Config.Data.GAME_CONFIG.webview_url_event_schedule, true);	// 12: WEBVIEW
				};
			}
		}else{
			menuObj.transform.Find("title/btn_EventSchedule").gameObject.SetActive(false);
		}
		if (getSpecialType() == SpecialType.KEY) {
			info = menuObj.transform.Find("title/btn_BuyKey").GetComponent<ButtonObject>();
			if( info != null ){
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				info.callBackParam = 0;
				info.callBack = (_, __) => {
					ChangeScreen(SceneTag.GO_TO_SHOP);
				};
			}
		}else{
			menuObj.transform.Find("title/btn_BuyKey").gameObject.SetActive(false);
		}

		currentMasterBannerList.Clear();

		// Banners are created in list order with the list index as callBackParam, which
		// callBackToLevelSelect uses as selectStage.
		var list = GetEventList();
		for (int cnt = 0; cnt < list.Count; cnt++) {
			setSpecialList(scrollObj,list[cnt],cnt);

		}
		MenuUtil.Active(rankingButtonObj, null, false);
		SubSeq++;
	}

	//画面左側にあるスペシャルリストの設定
	private BannerData setSpecialList(GameObject parent,EventInfo data,int index){
		// Clones the master banner at y = grid_sy + index * grid_dy: index 0 sits at 90 and index
		// 2 at 90 + 2 * -190 = -290, with x at grid_sx.
		BannerData ret = new BannerData();
		GameObject obj = NGUITools.AddChild(parent,masterListObj);
		obj.transform.localPosition = new Vector3(grid_sx,grid_sy + (index * grid_dy),0);

		ButtonObject info = obj.GetComponent<ButtonObject>();
		if( info != null ){
			info.callBackParam = index;
			info.callBack = callBackToLevelSelect;
		}

		if( data.master.banner_url != null) {
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
		}
		// Ranking badges follow the entry state. An open ranking shows the ranking message; a
		// closed one shows the total message for ranking_fix_status 2 and the result message for
		// 3. Entries with only point rewards show the point message.
		if(data.master.point_ranking_flag){
			if( data.master.play_state == PLAY_STATE.TYPE_PLAYING){
				obj.SendMessage("ShowRankingMsg",true);
			}else if( data.master.play_state == PLAY_STATE.TYPE_RESULT){
				if(data.master.ranking_fix_status == 2){
					obj.SendMessage("ShowGetTotalMsg",true);
				}
				if(data.master.ranking_fix_status == 3){
					obj.SendMessage("ShowResultMsg",true);
				}
			}
		}else if(data.master.point_reward_flag){
			//ポイント報酬のみ
			obj.SendMessage("ShowPointMsg",true);
		}

		// Outside result state, the new badge shows while playCountTotal is 0 and no_continue is
		// hidden. Result-state entries leave both children as the prefab has them.
		if( data.master.play_state != PLAY_STATE.TYPE_RESULT ) {
			MenuUtil.Active( obj, "new",   ( data.master.playCountTotal > 0  ) ? false : true );
			MenuUtil.Active( obj, "no_continue", false );
		}
		MenuUtil.Active( obj, "clear", data.master.isAllStageClear == true ? true : false );

		// Lock and key badges appear only when unlock_key_flag is 1. When the item for
		// unlock_key_id exists, its held count is written after "×" and turns red at 0, as in
		// "×0".
		MenuUtil.Active(obj, "lock", data.master.unlock_key_flag == 1);
		MenuUtil.Active(obj, "key", data.master.unlock_key_flag == 1);
		var itemData = SCAPI_ItemList.Data.GAME_DATA.gameDataItem.FirstOrDefault(o => o.id == data.master.unlock_key_id);
		if(itemData != null){
			MenuUtil.WidgetColor(obj,"lock/lock",SaveData.GetIconSpriteColor(itemData.item_icon));
			MenuUtil.WidgetColor(obj,"key/key",SaveData.GetIconSpriteColor(itemData.item_icon));
			var item = SaveData.FindItem(data.master.unlock_key_id);
			var itemNum = item != null ? item.ItemNum : 0;
			if(itemNum > 0){
				MenuUtil.LabelText(obj, "key/key_txt", "×" + itemNum.ToString());
			}else{
				MenuUtil.LabelTextColor(obj, "key/key_txt", "×" + itemNum.ToString(), Color.red);
			}
		}

		// The prefab must have a time child. It shows the end time when event_close_time_view_flag
		// is 1 and is hidden otherwise; the periodic check refreshes it the same way.
		ret.timeObj = obj.transform.Find("time").gameObject;
		ret.timeTxt = ret.timeObj.GetComponentInChildren<UILabel>();
		if(data.master.event_close_time_view_flag == 1 ){
			ret.timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(data.master.event_close_at);
		}else{
			ret.timeObj.SetActive(false);
		}

		setMasterTimeEventIcon(obj, data, ret.icon_list);

		ret.obj = obj;
		currentMasterBannerList.Add(ret);
		return ret;
	}

	private void setMasterTimeEventIcon(GameObject parent,EventInfo data,Dictionary<int,GameObject> lists){
		int count = 0;
		foreach(var level in data.levels){
			int num = 0;
			foreach(var time in level.tevents){
				if(time.Value.active){ num++; }
			}
			if( count < num){ count = num; }
		}
		int set = Mathf.Clamp(TIME_EVENT_MAX + 1 - count,1,TIME_EVENT_MAX);

	}

	// イベントトップ画面のメインループ
	private void UpdateSpecialTop()
	{
		switch (SubSeq){
		case 0:
			InitSpecialTop();
			break;
		}
	}

	/// <summary>大目標</summary>
	private void UpdateSpecialSelect()
	{
		switch (SubSeq){
		case 0:
			InitSpecialSelect();
			break;
		case 1:
			// Every request_check_time of ServerTime, each entry is checked. The first entry past
			// event_close_at opens UPDATE_STAGE_INFO, whose OK returns home, and ends the pass
			// without updating master_check_time. Otherwise the entry's end time label is
			// refreshed and its expired time events are cleared.
			long masterTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - master_check_time;
			if(masterTime > request_check_time){
				var list = GetEventList();
				for(int i = 0;i < list.Count; ++i){
					EventInfo data = list[i];
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.master.event_close_at)){
						callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
						return;
					}else{
						if(data.master.event_close_time_view_flag == 1){
							// currentMasterBannerList[i] depends on the banners having been built
							// in the same order as the list.
							currentMasterBannerList[i].timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(data.master.event_close_at);
						}else{
							currentMasterBannerList[i].timeObj.SetActive(false);
						}
						checkLevelTimeEvent(data,currentMasterBannerList[i]);
					}
				}
				master_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			}
			break;
		}
	}

	//*************************************************************************//

	private SpecialType getSpecialType(){
		// While a popup is open Seq is POPUP, so the screen saved in m_backSeq decides the kind.
		// Any state not listed here, including TOP, the request states and the term states, gives
		// TERM.
		var seq = Seq == SEQ.POPUP ? m_backSeq : Seq;
		switch(seq){
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.WEEK_LEVEL_SELECT:				return SpecialType.WEEK;
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.KEY_LOCK_LEVEL_SELECT:			return SpecialType.KEY;
		case SEQ.SUBSTORY_MASTER_SELECT:
		case SEQ.SUBSTORY_LEVEL_SELECT:
		case SEQ.SUBSTORY_CONDITION_POPUP:
		case SEQ.SUBSTORY_RECOLLECTION:			return SpecialType.SUBSTORY;
		case SEQ.CHALLENGE_MASTER_SELECT:
		case SEQ.CHALLENGE_LEVEL_SELECT:
		case SEQ.CHALLENGE_RECOLLECTION:		return SpecialType.CHALLENGE;
		}
		return SpecialType.TERM;
	}

	/// <summary>
	/// Returns the list for the current kind, with TERM and every unlisted case mapping to
	/// m_termEvents. Callers index the result with selectStage, so it must be the list selectStage
	/// was set against.
	/// </summary>
	private List<EventInfo> GetEventList(){
		switch( getSpecialType() ){
		case SpecialType.WEEK:		return m_weekEvents;
		case SpecialType.KEY:		return m_keyLockEvents;
		case SpecialType.SUBSTORY:	return m_substoryEvents;
		case SpecialType.CHALLENGE:	return m_challengeEvents;
		}
		return m_termEvents;
	}

	/// <summary>
	/// イベント戻り時の大目標選択
	/// </summary>
	/// <param name="stageMasterID"></param>
	/// <returns></returns>
	public int SetSelectTermStage( int stageMasterID ){
		// Sets selectStage to the index of the term entry with the given master id and returns it.
		// FindIndex gives -1 when none matches, and that -1 is stored as selectStage too.
		return selectStage = m_termEvents.FindIndex( i => i.master.id == stageMasterID );
	}
	public int SetSelectWeekStage( int stageMasterID ){
		return selectStage = m_weekEvents.FindIndex( i => i.master.id == stageMasterID );
	}

	/// 戻り先タグ
	private SceneTag GetBackSceneTag(){
		// Maps the saved screen to its back-to-level tag, which re-enters that level screen at
		// SubSeq 1 without rebuilding it. Unlisted states, including the term screens, give
		// TERM_BACK_TO_LEVEL.
		switch (m_backSeq){
		case SEQ.WEEK_MASTER_SELECT:
		case SEQ.WEEK_LEVEL_SELECT:			return SceneTag.WEEK_BACK_TO_LEVEL;
		case SEQ.KEY_LOCK_MASTER_SELECT:
		case SEQ.KEY_LOCK_LEVEL_SELECT:		return SceneTag.KEY_LOCK_BACK_TO_LEVEL;
		case SEQ.SUBSTORY_MASTER_SELECT:
		case SEQ.SUBSTORY_LEVEL_SELECT:		return SceneTag.SUBSTORY_BACK_TO_LEVEL;
		case SEQ.CHALLENGE_MASTER_SELECT:
		case SEQ.CHALLENGE_LEVEL_SELECT:	return SceneTag.CHALLENGE_BACK_TO_LEVEL;
		}
		return SceneTag.TERM_BACK_TO_LEVEL;
	}

	//--------------------------------------------
	// 初期化
	private void InitLevelSelect()
	{
		// Used by the term, week, key-lock and challenge level screens, all shown in
		// MENU_SPECIAL_LEVEL; it returns without advancing until that menu task runs.
		if( !isScreen(SceneTag.TERM_LEVEL_SELECT) ){
			return;
		}

		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_LEVEL];
		MenuLevelParts parts = menuObj.GetComponent<MenuLevelParts>();
		
		if( getSpecialType() == SpecialType.CHALLENGE ){
			MenuUtil.Active(menuObj, "challenge_bg", true);
		}
		
		// The bottom section is hidden only on the week level screen.
		if ( parts.m_bottomObject ) {
			parts.m_bottomObject.SetActive(Seq != SEQ.WEEK_LEVEL_SELECT);
		}
		if ( parts.m_pointRewardButton ) {
			parts.m_pointRewardButton.callBack = callBackPointReward;
		}
		if ( parts.m_pointRankingButton ) {
			parts.m_pointRankingButton.callBack = callBackRankingDetailBtn;
		}
		var info = parts.m_backButton;
		if( info != null ){
			info.callBack = callBackToMasterSelect;
			info.enableBack();
		}
		var list = GetEventList();
		EventInfo eventInfo = list[selectStage];

		// Fills the week levels from the week response when the entry has none; for entries whose
		// levels were already built it returns at once.
		SetWeekLevelList(eventInfo);

		setStageInfo(eventInfo); // クエストシーンの基礎となる情報を登録
		parts.setBottom(eventInfo);

		//お知らせ
		bool reward_show = eventInfo.master.banner_info_enable > 0;
		parts.m_rewardObject.SetActive(reward_show);
		if( reward_show ) {
			if(!string.IsNullOrEmpty(eventInfo.master.banner_info_url)){
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(menuObj, "bottom/bottom_scrollview/table/03_buttons/btn_reward_check/bone/btn_reward_mat", eventInfo.master.banner_info_url, WebFileManager.TYPE.BANNER);
			}
			info = parts.m_rewardButton;
			if( info != null ){
				info.callBack = callBackOpenDetailPopup;
			}
			if(eventInfo.master.unlock_key_flag != 0){
				parts.m_rewardWidget.SetDimensions(500,(int)(parts.m_rewardWidget.drawingDimensions.y*-2));
				parts.m_rewardCollider.size = new Vector3(500,parts.m_rewardCollider.size.y,parts.m_rewardCollider.size.z);
			}
		}

		//会話劇
		List<int> ids = eventInfo.levels.Select(_level => _level.stage_id).ToList();
		// The master id goes first, then every level's stage_id. Any stops at the first id for
		// which EventManager.Start, with false as its last argument, returns true, and only then
		// is the recollection button wired. Otherwise that button is hidden, and either the reward
		// button or the scroll clip region is moved.
		ids.Insert(0,eventInfo.master.id);
		if (ids.Any(_stageId =>SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", _stageId, 0, 0, false))) {
			info = parts.m_recollectionButton;
			if( info != null ){
				info.callBack = callBackToRecollection;
			}
		}else{
			parts.m_recollectionObject.SetActive(false);
			if( reward_show ){
				var pos = parts.m_rewardBoneObject;
				pos.localPosition = new Vector3(0,pos.localPosition.y,pos.localPosition.z);
			}else{
				parts.m_scrollView.GetComponent<UIPanel>().baseClipRegion = new Vector4(0f,-165,640f,750f);
			}
		}

		MenuUtil.LabelText(menuObj,	"title/subtitle",	eventInfo.master.title);
		MenuUtil.LabelText(menuObj,	"title/subject",	eventInfo.master.sub_title);

		// 各ステージのバナーを並べる
		currentLevelBannerList.Clear();

		if( eventInfo.master.ranking_fix_status == 2 ){ // ランキング集計中
			parts.setTotalMsg();
		}else if( eventInfo.master.ranking_fix_status == 3 ){ // ランキング結果発表
			parts.setResultMsg();
			parts.m_btnRanking.callBack = callBackRankingDetailBtn;
		}else{
			for ( int cnt = 0; cnt < eventInfo.levels.Count; cnt++ ) {
				setLevelList(parts.m_scrollObject,eventInfo,cnt);
			}
		}

		// Runs only without a key unlock and when the list is taller than the view. With no
		// cleared level the view is dragged to 1. If the first cleared level is index 3 of 10, it
		// is dragged to 3 / 10 = 0.3, and a first cleared level at index 0 leaves the position as
		// it is.
		if (eventInfo.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically) {
			//キー開放してない時用
			var target = eventInfo.levels.Select((value,index) => new { _value = value, _index = index }).FirstOrDefault(_stage => _stage._value.clearCount != 0);
			if (target == null) {
				parts.m_scrollView.SetDragAmount(0f,1,false);
			}else{
				if(target._index != 0){
					parts.m_scrollView.SetDragAmount(0f,(float)target._index/(float)eventInfo.levels.Count,false);
				}
			}
		}
		// Reset after the banners are built; callBackToBriefing sets it again from the tapped
		// banner.
		selectLevel = 0;
		SubSeq++;
	}

	///画面左側にある小目標(クエストバナー)の設定
	private BannerData setLevelList(GameObject parent,EventInfo eventInfo,int index){
		// Clones one level banner on the same grid formula as the master banners and records it in
		// currentLevelBannerList in level order.
		BannerData ret = new BannerData();
		GameObject obj = NGUITools.AddChild(parent,levelListObj);
		bool isUnlock = true;
		// Without a key unlock, a level is open only if it or the next one has been cleared, and
		// the last level, which has no next, stays open. For clear counts 0, 2 and 0, the first is
		// open because the second is cleared, the second is open, and the third is open as the
		// last.
		if (eventInfo.master.unlock_key_flag == 0 && index + 1 < eventInfo.levels.Count) {
			isUnlock = 0 < eventInfo.levels[index].clearCount || 0 < eventInfo.levels[index + 1].clearCount;
		}
		obj.transform.localPosition = new Vector3(grid_sx,grid_sy + (index * grid_dy),0);
		ButtonObject info = obj.GetComponent<ButtonObject>();
		if( info != null ){
			// Open banners pass their level index to callBackToBriefing. Locked ones keep the
			// default callBackParam and only play the NG sound.
			if(isUnlock){
				info.callBackParam = index;
				info.callBack = callBackToBriefing;
			}else{
				info.callBack = (_1,_2) => {
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				};
			}
		}

		var level = eventInfo.levels[index];
		MenuUtil.Active( obj, "new",   level.playCount > 0   ? false : true );
		MenuUtil.Active( obj, "clear", level.clearCount > 0  ? true  : false );
		MenuUtil.Active( obj, "no_continue",   level.continue_flag > 0   ? true   : false );
		MenuUtil.Active( obj, "overlap", !isUnlock );

		if(level.banner != null){
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner_base", level.banner, WebFileManager.TYPE.BANNER);
		}

		setTimeEventIcon(obj, level,ret.icon_list);

		MenuUtil.LabelText(obj,	"ap/ap_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"),level.use_ap));
		MenuUtil.Active( obj, "difficulty/difficulty_01", false );
		MenuUtil.Active( obj, "difficulty/difficulty_02", false );
		MenuUtil.Active( obj, "difficulty/difficulty_03", false );

		ret.obj = obj;
		currentLevelBannerList.Add(ret);
		return ret;
	}

	/// <summary>
	/// 小目標バナーに時限イベントアイコンをセットする
	/// </summary>
	private void setTimeEventIcon(GameObject parent, EventStageLevelData data, Dictionary<int,GameObject> lists){
		// Places icons right-aligned in the five grl_connect slots. With num active events the
		// first slot is Clamp(5 + 1 - num, 1, 5), so 2 events go to connect_04 and connect_05, and
		// 5 events fill connect_01 to connect_05. Each placed icon is stored in lists by event id
		// so it can be hidden later.
		int set = 0;
		int num = 0;
		foreach(var time in data.tevents){
			if(time.Value.active){ num++; }
		}
		set = Mathf.Clamp(TIME_EVENT_MAX + 1 - num,1,TIME_EVENT_MAX);

		foreach(var d in data.tevents){
			var time = d.Value;
			// Stops placement once set passes the fifth slot; with num at most TIME_EVENT_MAX, the
			// slots run out exactly when the active events do.
			if( TIME_EVENT_MAX < set ){
				break;
			}
			if(!time.active){ continue; }
			GameObject target = parent.transform.Find(string.Format("grl_connect/connect_{0:D2}",set)).gameObject;
			
			switch(time.event_id){
			case 1:	//魚影AP数値UP
				GameObject power = NGUITools.AddChild(target,iconTable[time.event_id]);
				// The label shows 100 minus event_amount, so an amount of 20 shows 80; an amount
				// of 0 or less shows 100.
				int powerValue = time.event_amount > 0 ? 100 - time.event_amount : 100;
				string txtpw = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","percent"), powerValue );
				MenuUtil.LabelText(power,	"value", txtpw);
				lists.Add(time.event_id,power);
				set++;
				break;
			case 2:	//獲得コインUP
			case 3:	//獲得経験値UP
				GameObject value = NGUITools.AddChild(target,iconTable[time.event_id]);
				// Coin and experience icons show event_amount through the scale format text.
				string txt = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","scale"), time.event_amount );
				MenuUtil.LabelText(value,	"value", txt);
				lists.Add(time.event_id,value);
				set++;
				break;
			case 4:	//獲得ドロップ数MID
			case 6:	//獲得宝箱ドロップ数MID
				// MID and BIG share a prefab and differ only in which arrow child is shown.
				GameObject mid = NGUITools.AddChild(target,iconTable[time.event_id]);
				MenuUtil.Active( mid, "arrow_01", true );
				MenuUtil.Active( mid, "arrow_02", false );
				lists.Add(time.event_id,mid);
				set++;
				break;
			case 5:	//獲得ドロップ数BIG
			case 7:	//獲得宝箱ドロップ数BIG
				GameObject big = NGUITools.AddChild(target,iconTable[time.event_id]);
				MenuUtil.Active( big, "arrow_01", false );
				MenuUtil.Active( big, "arrow_02", true );
				lists.Add(time.event_id,big);
				set++;
				break;
			}
		}
	}

	// イベントトップ画面のメインループ
	private void UpdateLevelSelect()
	{
		// After init, SubSeq 1 sends AP_UPDATE. SubSeq 2 waits until the client is idle, has no
		// error and reports a RESULT other than 0, and it stays at 2 while any of these fails.
		// SubSeq 3 then runs the periodic expiry check for the selected entry only.
		switch (SubSeq){
		case 0:
			InitLevelSelect();
			break;
		case 1:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE); // ApUpdate発行
			SubSeq++;
			break;
		case 2:
			// ApUpdateが終わるのを待つ
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ){
				break;
			}
			if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ){
				break;
			}
			if( SCAPI_ApUpdate.Data.RESULT == 0 ){
				break;
			}

			SubSeq++;
			break;
		case 3:
			// Same cadence as the master check. An expired entry opens UPDATE_STAGE_INFO;
			// otherwise expired time events are cleared from the level banners and their AP
			// labels.
			long levelTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - level_check_time;
			if(levelTime > request_check_time){
				var list = GetEventList();
				EventInfo data = list[selectStage];
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.master.event_close_at)){
					//ステージ情報を再取得
					callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
					break;
				}else{
					checkLevelTimeEvent(data,currentLevelBannerList);
				}
				level_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			}
			break;
		}
	}

	/// <summary>会話劇</summary>
	private void UpdateRecollection()
	{
		switch (SubSeq){
		case 0:
			InitRecollection();
			break;
		}
	}

	/// <summary>会話劇の設定</summary>
	private void InitRecollection(){

		// Waits for the shared recollection menu task. Seq then chooses which list entry, stage
		// type and term type are passed, with the term list as the default.
		if( !isScreen(SceneTag.TERM_RECOLLECTION) ){
			return;
		}
		
		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION];
		MenuSpecialRecollection recollectionMenu = menuObj.GetComponent<MenuSpecialRecollection>();
		if( getSpecialType() == SpecialType.CHALLENGE ){
			MenuUtil.Active(menuObj, "challenge_bg", true);
		}
		switch(Seq){
		case SEQ.SUBSTORY_RECOLLECTION:
			recollectionMenu.SetEventData(this,m_substoryEvents[selectStage],StageType.Substory, TermStageType.Normal);
			break;
		case SEQ.CHALLENGE_RECOLLECTION:
			recollectionMenu.SetEventData(this,m_challengeEvents[selectStage],StageType.Term, TermStageType.Challenge);
			break;
		default:
			recollectionMenu.SetEventData(this,m_termEvents[selectStage],StageType.Term, TermStageType.Normal);
			break;
		}
		SubSeq++;
	}

	/// <summary>
	/// Returns from the recollection screen to the level screen of the current kind. ChangeScreen
	/// routes these through OpeningEventCheck, which may start an opening event instead.
	/// </summary>
	public void RecollectionCallback(){
		switch( getSpecialType() ){
		case SpecialType.SUBSTORY:	ChangeScreen(SceneTag.SUBSTORY_LEVEL_SELECT);break;
		case SpecialType.CHALLENGE:	ChangeScreen(SceneTag.CHALLENGE_LEVEL_SELECT);break;
		default:					ChangeScreen(SceneTag.TERM_LEVEL_SELECT);break;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	//Top画面の各ボタン
	public void TopCallback()
	{
		// Requests the term masters only while the list is empty; otherwise it goes straight to
		// the master screen with the cached entries.
		if ( m_termEvents.Count == 0 ) {
			ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.TERM_MASTER_SELECT);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void WeekCallback()
	{
		if ( m_weekEvents.Count == 0 ) {
			ChangeScreen(SceneTag.REQUEST_WEEK_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
		}
		// Unlike the other kinds, the week button also resets selectStage to 0.
		selectStage = 0;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void KeyLockCallback()
	{
		if ( m_keyLockEvents.Count == 0 ) {
			ChangeScreen(SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void SubstoryCallback()
	{
		if ( m_substoryEvents.Count == 0 ) {
			ChangeScreen(SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	public void ChallengeCallback()
	{
		if ( m_challengeEvents.Count == 0 ) {
			ChangeScreen(SceneTag.REQUEST_CHALLENGE_MASTER_UPDATE);
		} else {
			ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	//クエストレベル選択からステージに戻る場合に、設定完了と同等処理を行う
	public void QuestLevelForceMove(){
		// Restarts the server check from SubSeq 0, which sends the entrance request again. For
		// non-normal stage types it then routes back into the remembered level screen.
		Seq = SEQ.SC_CHECK;
		SubSeq = 0;
	}

	//--------------------------------------------
	// サブストーリー
	/// <summary>サブストーリーのリストを完成させる</summary>
	private void SetSubstoryMasterAPIResult() {
		// Fills the substory list only while empty. master.id takes the record's stage_master_id,
		// and the close time is measured with GetDateTime rather than GetTimeLocalTime. The whole
		// list is then sorted by descending order_no across all entries.
		if (0 < m_substoryEvents.Count) {
			return;
		}
		var now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
		var DataLists = SCAPI_SubstoryStageMasterList.Data.SUBSTORY_STAGE_MASTER_LIST_DATA;
		foreach (var n in DataLists) {
			var info = new EventInfo();
			info.master.id = n.stage_master_id;
			info.master.enable_weekday = 0;
			info.master.title = n.chapter_title;
			info.master.sub_title = n.stage_name;
			info.master.event_start_at = n.start_at;
			info.master.event_close_at = n.end_at;
			var ts = SingletonMonoBehaviour<ServerClient>.Instance.GetDateTime(n.end_at) - now;
			info.master.event_close_time_view_flag = ts.Days < 90 ? 1 : 0 ;
			info.master.ip_flag = 0;
			info.master.isKeyHold = false;
			info.master.banner_url = n.banner_url;
			info.master.banner_info_enable = n.banner_info_enable;
			info.master.banner_info_url = n.banner_info_url;
			info.master.banner_info_link_url = n.banner_info_link_url;
			info.master.master_type = (int)StageType.Substory;
			info.RequestedTime = now;
			info.master.order_no = n.order_no;
			info.master.isAllStageClear = n.isAllStageClear;
			info.master.playCountTotal = n.playCountTotal;
			m_substoryEvents.Add(info);

		}
		//order_noの大きい順に並び変える
		if(0 < m_substoryEvents.Count){
			m_substoryEvents.Sort(compareOrder);
		}
	}

	/// <summary>サブストーリーのレベルを完成させる</summary>
	private int SetSubstoryLevelAPIResult(EventInfo data) {
		// すでにセットしてあればこなかったことにする
		if (0 < data.levels.Count) { return SCAPI_SubstoryStageGradeList.Data.RESULT; }
		
		// Same shape as the term builder, but sub_title comes from stage_name_sub, and each level
		// carries the server's isStageUnlock, which SetSubstoryLevelList uses instead of clear
		// counts.
		if(SCAPI_SubstoryStageGradeList.Data.RESULT == 1){
			SCAPI_SubstoryStageGradeList.SubstoryStageGradeListResult ret = SCAPI_SubstoryStageGradeList.Data;
			foreach(var d in ret.SUBSTORY_STAGE_GRADE_LIST_DATA){
				var level = new EventStageLevelData();
				level.stage_id = d.stage_id;
				level.stage_master_id = d.stage_master_id;
				level.grade_type = d.grade_type;
				level.use_ap = d.use_ap;
				level.stage_attribution = d.stage_attribution;
				level.get_coin = d.get_coin;
				level.get_rank_exp = d.get_rank_exp;
				level.get_diver_exp = d.get_diver_exp;
				level.playCount = d.playCount;
				level.clearCount = d.clearCount;
				level.banner = d.banner_url;
				level.ai = d.client_ai_file_name;
				level.continue_flag = d.continue_flag;
				level.continue_cost = d.continue_cost;
				level.title = d.chapter_title;
				level.sub_title = d.stage_name_sub;
				level.isStageUnlock = d.isStageUnlock;
				level.use_ap_default = d.use_ap_default;
				level.scenario_title = d.scenario_title;
				level.scenario_description = d.scenario_desc;
				level.scenario_divers = d.reward_diver_id_list;
				
				Dictionary<int,SCAPI_EventStageLevelList_Base._EVENT_DATA> dic = new Dictionary<int, SCAPI_EventStageLevelList_Base._EVENT_DATA>();
				dic.Add(1, d.event_ap);
				dic.Add(2, d.event_coin);
				dic.Add(3, d.event_exp);
				dic.Add(4, d.event_reward_rate_mid);
				dic.Add(5, d.event_reward_rate_big);
				dic.Add(6, d.event_treasurebox_drop_rate_mid);
				dic.Add(7, d.event_treasurebox_drop_rate_big);

				getTimeEventData(dic,level);
			
				data.levels.Add(level);
				
				if(0 < d.scenario_title.Length){
					m_scenarioTitles.Add(d.stage_id,d.scenario_title);
				}
			}
			
			data.master.opening_flag = ret.SUBSTORY_STAGE_SCENARIO_OPENING;
			data.master.scenario_view_flag = ret.SUBSTORY_STAGE_SCENARIO_VIEW;
		}
		return SCAPI_SubstoryStageGradeList.Data.RESULT;
	}

	/// <summary>サブストーリー[大目標]</summary>
	private void UpdateSubstoryMasterSelect()
	{
		switch (SubSeq){
		case 0:
			InitSubstoryMasterSelect();
			break;
		case 1:
			// Same periodic check as UpdateSpecialSelect, run directly over m_substoryEvents.
			long masterTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - master_check_time;
			if(masterTime > request_check_time){
				for(int i = 0;i < m_substoryEvents.Count; ++i){
					EventInfo data = m_substoryEvents[i];
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.master.event_close_at)){
						callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
						return;
					}else{
						if(data.master.event_close_time_view_flag == 1){
							currentMasterBannerList[i].timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(data.master.event_close_at);
						}else{
							currentMasterBannerList[i].timeObj.SetActive(false);
						}
						checkLevelTimeEvent(data,currentMasterBannerList[i]);
					}
				}
				master_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			}
			break;
		}
	}

	/**
	 * サブストーリーマスター設定
	 */
	private void InitSubstoryMasterSelect(){
		// Uses the MenuSubstory component's scroll view and back button. Banners are built in list
		// order, so index i matches both the entry and its callBackParam.
		if( !isScreen(SceneTag.SUBSTORY_MASTER_SELECT) ){ return; }
		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_ROOT];
		var master = menuObj.GetComponent<MenuSubstory>();
		var scrollObj = master.GetScrollView();
		master.SetBackButton(callBackToSpecialTop, 0);
		currentMasterBannerList.Clear();
		for(int i = 0;i < m_substoryEvents.Count;++i){
			SetSubstoryList(scrollObj,m_substoryEvents[i],i);
		}
		SubSeq++;
	}

	/// <summary>サブストーリーのリスト表示に使うBannerDataを作る</summary>
	private void SetSubstoryList(GameObject parent,EventInfo data,int index){
		// Placed with the same grid formula as other banners but through SpecialListTop. Its
		// numbered children are toggled by the master's play count, clear state and whether any
		// level forbids continue.
		BannerData ret = new BannerData();
		GameObject obj = NGUITools.AddChild(parent,masterListObj);
		var controller = obj.GetComponent<SpecialListTop>();
		controller.SetPosition(new Vector3(grid_sx,grid_sy + (index * grid_dy)));
		controller.SetButton(callBackToLevelSelect,index);

		if(data.master.banner_url != null) {
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner_base", data.master.banner_url, WebFileManager.TYPE.BANNER);
		}

		controller.GetObject(0).SetActive(data.master.playCountTotal == 0);
		controller.GetObject(1).SetActive(data.master.isAllStageClear);
		controller.GetObject(2).SetActive(false);
		controller.GetObject(6).SetActive(false);
		// data.levels stays empty until a level request fills it, so this badge is hidden for
		// entries not opened yet in this scene.
		controller.GetObject(5).SetActive(data.levels.Any(_stage => _stage.continue_flag > 0));

		ret.timeObj = controller.GetObject(4);
		ret.timeTxt = controller.GetTimeScheduleLabel();
		if(data.master.event_close_time_view_flag == 1 ){
			ret.timeTxt.text = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString(data.master.event_close_at);
		}else{
			ret.timeObj.SetActive(false);
		}

		setMasterTimeEventIcon(obj,data,ret.icon_list);

		ret.obj = obj;
		currentMasterBannerList.Add(ret);
	}


	/**
	 * サブストーリーの難易度選択
	 */
	private void UpdateSubstoryLevelSelect(){
		switch( SubSeq ){
		case 0:	InitSubstoryLevelSelect();break;
		case 1:	SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);SubSeq++;break; // ApUpdate発行
		// Same AP_UPDATE wait as the other level screens, written as one condition; the literal
		// 20000 below equals request_check_time.
		case 2:
			ServerClient server = SingletonMonoBehaviour<ServerClient>.Instance;// ApUpdateが終わるのを待つ
			if( server.IsBusy() || server.IsError() || SCAPI_ApUpdate.Data.RESULT == 0 ) {return;}
			SubSeq++;
			break;
		case 3:
			long levelTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - level_check_time;
			if(20000 < levelTime){
				var data = m_substoryEvents[selectStage];
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(data.master.event_close_at)){
					//ステージ情報を再取得
					callPopup((int)POPUP_ID.UPDATE_STAGE_INFO);
					break;
				}else{
					checkLevelTimeEvent(data,currentLevelBannerList);
				}
				level_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
			}
			break;
		}
	}

	private void InitSubstoryLevelSelect(){
		// Builds the substory level screen in MENU_SUBSTORY_LEVEL. Unlike InitLevelSelect, it has
		// no ranking or bottom section and lists every level without a ranking check.
		if( !isScreen(SceneTag.SUBSTORY_LEVEL_SELECT) ){ return; }

		GameObject menuObj = Menu.MenuSubRoot.MenuList[(int)SUB_MENU.MENU_SUBSTORY_LEVEL];
		MenuLevelParts parts = menuObj.GetComponent<MenuLevelParts>();
		ButtonObject backButtonObject = parts.m_backButton;
		if(backButtonObject != null){
			backButtonObject.callBack = callBackToMasterSelect;
			backButtonObject.enableBack();
		}

		var master = m_substoryEvents[selectStage];

		//お知らせ
		bool reward_show = master.master.banner_info_enable > 0;
		parts.m_rewardObject.SetActive(reward_show);
		if( reward_show ){
			//お知らせリンク
			if(!string.IsNullOrEmpty(master.master.banner_info_url)){
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(menuObj, "btn_reward_check/bone/btn_reward_mat", master.master.banner_info_url, WebFileManager.TYPE.BANNER);
			}
			//eventのrewardのpopup
			if( parts.m_rewardButton != null ){
				parts.m_rewardButton.callBack = callBackOpenDetailPopup;
			}
			if(master.master.unlock_key_flag != 0){
				parts.m_rewardWidget.SetDimensions(500,(int)(parts.m_rewardWidget.drawingDimensions.y*-2));
				parts.m_rewardCollider.size = new Vector3(500,parts.m_rewardCollider.size.y,parts.m_rewardCollider.size.z);
			}
		}

		//会話劇がstageと会話劇一覧から見れるやつ
		List<int> ids = master.levels.Select(_level => _level.stage_id).ToList();
		ids.Insert(0,master.master.id);
		if (ids.Any(_stageId =>SingletonMonoBehaviour<EventManager>.Instance.Start("dive_special", _stageId, 0, 0, false))) {
			if( parts.m_recollectionButton != null ){
				parts.m_recollectionButton.callBack = callBackToSubstoryRecollectionSelect;
			}
		}else{
			parts.m_recollectionObject.SetActive(false);
			//お知らせボタン含めて会話劇ボタンを非表示にする場合は
			if( reward_show ){
				var pos = parts.m_rewardBoneObject;
				pos.localPosition = new Vector3(0,pos.localPosition.y,pos.localPosition.z);
			}
		}
		
		MenuUtil.LabelText(menuObj,	"title/subtitle",	master.master.title);
		MenuUtil.LabelText(menuObj,	"title/subject",	master.master.sub_title);
		currentLevelBannerList.Clear();
		for(int i = 0; i < master.levels.Count; ++i){
			SetSubstoryLevelList(parts.m_scrollObject,master,i);
		}
		if(master.master.unlock_key_flag == 0 && parts.m_scrollView.shouldMoveVertically ){
			//キー開放してない場合
			var target = master.levels.Select((value,index) => new { _value = value, _index = index }).FirstOrDefault(_stage => _stage._value.clearCount != 0);
			if (target == null) {
				parts.m_scrollView.SetDragAmount(0f,1,false);
			}else{
				if(target._index != 0){
					parts.m_scrollView.SetDragAmount(0f,(float)target._index/(float)master.levels.Count,false);
				}
			}
		}
		selectLevel = 0;
		SubSeq++;
	}

	///画面左側にある小目標(クエストバナー)の設定
	private void SetSubstoryLevelList(GameObject parent,EventInfo eventInfo,int index){
		BannerData ret = new BannerData();
		GameObject obj = NGUITools.AddChild(parent,levelListObj);
		var controller = obj.GetComponent<SpecialListDifficulty>();
		// Lock state is the server's isStageUnlock, not the neighbour clear rule used by
		// setLevelList.
		bool isUnlock = eventInfo.levels[index].isStageUnlock;
		controller.SetPosition(new Vector3(grid_sx,grid_sy + (index * grid_dy)));
		ButtonObject info = obj.GetComponent<ButtonObject>();
		if( info != null ){
			if(isUnlock){
				controller.SetButton(callBackToBriefing, index);
			}else{
				// Locked levels spawn the condition popup for that level's stage_id and set Seq
				// directly, bypassing ChangeScreen. The lambda captures eventInfo and index and
				// reads the level only when tapped.
				controller.SetButton((_dummy1,_dummy2) => {
					var popup_obj = NGUITools.AddChild(this.gameObject, m_substoryPopupObject);
					m_substoryConditionPopup = popup_obj.GetComponent<RailMap.SubstoryPopup>();
					m_substoryConditionPopup.SetLevelCondition(eventInfo.levels[index].stage_id);
					Seq = SEQ.SUBSTORY_CONDITION_POPUP;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}, 0);
			}
		}
		var level = eventInfo.levels[index];
		controller.GetObject(0).SetActive(level.playCount == 0);
		controller.GetObject(1).SetActive(level.clearCount > 0);
		controller.GetObject(2).SetActive(level.continue_flag > 0);
		controller.GetObject(3).SetActive(!isUnlock);
		controller.GetObject(4).SetActive(!isUnlock);

		if(level.banner != null){
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner_base", level.banner, WebFileManager.TYPE.BANNER);
		}
		setTimeEventIcon(obj, level,ret.icon_list);

		controller.SetAPText(string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"),level.use_ap));

		ret.obj = obj;
		currentLevelBannerList.Add(ret);
	}

	//--------------------------------------------
	// サーバー通信
	private void InitScReq()
	{
		// Sends the request matching Seq and advances SubSeq whatever Seq is. Level requests read
		// the entry at selectStage from the list of their kind, so selectStage must already point
		// there.
		switch (Seq){
		// AP回復アイテム&ドロップを使用
		case SEQ.SC_REQ_AP_HEAL:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_AP);
			break;
		case SEQ.SC_REQ_AP_HEAL_ITEM:
			// Depends on item 1001 being present: this state is entered only from
			// actionButtonRequestApEmptyCancel, after FindItem(1001) returned an item with ItemNum
			// above 0.
			SaveData.ItemInfo itemData = SaveData.FindItem(1001);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.ITEM_USE,itemData.ID,1);	// [S -> C:アイテム使用]
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);	// ApUpdate発行
			break;

		// カード枠拡張
		case SEQ.SC_REQ_DFRAME:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_DIVER_WAKU);
			break;
		case SEQ.SC_REQ_KEY_ITEM:
			var data = m_termEvents[selectStage].master;
			var itemId = data.unlock_key_shop_item_id;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SHOP_ITEM, itemId);
			break;

		//大目標ステージリストの再取得
		case SEQ.SC_REQ_TERM_MASTER_UPDATE:
			// The three master list requests differ only by argument: 0 here, 1 for key-lock and 2
			// for challenge. UpdateScReq then fills the list that matches each one.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET,0);
			break;
		//小目標ステージリストの再取得
		case SEQ.SC_REQ_TERM_LEVEL_UPDATE:
			var tempM = m_termEvents[selectStage].master;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM,tempM.schedule_master_id, tempM.id);
			break;

		// 週間ステージリストの再取得
		case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET);
			break;
		// 週間ステージレベルリストの再取得
		case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET,m_weekEvents[selectStage].master.id);
			break;

		//大目標ステージリストの再取得EVENT_KEY_LOCKED
		case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET,1);
			break;
		//小目標ステージリストの再取得
		case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:
			var tempK = m_keyLockEvents[selectStage].master;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM,tempK.schedule_master_id, tempK.id);
			break;
		//サブストーリー大目標ステージリストの再取得
		case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_MASTER_GET);
			break;
		//サブストーリー小目標ステージリストの再取得
		case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:
			EventMasterData temp = m_substoryEvents[selectStage].master;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SUBSTORY_GRADE_LIST, temp.id);
			break;
		//チャレンジ大目標ステージリストの再取得
		case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET,2);
			break;
		//チャレンジ小目標ステージリストの再取得
		case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:
			var tempC = m_challengeEvents[selectStage].master;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM,tempC.schedule_master_id, tempC.id);
			break;
		}
		SubSeq++;
	}

	private void UpdateScReq()
	{
		// SubSeq 0 locks the menu and sends. SubSeq 1 waits while the client is busy, then reads
		// the result for Seq, and level requests also build their levels at this point. A result
		// of 1 routes onward, any other value opens NETWORK_ERROR, and the menu is unlocked either
		// way.
		switch (SubSeq)
		{
		case 0:
			Menu.Instance.IsLock = true;
			InitScReq();
		break;
		case 1:
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()){return;}
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()){}

			int result = 0;
			switch (Seq){
			case SEQ.SC_REQ_AP_HEAL:				result = SCAPI_ShopAP.Data.RESULT;					break;
			case SEQ.SC_REQ_DFRAME:					result = SCAPI_ShopDiverWaku.Data.RESULT;			break;
			case SEQ.SC_REQ_AP_HEAL_ITEM:
			case SEQ.SC_REQ_KEY_ITEM:				result = SCAPI_ShopItem.Data.RESULT;				break;
			case SEQ.SC_REQ_TERM_MASTER_UPDATE:
			case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:
			case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:result = SCAPI_TermEventStageMaster.Data.RESULT;	break;
			case SEQ.SC_REQ_TERM_LEVEL_UPDATE:		result = SetTermLevelList(m_termEvents[selectStage]);break;
			case SEQ.SC_REQ_WEEK_MASTER_UPDATE:
				SetWeekMaster();
				result = SCAPI_WeekEventStageMaster.Data.RESULT;
				break;
			case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:		result = SetWeekLevelList(m_weekEvents[selectStage]);break;
			case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:	result = SetTermLevelList(m_keyLockEvents[selectStage]);break;
			case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:	result = SCAPI_SubstoryStageMasterList.Data.RESULT;	break;
			case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:	result = SetSubstoryLevelAPIResult(m_substoryEvents[selectStage]);break;
			case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:	result = SetTermLevelList(m_challengeEvents[selectStage]);break;
			}
			// On success, master results are copied into their lists. Level lists are sorted by
			// descending grade_type before the level or recollection screen is shown, as chosen by
			// MenuSpecialRecollection.isBackRecollections.
			if( result == 1 ){
				switch (Seq){
				case SEQ.SC_REQ_DFRAME:
					callPopup((int)POPUP_ID.CARD_FRAME_BUY_OK);
					break;
				case SEQ.SC_REQ_AP_HEAL:
				case SEQ.SC_REQ_AP_HEAL_ITEM:
					callPopup((int)POPUP_ID.AP_HEAL_OK);
					break;
				case SEQ.SC_REQ_KEY_ITEM:
					ChangeScreen(SceneTag.REQUEST_TERM_MASTER_UPDATE);
					break;
				case SEQ.SC_REQ_TERM_MASTER_UPDATE:		// リストのAPI取得
					SetEventMaster(m_termEvents);
					ChangeScreen(SceneTag.TERM_MASTER_SELECT);
					break;
				case SEQ.SC_REQ_TERM_LEVEL_UPDATE:		// リストのAPI取得
					var term = m_termEvents[selectStage];
					if ( 0 < term.levels.Count ) {	term.levels.Sort( compareLevel );	}
					ChangeScreen(MenuSpecialRecollection.isBackRecollections ? SceneTag.TERM_RECOLLECTION : SceneTag.TERM_LEVEL_SELECT);
					break;
				case SEQ.SC_REQ_WEEK_MASTER_UPDATE:		// リストのAPI取得
					ChangeScreen(SceneTag.WEEK_MASTER_SELECT);
					break;
				case SEQ.SC_REQ_WEEK_LEVEL_UPDATE:		// リストのAPI取得
					ChangeScreen(SceneTag.WEEK_LEVEL_SELECT);
					break;
				case SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE:		// リストのAPI取得
					SetEventMaster(m_keyLockEvents);
					ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);
					break;
				case SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE:		// リストのAPI取得
					ChangeScreen(SceneTag.KEY_LOCK_LEVEL_SELECT);
					break;
				case SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE:	//サブストーリーAPI取得
					SetSubstoryMasterAPIResult();
					ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);
					break;
				case SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE:	//サブストーリーLevel取得
					var substory = m_substoryEvents[selectStage];
					if ( 0 < substory.levels.Count ) {	substory.levels.Sort( compareLevel );	}
					ChangeScreen(MenuSpecialRecollection.isBackRecollections ? SceneTag.SUBSTORY_RECOLLECTION : SceneTag.SUBSTORY_LEVEL_SELECT);
					break;
				case SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE:		// リストのAPI取得
					SetEventMaster(m_challengeEvents);
					ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);
					break;
				case SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE:		// リストのAPI取得
					var challenge = m_challengeEvents[selectStage];
					if ( 0 < challenge.levels.Count ) {	challenge.levels.Sort( compareLevel );	}
					ChangeScreen(MenuSpecialRecollection.isBackRecollections ? SceneTag.CHALLENGE_RECOLLECTION : SceneTag.CHALLENGE_LEVEL_SELECT);
					break;
				}
			}else{
				callPopup((int)POPUP_ID.NETWORK_ERROR);	// エラー
			}
			Menu.Instance.IsLock = false;
		break;
		case 2:
		break;
		}
	}

	//--------------------------------------------
	// コールバック
	private void callBackPointReward(int a,int index) {
		// Stores the selected entry in m_global, sets RewardTab to 2 and leaves for the point
		// reward menu; Seq END then stops handling here.
		var list = GetEventList();
		EventInfo data = list[selectStage];
		setStageInfo( data );
		SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 2;
		Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_POINT_REWARD, false );
		SetSeqence(SEQ.END, 0);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	/// <summary>
	/// Challenge entries open the ranking menu without touching RewardTab; other kinds set it to 1
	/// first.
	/// </summary>
	private void callBackRankingDetailBtn(int a,int index) {
		var list = GetEventList();
		EventInfo data = list[selectStage];
		setStageInfo( data );
		if(getSpecialType() == SpecialType.CHALLENGE){
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_POINT_RANKING, false );
		}else{
			SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab = 1;
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_POINT_RANKING, false );
		}
		SetSeqence(SEQ.END, 0);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	// ポップアップ
	private void callBackPopup(int a, int param)
	{
		// Ignored during a menu transition or during WAITE. Otherwise it records the pressed
		// index, closes the popup and waits 20 frames with POPUP as the return state. Moving
		// SubSeq from 1 to 2 makes UpdatePopup run the action after the wait.
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}

		ErrorSelect = param;
		Menu.MenuSubRoot.ClosePopup();

		SetWait(Seq, 20);
		SubSeq++;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
	}

	private void callBackToHome(int a, int _id)
	{
		// Every button callback below starts with the same two guards, so taps during a menu move
		// or the WAITE delay are dropped.
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}
		ChangeScreen(SceneTag.BACK_TO_HOME);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	private void callBackToSpecialTop(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}
		ChangeScreen(SceneTag.SPECIAL_TOP);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	private void callBackToRecollection(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		ChangeScreen(getSpecialType() == SpecialType.CHALLENGE ? SceneTag.CHALLENGE_RECOLLECTION : SceneTag.TERM_RECOLLECTION);
	}
	
	private void callBackToSubstoryRecollectionSelect(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}
		ChangeScreen(SceneTag.SUBSTORY_RECOLLECTION);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private void callBackToLevelSelect(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}

		// The banner index is checked against the list of the current kind, and an out-of-range
		// index is logged and ignored. A valid index becomes selectStage, followed by a level
		// request for that kind, so the levels load before the level screen opens.
		var list = GetEventList();
		if( _id < 0 || list.Count <= _id ){
			Debug.LogError("@@ ERROR selectStage:" + _id + ">" + list.Count);
			return;
		}

		selectStage = _id;

		switch( getSpecialType() ){
		case SpecialType.WEEK:		ChangeScreen(SceneTag.REQUEST_WEEK_LEVEL_UPDATE);break;
		case SpecialType.KEY:		ChangeScreen(SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE);break;
		case SpecialType.SUBSTORY:	ChangeScreen(SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE);break;
		case SpecialType.CHALLENGE:	ChangeScreen(SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE);break;
		default:					ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);break;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	private void callBackToMasterSelect(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}

		// Picks the master screen from the current level screen; any state not listed goes to the
		// term master screen.
		switch(Seq){
		case SEQ.KEY_LOCK_LEVEL_SELECT:	ChangeScreen(SceneTag.KEY_LOCK_MASTER_SELECT);break;
		case SEQ.WEEK_LEVEL_SELECT:		ChangeScreen(SceneTag.WEEK_MASTER_SELECT);break;
		case SEQ.SUBSTORY_LEVEL_SELECT:	ChangeScreen(SceneTag.SUBSTORY_MASTER_SELECT);break;
		case SEQ.CHALLENGE_LEVEL_SELECT:ChangeScreen(SceneTag.CHALLENGE_MASTER_SELECT);break;
		default:						ChangeScreen(SceneTag.TERM_MASTER_SELECT);break;
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
	}

	/// <summary>
	/// ステージ情報の詳細
	/// </summary>
	private void callBackOpenDetailPopup(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}

		var list = GetEventList();
		EventInfo data = list[selectStage];
		// Opens the link only when details are enabled and a link URL is set; otherwise the tap
		// does nothing, not even a sound.
		if ( 0 < data.master.banner_info_enable && !string.IsNullOrEmpty(data.master.banner_info_link_url) ){
			Menu.MenuSubRoot.OpenPopup( 12,data.master.banner_info_link_url, true );	// 12: WEBVIEW
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>レベル選択画面に遷移</summary>
	private void callBackToBriefing(int a, int _id)
	{
		if(Menu.MenuSubRoot.IsMoveMenu()) {return;}
		if(Seq == SEQ.WAITE) {return;}

		// BriefingQuestMenuで使うデータ取得
		var list = GetEventList();
		EventInfo data = list[selectStage];
		selectLevel = _id;

		// useAp is the most a stage may cost: apMax when AP is exactly full, otherwise ap + apMax.
		// With ap 30 and apMax 100 it is 130, so a 140-AP stage gives COST_APMAX_OVER; with ap 100
		// and apMax 100 it is 100.
		int useAp = SaveData.Data.ap == SaveData.Data.apMax ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
		if(data.levels[_id].use_ap > useAp){
			m_backSeq = Seq;
			callPopup((int)POPUP_ID.COST_APMAX_OVER);
		}else if(SaveData.IsCardMax(true)){
			m_backSeq = Seq;
			callPopup((int)POPUP_ID.CARD_OVER);
		}else if(data.levels[_id].use_ap > SaveData.Data.ap){
			m_backSeq = Seq;
			if( SaveData.Data.ap > SaveData.Data.apMax ){
				callPopup((int)POPUP_ID.COST_APMAX_OVER);
			}else{
				callPopup((int)POPUP_ID.AP_EMPTY);
			}
		}else{
			// Only when every check passes is the stage stored and briefing opened; the OK sound
			// plays on every path.
			setStageInfo( data );
			ChangeScreen(SceneTag.GO_TO_BRIEFING);
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	//--------------------------------------------
	// その他

	// クエストの制作に使う情報を登録
	private void setStageInfo( EventInfo info ){
		// Copies the entry and its level at selectLevel into the shared GlobalParamObject.
		// EventMasterID takes the level's stage_master_id, which SetReturnDatas later compares
		// with master.id.
		m_global.SpecialStageType = info.master.master_type;
		m_global.GameCleard = false;
		m_global.ScheduleMasterID	 = info.master.schedule_master_id;
		m_global.EventMasterID	 = info.levels[selectLevel].stage_master_id;
		m_global.EventStageID    = info.levels[selectLevel].stage_id;
		m_global.EventStageName  = info.levels[selectLevel].ai;
		m_global.EventClearCount = info.levels[selectLevel].clearCount;
		m_global.GameContinueEnable = info.levels[selectLevel].continue_flag > 0 ? false : true;
		m_global.EventTitle		 = info.master.title;
		m_global.EventSubTitle	 = info.master.sub_title;
		m_global.ScoreRankingFlag = info.master.score_ranking_flag;
		m_global.PointRankingFlag = info.master.point_ranking_flag;
		m_global.PointRewardFlag = info.master.point_reward_flag;
		// True only for a result-state entry whose ranking_fix_status is 2.
		m_global.isResult = ( info.master.play_state == PLAY_STATE.TYPE_RESULT && 2 == info.master.ranking_fix_status ) ? true : false;
		m_global.RankingStartAt   = info.master.event_start_at;
		// States of 2 or more (TYPE_RESULT, TYPE_END) use event_entry_end; TYPE_NONE and
		// TYPE_PLAYING use event_close_at.
		m_global.RankingEndAt     = 2 <= (int)info.master.play_state ? info.master.event_entry_end : info.master.event_close_at;
		// IP表示フラグ (0:IP非公開/ 1:IP表示)
		m_global.EventStageIPFlag = info.master.master_type > 0 ? info.master.ip_flag == 1 : false;

		m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.EventStage;
		MapData.StageInfo stageInfo = new MapData.StageInfo();
		m_global.stageInfo.info = stageInfo;
		m_global.stageInfo.reward = null;

		stageInfo.chapter_title = info.levels[selectLevel].title;
		stageInfo.stage_name = info.levels[selectLevel].sub_title;
		stageInfo.use_ap = info.levels[selectLevel].use_ap;
		stageInfo.continue_cost = info.levels[selectLevel].continue_cost;
		// Week and substory kinds leave TermStageType as it was.
		switch( getSpecialType() ){
		case SpecialType.TERM:		m_global.TermStageType = TermStageType.Normal;break;
		case SpecialType.KEY:		m_global.TermStageType = TermStageType.KeyLocked;break;
		case SpecialType.CHALLENGE:	m_global.TermStageType = TermStageType.Challenge;break;
		}

		// Attribution 0 to 4 maps to WHITE, RED, BLUE, GREEN and PURPLE; any other value gives
		// LIFE.
		switch ( info.levels[selectLevel].stage_attribution ) {
		case 0: stageInfo.stage_attribution = ELEMENT.WHITE;break;
		case 1: stageInfo.stage_attribution = ELEMENT.RED;break;
		case 2: stageInfo.stage_attribution = ELEMENT.BLUE;break;
		case 3: stageInfo.stage_attribution = ELEMENT.GREEN;break;
		case 4: stageInfo.stage_attribution = ELEMENT.PURPLE;break;
		default: stageInfo.stage_attribution = ELEMENT.LIFE;break;
		}
	}

	// ウエイトを設定する
	private void SetWait( SEQ nextSeq, int Count) {
		// Enters WAITE for Count + 1 frames, after which Update restores nextSeq. SubSeq is not
		// touched, so the target state resumes at the step the caller set.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = SEQ.WAITE;
	}

	// シーケンスを設定する
	private void SetSeqence( SEQ seqence, int subSeqence = 0 ){
		Seq = seqence;
		SubSeq = subSeqence;
	}

	public void ChangeScreen(SceneTag tag, int wait = 20)
	{
		// Does nothing during WAITE; popup actions run only after that wait has ended, so their
		// transitions go through.
		if(Seq == SEQ.WAITE) {return;}

		switch (tag) {
		//SPECIAL TOP
		case SceneTag.SPECIAL_TOP:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_TOP, false );
			SetSeqence(SEQ.TOP);
			break;

		case SceneTag.TERM_MASTER_SELECT:
			// Only the term and challenge master menus pass the wait argument on to ChangeMenu.
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_SELECT, false, wait );
			SetSeqence(SEQ.TERM_MASTER_SELECT);
			break;

		case SceneTag.TERM_LEVEL_SELECT:
			// Term, substory and challenge level screens go through OpeningEventCheck, which may
			// start the opening event instead; week and key-lock level screens switch directly.
			OpeningEventCheck(m_termEvents[selectStage], StageType.Term, SEQ.TERM_LEVEL_SELECT, SUB_MENU.MENU_SPECIAL_LEVEL, TermStageType.Normal );
			break;
		case SceneTag.TERM_BACK_TO_LEVEL:
			// Back-to-level tags keep the current menu and restart the level screen at SubSeq 1,
			// which re-sends AP_UPDATE without rebuilding banners.
			SetSeqence(SEQ.TERM_LEVEL_SELECT, 1 );
			break;
		case SceneTag.TERM_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION, false );
			SetSeqence(SEQ.TERM_RECOLLECTION,0);
			break;

		case SceneTag.WEEK_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_SELECT, false );
			SetSeqence(SEQ.WEEK_MASTER_SELECT);
			break;
		case SceneTag.WEEK_LEVEL_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_LEVEL, false );
			SetSeqence(SEQ.WEEK_LEVEL_SELECT);
			break;
		case SceneTag.WEEK_BACK_TO_LEVEL:
			SetSeqence(SEQ.WEEK_LEVEL_SELECT, 1);
			break;
		
		case SceneTag.KEY_LOCK_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_SELECT, false );
			SetSeqence(SEQ.KEY_LOCK_MASTER_SELECT);
			break;
		case SceneTag.KEY_LOCK_LEVEL_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_LEVEL, false );
 			SetSeqence(SEQ.KEY_LOCK_LEVEL_SELECT);
			break;
		case SceneTag.KEY_LOCK_BACK_TO_LEVEL:
			SetSeqence(SEQ.KEY_LOCK_LEVEL_SELECT, 1);
			break;

		//サブストーリー
		case SceneTag.SUBSTORY_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SUBSTORY_ROOT, false );
 			SetSeqence(SEQ.SUBSTORY_MASTER_SELECT);
			break;
		case SceneTag.SUBSTORY_LEVEL_SELECT:
			OpeningEventCheck(m_substoryEvents[selectStage], StageType.Substory, SEQ.SUBSTORY_LEVEL_SELECT, SUB_MENU.MENU_SUBSTORY_LEVEL, TermStageType.Normal );
			break;
		case SceneTag.SUBSTORY_BACK_TO_LEVEL:
			SetSeqence(SEQ.SUBSTORY_LEVEL_SELECT, 1);
			break;
		case SceneTag.SUBSTORY_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION, false );
			SetSeqence(SEQ.SUBSTORY_RECOLLECTION,0);
			break;
		//チャレンジ
		case SceneTag.CHALLENGE_MASTER_SELECT:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_SELECT, false,wait );
			SetSeqence(SEQ.CHALLENGE_MASTER_SELECT);
			break;
		case SceneTag.CHALLENGE_LEVEL_SELECT:
			OpeningEventCheck(m_challengeEvents[selectStage], StageType.Term, SEQ.CHALLENGE_LEVEL_SELECT, SUB_MENU.MENU_SPECIAL_LEVEL,TermStageType.Challenge);
			break;
		case SceneTag.CHALLENGE_BACK_TO_LEVEL:
			SetSeqence(SEQ.CHALLENGE_LEVEL_SELECT, 1);
			break;
		case SceneTag.CHALLENGE_RECOLLECTION:
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION, false );
			SetSeqence(SEQ.CHALLENGE_RECOLLECTION,0);
			break;

		//リクエスト
		case SceneTag.REQUEST_AP_HEAL:                SetSeqence(SEQ.SC_REQ_AP_HEAL);					break;
		// Request tags only switch to the request state; UpdateScReq sends the request on the next
		// frame.
		case SceneTag.REQUEST_AP_HEAL_TIME:           SetSeqence(SEQ.SC_REQ_AP_HEAL_ITEM);			break;
		case SceneTag.REQUEST_DIVER_FRAME:            SetSeqence(SEQ.SC_REQ_DFRAME);					break;
		case SceneTag.REQUEST_KEY_ITEM:               SetSeqence(SEQ.SC_REQ_KEY_ITEM);				break;
		case SceneTag.REQUEST_TERM_MASTER_UPDATE:		SetSeqence(SEQ.SC_REQ_TERM_MASTER_UPDATE);	break;
		case SceneTag.REQUEST_TERM_LEVEL_UPDATE:		SetSeqence(SEQ.SC_REQ_TERM_LEVEL_UPDATE);	break;
		case SceneTag.REQUEST_WEEK_MASTER_UPDATE:		SetSeqence(SEQ.SC_REQ_WEEK_MASTER_UPDATE);	break;
		case SceneTag.REQUEST_WEEK_LEVEL_UPDATE:		SetSeqence(SEQ.SC_REQ_WEEK_LEVEL_UPDATE);	break;
		case SceneTag.REQUEST_KEY_LOCK_MASTER_UPDATE:	SetSeqence(SEQ.SC_REQ_KEY_LOCK_MASTER_UPDATE);	break;
		case SceneTag.REQUEST_KEY_LOCK_LEVEL_UPDATE:	SetSeqence(SEQ.SC_REQ_KEY_LOCK_LEVEL_UPDATE);	break;
		case SceneTag.REQUEST_SUBSTORY_MASTER_UPDATE:	SetSeqence(SEQ.SC_REQ_SUBSTORY_MASTER_UPDATE);	break;
		case SceneTag.REQUEST_SUBSTORY_LEVEL_UPDATE:	SetSeqence(SEQ.SC_REQ_SUBSTORY_LEVEL_UPDATE);	break;
		case SceneTag.REQUEST_CHALLENGE_MASTER_UPDATE:	SetSeqence(SEQ.SC_REQ_CHALLENGE_MASTER_UPDATE);	break;
		case SceneTag.REQUEST_CHALLENGE_LEVEL_UPDATE:	SetSeqence(SEQ.SC_REQ_CHALLENGE_LEVEL_UPDATE);	break;

		//FLOW
		case SceneTag.BACK_TO_HOME:           Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.HOME_ROOT, true );	SetSeqence(SEQ.END);break;
		// These tags change to another menu and set END, after which Update handles nothing here.
		// Only the home change passes true to ChangeMenu, and the diver view also turns on sell
		// mode.
		case SceneTag.GO_TO_SHOP:             Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.SHOP_ROOT, false );			SetSeqence(SEQ.END);break;
		case SceneTag.GO_TO_POWER_UP:         Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.POWERUP_ROOT, false );	SetSeqence(SEQ.END);break;
		case SceneTag.GO_TO_DIVER_VIEW:       Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.DIVERSVIEW_VIEW, false );		Menu.Instance.bDiversViewSellMode = true;	SetSeqence(SEQ.END);break;
		case SceneTag.GO_TO_BRIEFING:         Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.BRIEFING_ROOT, false );			SetSeqence(SEQ.END);break;

		case SceneTag.GO_TO_DREAM_MASTERS:    Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MENU_SPECIAL_RANKING_ROOT, false );	SetSeqence(SEQ.END);break;
		}
	}

	// オープニングイベント存在判定があったら空会話劇を流す
	private void OpeningEventCheck(EventInfo info, StageType type, SEQ sequence, SUB_MENU menu, TermStageType termType = TermStageType.Normal  ){
		// When the entry has an opening event whose view flag is not set, the return target is
		// stored and the event is started with true as its last argument, and this menu stops at
		// END. Otherwise Seq is set and the menu is changed.
		EventMasterData master = info.master;
		if(master.opening_flag && !master.scenario_view_flag){
			m_global.SetReturnTargetQuest(master.id, master.id, type, termType);
			SingletonMonoBehaviour<EventManager>.Instance.Start( "dive_special", master.id, 0, 0, true );
			SetSeqence(SEQ.END);
		}else{
			SetSeqence( sequence );
			Menu.MenuSubRoot.ChangeMenu((int)menu, false);
		}
	}

	//指定されたシーンタグのタスクが動いているか
	private bool isScreen(SceneTag tag){
		// Tells whether the menu task behind a tag is running. Term tags stand for the special
		// menus shared by several kinds, and any other tag checks IsMenuTask(0).
		switch (tag) {
		case SceneTag.SPECIAL_TOP:           return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_TOP);
		case SceneTag.TERM_MASTER_SELECT:    return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_SELECT);
		case SceneTag.TERM_LEVEL_SELECT:     return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_LEVEL);
		case SceneTag.TERM_RECOLLECTION:     return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SPECIAL_LEVEL_RECOLLECTION);
		case SceneTag.SUBSTORY_MASTER_SELECT:return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_ROOT);
		case SceneTag.SUBSTORY_LEVEL_SELECT:return Menu.MenuSubRoot.IsMenuTask((int)SUB_MENU.MENU_SUBSTORY_LEVEL);
		}
		return Menu.MenuSubRoot.IsMenuTask(0);
	}

	////////////////////////////////////////////////////////////////////////
	// ポップアップ管理
	void actionButtonRequestNetworkErrorCheck() {
		// Most popup actions return through GetBackSceneTag to the screen saved in m_backSeq,
		// re-entering it at SubSeq 1.
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestCardOverOk1() {
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestCardOverOk2() {
		// Opens the limit popup when IsCardFrameMax reports the limit for DIVER_FRAME_BUY_NUM,
		// otherwise the frame purchase popup.
		if(SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM)){
			callPopup((int)POPUP_ID.CARD_FRAME_BUY_OVER);
		}else{
			callPopup((int)POPUP_ID.CARD_FRAME_BUY);
		}
	}
	void actionButtonRequestCardOverOk3() {
		ChangeScreen(SceneTag.GO_TO_POWER_UP);
	}
	void actionButtonRequestCardOverOk4() {
		ChangeScreen(SceneTag.GO_TO_DIVER_VIEW);
	}
	void actionButtonRequestApEmptyOk() {
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestApEmptyCancel() {
		// Same three-way order as the AP_EMPTY text: use item 1001, else request the heal when
		// GetDCNum is above 0, else open the shop with bShopDCMode set.
		var item1001 = SaveData.FindItem(1001);
		if( item1001 != null && item1001.ItemNum > 0 ){
			ChangeScreen(SceneTag.REQUEST_AP_HEAL_TIME);
		}else if( SaveData.GetDCNum() > 0 ){
			ChangeScreen(SceneTag.REQUEST_AP_HEAL);
		}else{
			ChangeScreen(SceneTag.GO_TO_SHOP);
			Menu.Instance.bShopDCMode = true;
		}
	}
	void actionButtonRequestCostApMaxOk() {
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestCardFrameBuy() {
		if( SaveData.GetDCNum() > 0 ){
			ChangeScreen(SceneTag.REQUEST_DIVER_FRAME);
		}else{
			ChangeScreen(SceneTag.GO_TO_SHOP);
			Menu.Instance.bShopDCMode = true;
		}
	}
	void actionButtonRequestCardFrameBuyCancel() {
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestCardFrameBuyOverOk() {
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestApHealOk() {
		// Repeats the briefing checks for the stored selectStage and selectLevel after AP or
		// frames have changed, so a success goes straight to briefing. m_backSeq keeps the screen
		// saved when the first popup opened.
		var list = GetEventList();
		EventInfo info = list[selectStage];
		int useAp = SaveData.Data.ap == SaveData.Data.apMax ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
		if(info.levels[selectLevel].use_ap > useAp){
			callPopup((int)POPUP_ID.COST_APMAX_OVER);
		}else if(SaveData.IsCardMax(true)){
			callPopup((int)POPUP_ID.CARD_OVER);
		}else if(info.levels[selectLevel].use_ap > SaveData.Data.ap){
			if( SaveData.Data.ap > SaveData.Data.apMax ){
				callPopup((int)POPUP_ID.COST_APMAX_OVER);
			}else{
				callPopup((int)POPUP_ID.AP_EMPTY);
			}
		}else{
			setStageInfo( info );
			ChangeScreen(SceneTag.GO_TO_BRIEFING);
		}
	}

	void actionButtonUpdateStageInfo (){
		ChangeScreen(SceneTag.BACK_TO_HOME);
	}
	void actionButtonRequestKeyOpen(){
		ChangeScreen(GetBackSceneTag());
	}
	void actionButtonRequestKeyCanceled(){
		ChangeScreen(SceneTag.GO_TO_SHOP);
	}
	void actionButtonRequestKeyBuy(){
		ChangeScreen(SceneTag.REQUEST_KEY_ITEM);
	}
	/// <summary>
	/// Clears only is_lock on the selected entry, leaving unlock_key_flag as it is, then requests
	/// the term levels and closes the popup.
	/// </summary>
	void actionButtonRequestCancel(){
		var m = GetEventList()[selectStage].master;
		m.is_lock = false;
		ChangeScreen(SceneTag.REQUEST_TERM_LEVEL_UPDATE);
		Menu.MenuSubRoot.ClosePopup();
	}

	/////////////////

	/// <summary>
	/// 大目標バナーの時限イベント終了をチェックしてアイコンを消す
	/// </summary>
	/// <returns>更新の有無</returns>
	private bool checkLevelTimeEvent(EventInfo einfo,BannerData sdata){
		// Expires time events on every level of the entry against one master banner. For a
		// disable_time of 1800 with RequestedTime on day 15, sub is 151800; at 18:05 on day 15 now
		// gives 151805, so the event is switched off. Icons are hidden only when the banner holds
		// one for that id, and expiring event 1 also restores use_ap_default. It returns whether
		// any event has passed its disable time.
		bool update = false;
		for(int i = 0;i < einfo.levels.Count;++i){
			DateTime check = einfo.RequestedTime;
			EventStageLevelData level = einfo.levels[i];
			foreach(var pair in level.tevents){
				TimeEventData data = pair.Value;
				DateTime now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
				// Only the day of month comes from RequestedTime, while now is built from day,
				// hour and minute; disable_time is therefore compared on the hour * 100 + minute
				// scale.
				long sub = check.Day * 10000 + data.disable_time;
				long compare = now.Day * 10000 + now.Hour * 100 + now.Minute;
				if(compare - sub >= 0){
					data.active = false;
					if(sdata.icon_list.Count > 0 && sdata.icon_list.ContainsKey(data.event_id)){
						GameObject target = sdata.icon_list[data.event_id];
						if(data.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN){
							level.use_ap = level.use_ap_default;
						}
						MenuUtil.Active(target,null,false);
					}
					update = true;
				}
			}
		}
		return update;
	}

	/// <summary>
	/// 小目標のクエストバナーの時限イベント終了をチェックしてアイコンを消す
	/// </summary>
	/// <returns>更新の有無</returns>
	private bool checkLevelTimeEvent(EventInfo einfo,List<BannerData> lists){
		bool update = false;
		for(int i = 0;i < einfo.levels.Count;++i){
			DateTime check = einfo.RequestedTime;
			EventStageLevelData level = einfo.levels[i];
			foreach(var pair in level.tevents){
				TimeEventData data = pair.Value;
				DateTime now = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<ServerClient>.Instance.ServerTime);
				long sub = check.Day * 10000 + data.disable_time;
				long compare = now.Day * 10000 + now.Hour * 100 + now.Minute;
				if(compare - sub >= 0){
					data.active = false;
					// Banners are matched by level index. When i is beyond the banner count the
					// icon step is skipped, but the event is still switched off. Expiring event 1
					// restores use_ap_default and rewrites that banner's AP label.
					if(i < lists.Count && lists[i].icon_list.Count > 0 && lists[i].icon_list.ContainsKey(data.event_id)){
						GameObject target = lists[i].icon_list[data.event_id];
						if(data.event_id == (int)TIME_EVENT.GOBBLE_UP_AP_DOWN){
							level.use_ap = level.use_ap_default;
							MenuUtil.LabelText(currentLevelBannerList[i].obj,"ap/ap_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ss_cost_ap"),level.use_ap));
						}
						MenuUtil.Active(target,null,false);
					}
					update = true;
				}
			}
		}
		return update;
	}
}
