/*
 * Drives the score ranking menu as a frame-by-frame state machine. Update dispatches on Seq, and
 * each screen's handler advances SubSeq through its setup, server-request and idle steps. Screens
 * run from current or past stage selection to a ranking header and a paged list, with side trips
 * to a reward list and to a player's party popup. Server calls go through callSC, which parks the
 * machine in SC_REQ until ServerClient finishes and then runs a continuation that sets the next
 * Seq and SubSeq. Button callbackParam values are SEQ bands plus offsets, and selectCallback
 * decodes them, accepting a tap only when Seq and SubSeq show the screen is idle.
 */
using UnityEngine;
using static DiversData;
using System.Collections.Generic;

public class MenuScoreRankingRoot : MonoBehaviour {

	/// <summary>
	/// The values serve both as Seq states and as bases of button callbackParam bands.
	/// selectCallback maps a param back to its screen by range: -10 to -2 popup, 0 to 999 current
	/// stages, 1000 to 9999 past stages, 10000 to 10009 header, 10010 to 19999 ranking rows, 20000
	/// to 99998 reward list.
	/// </summary>
	enum SEQ {
		POPUP		=-10,							// POPUP表示
		WAIT		= -1,							// 待機
		SELECT_STAGE		= 0,
		/// <summary>
		/// Stage rows send SELECT_STAGE_ST plus their index (10, 11, ...), which leaves params 0 to
		/// 2 for the back, past-ranking and info buttons.
		/// </summary>
		SELECT_STAGE_ST		= SELECT_STAGE+10,			// ランキング対象選択
		SELECT_STAGE_OLD	= 1000,
		/// <summary>
		/// Past-stage rows use the same scheme: 1010 plus the row index, with 1000 to 1002 kept for
		/// the fixed buttons.
		/// </summary>
		SELECT_STAGE_OLD_ST	= SELECT_STAGE_OLD+10,		// ランキング対象選択
		HEADER			= 10000,					// ランキングヘッダ
		/// <summary>
		/// Ranking rows send LIST plus their row index, so row 3 sends 10013. Header buttons send
		/// HEADER+1+B_ID, which stays below LIST.
		/// </summary>
		LIST				= HEADER+10,				// ランキング一覧
		REWARDLIST			= 20000,					// ランキング報酬一覧
		/// <summary>
		/// Seq value while a callSC request is in flight; UpdateScReq owns SubSeq during that time.
		/// </summary>
		SC_REQ				= 99998,
		/// <summary>
		/// Terminal state: once a ChangeScreen has left for another menu, Update does nothing more.
		/// </summary>
		END				= 99999,
	}

	/// <summary>
	/// Chooses the message text and the default OK action that setPopupInfo installs.
	/// </summary>
	enum POPUP_ID {
		NONE = 0,			// なし
		NO_STAGE_LIST,		// ランキング対象ステージ一覧無し
		NO_LAST_TIME_STAGE_LIST,		// 終了したランキング対象ステージ一覧無し
		NO_RANKING_LIST,	// ランキング一覧無し
		ERROR_RANKING_REQ,	// ランキング要求失敗
	}

	/// <summary>
	/// Chooses what initScReq sends. NONE and REWARD_LIST send nothing; they only wait for the
	/// client before the continuation runs.
	/// </summary>
	enum SC_ID {
		NONE = 0,			// なし
		RANK_STAGE_LIST,	// ランキングステージ一覧
		RANK_LIST,			// ランキング一覧
		FRIEND_RANK_LIST,	// フレンドランキング一覧
		REWARD_LIST,		// 報酬一覧
	}

	/// <summary>
	/// Must keep the same order as the rankBtns entries built in Awake. Header buttons send
	/// HEADER+1+B_ID, and selectCallback uses that difference as the rankBtns index.
	/// </summary>
	enum B_ID {
		TOTAL_RANK = 0,
		FRIEND_RANK,
		PAGE_PREV,
		PAGE_NEXT,
		REWARD,
	}

	/// <summary>
	/// The first reward row sits at this y. Each later row moves down by the grid_dy_reward height
	/// chosen by the previous row's item count.
	/// </summary>
	float grid_sy_reward = 0.0f;
	/// <summary>
	/// listPos puts row n at 140 + n * -74, so row 0 is at 140 and row 2 at -8.
	/// </summary>
	float grid_sy = 140.0f;
	float grid_dy = -74.0f;
	/// <summary>
	/// Stage rows sit at 140 + index * -144, so the second stage row is at -4.
	/// </summary>
	float grid_stage_sy = 140.0f;
	float grid_stage_dy = -144.0f;		
	/// <summary>
	/// Indexed by item count minus one. A row with one item pushes the next row down 124, a row
	/// with six items pushes it down 444.
	/// </summary>
	float[] grid_dy_reward = {-124.0f,-164.0f,-234.0f,-304.0f,-374.0f,-444.0f};
	/// <summary>
	/// setRewardList moves the scroll view to this height and sets the panel clip offset to the
	/// negative of it.
	/// </summary>
	float reward_sc_offset_y = 200.0f;

	/// <summary>
	/// Key of the entry-reward group in reward_info_lists. setReward recognises this top value and
	/// labels the row with the entry reward text instead of a rank.
	/// </summary>
	int ENTRY_REWARD_ID = 999999;
	
	/// <summary>
	/// Indexed by B_ID. Each entry's stat selects the tab label and the action, and the sign of max
	/// picks the paging direction in requestRankingList.
	/// </summary>
	List<rankBtnInfo> rankBtns = new List<rankBtnInfo>();

	/// <summary>
	/// Points at now_stage_info_lists or old_stage_info_lists itself. The stage row callbacks and
	/// selectCallback index whichever list the current screen assigned.
	/// </summary>
	List<RankingStageInfo> stage_info_lists = null;
	/// <summary>
	/// setStageStageList fills these three from the time windows: not yet started, running, and
	/// closed.
	/// </summary>
	List<RankingStageInfo> prev_stage_info_lists = new List<RankingStageInfo>();
	List<RankingStageInfo> now_stage_info_lists = new List<RankingStageInfo>();
	List<RankingStageInfo> old_stage_info_lists = new List<RankingStageInfo>();
	/// <summary>
	/// Rows of the page last received. selectCallback indexes it by row when it opens the party
	/// popup.
	/// </summary>
	List<RankingInfo> rank_info_lists = new List<RankingInfo>();

	GameObject rc_ranking_list = null;
	GameObject rc_reward_list_01 = null;
	GameObject rc_reward_list_02 = null;
	GameObject rc_reward_list_03 = null;
	GameObject rc_reward_list_04 = null;
	GameObject rc_reward_list_05 = null;
	GameObject rc_reward_list_06 = null;
	GameObject rank_user_info = null;
	GameObject rank_user_window = null;
	GameObject rc_stage_info = null;
	List<GameObject> stages = new List<GameObject>();
	List<GameObject> ranks = new List<GameObject>();
	List<GameObject> rewards = new List<GameObject>();

	/// <summary>
	/// Deepest rank reachable by paging, which is ten pages of RankPageMax.
	/// </summary>
	const int RANK_TOTAL_MAX = 1000;
	int RankPageMax = 100;
	/// <summary>
	/// Zero-based offset of the current page. The request asks for ranks RankTotalTop+1 through
	/// RankTotalTop+RankTotalMax.
	/// </summary>
	int RankTotalTop = 0;
	int RankTotalMax = 0;

	/// <summary>
	/// Update dispatches on Seq, and SubSeq is the step inside it. WAIT counts WaitCount frames
	/// down and then resumes BackSeq.
	/// </summary>
	int Seq = (int)SEQ.WAIT;
	int BackSeq = 0;
	int SubSeq = 0;
	int WaitCount = 0;
	// 共通
	int popupID = 0;
	/// <summary>
	/// SC_ID of the pending call handled by UpdateScReq.
	/// </summary>
	int scReq = 0;
	// ステージ
	int selectStageIndex = 0;
	int stageNo = 0;
	RankingStageInfo selectRankingStageInfo = null;
	// ランキング情報
	int myRank = 0;
	int selectRanking = 0;
	/// <summary>
	/// Page range captured at request time; initScReq reads it on the next frame, when the request
	/// is actually sent.
	/// </summary>
	long reqRankID = 0;
	int reqRankTop = 0;
	int reqRankMax = 0;
	List<int>	partyList = new List<int>();
	
	/// <summary>
	/// Status from the ranking response. In past-ranking mode, a value below 3 or one of 3 and
	/// above decides which messages initRankingList shows.
	/// </summary>
	int rank_info_status = 0;
	/// <summary>
	/// Total row count reported by the server. setNationalRankingDisp hides the next-page button
	/// once the page end reaches it.
	/// </summary>
	int rank_info_lists_total_num = 0;
	
	/// <summary>
	/// Set when a ranking request starts and cleared when the response has no rows. It shows or
	/// hides the paging bar and gates friend and page taps.
	/// </summary>
	bool bTotalRank = true;
	/// <summary>
	/// Running y for the next reward row. setReward advances it and setRewardList resets it.
	/// </summary>
	float reward_offset_pos = 0;
	
	/// <summary>
	/// True on the past-ranking screens. It selects the *_pastranking objects, the old menu tags
	/// and the back destinations.
	/// </summary>
	bool bOldRankingMode = false;
	/// <summary>
	/// Popup button chosen; the popup branch of selectCallback only ever sets 0.
	/// </summary>
	int popupSelect = 0;
	
	/// <summary>
	/// Set when the screen opened straight onto a stage named in ScoreRankingStageNo. The header's
	/// back button then goes to map select instead of stage selection.
	/// </summary>
	bool bBackToStageSelect = false;
	
	/// <summary>
	/// 180000, in the units of ServerTime minus RequestedTime. When the last stage-list fetch is
	/// older than this, the list is fetched again on entry.
	/// </summary>
	int re_request_time = 3 * 60 * 1000;

	// 次のアクション
	System.Action	next_sc_action;

	/// <summary>
	/// Run by popup step 3 for button 0 or 1. setPopupInfo supplies a default for button 0 when the
	/// caller passed none.
	/// </summary>
	System.Action	actionButton0;
	System.Action	actionButton1;

	void Awake() {
		// Entries are added in B_ID order, so rankBtns[B_ID] is always the matching button.
		rankBtns.Clear();
		rankBtns.Add(new rankBtnInfo((int)B_ID.TOTAL_RANK,0,-1,"upper_tab/pos/btn_list_a/name_txt"));
		rankBtns.Add(new rankBtnInfo((int)B_ID.FRIEND_RANK,0,0,"bottom_tab/btn_list_b/name_txt"));
		rankBtns.Add(new rankBtnInfo((int)B_ID.PAGE_PREV,0,-1,""));
		rankBtns.Add(new rankBtnInfo((int)B_ID.PAGE_NEXT,0,1,""));
		rankBtns.Add(new rankBtnInfo((int)B_ID.REWARD,0,1,""));

		// Prefabs are loaded once and instantiated per row. The six reward prefabs hold one to six
		// item slots.
		rc_ranking_list = Resources.Load("menu/menu_national/national_list") as GameObject;
		rc_reward_list_01 = Resources.Load("menu/menu_national/national_reward_list_01") as GameObject;
		rc_reward_list_02 = Resources.Load("menu/menu_national/national_reward_list_02") as GameObject;
		rc_reward_list_03 = Resources.Load("menu/menu_national/national_reward_list_03") as GameObject;
		rc_reward_list_04 = Resources.Load("menu/menu_national/national_reward_list_04") as GameObject;
		rc_reward_list_05 = Resources.Load("menu/menu_national/national_reward_list_05") as GameObject;
		rc_reward_list_06 = Resources.Load("menu/menu_national/national_reward_list_06") as GameObject;
		rank_user_info = Resources.Load("menu/menu_stage_info/friend_ranking_user_info") as GameObject;
		rc_stage_info = Resources.Load("menu/menu_national/national_stage_select_list") as GameObject;
	}
	
	// Use this for initialization
	void Start () {
		// The machine starts in WAIT with WaitCount 0 and BackSeq 0. The first Update therefore
		// drops to SELECT_STAGE (0), and the next one begins stage selection at step 0.
		selectStageIndex = 0;
		stageNo = 0;

		selectRanking = 0;
		myRank = 0;

		bOldRankingMode = false;
		bBackToStageSelect = false;
	}
	
	// Update is called once per frame
	void Update () {

		switch(Seq) {
		case (int)SEQ.WAIT:
			// Pre-decrement: a count of 20 resumes on the 21st frame, and a count of 0 on the
			// first.
			if(--WaitCount < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case (int)SEQ.POPUP:
			UpdatePopup();
			break;
		case (int)SEQ.SELECT_STAGE:
			UpdateSelectStage();
			break;
		case (int)SEQ.SELECT_STAGE_OLD:
			UpdateSelectStageOld();
			break;
		case (int)SEQ.HEADER:
			initHeader();
			break;
		case (int)SEQ.LIST:
			UpdateRankingList();
			break;
		case (int)SEQ.REWARDLIST:
			UpdateRewardList();
			break;
		case (int)SEQ.SC_REQ:
			UpdateScReq();
			break;
		case (int)SEQ.END:
		default:
			break;
		}
	}

	/// <summary>
	/// SubSeq is left untouched, so after the wait the handler resumes at whatever step the caller
	/// set before or after this call.
	/// </summary>
	void SetWait(int nextSeq, int Count) {
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAIT;
	}

	/// <summary>
	/// Takes over Seq. The actions decide where the machine goes after OK, because UpdatePopup step
	/// 3 keeps calling them every frame.
	/// </summary>
	void callPopup( int _id, System.Action action0 = null, System.Action action1 = null ){
		popupID = _id;
		Seq = (int)SEQ.POPUP;
		SubSeq = 0;
		actionButton0 = action0;
		actionButton1 = action1;
	}

	/// <summary>
	/// Builds the popup and waits 20 frames. Seq is POPUP at that moment, so the wait returns to
	/// POPUP, and step 1 then waits for the OK button.
	/// </summary>
	void InitPopupInfo() {
		setPopupInfo(popupID);
		SetWait(Seq,20);
		SubSeq++;
	}
	/// <summary>
	/// The first switch opens the shared one-button popup and routes its OK to the POPUP band. The
	/// second switch fills in the text and the default action. For NONE, popup stays null and
	/// nothing is shown.
	/// </summary>
	void setPopupInfo(int _id) {
		GameObject	popup = null;
		switch(_id) {
		case (int)POPUP_ID.NO_STAGE_LIST:
		case (int)POPUP_ID.NO_LAST_TIME_STAGE_LIST:
		case (int)POPUP_ID.NO_RANKING_LIST:
		case (int)POPUP_ID.ERROR_RANKING_REQ:
			// ポップアップ
			Menu.MenuSubRoot.OpenPopup( 4, null, false );
			// Looked up by name among this object's siblings right after OpenPopup, which creates
			// it.
			popup = this.gameObject.transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
			ButtonObject btn = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if( btn != null ){
				// -10 falls in selectCallback's POPUP band of -10 to -2.
				btn.callBackParam = (int)SEQ.POPUP;
				btn.callBack = selectCallback;
				btn.enableBack();
			}
			break;
		}
		
		switch(_id) {
			case (int)POPUP_ID.NO_STAGE_LIST: {
				if(popup!=null) {
					MenuUtil.LabelText( popup,"pos/title_txt","",false );
					var mes = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_no_ranking_stage"));
					MenuUtil.LabelText( popup,"pos/txt",mes,false );
					if(actionButton0 == null) {
						// The default returns to stage selection at idle step 4, where stage taps
						// are accepted again.
						actionButton0 = () => { Seq=(int)SEQ.SELECT_STAGE; SubSeq=4; };
					}
				}
			}
			break;
			case (int)POPUP_ID.NO_LAST_TIME_STAGE_LIST: {
				if(popup!=null) {
					MenuUtil.LabelText( popup,"pos/title_txt","",false );
					var mes = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_no_last_time_ranking_stage"));
					MenuUtil.LabelText( popup,"pos/txt",mes,false );
					if(actionButton0 == null) {
						// Returns to the past-stage screen at its idle step 3.
						actionButton0 = () => { Seq=(int)SEQ.SELECT_STAGE_OLD; SubSeq=3; };
					}
				}
			}
			break;
			case (int)POPUP_ID.NO_RANKING_LIST: {
				if(popup!=null) {
					MenuUtil.LabelText( popup,"pos/title_txt","",false );
					var mes = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "no_ranking_list"));
					MenuUtil.LabelText( popup,"pos/txt",mes,false );
					if(actionButton0 == null) {
						actionButton0 = () => { Seq=(int)SEQ.SELECT_STAGE_OLD; SubSeq=3; };
					}
				}
			}
			break;
			case (int)POPUP_ID.ERROR_RANKING_REQ: {
				if(popup!=null) {
					MenuUtil.LabelText( popup,"pos/title_txt","",false );
					var mes = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "error_get_ranking"));
					MenuUtil.LabelText( popup,"pos/txt",mes,false );
					if(actionButton0 == null) {
						actionButton0 = () => { Seq=(int)SEQ.SELECT_STAGE_OLD; SubSeq=3; };
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Step 1 idles until selectCallback closes the popup and moves to step 2 after a wait. Step 2
	/// unlocks the menu. Step 3 runs the chosen action every frame until that action moves Seq
	/// elsewhere.
	/// </summary>
	void UpdatePopup() {
		switch(SubSeq) {
		case 0:
			// Keeps the menu locked from opening until step 2.
			Menu.Instance.IsLock = true;
			InitPopupInfo();
			break;
		case 1:
			break;
		case 2:
			Menu.Instance.IsLock = false;
			++SubSeq;
			break;
		case 3:
			switch(popupSelect) {
			case 0:
				if(actionButton0 != null) {
					actionButton0();
				}
				break;
			case 1:
				if(actionButton1 != null) {
					actionButton1();
				}
				break;
			}
			break;
		}
	}
	
	/// <summary>
	/// next_action runs at UpdateScReq step 2 each frame, so it has to change Seq or SubSeq to move
	/// on.
	/// </summary>
	void callSC( int _id, System.Action next_action ){
		scReq = _id;
		Seq = (int)SEQ.SC_REQ;
		SubSeq = 0;
		next_sc_action = next_action;
	}

	// ランキング要求
	void sc_ranking_req( long rankID, int top, int end ){
		
		// Builds "id/first/last". For example, id 7 with ranks 101 to 200 gives "7/101/200".
		string param = string.Format("{0}/{1}/{2}",rankID,top,end);
		
		SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.RANKING, param );
	}

	void initScReq() {
		switch(scReq) {
		// ランキングステージリスト
		case (int)SC_ID.RANK_STAGE_LIST: // ランキング対象ステージ情報要求
			SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.RANKING_LIST );
			break;
			
		// ランキングリスト
		case (int)SC_ID.RANK_LIST: // ランキング要求
			// One-based inclusive range: reqRankTop 0 with reqRankMax 100 asks for ranks 1 to 100.
			sc_ranking_req(reqRankID,reqRankTop+1,(reqRankTop+reqRankMax));
			break;

			// フレンドランキングリスト
		case (int)SC_ID.FRIEND_RANK_LIST: // フレンドランキング
			sc_ranking_req(reqRankID,reqRankTop+1,(reqRankTop+reqRankMax));
			break;
		
		// ランキング報酬リスト
		case (int)SC_ID.REWARD_LIST: // なし
			break;
		}

		// Advances even when nothing was sent, so NONE and REWARD_LIST go straight to polling.
		SubSeq++;
	}

	/// <summary>
	/// Advances whether RESULT is 1 or not. It keeps waiting only while the response data is still
	/// null, and any other id advances at once.
	/// </summary>
	void scResultCheck() {
		switch(scReq) {
		// ランキングステージリスト
		case (int)SC_ID.RANK_STAGE_LIST:
			if(SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				if( result == 1 ){
					// 成功
					SubSeq++;
				} else {
					// 失敗
					SubSeq++;
				}
			}
			break;
		// ランキングリスト
		case (int)SC_ID.RANK_LIST:
			if(SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				if( result == 1 ){
					// 成功
					SubSeq++;
				} else {
					// 失敗
					SubSeq++;
				}
			}
			break;

		// フレンドランキングリスト
		case (int)SC_ID.FRIEND_RANK_LIST:
			if(SCAPI_RankingList.Data != null) {
				int result = SCAPI_RankingList.Data.RESULT;
				if( result == 1 ){
					// 成功
					SubSeq++;
				} else {
					// 失敗
					SubSeq++;
				}
			}
			break;
		// ランキング報酬リスト
		case (int)SC_ID.REWARD_LIST:
		default:
			SubSeq++;
			break;
		}
	}

	/// <summary>
	/// Step 1 polls every frame. While busy it keeps waiting; an error or an inactive connection
	/// skips to step 2; otherwise scResultCheck decides when to move on.
	/// </summary>
	void UpdateScReq() {
		switch(SubSeq) {
		case 0:
			initScReq();
			break;
		case 1:
			// サーバー通信が終了したかどうか
			if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive ) {
				// 通信中
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					// 通信中
					break;
				}
				if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
					// エラー
					SubSeq++;
					break;
				}
				scResultCheck();
			} else {
				SubSeq++;
			}
			break;
		case 2:
			// The continuation runs every frame in step 2 until it moves the machine on.
			if(next_sc_action != null) {
				next_sc_action();
			}
			break;
		}
	}

	// ランキング対象ステージ選択
	void InitSelectStage() {
		// Returns without advancing until the stage-select menu task is active, so this step
		// repeats each frame until then.
		if(!isScreen("select_stage")) {
			return;
		}

		bOldRankingMode = false;

		var natinoal_stage_select = this.gameObject.transform.Find("../national_stage_select(Clone)").gameObject;
		
		var btn = natinoal_stage_select.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null) {
			// Params 0, 1 and 2 are the fixed buttons of the SELECT_STAGE band that selectCallback
			// decodes.
			btn.callBackParam = 0;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		btn = natinoal_stage_select.transform.Find("btn_past_ranking").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = 1;
			btn.callBack = selectCallback;
		}
		btn = natinoal_stage_select.transform.Find("btn_info_ranking").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = 2;
			btn.callBack = selectCallback;
		}
		
		++SubSeq;
	}

	void setSelectStage() {
		if(!isScreen("select_stage")) {
			return;
		}

		var natinoal_stage_select = this.gameObject.transform.Find("../national_stage_select(Clone)").gameObject;
		var offset = natinoal_stage_select.transform.Find("scroll_offset/scrollview").gameObject;

		// ステージ情報削除
		release_stage_object();
		// The scroll controller creates rows through callbackCreateRankingStage per index; listPos
		// is handed over as its position function.
		if(stage_info_lists.Count > 0) {
			ScrollViewController sc = offset.GetComponent<ScrollViewController>();
			sc.CreateListStart(offset,stage_info_lists.Count,callbackCreateRankingStage,listPos);
		}
		
		// ローディング削除
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		
		++SubSeq;

		// Advances to idle step 4 first. An empty list then opens NO_STAGE_LIST, whose default
		// action brings the machine back to step 4.
		if(stage_info_lists.Count == 0) {
			callPopup((int)POPUP_ID.NO_STAGE_LIST);
		}
	}
	

	// ランキングステージ情報
	void setStageStageList() {
		// Rebuilds all three lists only when response data exists. stage_info_lists is repointed
		// to the running list either way.
		if(SCAPI_RankingList.Data != null) {
			stage_info_lists = null;
			
			now_stage_info_lists.Clear();
			old_stage_info_lists.Clear();
			prev_stage_info_lists.Clear();
			
			foreach(var rankinfo in SCAPI_RankingList.Data.SCORE_RANKING_MASTER_DATA_LIST) {
				RankingStageInfo info = new RankingStageInfo();
				info.id = rankinfo.scoreRankingId;
				info.stageNo = rankinfo.stageId;
				info.title = EvtaFen.ClientTranslate.UI_Text_TW.stage;
				info.start_at = rankinfo.rankinStartAt;
				info.close_at = rankinfo.rankinEndAt;
				info.enable_flag = 1;
				info.banner_url = rankinfo.bannerUrl;

				// ランキング
				foreach(var up_rewardInfo in rankinfo.rewardList) {
					RewardInfo rewardinfo = null;
					bool bAdd = false;
					// Rewards with the same rankingStart are merged. Two entries with rankingStart
					// 1 give one RewardInfo with top 1 and two items, and end takes the later
					// entry's rankingEnd.
					rewardinfo = search_reward_info(info.reward_info_lists,up_rewardInfo.rankingStart);
					if(rewardinfo == null) {
						bAdd = true;
						rewardinfo = new RewardInfo();
					}

					rewardinfo.top = up_rewardInfo.rankingStart;
					rewardinfo.end = up_rewardInfo.rankingEnd;

					// Runs exactly once, so each server entry adds a single item.
					for(int n=0;n<1;n++) {
						RewardItem ri = new RewardItem();
						ri.item_icon = up_rewardInfo.rewardItemIcon;
						ri.item_id = up_rewardInfo.rewardItemId;
						ri.item_level = up_rewardInfo.rewardItemLevel;
						ri.item_amount = up_rewardInfo.rewardItemAmount;
						ri.subject = up_rewardInfo.subject;
						rewardinfo.rewards.Add(ri);
					}

					if(bAdd) {
						info.reward_info_lists.Add(rewardinfo);
					}
				}

				// エントリー
				foreach(var up_rewardInfo in rankinfo.entryRewardList) {
					RewardInfo rewardinfo = null;
					bool bAdd = false;
					// All entry rewards collect into one group keyed by ENTRY_REWARD_ID.
					rewardinfo = search_reward_info(info.reward_info_lists,ENTRY_REWARD_ID);
					if(rewardinfo == null) {
						bAdd = true;
						rewardinfo = new RewardInfo();
					}
					
					rewardinfo.top = ENTRY_REWARD_ID;
					rewardinfo.end = ENTRY_REWARD_ID;
					
					for(int n=0;n<1;n++) {
						RewardItem ri = new RewardItem();
						ri.item_icon = up_rewardInfo.rewardItemIcon;
						ri.item_id = up_rewardInfo.rewardItemId;
						ri.item_level = up_rewardInfo.rewardItemLevel;
						ri.item_amount = up_rewardInfo.rewardItemAmount;
						ri.subject = up_rewardInfo.subject;
						rewardinfo.rewards.Add(ri);
					}
					
					if(bAdd) {
						info.reward_info_lists.Add(rewardinfo);
					}
				}


				// Classified by server time: not yet past start_at goes to prev, past start_at but
				// not close_at goes to now, past close_at goes to old. The last test is the
				// inverse of the second, so each entry lands in exactly one list.
				if(!SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(info.start_at)) {
					prev_stage_info_lists.Add(info);
				}else if(!SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(info.close_at)) {
					now_stage_info_lists.Add(info);
				}else if(SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(info.close_at)) {
					old_stage_info_lists.Add(info);
				}

			}
		}
		
		stage_info_lists = now_stage_info_lists;
	}

	/// <summary>
	/// Linear search that returns the first group whose top matches, or null when none does.
	/// </summary>
	RewardInfo search_reward_info(List<RewardInfo> lists,int top) {
		foreach(var info in lists) {
			if(info.top == top) {
				return info;
			}
		}
		return null;
	}
	
	GameObject callbackCreateRankingStage( GameObject parent, int index ) {
		// The param base depends on the mode, so a tap on this row reaches the current-stage or
		// past-stage band of selectCallback.
		GameObject scrollTarget = setRankingStage( parent, new Vector3( 0,grid_stage_sy+(grid_stage_dy*index),0 ),stage_info_lists[index],index, bOldRankingMode?(int)SEQ.SELECT_STAGE_OLD_ST:(int)SEQ.SELECT_STAGE_ST);
		return scrollTarget;
	}
	
	/// <summary>
	/// Current-stage rows show their close time, while past-stage rows hide the time-limit group.
	/// The banner is fetched only when a URL is present.
	/// </summary>
	GameObject setRankingStage(GameObject parent, Vector3 pos, RankingStageInfo info, int index,int offsetIndex) {
		GameObject obj = null;
		obj = NGUITools.AddChild( parent, rc_stage_info );
		obj.transform.localPosition = pos;
		ButtonObject btn = obj.GetComponent<ButtonObject>();
		if(btn!=null) {
			btn.callBackParam = offsetIndex + index;
			btn.callBack = selectCallback;
		}
		if(offsetIndex == (int)SEQ.SELECT_STAGE_ST) {		// 終了日時
			var close_at_txt = SingletonMonoBehaviour<ServerClient>.Instance.GetEndTimeString( info.close_at );
			MenuUtil.LabelText( obj, "png/timelimit/time_txt", close_at_txt, false );
		}else {
			MenuUtil.Active( obj, "png/timelimit/", false );
		}

		if(!string.IsNullOrEmpty(info.banner_url)) {
			SingletonMonoBehaviour<WebFileManager>.Instance.Texture( obj, "png", info.banner_url, WebFileManager.TYPE.BANNER );
		}
		
		return obj;
	}

	// ランキング対象選択情報削除
	void release_stage_object() {
		for(int i=0;i<stages.Count;++i) {
			Destroy(stages[i]);
		}
		stages.Clear();
	}
	
	// ランキング対象ステージ選択
	void UpdateSelectStage() {
		// Steps: 0 checks whether to refetch, 1 builds the lists and picks a screen, 2 wires the
		// buttons once the menu is up, 3 fills the list, 4 idles for taps.
		switch(SubSeq) {
		case 0:
			// 更新判定
			// 最終更新時間
			long lastTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.RANKING_LIST);
			// A stale list is refetched, and the continuation resumes at step 1. A recent fetch
			// skips straight to step 1 and uses the cached response.
			if(lastTime > re_request_time){
				// しばらくランキングを開いてない場合は再取得
				callSC((int)SC_ID.RANK_STAGE_LIST,()=>{
					Seq=(int)SEQ.SELECT_STAGE;
					SubSeq=1;
				});
				
				SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			}else{
				Seq=(int)SEQ.SELECT_STAGE;
				SubSeq++;
			}
			break;
		case 1: // ステージ情報取得
			setStageStageList();
			// -1 means no stage was preselected. Otherwise the matching running stage is opened
			// directly; if several match, the last one wins.
			if(SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo == -1){
				ChangeScreen("select_stage");
				++SubSeq;
			}else{
				stageNo = 0;
				for(int n=0;n<stage_info_lists.Count;++n) {
					if(stage_info_lists[n].stageNo == SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo) {
						selectStageIndex = n;
						stageNo = stage_info_lists[n].stageNo;
						selectRankingStageInfo = stage_info_lists[n];
					}
				}
				
				// stageNo stays 0 when nothing matched, which falls back to the stage-select
				// screen.
				if(stageNo > 0) {
					bBackToStageSelect = true;
					ChangeScreen("header");
				}else {
					bBackToStageSelect = false;
					ChangeScreen("select_stage");
					++SubSeq;
				}
				
				// Cleared so the preselection applies only once.
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScoreRankingStageNo = -1;
			}		
			break;
		case 2: // ボタン初期設定
			InitSelectStage();
			break;
		case 3: // ステージリスト表示処理
			setSelectStage();
			break;
		case 4:
			break;
		}
	}

	/// <summary>
	/// Flips to past mode and wires the buttons only once the past-stage menu is active. Params
	/// 1000 to 1002 are the fixed buttons of the SELECT_STAGE_OLD band.
	/// </summary>
	void InitSelectStageOld() {
		if(!isScreen("select_stage_old")) {
			return;
		}

		bOldRankingMode = true;

		var natinoal_stage_select = this.gameObject.transform.Find("../national_stage_select_pastranking(Clone)").gameObject;
		
		var btn = natinoal_stage_select.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD;
			btn.callBack = selectCallback;
			btn.enableBack();
		}



		btn = natinoal_stage_select.transform.Find("btn_past_ranking").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD + (int)SC_ID.RANK_STAGE_LIST;
			btn.callBack = selectCallback;
		}
		btn = natinoal_stage_select.transform.Find("btn_info_ranking").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.SELECT_STAGE_OLD + (int)SC_ID.RANK_LIST;
			btn.callBack = selectCallback;
		}
		
		// On the stale path, callSC with NONE sends nothing. It waits on the client and then
		// continues at step 2, the same as the fresh path.
		long lastTime = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime(ServerClient.SEQ.RANKING_LIST);
		if(lastTime > re_request_time){
			callSC((int)SC_ID.NONE,()=>{
				Seq=(int)SEQ.SELECT_STAGE_OLD;
				SubSeq=2;
			});
			
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
		}else{
			Seq=(int)SEQ.SELECT_STAGE_OLD;
			SubSeq=2;
		}
	}

	/// <summary>
	/// Fills the list and moves to idle step 3. An empty list opens NO_LAST_TIME_STAGE_LIST, whose
	/// default action returns to step 3.
	/// </summary>
	void setSelectStageOld() {
		if(!isScreen("select_stage_old")) {
			return;
		}

		setStageStageOldList();
		
		// ローディング削除
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();

		++SubSeq;

		if(stage_info_lists.Count == 0) {
			callPopup((int)POPUP_ID.NO_LAST_TIME_STAGE_LIST);
		}
	}

	void setStageStageOldList() {
		// Reuses the closed-stage list built by the last setStageStageList; nothing is fetched
		// here.
		stage_info_lists = old_stage_info_lists;

		var natinoal_stage_select = this.gameObject.transform.Find("../national_stage_select_pastranking(Clone)").gameObject;
		var offset = natinoal_stage_select.transform.Find("scroll_offset/scrollview").gameObject;
		// ステージ情報削除
		release_stage_object();
		if(stage_info_lists.Count > 0) {
			ScrollViewController sc = offset.GetComponent<ScrollViewController>();
			sc.CreateListStart(offset,stage_info_lists.Count,callbackCreateRankingStage,listPos);
		}
		
	}

	void UpdateSelectStageOld() {
		switch(SubSeq) {
		case 0:
			ChangeScreen("select_stage_old");
			// The "select_stage_old" branch of ChangeScreen resets SubSeq to 0, so this increment
			// lands on step 1.
			++SubSeq;
			break;
		case 1: // ボタン初期設定
			InitSelectStageOld();
			break;
		case 2: // ステージリスト表示処理
			setSelectStageOld();
			break;
		case 3:
			break;
		}
	}

	// ランキングヘッダ表示処理
	void initHeader() {
		// Waits until the header menu for the current mode is active, then wires buttons and
		// labels. It hands over to LIST step 0, which requests the first page because
		// selectRanking and RankTotalTop are reset here.
		GameObject natinoal_header = null;
		if(!bOldRankingMode) {
			if(!isScreen("header")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header(Clone)").gameObject;
		}else {
			if(!isScreen("header_old")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header_pastranking(Clone)").gameObject;
		}

		ButtonObject btn = null;
		
		btn = natinoal_header.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.HEADER;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		MenuUtil.Active(natinoal_header,"upper_tab/pos/btn_list_a",false);
		MenuUtil.Active(natinoal_header,"upper_tab/pos/btn_list_b",false);

		btn = natinoal_header.transform.Find("bottom_tab/btn_prev").GetComponent<ButtonObject>();
		if(btn != null) {
			// Sends HEADER+1+B_ID: PAGE_NEXT sends 10004, and selectCallback subtracts HEADER+1 to
			// get rankBtns index 3.
			btn.callBackParam = (int)SEQ.HEADER+1+(int)B_ID.PAGE_PREV;
			btn.callBack = selectCallback;
		}
		btn = natinoal_header.transform.Find("bottom_tab/btn_next").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.HEADER+1+(int)B_ID.PAGE_NEXT;
			btn.callBack = selectCallback;
		}
		btn = natinoal_header.transform.Find("upper_tab/pos/btn_reward").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.HEADER+1+(int)B_ID.REWARD;
			btn.callBack = selectCallback;
		}

		// Only stats 0 and 1 get label text. The paging and reward entries have no tab text.
		for(int n=0;n<rankBtns.Count;n++) {
			rankBtnInfo info = rankBtns[n];
			switch(info.stat) {
			case 0:
				MenuUtil.LabelText( natinoal_header, info.btn_tab, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_national_rank"),false );
				break;
			case 1:
				MenuUtil.LabelText( natinoal_header, info.btn_tab, SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_friend_rank"),false );
				break;
			}
		}


		long t_start = selectRankingStageInfo.start_at;
		long t_end = selectRankingStageInfo.close_at;
		setRankingTerm(natinoal_header,t_start,t_end,"title/title_bg/info/ranking_term");
		MenuUtil.LabelText(natinoal_header,"title/title_bg/info/ranking_stage",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_stage_no"), stageNo),false);

		MenuUtil.Active(natinoal_header,"upper_tab/pos/player_ranking",false);
		MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",false);
		// Hides the paging bar until the first page arrives. The count arguments are ignored when
		// disp is false.
		setNationalRankingDisp(natinoal_header,1,100,100,false);
		
		setHeaderRankingInfo();
		
		Seq = (int)SEQ.LIST;
		SubSeq = 0;
		
		selectRanking = 0;
		RankTotalTop = 0;
		RankTotalMax = 0;
	}

	void setHeaderRankingInfo() {
		GameObject natinoal_header = null;
		if(!bOldRankingMode) {
			if(!isScreen("header")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header(Clone)").gameObject;
		}else {
			if(!isScreen("header_old")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header_pastranking(Clone)").gameObject;
		}
		
		// Sets the header's btn_list integer to 1 for the total tab and 2 for the friend tab;
		// other stats leave it unchanged.
		rankBtnInfo info = rankBtns[selectRanking];
		switch(info.stat) {
		case 0:
			MenuUtil.SetInteger(natinoal_header,null,"btn_list",1);
			break;
		case 1:
			MenuUtil.SetInteger(natinoal_header,null,"btn_list",2);
			break;
		}
	}

	// ランキングリスト
	void requestRankingList() {
		rankBtnInfo info = rankBtns[selectRanking];
		
		switch(info.stat) {
		case 0:
		case 1:
		case 2:
		case 3:
			// TOTAL_RANK restarts from the first page. With max -1, top 0 then stays 0 and the
			// page size is 100.
			if(info.stat == 0) {
				RankTotalTop = 0;
				RankTotalMax = 0;
			}

			// A negative max steps back a page, clamped at 0: top 100 becomes 0. A max of 0 or
			// more steps forward, clamped so the last page starts at 900: top 800 becomes 900 and
			// top 900 stays 900. RankTotalMax takes what remains, up to 100.
			if(info.max < 0) {
				RankTotalTop = RankTotalTop-RankPageMax<0?0:RankTotalTop-RankPageMax;
				RankTotalMax = RankPageMax;
			}else {
				RankTotalTop = RankTotalTop+RankPageMax>=RANK_TOTAL_MAX?RANK_TOTAL_MAX-RankPageMax:RankTotalTop+RankPageMax;
				RankTotalMax = RANK_TOTAL_MAX-RankTotalTop >= RankPageMax?RankPageMax:RANK_TOTAL_MAX-RankTotalTop;
			}

			// ランキング要求
			reqRankID = selectRankingStageInfo.id;
			// These values are captured now and read by initScReq when the request is sent.
			reqRankTop = RankTotalTop;
			reqRankMax = RankTotalMax;
			// ページ移動
			callSC((int)SC_ID.RANK_LIST, ()=>{
				// After the response, opens the ranking menu for the current mode and resumes at
				// LIST step 1.
				if(!bOldRankingMode) {
					ChangeScreen("ranking");
				}else {
					ChangeScreen("ranking_old");
				}
				Seq=(int)SEQ.LIST;
				SubSeq=1;
			});
			
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			bTotalRank = true;
			break;
		}
	}
	/// <summary>
	/// Steps: 0 requests the page, 1 shows it, 2 idles for taps, 3 fills the party popup, 4 idles
	/// in the popup, 5 destroys the popup and returns to 2.
	/// </summary>
	void UpdateRankingList() {
		switch(SubSeq) {
		case 0:
			requestRankingList();
			break;
		case 1:
			// ランキング
			initRankingList();
			break;
		case 2: // 通信待ち
			break;
		case 3: // フレンドパーティ表示
			setRankPartyInfo();
			break;
		case 4: // 通信待ち
			break;
		case 5:
			Destroy(rank_user_window);
			rank_user_window = null;
			SubSeq=2;
			break;
		}
	}

	/// <summary>
	/// Smallest rank on the page; an empty list gives 99999.
	/// </summary>
	int get_rank_top(List<RankingInfo> lists) {
		int top = 99999;
		foreach(var info in lists) {
			if(top > info.rank) {
				top = info.rank;
			}
		}
		return top;
	}
	
	/// <summary>
	/// Largest rank on the page; an empty list gives 1. Ranks 101 to 200 give 101 and 200 for the
	/// page label.
	/// </summary>
	int get_rank_end(List<RankingInfo> lists) {
		int end = 1;
		foreach(var info in lists) {
			if(end < info.rank) {
				end = info.rank;
			}
		}
		return end;
	}

	/// <summary>
	/// Returns without advancing until the ranking menu for the mode is active.
	/// </summary>
	void initRankingList() {

		GameObject natinoal_header = null;
		if(!bOldRankingMode) {
			if(!isScreen("ranking")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header(Clone)").gameObject;
		}else {
			if(!isScreen("ranking_old")) {
				return;
			}
			natinoal_header = this.gameObject.transform.Find("../national_header_pastranking(Clone)").gameObject;
		}

		setRankList();

		// myRank is -1 when the response has no positive rank for the player.
		if(myRank != -1) {
			MenuUtil.Active( natinoal_header, "upper_tab/pos/player_ranking", true );
			if(!bOldRankingMode) {
				MenuUtil.LabelText(natinoal_header,"upper_tab/pos/player_ranking/rank_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank"), myRank),false);
				MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",true);
				MenuUtil.LabelText(natinoal_header,"upper_tab/pos/info_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_00"),false);
			}else {
				// Only reached in past-ranking mode, where rank_info_status picks between the
				// running and the finished wording.
				if(rank_info_status < 3) {
					MenuUtil.LabelText(natinoal_header,"upper_tab/pos/player_ranking/rank_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank"), myRank),false);
					MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",true);
					MenuUtil.LabelText(natinoal_header,"upper_tab/pos/info_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_02"),false);
				}else {
					MenuUtil.LabelText(natinoal_header,"upper_tab/pos/player_ranking/rank_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_old_my_rank"), myRank),false);
					MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",false);
				}
			}
		}else {
			MenuUtil.Active( natinoal_header, "upper_tab/pos/player_ranking", false );
			if(!bOldRankingMode) {
				MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",false);
			}else {
				if(rank_info_status < 3) {
					MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",true);
					MenuUtil.LabelText(natinoal_header,"upper_tab/pos/info_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_02"),false);
				}else {
					MenuUtil.Active(natinoal_header,"upper_tab/pos/info_txt",false);
				}
			}
		}
		
		int top =  get_rank_top(rank_info_lists);
		int end =  get_rank_end(rank_info_lists);
		// bTotalRank is false after an empty page, which hides the paging bar.
		setNationalRankingDisp(natinoal_header,top,end,rank_info_lists.Count,bTotalRank);

		// ローディング削除
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		
		// Moves to idle step 2 before any empty-list popup takes over Seq.
		++SubSeq;
		
		// 待機
		if(rank_info_lists.Count == 0) {
			// This action replaces the default past-stage return and brings the machine back to
			// the list's idle step 2.
			callPopup((int)POPUP_ID.NO_RANKING_LIST,
                    () => {
						Seq=(int)SEQ.LIST;
						SubSeq=2;
					}
			);
		}
	}

	/// <summary>
	/// Rebuilds rank_info_lists only when response data exists. The rows are recreated from the
	/// current list either way.
	/// </summary>
	void setRankList() {
		if(SCAPI_Ranking.Data != null) {
			rank_info_lists.Clear();
			rank_info_status = SCAPI_Ranking.Data.SCORE_RANKING_STATUS;
			rank_info_lists_total_num = SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST_COUNT;

			foreach(var user in SCAPI_Ranking.Data.TOP_GLOBAL_STAGE_SCORE_USER_RANKING_LIST) {
				RankingInfo info = new RankingInfo();
				
				info.rank = user.ranking;
				info.user_id = user.userId;
				info.score = user.score;
				info.user_name = user.userName;
				info.player_rank = user.rank;

				// Every row gets exactly five party slots. A missing or unknown diver becomes
				// DiverID 0.
				info.party.Clear();
				info.party.Add(set_party_diver_info(user.partyInfo.diver1));
				info.party.Add(set_party_diver_info(user.partyInfo.diver2));
				info.party.Add(set_party_diver_info(user.partyInfo.diver3));
				info.party.Add(set_party_diver_info(user.partyInfo.diver4));
				info.party.Add(set_party_diver_info(user.partyInfo.diver5));

				rank_info_lists.Add(info);
			}

			// A missing or non-positive personal rank is stored as -1.
			if(SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING != null && SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING.ranking > 0) {
				myRank = SCAPI_Ranking.Data.GLOBAL_STAGE_SCORE_USER_RANKING.ranking;
			}else {
				myRank = -1;
			}
		}

		GameObject rankwin = null;
		if(!bOldRankingMode) {
			rankwin = this.gameObject.transform.Find("../national_window(Clone)").gameObject;
		}else {
			rankwin = this.gameObject.transform.Find("../national_window_pastranking(Clone)").gameObject;
		}

		var offset = rankwin.transform.Find("pos/scroll_offset/scrollview").gameObject;

		// ランキング情報削除
		release_ranking_object();
		if(rank_info_lists.Count > 0) {
			ScrollViewController sc = offset.GetComponent<ScrollViewController>();
			sc.CreateListStart(offset,rank_info_lists.Count,callbackCreateRanking,listPos);
		}else {
			// Clearing it hides paging and blocks friend and page taps until the next request.
			bTotalRank = false;
		}
	}
	
	SaveData.DiverInfo set_party_diver_info(SCAPI_Ranking._diver_info dinfo){
		SaveData.DiverInfo info = new SaveData.DiverInfo();
		
		// A known diver id copies level and skill, then ServerClientDB fills in the rest. A null
		// entry or unknown id yields an entry of zeros, which partyInfo shows as an empty slot.
		if(dinfo != null && SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(dinfo.diverId)) {
			info.DiverID = dinfo.diverId;
			info.Level = dinfo.diverLevel;
			info.SkillLevel = dinfo.diverSkillLevel;
			
            SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(info);
		}else {
			info.DiverID = 0;
			info.Level = 0;
			info.SkillLevel = 0;
		}
		return info;
	}
	
	Vector3 listPos(int num) {
		return new Vector3(0, num*grid_dy + grid_sy, 0);
	}
	
	GameObject callbackCreateRanking( GameObject parent, int index ) {
		GameObject scrollTarget = setRanking( parent,listPos(index),rank_info_lists[index],index, (int)SEQ.LIST);
		return scrollTarget;
	}
	
	// ランキング情報
	GameObject setRanking(GameObject parent, Vector3 pos, RankingInfo info, int index, int offsetIndex) {
		GameObject obj = null;
		// Rows with a user_id of 0 or less create nothing and return null.
		if(info.user_id > 0) {
			obj = NGUITools.AddChild( parent, rc_ranking_list );
			obj.transform.localPosition = pos;
			ButtonObject btn = obj.GetComponent<ButtonObject>();
			if(btn!=null) {
				btn.callBackParam = offsetIndex + index;
				btn.callBack = selectCallback;
			}
			// Ranks 1 to 3 use their own plate and hide the number; rank 2 uses
			// ranking_plate_s_02. Ranks 4 and above share plate 04 and print the rank. Both
			// branches hide the crown.
			int rank = info.rank < 4?info.rank:4;
			MenuUtil.SpriteName( obj, "ranking_mat/ranking_frame", string.Format("ranking_plate_s_{0:D2}",rank));
			if(rank == 4) {
				MenuUtil.Active( obj, "ranking_mat/crown", false );
				MenuUtil.LabelText(obj,"ranking_mat/ranking_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), info.rank),false);
			}else {
				MenuUtil.Active( obj, "ranking_mat/ranking_value", false );
				MenuUtil.Active( obj, "ranking_mat/crown", false );
			}
			MenuUtil.LabelText(obj,"username_txt",info.user_name,false);
			// "#,0" groups thousands, so 1234567 prints as "1,234,567".
			MenuUtil.LabelText(obj,"score_value",info.score.ToString("#,0"),false);
			MenuUtil.LabelText(obj,"rank_txt","Rank "+info.player_rank,false);

			// The face icon comes from the first party member and is hidden when that diver is
			// unknown.
			if(info.party.Count > 0) {
				// フェースアイコン表示
				int id = info.party[0].DiverID;
				if(RootController.Instance.diverData.DiverSets.ContainsKey(id)) {
					DiversData.DiverData div = RootController.Instance.diverData.DiverSets[id];
					MenuUtil.TextureASync( obj, "faceicon/faceicon", "chF_" + string.Format("{0:D4}", div.image_id), null, ".png" );
				}else {
					MenuUtil.Active( obj, "faceicon", false );
				}
			}
		}
		return obj;
	}
	
	// ランキング情報削除
	void release_ranking_object() {
		for(int i=0;i<ranks.Count;++i) {
			Destroy(ranks[i]);
		}
		ranks.Clear();
	}

	/// <summary>
	/// Runs only during LIST. It copies the party into SaveData.friendPartySets for
	/// setRankPartyInfo and selectPartyInfo, hides all five slots, then waits 20 frames.
	/// </summary>
	void initPopupRankInfo( RankingInfo info, bool bFacebookFriend = false ){

			if(Seq!=(int)SEQ.LIST) {
				return;
			}

			rank_user_window = NGUITools.AddChild( this.gameObject, rank_user_info );
			MenuUtil.SetLayer( rank_user_window, rank_user_info.layer);
			ButtonObject btn = rank_user_window.transform.Find( "pos/btn_close" ).GetComponent<ButtonObject>();
			btn.callBackParam = 0;
			btn.callBack = selectPopupInfo;
			btn.enableBack();

			// パーティ情報
			SaveData.friendPartySetsUserName = info.user_name;
			SaveData.friendPartySets.Clear();
			for(int n=0;n<info.party.Count;n++) {
				SaveData.friendPartySets.Add(info.party[n]);
			}
			// パーティ情報削除
			for(int n=0;n<5;n++) {
				GameObject diver = rank_user_window.transform.Find(string.Format("pos/divers/diver_{0:D2}",n+1)).gameObject;
				MenuUtil.Active( diver, null, false);
			}

			MenuUtil.LabelText(rank_user_window,"pos/window/username",info.user_name,false);
			MenuUtil.LabelText(rank_user_window,"pos/window/rank_value",string.Format("Rank {0}",info.player_rank),false);
			// フレンド申請情報 
			MenuUtil.Active( rank_user_window, "pos/window/friend_reqest", false);
			MenuUtil.Active( rank_user_window, "pos/window/crown", false );

			MenuUtil.SetBool( rank_user_window, null, "switch", true );
			SetWait(Seq, 20);
			// Set after SetWait, which leaves SubSeq alone, so LIST resumes at step 3 once the
			// wait ends.
			SubSeq = 3; 
	}

	/// <summary>
	/// Slots beyond the party size get null and are shown empty.
	/// </summary>
	void setRankPartyInfo() {
		for(int n=0;n<5;n++) {
			partyInfo(n, n < SaveData.friendPartySets.Count?SaveData.friendPartySets[n]:null);
		}
		MenuUtil.SetBool( rank_user_window, null, "switch", true );
		SubSeq++; 
	}

	void partyInfo(int idx,SaveData.DiverInfo info) {
		GameObject diver = rank_user_window.transform.Find( string.Format("pos/divers/diver_{0:D2}",idx+1)).gameObject;
		MenuUtil.Active( diver, null, true );
		if(info == null || info.DiverID <= 0) {
			// ダイバーがいない場合
			for(int n=0;n<5;n++) {
				GameObject star = diver.transform.Find( string.Format("stars/star_{0:D2}",n+1)).gameObject;
				star.SetActive(false);
			}
			
			GameObject faceicon = diver.transform.Find( "faceicon").gameObject;
			faceicon.SetActive(false);
			return;
		}

		ButtonObject btn = diver.GetComponent<ButtonObject>();
		if(btn!=null) {
			// The slot index is the param, so selectPartyInfo reads friendPartySets at that
			// position.
			btn.callBackParam = idx;
			btn.callBack = selectPartyInfo;
		}
		int id = info.DiverID;		
		if(RootController.Instance.diverData.DiverSets.ContainsKey(id)) {
			DiversData.DiverData div = RootController.Instance.diverData.DiverSets[id];
			for(int n=0;n<5;n++) {
				GameObject star = diver.transform.Find( string.Format("stars/star_{0:D2}",n+1)).gameObject;
				// Stars 0 through rarity are lit, so rarity 2 shows three stars.
				star.SetActive(n <= div.rarity?true:false);
			}

			MenuUtil.SpriteName( diver,"faceicon/faceiconmat","party_faceicon_longframe_"+ElementUtil.Suffix((ELEMENT)div.attribution));
			MenuUtil.TextureASync( diver, "faceicon/faceicon", "chF_" + string.Format("{0:D4}", div.image_id), null, ".png" );
			MenuUtil.LabelText( diver, "faceicon/level_value", "Lv." + info.Level.ToString(), false );
			MenuUtil.SpriteName( diver, "faceicon/atb_icon", "atb_icon_128_"+ElementUtil.Suffix((ELEMENT)div.attribution));
			MenuUtil.SpriteName( diver, "faceicon/rare_frame", "party_faceicon_frame_"+MenuFaceIcon.GetFaceIconRareSuffix(div.rarity) );
			MenuUtil.SpriteName( diver, "faceicon/atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)div.attribution) );
		}else {
			MenuUtil.Active( diver, "faceicon", false );
			MenuUtil.Active( diver, "stars", false );
		}
	}

	/// <summary>
	/// A close is accepted only at step 4. After a 20-frame wait, step 5 destroys the window.
	/// </summary>
	void selectPopupInfo( int idx, int param ) {
		if(Seq != (int)SEQ.LIST || SubSeq != 4) {
			return;
		}
		
		// ポップアップ終了
		MenuUtil.SetBool( rank_user_window, null, "switch", false );
		SetWait(Seq,20);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
        
		++SubSeq;
	}
	
	/// <summary>
	/// Opens the diver profile for the tapped slot. Diver id 1 is shown under the ranked player's
	/// name.
	/// </summary>
	void selectPartyInfo( int idx, int param ) {
		GameObject root = GameObject.Find("menu_sub_root/scroll_side");
		if(MenuSubRoot.MPopup.CreatePopup( root, 3, true, null )) {
			DiverProfileWindow profile = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo info = SaveData.friendPartySets[param];
			DiversData.DiverData diver = RootController.Instance.diverData.DiverSets[info.DiverID];
			var divprofile = profile.makeDiverProfileWithDiverInfoData(info,diver);
			profile.initWithDiverProfile( divprofile );
			if(info.DiverID == 1) {
				profile.setDiverName(SaveData.friendPartySetsUserName);
			}

			// ロック非表示
			profile.hideLock();
			// ボイス非表示
			profile.hideSound();
			profile.callBack = callBackProfile;
			// Holds slot indexes that contain a diver; with slots 0, 1 and 3 filled it becomes [0,
			// 1, 3].
			partyList.Clear();
			for(int n=0;n<SaveData.friendPartySets.Count;n++) {
				if(0 < SaveData.friendPartySets[n].DiverID){
					partyList.Add(n);
				}
			}
			
			// ダイバー情報ボタンを有効化
			DiverProfileScroller sc = root.GetComponent<DiverProfileScroller>();
			sc.CreateList( partyList,null );
			sc.SetCallback( callBackProfile,0 );
			sc.SetFriendPartyID( param, MenuSubRoot.MPopup );
		}

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
	
	/// <summary>
	/// Any profile callback simply closes the popup.
	/// </summary>
	void callBackProfile(int idx,int param) {
		Menu.MenuSubRoot.ClosePopup();
	}

	// ランキング報酬リスト
	void ReqestRewardList() {
		// Step 0 waits for the reward menu to be active, fills in the term, stage and own rank,
		// then jumps to step 1.
		if(!isScreen("reward")) {
			return;
		}
		var natinoal_reward = this.gameObject.transform.Find("../national_reward(Clone)").gameObject;
		// ランキング対象
		long t_start = selectRankingStageInfo.start_at;
		long t_end = selectRankingStageInfo.close_at;
		setRankingTerm(natinoal_reward,t_start,t_end,"info/ranking_term");
		MenuUtil.LabelText(natinoal_reward,"info/ranking_stage",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_stage_no"), stageNo),false);

		if(myRank != -1) {
			MenuUtil.Active(natinoal_reward,"info/ranking_rank",true);
			MenuUtil.LabelText(natinoal_reward,"info/ranking_rank",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_now_my_rank2"), myRank),false);
		}else {
			MenuUtil.Active(natinoal_reward,"info/ranking_rank",false);
		}


		Seq = (int)SEQ.REWARDLIST;
		SubSeq = 1;
	}

	void InitRewardList() {
		// Wires back to param 20000 in the reward band, builds the rows, and moves to idle step 2.
		if(!isScreen("reward")) {
			return;
		}
		var natinoal_reward = this.gameObject.transform.Find("../national_reward(Clone)").gameObject;

		// ボタン
		ButtonObject btn = null;
		btn = natinoal_reward.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn != null) {
			btn.callBackParam = (int)SEQ.REWARDLIST;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		// 報酬リスト設定
		setRewardList();
		
		++SubSeq;
	}

	void setRewardList() {

		var natinoal_reward = this.gameObject.transform.Find("../national_reward(Clone)").gameObject;
		
		var offset = natinoal_reward.transform.Find("scroll_offset/scrollview").gameObject;
		// The running offset is reset below, before rows are created, so the first row starts at
		// grid_sy_reward.
		offset.transform.localPosition = new Vector3(0,reward_sc_offset_y,0);
		UIPanel panel = offset.GetComponent<UIPanel>();
		panel.clipOffset = new Vector2(0.0f,-reward_sc_offset_y);
		reward_offset_pos = 0.0f;
		
		// スクロール情報削除
		release_reward_object();
		if(selectRankingStageInfo.reward_info_lists.Count> 0) {
			ScrollViewController sc = offset.GetComponent<ScrollViewController>();
			// listPos is passed as the controller's position function, but callbackCreateReward
			// places each row itself through listPosReward.
			sc.CreateListStart(offset,selectRankingStageInfo.reward_info_lists.Count,callbackCreateReward,listPos);
		}
		
	}

	/// <summary>
	/// Rows are stacked in the order the callback is invoked, using the running reward_offset_pos.
	/// </summary>
	Vector3 listPosReward() {
		return new Vector3(0, reward_offset_pos + grid_sy_reward, 0);
	}
	
	GameObject callbackCreateReward( GameObject parent, int index ) {
		GameObject scrollTarget = setReward( parent,listPosReward(),selectRankingStageInfo.reward_info_lists[index],index,(int)SEQ.REWARDLIST);
		return scrollTarget;
	}

	// 報酬情報
	GameObject setReward(GameObject parent, Vector3 pos, RewardInfo info, int index, int offsetIndex) {
		GameObject obj = null;
		// Groups without items create nothing and return null. The prefab is chosen by item count,
		// and counts above six use the six-slot prefab.
		if(info.rewards.Count > 0) {
			int reward_list_count = info.rewards.Count;
			switch(reward_list_count){
			case 1:
				obj = NGUITools.AddChild( parent, rc_reward_list_01 );
				break;
			case 2:
				obj = NGUITools.AddChild( parent, rc_reward_list_02 );
				break;
			case 3:
				obj = NGUITools.AddChild( parent, rc_reward_list_03 );
				break;
			case 4:
				obj = NGUITools.AddChild( parent, rc_reward_list_04 );
				break;
			case 5:
				obj = NGUITools.AddChild( parent, rc_reward_list_05 );
				break;
			case 6:
				obj = NGUITools.AddChild( parent, rc_reward_list_06 );
				break;
			default:
				// Only the first six items are drawn.
				reward_list_count = 6;
				obj = NGUITools.AddChild( parent, rc_reward_list_06 );
				break;
			}
			
			obj.transform.localPosition = pos;

			// Tops 1, 2 and 3 get gold, silver and copper crowns. Ranks 4 and above, and the entry
			// group, use plate 04 without a crown.
			int rank = info.top > 0 && info.top < 4?info.top:4;
			MenuUtil.SpriteName( obj, "base", string.Format("ranking_plate_l_{0:D2}", rank));
			switch(rank) {
			case 1:
				MenuUtil.Active( obj, "base/crown", true );
				MenuUtil.SpriteName( obj, "base/crown", "ranking_crown_gold");
				break;
			case 2:
				MenuUtil.Active( obj, "base/crown", true );
				MenuUtil.SpriteName( obj, "base/crown", "ranking_crown_silver");
				break;
			case 3:
				MenuUtil.Active( obj, "base/crown", true );
				MenuUtil.SpriteName( obj, "base/crown", "ranking_crown_copper");
				break;
			default:
				MenuUtil.Active( obj, "base/crown", false );
				break;
			}
			// The entry group uses its own label. top 1 with end 1 gives the single-rank text, and
			// top 11 with end 20 gives the range text.
			if(info.top == ENTRY_REWARD_ID) {
				MenuUtil.LabelText(obj,"base/ranking_value", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_entry_reward_name"),false);
			}else{
				if(info.end == info.top) {
					MenuUtil.LabelText(obj,"base/ranking_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), info.top),false);
				}else{
					MenuUtil.LabelText(obj,"base/ranking_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_h_unit"), info.top,info.end),false);
				}
			}
			
			for(int n=0;n<reward_list_count;n++) {
				RewardItem rewardItem = info.rewards[n];
				string tag = string.Format("item_list/get_{0:D2}",n+1);
				// Category 4 draws a diver face icon, category 6 uses FaceIconSimpleObject, and
				// anything else uses an item sprite from SaveData.
				if( rewardItem.item_category == 4 ){		// 4 ダイバー
					//-----------------------------------------------
					// ダイバー報酬
					//-----------------------------------------------
					MenuUtil.Active( obj, tag+"/item", false );
					MenuUtil.Active( obj, tag+"/faceicon_pos", true );
					DiversData.DiverData div;
					div = RootController.Instance.diverData.DiverSets[rewardItem.item_id];
					
					GameObject div_pos = obj.transform.Find( tag+"/faceicon_pos").gameObject;
					GameObject qobj = NGUITools.AddChild( div_pos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject );
					if(qobj != null) {
						MenuUtil.TextureASync( qobj, "faceicon", "chF_" + string.Format("{0:D4}", div.image_id), null, ".png" );
						MenuUtil.SpriteName( qobj, "atb_icon", "atb_icon_48_"+ElementUtil.Suffix((ELEMENT)div.attribution));
						MenuUtil.SpriteName( qobj, "atb_frame", "atb_frame_"+ElementUtil.Suffix((ELEMENT)div.attribution));
						MenuUtil.SpriteName( qobj, "rare_frame", "party_faceicon_frame_"+MenuFaceIcon.GetFaceIconRareSuffix(div.rarity) );
					}
					
				} else if( rewardItem.item_category == 6 ){		// 6 キングクエスト
					//-----------------------------------------------
					// 城下町きせかえ報酬
					//-----------------------------------------------
					MenuUtil.Active( obj, tag+"/item", false );
					MenuUtil.Active( obj, tag+"/faceicon_pos", true );
					
					GameObject div_pos = obj.transform.Find(tag+"/faceicon_pos").gameObject;
					GameObject qobj = NGUITools.AddChild( div_pos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject );
					if(qobj != null) {
						FaceIconSimpleObject sfico = qobj.GetComponent<FaceIconSimpleObject>();
						sfico.MakeCSItem(rewardItem.item_id);
					}
					
				} else {								// 通常アイテム
					//-----------------------------------------------
					// 通常アイテム報酬
					//-----------------------------------------------
					MenuUtil.Active( obj, tag+"/item", true );
					MenuUtil.Active( obj, tag+"/faceicon_pos", false );
					
					MenuUtil.SpriteName( obj,tag+"/item", GetIconSpriteName(rewardItem) );
					
				}
				
				MenuUtil.LabelText(obj, tag+"/txt", rewardItem.subject, false);
			}

			// Adds this row's height, so after a two-item row the next row is 164 lower.
			if(reward_list_count > 0 && reward_list_count <= 6) {
				reward_offset_pos = reward_offset_pos + grid_dy_reward[reward_list_count-1];
			}
		}
		
		return obj;
	}

	string GetIconSpriteName(RewardItem info) {
		return SaveData.GetIconSpriteName(info.item_icon);
	}

	// 報酬情報削除
	void release_reward_object() {
		for(int i=0;i<rewards.Count;++i) {
			Destroy(rewards[i]);
		}
		rewards.Clear();
	}

	/// <summary>
	/// Step 0 fills the header info, step 1 builds the list, and steps 2 and 3 idle.
	/// </summary>
	void UpdateRewardList() {
		switch(SubSeq) {
		case 0:
			ReqestRewardList();
			break;
		case 1:
			InitRewardList();
			break;
		case 2:
			break;
		case 3:
			break;
		}
	}

	/// <summary>
	/// One prize line within a reward group.
	/// </summary>
	public class RewardItem{
		public string	subject;
		public int		item_category;
		public int		item_icon;
		public int		item_id;
		public int		item_level;
		public int		item_amount;
	}

	/// <summary>
	/// Inclusive rank range top to end that shares these prizes. A top of ENTRY_REWARD_ID marks the
	/// entry group.
	/// </summary>
	public class RewardInfo{
		public int		top;
		public int		end;
		public List<RewardItem> rewards = new List<RewardItem>();
	}

	
	// ランキング対象ステージ情報
	public class RankingStageInfo {
		public long id;								// ランキングID
		public int	stageNo;
		public string title;
		public long start_at;						// ランキング対象開始
		public long close_at;						// ランキング対象終了
		public int enable_flag;						// 受付有無
		public string banner_url;					// バナーURL

		/// <summary>
		/// Built by setStageStageList: one group per rankingStart, plus an entry group when there
		/// are entry rewards.
		/// </summary>
		public List<RewardInfo> reward_info_lists = new List<RewardInfo>();
	}
	
	// ランキング情報
	class RankingInfo {
		/// <summary>
		/// rank is the placement in this ranking; player_rank is shown as "Rank N" beside the name.
		/// </summary>
		public int rank;
		public int score;
		public int user_id;
		public int player_rank;
		public int stars;
		public string user_name;
		/// <summary>
		/// setRankList always fills five entries.
		/// </summary>
		public List<SaveData.DiverInfo> party = new List<SaveData.DiverInfo>();
	}
	
	/// <summary>
	/// Taps are ignored while the menu is moving or during WAIT. Each band also checks that Seq and
	/// SubSeq are at that screen's idle step.
	/// </summary>
	void selectCallback( int idx, int param ){
		
		if(Menu.MenuSubRoot.IsMoveMenu()) {
			return;
		}
		if(Seq == (int)SEQ.WAIT) {
			return;
		}

		// Only the OK tap in popup step 1 counts. It closes the popup, waits, and moves to step 2.
		if(param >= (int)SEQ.POPUP && param < (int)SEQ.WAIT) {
			if(Seq != (int)SEQ.POPUP) {
				return;
			}
			if(SubSeq != 1) {
				return;
			}
			popupSelect = 0;
			Menu.MenuSubRoot.ClosePopup();
			SetWait(Seq,20);
			++SubSeq;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			return;

		}else if(param >= (int)SEQ.SELECT_STAGE && param < (int)SEQ.SELECT_STAGE_OLD) {
			// 現在のランキング情報
			if(Seq != (int)SEQ.SELECT_STAGE) {
				return;
			}
			if(SubSeq!=4) {
				return;
			}

			// Offsets 0 to 2 are the fixed buttons. Anything from 10 up is a stage row.
			if(param == (int)SEQ.SELECT_STAGE+0) {
				// 選択画面に戻る
				ChangeScreen("back_to_home");

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1);
			}else  if(param == (int)SEQ.SELECT_STAGE+1) {
				// 過去のランキング情報
				ChangeScreen("go_to_select_stage_old");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}else  if(param == (int)SEQ.SELECT_STAGE+2) {
				// ランキング説明
				Menu.MenuSubRoot.OpenPopup(13,SCAPI_Config.Data.GAME_CONFIG.webview_url_ranking,true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}else if(param >= (int)SEQ.SELECT_STAGE_ST) {
				// ステージ登録
				int index = param - (int)SEQ.SELECT_STAGE_ST;
				// param 13 selects stage_info_lists[3].
				selectStageIndex = index;
				stageNo = stage_info_lists[selectStageIndex].stageNo;
				selectRankingStageInfo = stage_info_lists[selectStageIndex];
				ChangeScreen("header");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}

		}else if(param >= (int)SEQ.SELECT_STAGE_OLD && param < (int)SEQ.HEADER) {
			// 過去のランキング情報
			if(Seq != (int)SEQ.SELECT_STAGE_OLD) {
				return;
			}
			if(SubSeq!=3) {
				return;
			}
			
			// The same layout in the past-stage band: 1000 to 1002 are fixed buttons, and 1010 up
			// are rows.
			if(param == (int)SEQ.SELECT_STAGE_OLD+0) {
				// ステージ選択に戻る
				ChangeScreen("go_to_select_stage");
				bOldRankingMode = false;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1);
			}else  if(param == (int)SEQ.SELECT_STAGE_OLD+1) {
				// 過去のランキング情報
				ChangeScreen("go_to_select_stage");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}else  if(param == (int)SEQ.SELECT_STAGE_OLD+2) {
				// ランキング説明
				Menu.MenuSubRoot.OpenPopup(13,SCAPI_Config.Data.GAME_CONFIG.webview_url_ranking,true);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}else if(param >= (int)SEQ.SELECT_STAGE_OLD_ST) {
				// ステージ登録
				int index = param - (int)SEQ.SELECT_STAGE_OLD_ST;
				selectStageIndex = index;
				stageNo = stage_info_lists[selectStageIndex].stageNo;
				selectRankingStageInfo = stage_info_lists[selectStageIndex];
				ChangeScreen("header_old");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
			}
			
		}else if(param >= (int)SEQ.HEADER && param < (int)SEQ.LIST) {
			// ランキングヘッダ
			if(Menu.MenuSubRoot.IsPopupActive()) {
				return;
			}
			
			if(Seq != (int)SEQ.LIST) {
				return;
			}
			if(SubSeq != 2) {
				return;
			}
			
			// 先頭
			if(param == (int)SEQ.HEADER) {
				// Back goes to the past-stage list, to map select after a preselected entry, or to
				// current stage selection.
				if(bOldRankingMode) {
					ChangeScreen("go_to_select_stage_old");
				}else if(bBackToStageSelect){
					ChangeScreen("back_to_map_select");
				}else{
					ChangeScreen("go_to_select_stage");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1);
				return;
			}
			
			// PAGE_PREV sends 10003, which gives index 2.
			int index = param - (int)SEQ.HEADER-1;
			rankBtnInfo btnInfo = rankBtns[index];
			switch(btnInfo.stat) {
			case (int)B_ID.TOTAL_RANK:
				// Changing the tab closes the list menu, and LIST step 0 then requests the new
				// page after a 20-frame wait.
				selectRanking = index;
				setHeaderRankingInfo();
				ChangeScreen("close_ranking");
				SetWait(Seq,20);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
				break;
			case (int)B_ID.FRIEND_RANK:
			case (int)B_ID.PAGE_PREV:
			case (int)B_ID.PAGE_NEXT:
				// Friend and page taps are ignored after an empty page.
				if(bTotalRank) {
					selectRanking = index;
					setHeaderRankingInfo();
					ChangeScreen("close_ranking");
					SetWait(Seq,20);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
				}
				break;
			case (int)B_ID.REWARD:
				// 報酬リスト
				ChangeScreen("reward");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu",2);
				break;
			}
			
		}else if(param >= (int)SEQ.LIST && param < (int)SEQ.REWARDLIST) {
			// A row tap opens the party popup for rank_info_lists[param - LIST], but only at idle
			// step 2.
			if(SubSeq!=2) {
				return;
			}
			// フレンド情報
			int index = param - (int)SEQ.LIST;
			initPopupRankInfo( rank_info_lists[index] );

		}else if(param >= (int)SEQ.REWARDLIST && param < (int)SEQ.END) {
			// Going back runs initHeader again, which resets paging, so the list reloads from the
			// first page.
			if(SubSeq!=2) {
				return;
			}
			if(!bOldRankingMode) {
				ChangeScreen("back_to_ranking");
			}else {
				ChangeScreen("back_to_ranking_old");
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result",1);
		}
	}

	/// <summary>
	/// Shows month/day only. March 5 becomes "3/5", placed inside the rank_to_rank_w text and then
	/// the rank_time text.
	/// </summary>
	void setRankingTerm(GameObject parent,long start_at,long end_at,string tab) {
		System.DateTime start_dt = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime( start_at );
		System.DateTime end_dt = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime( end_at );

		string disp_start = string.Format("{0}/{1}",start_dt.Month,start_dt.Day);
		string disp_end = string.Format("{0}/{1}",end_dt.Month,end_dt.Day);

		MenuUtil.LabelText(parent,tab,string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_time"), string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w"),disp_start,disp_end)),false);
	}

	/// <summary>
	/// Previous is shown off the first page. Next is hidden for a short page, at 1000, or at the
	/// server total: with a total of 250, top 200 and max 100, 300 is at least 250, so it is
	/// hidden.
	/// </summary>
	void setNationalRankingDisp(GameObject parent,int top,int end,int list_count,bool disp) {
		if(disp) {
			MenuUtil.Active( parent, "bottom_tab", true);
			MenuUtil.Active( parent, "bottom_tab/btn_prev", (RankTotalTop == 0)?false:true);
			MenuUtil.Active( parent, "bottom_tab/btn_next", 
			                list_count < RankPageMax || 
			                RankTotalTop+RankTotalMax == RANK_TOTAL_MAX ||
			                RankTotalTop+RankTotalMax >= rank_info_lists_total_num?false:true);

			MenuUtil.LabelText(parent,"bottom_tab/ranking_page/page_value",string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_to_rank_w_unit"),top,end),false);
			MenuUtil.LabelText(parent,"bottom_tab/ranking_page/rank_txt",SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ranking_info_01"),false);
		}else {
			MenuUtil.Active(parent, "bottom_tab", false);
		}
	}

	/// <summary>
	/// Ignored during WAIT so a transition cannot be started mid-wait. The header tags keep SubSeq,
	/// because initHeader does not use it; "select_stage" keeps it for the stage list's own step.
	/// </summary>
	void ChangeScreen(string tag) {
		if(Seq == (int)SEQ.WAIT) {
			return;
		}
		// The two leaving tags switch to another sub menu and park this machine in END.
		if(tag == "back_to_map_select") {
			Menu.MenuSubRoot.ChangeMenu( (int)SUB_MENU.MAP_SELECT, false, 20 ,null );
			SubSeq=0;
			Seq=(int)SEQ.END;
		}else if(tag == "back_to_home") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false, 20, null);
			SubSeq=0;
			Seq=(int)SEQ.END;
		}else if(tag == "select_stage") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT, false, 20, null);
			Seq=(int)SEQ.SELECT_STAGE;
		}else if(tag == "go_to_select_stage") {
			Seq=(int)SEQ.SELECT_STAGE;
			SubSeq=0;
		}else if(tag == "select_stage_old") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_STAGE_SELECT_OLD, false, 20, null);
			Seq=(int)SEQ.SELECT_STAGE_OLD;
			SubSeq=0;
		}else if(tag == "go_to_select_stage_old") {
			Seq=(int)SEQ.SELECT_STAGE_OLD;
			SubSeq=0;
		}else if(tag == "header") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_HEADER, false, 20, null);
			Seq=(int)SEQ.HEADER;
		}else if(tag == "header_old") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD, false, 20, null);
			Seq=(int)SEQ.HEADER;
		}else if(tag == "back_to_ranking") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_HEADER, false, 20, null);
			Seq=(int)SEQ.HEADER;
			SubSeq=0;
		}else if(tag == "back_to_ranking_old") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_HEADER_OLD, false, 20, null);
			Seq=(int)SEQ.HEADER;
			SubSeq=0;
		}else if(tag == "ranking") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST, false, 20, null);
			Seq=(int)SEQ.LIST;
			SubSeq=1;
		}else if(tag == "ranking_old") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_RANKINGLIST_OLD, false, 20, null);
			Seq=(int)SEQ.LIST;
			SubSeq=1;
		}else if(tag == "reward") {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_REWARD, false, 20, null);
			Seq=(int)SEQ.REWARDLIST;
			SubSeq=0;
		}else if(tag == "close_ranking") {
			// Closes the list menu and restarts LIST at step 0 to request the page for the
			// selected tab.
			Menu.MenuSubRoot.CloseActiveMenu();
			Seq=(int)SEQ.LIST;
			SubSeq=0;
		}
	}

	bool isScreen(string tag) {
		int sc = 0;
		// Maps a tag to a menu task number; an unknown tag checks task 0.
		if(tag == "select_stage") {
            sc = 61;
        } else if (tag == "select_stage_old") {
            sc = 62;
		}else if(tag == "header") {
            sc = 63;
		}else if(tag == "ranking") {
            sc = 65;
        } else if (tag == "header_old") {
            sc = 64;
		}else if(tag == "ranking_old") {
            sc = 67;
		}else if(tag == "reward") {
            sc = 68;
		}

		return Menu.MenuSubRoot.IsMenuTask(sc);
	}

	/// <summary>
	/// stat holds the B_ID, and the sign of max sets the paging direction. btn_tab is the label
	/// path and is empty for buttons without tab text.
	/// </summary>
	class rankBtnInfo {
		public int stat;
		public int top;
		public int max;
		public string btn_tab;
		
		public rankBtnInfo(int stat,int top,int max,string tab) {
			this.stat = stat;
			this.top = top;
			this.max = max;
			this.btn_tab = tab;
		}
	}

}
