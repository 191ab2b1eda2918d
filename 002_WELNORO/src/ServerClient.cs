/*
 * Runs the game's server API calls one at a time through a single queue. Awake creates one API
 * object per SEQ from the class-name table, and Request or RequestBackground append RequestData
 * entries. Update takes the head entry, copies its arguments into currentStringParam and
 * currentDictionaryParam, and calls the API's Open, which calls a createConnect method to start a
 * WWW; the reply text then goes to the API's Done. A successful Done records the server time and
 * puts the API's Next at the front of the queue, so chained steps run before anything queued
 * later. A transport failure offers a retry, a server rejection clears the queue and may send the
 * player to the title, and background requests fail with only the error flag set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using EvtaFen.ClientSettings;

/// <summary>
/// ゲームサーバ通信クライアント.
/// MpLogo に置かれシーンをまたいで残る。Request で API を順番待ちに積み、Update で一つずつ
/// 通信して返信を API の Done に渡す。成功したら Next の SEQ を続けて行う。
/// </summary>
public class ServerClient : SingletonMonoBehaviour<ServerClient>
{
	/// <summary>
	/// API の種類
	/// </summary>
	public enum SEQ
	{
		/// <summary>
		/// An API's Next returns this to end a chain; it has no entry in the class-name table.
		/// </summary>
		NONE,

		// 起動・セッション
		MAINTENANCE,
		VERSION_CHECK,
		CONFIG,
		START,
		FRIEND_INVITE_LOCATION_URL,
		SESSION,
		TOKEN,
		LOGIN,
		LOGIN_BONUS_LIST,

		// ユーザー
		USER_PROFILE,
		USER_SUMMARY_INFOMATION,
		PLAYER_INFO,
		USER_NAME,
		USER_RANK,
		USER_TRANSFER,
		USER_TRANSFER_PASSWORD,
		AP_UPDATE,
		STAGE_INFO,
		STAGE_INFO_RANKING,
		USER_ITEM_LIST,
		ITEM_USE,
		ITEM_LIST,
		GRADE_SEASON,
		MQ,
		ANALYSTYCS,
		FACEBOOK_LOGIN,
		FACEBOOK_LOGOUT,
		GALLEREX_CONNECT_REGISTER,
		GALLEREX_CONNECT_TRANSFER,
		GALLEREX_BANK_INFO,
		GALLEREX_BANK_CHECK,
		CURRENCY_HISTORY_CHECK,
		CURRENCY_HISTORY_UPDATE,

		// ミッション
		MISSION_LIST_NORMAL,
		MISSION_LIST_TERM,
		MISSION_ACIRE_NORMAL,
		MISSION_ACIRE_TERM,
		MISSION_POST,

		// ダイバー・女神・パーティ
		DIVER_ADD,
		DIVER_HISTORY,
		DIVER_LIST,
		DIVER_PARAMETER_RESET,
		DIVER_REINFORCE,
		DVVER_REINFORCE_PARAMETER,
		DIVER_EVOLVE,
		DIVER_EVOLVE_PARAMETER,
		DIVER_SELL,
		SET_CUSTOM_SKILL,
		GODDESS_LIST,
		GODDESS_PIECE_LIST,
		GODDESS_SET,
		PARTY_LIST,
		PARTY_ALL_UPDATE,

		// ゲーム
		GAME_START,
		GAME_START_WEEK,
		GAME_START_TERM,
		GAME_START_SUBSTORY,
		GAME_START_RANKING,
		COOPERATOR_LIST,
		GAME_RESULT,
		GAME_RESULT_WEEK,
		GAME_RESULT_TERM,
		GAME_RESULT_SUBSTORY,
		GAME_RESULT_RANKING,
		RANKING,
		RANKING_LIST,

		// 特別ステージ
		SPECIAL_TOP_ENTRANCE,
		SPECIAL_TERM_MASTER_GET,
		SPECIAL_WEEK_MASTER_GET,
		SPECIAL_WEEK_LEVEL_GET,
		EVENT_STAGELEVEL_LIST_TERM,
		SUBSTORY_MASTER_GET,
		SUBSTORY_GRADE_LIST,
		SPECIALSTAGE_RANKING_DETAIL,
		SPECIALSTAGE_RANKING_SEARCH,
		SPECIALSTAGE_RANKING_REWARD,
		SPECIALSTAGE_POINT_REWARD,
		CHALLENGE_RANKING_DETAIL,
		CHALLENGE_RANKING_SEARCH,
		CHALLENGE_RANKING_REWARD,

		// ランキングステージ
		SPECIAL_RANKING_DETAIL,
		SPECIAL_RANKING_GROUP_DETAIL,
		SPECIAL_RANKING_HIGHSCORE,
		SPECIAL_RANKING_REWARD,
		SPECIAL_RANKING_SCORE_LOG,
		SPECIAL_PAST_RANKING_LIST,
		SPECIAL_RANKING_LIST,

		// ショップ・ガチャ・交換
		SHOP_ITEM_LIST,
		SHOP_ITEM,
		SHOP_AP,
		SHOP_CONTINUE,
		SHOP_DIVER_WAKU,
		SHOP_SKILL_CHARGE,
		SHOP_SKILL_CHARGE_ALL,
		GACHA_LIST,
		GACHA,
		EXCHANGE_ITEM_LIST,
		EXCHANGE_ITEM_PURCHASE,

		// プレゼント
		PRESENTBOX_LIST,
		PRESENTBOX_ACQUIRE,
		PRESENTBOX_ACQUIRE_ALL,
		PRESENTBOX_ACQUIRE_ITEMALL,

		// フレンド・招待・イベント
		FRIEND_LIST,
		FRIEND_SEARCH,
		FRIEND_REQUEST,
		FRIEND_ACCEPT,
		FRIEND_DECLINE,
		FRIEND_BULK_ACCEPT_DECLINE,
		FRIEND_DELETE,
		PROFIE_SEARCH,
		FRIEND_INVITE_URL,
		FRIEND_INVITE_RESULT_NOTIFICATION,
		INVITEMASTAER_LIST,
		INVITECOUNT_LIST,
		INVITEREGIST,
		EVENT_LIST,
		EVENT_REGIST,
	}

	/// <summary>
	/// SEQ と API クラスの対応表. API は起動時に一つずつ作られ APIs に入る
	/// </summary>
	private static readonly Dictionary<SEQ, string> ApiClassNames = new Dictionary<SEQ, string>()
	{
		{ SEQ.MAINTENANCE,							"SCAPI_Maintenance" },
		{ SEQ.VERSION_CHECK,						"SCAPI_VersionCheck" },
		{ SEQ.CONFIG,								"SCAPI_Config" },
		{ SEQ.START,								"SCAPI_Start" },
		{ SEQ.FRIEND_INVITE_LOCATION_URL,			"SCAPI_FriendInviteLocationUrl" },
		{ SEQ.SESSION,								"SCAPI_Session" },
		{ SEQ.TOKEN,								"SCAPI_Token" },
		{ SEQ.LOGIN,								"SCAPI_Login" },
		{ SEQ.LOGIN_BONUS_LIST,						"SCAPI_LoginBonusList" },

		{ SEQ.USER_PROFILE,							"SCAPI_UserProfile" },
		{ SEQ.USER_SUMMARY_INFOMATION,				"SCAPI_SummaryInfomation" },
		{ SEQ.PLAYER_INFO,							"SCAPI_PlayerInfomation" },
		{ SEQ.USER_NAME,							"SCAPI_UserName" },
		{ SEQ.USER_RANK,							"SCAPI_UserRank" },
		{ SEQ.USER_TRANSFER,						"SCAPI_Transfer" },
		{ SEQ.USER_TRANSFER_PASSWORD,				"SCAPI_TransferCode" },
		{ SEQ.AP_UPDATE,							"SCAPI_ApUpdate" },
		{ SEQ.STAGE_INFO,							"SCAPI_StageInfo" },
		{ SEQ.STAGE_INFO_RANKING,					"SCAPI_StageInfoRanking" },
		{ SEQ.USER_ITEM_LIST,						"SCAPI_UserItemList" },
		{ SEQ.ITEM_USE,								"SCAPI_ItemUse" },
		{ SEQ.ITEM_LIST,							"SCAPI_ItemList" },
		{ SEQ.GRADE_SEASON,							"SCAPI_GameDataGradeSeason" },
		{ SEQ.MQ,									"SCAPI_MQ" },
		{ SEQ.ANALYSTYCS,							"SCAPI_Analystycs" },
		{ SEQ.FACEBOOK_LOGIN,						"SCAPI_FacebookLogin" },
		{ SEQ.FACEBOOK_LOGOUT,						"SCAPI_FacebookLogout" },
		{ SEQ.GALLEREX_CONNECT_REGISTER,			"SCAPI_GallerexConnectRegister" },
		{ SEQ.GALLEREX_CONNECT_TRANSFER,			"SCAPI_GallerexConnectTransfer" },
		{ SEQ.GALLEREX_BANK_INFO,					"SCAPI_GallerexBankInfo" },
		{ SEQ.GALLEREX_BANK_CHECK,					"SCAPI_GallerexBankCheck" },
		{ SEQ.CURRENCY_HISTORY_CHECK,				"SCAPI_CurrencyHistoryCheck" },
		{ SEQ.CURRENCY_HISTORY_UPDATE,				"SCAPI_CurrencyHistoryUpdate" },

		{ SEQ.MISSION_LIST_NORMAL,					"SCAPI_MissionList_Normal" },
		{ SEQ.MISSION_LIST_TERM,					"SCAPI_MissionList_Term" },
		{ SEQ.MISSION_ACIRE_NORMAL,					"SCAPI_MissionAcquire_Normal" },
		{ SEQ.MISSION_ACIRE_TERM,					"SCAPI_MissionAcquire_Term" },
		{ SEQ.MISSION_POST,							"SCAPI_MissionPost" },

		{ SEQ.DIVER_ADD,							"SCAPI_DiverAdd" },
		{ SEQ.DIVER_HISTORY,						"SCAPI_DiverHistory" },
		{ SEQ.DIVER_LIST,							"SCAPI_DiverList" },
		{ SEQ.DIVER_PARAMETER_RESET,				"SCAPI_DiverParameterReset" },
		{ SEQ.DIVER_REINFORCE,						"SCAPI_DiverReinforce" },
		{ SEQ.DVVER_REINFORCE_PARAMETER,			"SCAPI_DiverReinforcePrameter" },
		{ SEQ.DIVER_EVOLVE,							"SCAPI_DiverEvolve" },
		{ SEQ.DIVER_EVOLVE_PARAMETER,				"SCAPI_DiverEvolveParameter" },
		{ SEQ.DIVER_SELL,							"SCAPI_DiverSell" },
		{ SEQ.SET_CUSTOM_SKILL,						"SCAPI_SetCustomSkill" },
		{ SEQ.GODDESS_LIST,							"SCAPI_GoddessList" },
		{ SEQ.GODDESS_PIECE_LIST,					"SCAPI_GoddessPiece" },
		{ SEQ.GODDESS_SET,							"SCAPI_GoddessSet" },
		{ SEQ.PARTY_LIST,							"SCAPI_PartyList" },
		{ SEQ.PARTY_ALL_UPDATE,						"SCAPI_PartyAllUpdate" },

		{ SEQ.GAME_START,							"SCAPI_GameStart" },
		{ SEQ.GAME_START_WEEK,						"SCAPI_GameStartWeek" },
		{ SEQ.GAME_START_TERM,						"SCAPI_GameStartTerm" },
		{ SEQ.GAME_START_SUBSTORY,					"SCAPI_GameStartSubstory" },
		{ SEQ.GAME_START_RANKING,					"SCAPI_GameStartRanking" },
		{ SEQ.COOPERATOR_LIST,						"SCAPI_CooperatorList" },
		{ SEQ.GAME_RESULT,							"SCAPI_GameResult" },
		{ SEQ.GAME_RESULT_WEEK,						"SCAPI_GameResultWeek" },
		{ SEQ.GAME_RESULT_TERM,						"SCAPI_GameResultTerm" },
		{ SEQ.GAME_RESULT_SUBSTORY,					"SCAPI_GameResultSubstory" },
		{ SEQ.GAME_RESULT_RANKING,					"SCAPI_GameResultRanking" },
		{ SEQ.RANKING,								"SCAPI_Ranking" },
		{ SEQ.RANKING_LIST,							"SCAPI_RankingList" },

		{ SEQ.SPECIAL_TOP_ENTRANCE,					"SCAPI_EventStageEntrance" },
		{ SEQ.SPECIAL_TERM_MASTER_GET,				"SCAPI_TermEventStageMaster" },
		{ SEQ.SPECIAL_WEEK_MASTER_GET,				"SCAPI_WeekEventStageMaster" },
		{ SEQ.SPECIAL_WEEK_LEVEL_GET,				"SCAPI_WeekEventStageGrade" },
		{ SEQ.EVENT_STAGELEVEL_LIST_TERM,			"SCAPI_EventStageLevelListTerm" },
		{ SEQ.SUBSTORY_MASTER_GET,					"SCAPI_SubstoryStageMasterList" },
		{ SEQ.SUBSTORY_GRADE_LIST,					"SCAPI_SubstoryStageGradeList" },
		{ SEQ.SPECIALSTAGE_RANKING_DETAIL,			"SCAPI_SpecialRankingDetail" },
		{ SEQ.SPECIALSTAGE_RANKING_SEARCH,			"SCAPI_SpecialRankingSearch" },
		{ SEQ.SPECIALSTAGE_RANKING_REWARD,			"SCAPI_SpecialRankingReward" },
		{ SEQ.SPECIALSTAGE_POINT_REWARD,			"SCAPI_SpecialPointReward" },
		{ SEQ.CHALLENGE_RANKING_DETAIL,				"SCAPI_ChallengeRankingDetail" },
		{ SEQ.CHALLENGE_RANKING_SEARCH,				"SCAPI_ChallengeRankingSearch" },
		{ SEQ.CHALLENGE_RANKING_REWARD,				"SCAPI_ChallengeRankingReward" },

		{ SEQ.SPECIAL_RANKING_DETAIL,				"SCAPI_SpecialRankingStageDetail" },
		{ SEQ.SPECIAL_RANKING_GROUP_DETAIL,			"SCAPI_SpecialRankingGroupStageDetail" },
		{ SEQ.SPECIAL_RANKING_HIGHSCORE,			"SCAPI_DreamMasterSearch" },
		{ SEQ.SPECIAL_RANKING_REWARD,				"SCAPI_SpecialRankingStageReward" },
		{ SEQ.SPECIAL_RANKING_SCORE_LOG,			"SCAPI_SpecialRankingScoreLog" },
		{ SEQ.SPECIAL_PAST_RANKING_LIST,			"SCAPI_SpecialPastRankingStageList" },
		{ SEQ.SPECIAL_RANKING_LIST,					"SCAPI_SpecialRankingStageList" },

		{ SEQ.SHOP_ITEM_LIST,						"SCAPI_ShopItemList" },
		{ SEQ.SHOP_ITEM,							"SCAPI_ShopItem" },
		{ SEQ.SHOP_AP,								"SCAPI_ShopAP" },
		{ SEQ.SHOP_CONTINUE,						"SCAPI_ShopContinue" },
		{ SEQ.SHOP_DIVER_WAKU,						"SCAPI_ShopDiverWaku" },
		{ SEQ.SHOP_SKILL_CHARGE,					"SCAPI_ShopSkillRecovery" },
		{ SEQ.SHOP_SKILL_CHARGE_ALL,				"SCAPI_ShopSkillRecoveryAll" },
		{ SEQ.GACHA_LIST,							"SCAPI_GachaList" },
		{ SEQ.GACHA,								"SCAPI_Gacha" },
		{ SEQ.EXCHANGE_ITEM_LIST,					"SCAPI_ExchangeItemList" },
		{ SEQ.EXCHANGE_ITEM_PURCHASE,				"SCAPI_PurchaseExChangeItem" },

		{ SEQ.PRESENTBOX_LIST,						"SCAPI_PresentBoxList" },
		{ SEQ.PRESENTBOX_ACQUIRE,					"SCAPI_PresentBoxAcquire" },
		{ SEQ.PRESENTBOX_ACQUIRE_ALL,				"SCAPI_PresentBoxAcquireAll" },
		{ SEQ.PRESENTBOX_ACQUIRE_ITEMALL,			"SCAPI_PresentBoxAcquireItemAll" },

		{ SEQ.FRIEND_LIST,							"SCAPI_FriendList" },
		{ SEQ.FRIEND_SEARCH,						"SCAPI_FriendSearch" },
		{ SEQ.FRIEND_REQUEST,						"SCAPI_FriendRequest" },
		{ SEQ.FRIEND_ACCEPT,						"SCAPI_FriendAccept" },
		{ SEQ.FRIEND_DECLINE,						"SCAPI_FriendDecline" },
		{ SEQ.FRIEND_BULK_ACCEPT_DECLINE,			"SCAPI_FriendBulkAcceptDecline" },
		{ SEQ.FRIEND_DELETE,						"SCAPI_FriendDelete" },
		{ SEQ.PROFIE_SEARCH,						"SCAPI_ProfileSearch" },
		{ SEQ.FRIEND_INVITE_URL,					"SCAPI_FriendInviteUrl" },
		{ SEQ.FRIEND_INVITE_RESULT_NOTIFICATION,	"SCAPI_FriendInviteResultNotification" },
		{ SEQ.INVITEMASTAER_LIST,					"SCAPI_InviteMasterList" },
		{ SEQ.INVITECOUNT_LIST,						"SCAPI_InviteCountList" },
		{ SEQ.INVITEREGIST,							"SCAPI_InviteRegist" },
		{ SEQ.EVENT_LIST,							"SCAPI_EventList" },
		{ SEQ.EVENT_REGIST,							"SCAPI_EventRegist" },
	};

	/// <summary>
	/// セッション切れ (セッションが見つからない) の RESULT
	/// </summary>
	private const int RESULT_SESSION_NOT_FOUND = -1312;

	/// <summary>
	/// 起動時のつなぎこみ。失敗したらタイトルからやり直す
	/// </summary>
	private static readonly SEQ[] ConnectSequence =
	{
		SEQ.MAINTENANCE, SEQ.VERSION_CHECK, SEQ.CONFIG, SEQ.START, SEQ.FRIEND_INVITE_LOCATION_URL, SEQ.SESSION, SEQ.TOKEN, SEQ.LOGIN,
	};

	/// <summary>
	/// 順番待ちの API
	/// </summary>
	private class RequestData
	{
		public SEQ seq;
		public string param;						// null なら currentStringParam はそのまま
		public Dictionary<string, string> dictionary;
		/// <summary>
		/// A background request does not count toward IsBusyUI, never shows an error popup, and on
		/// failure only sets the error flag.
		/// </summary>
		public bool background;
	}

	//----------------------------------------------------------------
	// 環境
	//----------------------------------------------------------------
	/// <summary>
	/// 接続先環境 (EvtaFen.ClientSettings の Env_Product / Env_Staging / Env_SandBox)
	/// </summary>
	public static string serverEnvironment = "Product";

	private static int _appVersion = 100;
	private static string _bundleVersion = "1.0.0";

	/// <summary>
	/// アプリのバージョン番号
	/// </summary>
	public static int AppVersion { get { return _appVersion; } }

	/// <summary>
	/// アプリのバージョン表記
	/// </summary>
	public static string BundleVersion { get { return _bundleVersion; } }

	/// <summary>
	/// Set by Init from the chosen environment; relative API paths are appended to it.
	/// </summary>
	public string base_url;
	public string maintenance_url;
	/// <summary>
	/// Base for the _Zero connection variants.
	/// </summary>
	public string zero_url;
	public int MPZ_GALLEREX_GAME_ID;
	public string GALLEREX_USER_ID_PREFIX;
	public bool sdkDebugMode;
	public bool DebugOption;
	/// <summary>
	/// True only when Init picked the production settings.
	/// </summary>
	public bool ProductionEnvironment;
	public Gallerex.GALLANO.ENV_TYPE gallerexEnvType;
	public Gallerex.GALLANO.MARKET_TYPE marketType;
	public RuntimePlatform sdkPlatform;

	/// <summary>
	/// 公開済みバージョンか (VERSION_CHECK で設定)
	/// </summary>
	public bool ReleasedVersion;

	/// <summary>
	/// サーバと通信しているか (Init まで false: RootController はその間にローカルデータを読み込む)
	/// </summary>
	public bool ConnectActive;

	//----------------------------------------------------------------
	// セッション・ユーザー入力
	//----------------------------------------------------------------
	public string SESSION_ID = string.Empty;
	public string ACCESS_TOKEN = string.Empty;
	public string TRANSFER_CODE = string.Empty;
	public string TRANSFER_PASSWORD = string.Empty;
	public string FACEBOOK_ID;

	/// <summary>
	/// Facebook とつながっているか
	/// </summary>
	public bool FacebookConnectActive { get { return !string.IsNullOrEmpty(FACEBOOK_ID); } }

	/// <summary>
	/// 起動時のチェック (メンテナンス・バージョン・設定) から始めるか。
	/// 引継ぎ直後は false にしてセッションからやり直す
	/// </summary>
	public bool FirstConnected = true;

	/// <summary>
	/// 起動時のつなぎこみに失敗した (タイトルは進まない)
	/// </summary>
	public bool AppConnectError;

	/// <summary>
	/// 最後の返信の RESULT
	/// </summary>
	public int ErrorCode;

	/// <summary>
	/// 今の API に渡す引数 (Request の引数を "/" でつないだもの)
	/// </summary>
	public string currentStringParam = string.Empty;

	/// <summary>
	/// 今の API に渡すフォーム (Request に Dictionary を渡したとき)
	/// </summary>
	public Dictionary<string, string> currentDictionaryParam;

	/// <summary>
	/// WWW を使わない API (SDK 経由) が通信中
	/// </summary>
	public bool wwwAccessDummy;

	/// <summary>
	/// ダウンロードするパッチ (CONFIG の返信から作る)
	/// </summary>
	public List<DownloadPatchFile> DownloadPatchFiles = new List<DownloadPatchFile>();
	public List<DownloadPatchFile> BackGroundDownloadPatchFiles = new List<DownloadPatchFile>();

	/// <summary>
	/// API の一覧
	/// </summary>
	public Dictionary<SEQ, SCAPI_Base> APIs = new Dictionary<SEQ, SCAPI_Base>();

	// 通信中の API と順番待ち
	private List<RequestData> requests = new List<RequestData>();
	private RequestData current;
	private WWW www;
	private bool bDummyAccess;
	private bool bError;

	// 最後に成功した時刻 (サーバ時刻)
	private Dictionary<SEQ, long> requestedTimes = new Dictionary<SEQ, long>();

	// サーバ時刻と、それを受け取ったときの経過時間
	private long serverTime;
	private float serverTimeReceived;

	// ポップアップ
	[SerializeField]
	private GameObject prefabConnectPopup;
	[SerializeField]
	private GameObject prefabErrorPopup;
	private GameObject connectPopup;
	private GameObject errorPopup;
	private bool bPopupConnectEnable = true;
	private bool bPopupConnectAutoHide;

	void Awake()
	{
		// A second instance, for example one from reloading the scene that holds the prefab,
		// removes itself so the first one keeps the queue.
		if (this != SingletonMonoBehaviour<ServerClient>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);

		foreach (KeyValuePair<SEQ, string> pair in ApiClassNames)
		{
			// Classes are looked up by name; when a name does not resolve, that SEQ gets no API,
			// and Update drops such a request with an error when it comes up.
			Type type = Type.GetType(pair.Value);
			if (type != null)
			{
				APIs.Add(pair.Key, (SCAPI_Base)Activator.CreateInstance(type));
			}
		}
	}

	//----------------------------------------------------------------
	// 初期化
	//----------------------------------------------------------------
	/// <summary>
	/// 接続先を決める。env_only でなければ保存してあるセッションも読む
	/// </summary>
	public void Init(bool env_only)
	{
		// Only the exact strings "SandBox" and "Staging" select those settings; any other value
		// falls through to the production settings.
		switch (serverEnvironment)
		{
		case "SandBox":
			base_url = Env_SandBox.base_url;
			maintenance_url = Env_SandBox.maintenance_url;
			zero_url = Env_SandBox.zero_url;
			sdkDebugMode = Env_SandBox.sdkDebugMode;
			DebugOption = Env_SandBox.DebugOption;
			MPZ_GALLEREX_GAME_ID = Env_SandBox.MPZ_GALLEREX_GAME_ID;
			GALLEREX_USER_ID_PREFIX = Env_SandBox.GALLEREX_USER_ID_PREFIX;
			gallerexEnvType = Gallerex.GALLANO.ENV_TYPE.SAND;
			break;
		case "Staging":
			base_url = Env_Staging.base_url;
			maintenance_url = Env_Staging.maintenance_url;
			zero_url = Env_Staging.zero_url;
			sdkDebugMode = Env_Staging.sdkDebugMode;
			DebugOption = Env_Staging.DebugOption;
			MPZ_GALLEREX_GAME_ID = Env_Staging.MPZ_GALLEREX_GAME_ID;
			GALLEREX_USER_ID_PREFIX = Env_Staging.GALLEREX_USER_ID_PREFIX;
			gallerexEnvType = Gallerex.GALLANO.ENV_TYPE.EXPO;
			break;
		default:
			base_url = Env_Product.base_url;
			maintenance_url = Env_Product.maintenance_url;
			zero_url = Env_Product.zero_url;
			sdkDebugMode = Env_Product.sdkDebugMode;
			DebugOption = Env_Product.DebugOption;
			MPZ_GALLEREX_GAME_ID = Env_Product.MPZ_GALLEREX_GAME_ID;
			GALLEREX_USER_ID_PREFIX = Env_Product.GALLEREX_USER_ID_PREFIX;
			gallerexEnvType = Gallerex.GALLANO.ENV_TYPE.PRODUCTION;
			break;
		}
		ProductionEnvironment = gallerexEnvType == Gallerex.GALLANO.ENV_TYPE.PRODUCTION;
		sdkPlatform = Application.platform;
		// The iPhone player maps to the App Store type, and every other platform, the editor
		// included, maps to Google Play.
		marketType = sdkPlatform == RuntimePlatform.IPhonePlayer ? Gallerex.GALLANO.MARKET_TYPE.APP_STORE : Gallerex.GALLANO.MARKET_TYPE.GOOGLE_PLAY;
		ConnectActive = true;

		// With env_only set, the session file is not read and SESSION_ID keeps its current value.
		if (!env_only)
		{
			LoadSession();
		}
	}

	//----------------------------------------------------------------
	// セッション
	//----------------------------------------------------------------
	/// <summary>
	/// セッションIDを保存するファイル
	/// </summary>
	public string SessionDataPath
	{
		// The session ID is stored as plain text in this file under the persistent data path.
		get { return ApplicationPath.PersistentPathPreferInternal("/session.dat"); }
	}

	/// <summary>
	/// まだセッションがない (新規ユーザー)
	/// </summary>
	public bool IsNewSession()
	{
		// Only the file's existence is checked; an existing empty file counts as not new, but
		// StartSequence then reads an empty ID and takes the new-user path.
		return !File.Exists(SessionDataPath);
	}

	/// <summary>
	/// セッションファイルを消し、セッションとトークンを捨てる
	/// </summary>
	public void DeleteSessionFile()
	{
		if (File.Exists(SessionDataPath))
		{
			File.Delete(SessionDataPath);
		}
		SESSION_ID = string.Empty;
		ACCESS_TOKEN = string.Empty;
	}

	private void LoadSession()
	{
		if (!IsNewSession())
		{
			// Trim drops surrounding whitespace such as a trailing newline, so the ID is sent as
			// it was stored.
			SESSION_ID = File.ReadAllText(SessionDataPath).Trim();
		}
	}

	/// <summary>
	/// 起動のつなぎこみ: セッション (なければ作る)、トークン、ログイン、ユーザーデータ
	/// </summary>
	public void StartSequence()
	{
		// Read again here because the file may have been written or deleted since Init.
		LoadSession();
		if (string.IsNullOrEmpty(SESSION_ID))
		{
			// 招待ページのURL → セッション作成 → トークン
			Request(SEQ.FRIEND_INVITE_LOCATION_URL);
		}
		else
		{
			// A stored session only needs a fresh token.
			Request(SEQ.TOKEN);
		}
		// LOGIN and the user requests are queued behind the first request. Because Next results
		// are inserted at the front, the whole session and token chain finishes before LOGIN runs.
		Request(SEQ.LOGIN);
		UserSequence();
	}

	/// <summary>
	/// ユーザーデータと道具のマスタの取得 (マスタデータを読み直したあとも呼ばれる)
	/// </summary>
	public void UserSequence()
	{
		// Each request runs after the previous one finishes, in this order.
		Request(SEQ.USER_PROFILE);
		Request(SEQ.PLAYER_INFO);
		Request(SEQ.GALLEREX_BANK_INFO);
		Request(SEQ.STAGE_INFO);
		Request(SEQ.ANALYSTYCS);
		Request(SEQ.DIVER_LIST);
		Request(SEQ.DIVER_HISTORY);
		Request(SEQ.PARTY_LIST);
		Request(SEQ.GODDESS_LIST);
		Request(SEQ.GODDESS_PIECE_LIST);
		Request(SEQ.USER_ITEM_LIST);
		Request(SEQ.ITEM_LIST);
		Request(SEQ.PRESENTBOX_LIST);
		Request(SEQ.CURRENCY_HISTORY_CHECK);
		Request(SEQ.USER_SUMMARY_INFOMATION);
	}

	/// <summary>
	/// 画面を止めずに取っておく API (ゲームデータとお知らせ)
	/// </summary>
	public void RequestBackgroundApi()
	{
		// Requests are not merged, so ITEM_LIST queued here runs again even when UserSequence has
		// already queued it.
		RequestBackground(SEQ.ITEM_LIST);
		RequestBackground(SEQ.GRADE_SEASON);
		RequestBackground(SEQ.MQ);
	}

	//----------------------------------------------------------------
	// リクエスト
	//----------------------------------------------------------------
	/// <summary>
	/// API を順番待ちに積む。引数は "/" でつないで currentStringParam に (リストは "," でつなぐ)、
	/// Dictionary は currentDictionaryParam に渡る。引数なしなら currentStringParam はそのまま
	/// </summary>
	public void Request(SEQ seq, params object[] args)
	{
		// Example: Request(seq, 3, new[]{1,2}, "a") sets the string parameter to "3/1,2/a" when
		// the request opens.
		Enqueue(seq, args, false);
	}

	private void RequestBackground(SEQ seq)
	{
		Enqueue(seq, new object[0], true);
	}

	private void Enqueue(SEQ seq, object[] args, bool background)
	{
		// 新しく通信を始めるときにエラーを消す
		if (!IsBusy())
		{
			bError = false;
		}
		RequestData data = new RequestData();
		data.seq = seq;
		data.background = background;
		// With no arguments param stays null, and OpenCurrent keeps the previous
		// currentStringParam. When the only argument is a Dictionary, param becomes the empty
		// string and clears the string parameter.
		if (args.Length > 0)
		{
			List<string> param = new List<string>();
			foreach (object arg in args)
			{
				if (arg is Dictionary<string, string>)
				{
					data.dictionary = (Dictionary<string, string>)arg;
				}
				else if (arg is IEnumerable && !(arg is string))
				{
					// Strings are excluded because a string is itself an enumerable of characters.
					param.Add(string.Join(",", ((IEnumerable)arg).Cast<object>().Select(x => x.ToString()).ToArray()));
				}
				else
				{
					param.Add(arg.ToString());
				}
			}
			data.param = string.Join("/", param.ToArray());
		}
		requests.Add(data);
	}

	/// <summary>
	/// 通信中または順番待ちがある
	/// </summary>
	public bool IsBusy()
	{
		// An open error popup counts as busy because Update does not advance while it is shown.
		return current != null || requests.Count > 0 || errorPopup != null;
	}

	/// <summary>
	/// 画面を止める通信 (バックグラウンド以外) 中か、通信中・エラーのポップアップが出ている
	/// </summary>
	public bool IsBusyUI()
	{
		// Background requests are ignored here, so screens can stay usable while they run.
		return (current != null && !current.background) || requests.Any(x => !x.background) || IsPopupShow();
	}

	/// <summary>
	/// 最後の通信がエラーで終わった
	/// </summary>
	public bool IsError()
	{
		return bError;
	}

	/// <summary>
	/// その API が最後に成功したサーバ時刻 (まだなら 0)
	/// </summary>
	public long RequestedTime(SEQ seq)
	{
		long time;
		// Returns 0 for a SEQ that has never succeeded, and also when it succeeded before any
		// server time was received.
		return requestedTimes.TryGetValue(seq, out time) ? time : 0;
	}

	/// <summary>
	/// 次に時刻を見たとき必ず取り直すようにする
	/// </summary>
	public void ResetRequestedTime(SEQ seq)
	{
		requestedTimes.Remove(seq);
	}

	void Update()
	{
		// エラーポップアップの応答待ち
		if (errorPopup != null)
		{
			// The queue is frozen until the popup's button runs its callback.
			return;
		}
		if (current == null)
		{
			if (requests.Count == 0)
			{
				return;
			}
			// Entries are taken first in, first out.
			current = requests[0];
			requests.RemoveAt(0);
			// With no API object, the request is skipped, the error flag is set, and the next
			// entry is taken on a later frame.
			if (!APIs.ContainsKey(current.seq))
			{
				Debug.LogError("ServerClient: no API for " + current.seq);
				current = null;
				bError = true;
				HideConnectIfIdle();
				return;
			}
			OpenCurrent();
		}

		// 返信待ち
		string res = null;
		if (www != null)
		{
			// Polled once per frame until the request completes.
			if (!www.isDone)
			{
				return;
			}
			// On a transport error, current is kept so ConnectError can reopen the same request.
			if (!string.IsNullOrEmpty(www.error))
			{
				Debug.LogWarning("ServerClient: " + current.seq + " " + www.error);
				www = null;
				ConnectError();
				return;
			}
			res = www.text;
			www = null;
		}

		SCAPI_Base api = APIs[current.seq];
		bool done;
		try
		{
			// Done parses the reply and returns true for success; false is treated as a rejection
			// by the server.
			done = api.Done(res);
		}
		catch (Exception e)
		{
			// 読めない返信は通信エラー
			Debug.LogWarning("ServerClient: " + current.seq + " " + e.Message);
			// A reply that cannot be parsed is handled like a transport error, with a retry
			// offered or, for a background request, dropped.
			wwwAccessDummy = false;
			ConnectError();
			return;
		}
		// SDK 経由の API は終わるまで Done を見続ける
		if (!done && bDummyAccess && wwwAccessDummy)
		{
			return;
		}

		RequestData finished = current;
		current = null;
		if (done)
		{
			// Stores ServerTime, which is 0 when no server time has been received yet.
			requestedTimes[finished.seq] = ServerTime;
			SEQ next = api.Next();
			if (next != SEQ.NONE)
			{
				RequestData data = new RequestData();
				data.seq = next;
				// A chained step has no parameters of its own, so it keeps the previous
				// currentStringParam, and it inherits the background flag.
				data.background = finished.background;
				// Inserted at the front so chains stay together; for example, a queue of [A, B]
				// where A's Next is C becomes [C, B].
				requests.Insert(0, data);
			}
		}
		else
		{
			ServerError(finished);
		}
		// The auto-shown popup closes only when nothing is running or waiting.
		HideConnectIfIdle();
	}

	// 自動で出した通信中ポップアップは通信がなくなったら消す
	private void HideConnectIfIdle()
	{
		// A popup shown with autoHide false stays until PopupConnectHide is called.
		if (!IsBusy() && bPopupConnectAutoHide)
		{
			PopupConnectHide();
		}
	}

	private void OpenCurrent()
	{
		// A null param keeps the previous string parameter, but the dictionary below is always
		// replaced, even by null.
		if (current.param != null)
		{
			currentStringParam = current.param;
		}
		currentDictionaryParam = current.dictionary;
		// Shown only when auto popups are enabled and none is up; that call marks the popup as
		// auto-hide.
		if (bPopupConnectEnable && connectPopup == null)
		{
			PopupConnectShow(true);
		}
		www = null;
		APIs[current.seq].Open();
		// Captures whether this request runs through the SDK path that Update polls.
		bDummyAccess = www == null && wwwAccessDummy;
	}

	// 返信がなかった: リトライを聞く
	private void ConnectError()
	{
		// A failed background request is dropped silently, apart from the error flag.
		if (current.background)
		{
			current = null;
			bError = true;
			HideConnectIfIdle();
			return;
		}
		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		// The retry button reopens the same request with no limit on attempts; the queue behind it
		// is kept.
		ShowErrorPopup(message.Get("menu", "sc_error_tt"), message.Get("menu", "sc_error_c"), message.Get("menu", "sc_error_r"), () =>
		{
			// 同じ API をもう一度
			OpenCurrent();
		});
	}

	// サーバが受け付けなかった: 残りをやめてエラーを知らせる
	private void ServerError(RequestData failed)
	{
		// The error flag is set before the background check, so callers see failures of both
		// kinds.
		bError = true;
		if (failed.background)
		{
			return;
		}
		// Foreground requests queued after the failed one are discarded.
		requests.Clear();
		// 起動のつなぎこみかセッション切れならタイトルからやり直す
		bool backToTitle = ConnectSequence.Contains(failed.seq) || ErrorCode == RESULT_SESSION_NOT_FOUND;
		if (backToTitle)
		{
			AppConnectError = true;
		}
		MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
		// A null button label keeps the prefab's own button text.
		ShowErrorPopup(message.Get("menu", "sc_error_tt"), string.Format(message.Get("menu", "sc_error_s"), ErrorCode), null, () =>
		{
			// For other failures, the button only closes the popup and the caller sees IsError.
			if (backToTitle)
			{
				// Flags are reset so the title starts the full connect sequence again.
				AppConnectError = false;
				FirstConnected = true;
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
			}
		});
	}

	private void ShowErrorPopup(string title, string text, string button, Action callback)
	{
		// The connecting popup is removed first so it does not cover the error popup.
		PopupConnectHide();
		errorPopup = NGUITools.AddChild(gameObject, prefabErrorPopup);
		MenuUtil.LabelText(errorPopup, "pos/title_txt", title, false);
		MenuUtil.LabelText(errorPopup, "pos/txt", text, false);
		if (button != null)
		{
			MenuUtil.LabelText(errorPopup, "pos/btn_ok/ok_txt", button, false);
		}
		MenuUtil.SetBool(errorPopup, null, "switch", true);
		UIButton ok = errorPopup.transform.Find("pos/btn_ok").GetComponent<UIButton>();
		EventDelegate.Set(ok.onClick, () =>
		{
			// errorPopup is cleared before the callback, so a retry through OpenCurrent resumes in
			// Update on the next frame.
			NGUITools.Destroy(errorPopup);
			errorPopup = null;
			callback();
		});
	}

	//----------------------------------------------------------------
	// 通信の作成 (API の Open から呼ばれる)
	//----------------------------------------------------------------
	private string Url(string baseUrl, string path)
	{
		// An absolute "http" or "https" path is used as it is; for example, "/user" becomes
		// base_url + "/user".
		return path.StartsWith("http") ? path : baseUrl + path;
	}

	public void createConnectGet(string path, Dictionary<string, string> data)
	{
		string url = Url(base_url, path);
		if (data != null && data.Count > 0)
		{
			// Keys and values are URL-escaped, and "&" is used instead of "?" when the path
			// already has a query.
			url += (url.Contains("?") ? "&" : "?") + string.Join("&", data.Select(x => WWW.EscapeURL(x.Key) + "=" + WWW.EscapeURL(x.Value)).ToArray());
		}
		www = new WWW(url);
	}

	/// <summary>
	/// Builds the same URL as createConnectGet, without query data.
	/// </summary>
	public void createConnectGet_SID(string path)
	{
		www = new WWW(Url(base_url, path));
	}

	public void createConnectGet_Zero(string path)
	{
		www = new WWW(Url(zero_url, path));
	}

	/// <summary>
	/// POST。json があればそれを本文に、なければ data (と time) のフォームを送る
	/// </summary>
	public void createConnectPost(string path, Dictionary<string, string> data, string json = null, string time = null, Dictionary<string, string> headers = null)
	{
		string url = Url(base_url, path);
		// A JSON body ignores data and time; the caller's headers are copied and Content-Type is
		// always set to application/json.
		if (json != null)
		{
			Dictionary<string, string> jsonHeaders = new Dictionary<string, string>();
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> h in headers)
				{
					jsonHeaders[h.Key] = h.Value;
				}
			}
			jsonHeaders["Content-Type"] = "application/json";
			www = new WWW(url, Encoding.UTF8.GetBytes(json), jsonHeaders);
			return;
		}
		WWWForm form = new WWWForm();
		if (data != null)
		{
			foreach (KeyValuePair<string, string> field in data)
			{
				form.AddField(field.Key, field.Value);
			}
		}
		if (time != null)
		{
			form.AddField("time", time);
		}
		// Adds a placeholder field when there is neither data nor time, so the form always has at
		// least one field.
		if ((data == null || data.Count == 0) && time == null)
		{
			form.AddField("dummy", 0);
		}
		if (headers == null)
		{
			www = new WWW(url, form);
			return;
		}
		// The form's own headers come first and are then overridden by any caller header with the
		// same key.
		Dictionary<string, string> formHeaders = new Dictionary<string, string>(form.headers);
		foreach (KeyValuePair<string, string> h in headers)
		{
			formHeaders[h.Key] = h.Value;
		}
		www = new WWW(url, form.data, formHeaders);
	}

	public void createConnectPost_SID(string path, Dictionary<string, string> data = null)
	{
		createConnectPost(path, data);
	}

	public void createConnectPost_Zero(string path, Dictionary<string, string> data)
	{
		// Passes the full zero_url address; Url leaves it unchanged because it starts with "http".
		createConnectPost(Url(zero_url, path), data);
	}

	/// <summary>
	/// パスを暗号化して /enc に送る
	/// </summary>
	public void createConnectPost_Enc_SID(string path, Dictionary<string, string> data)
	{
		// The real path is sent encrypted in field "q" to "/enc" on base_url. A "q" key in data
		// would overwrite it.
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("q", DCrypt.Encrypt(path));
		if (data != null)
		{
			foreach (KeyValuePair<string, string> field in data)
			{
				form[field.Key] = field.Value;
			}
		}
		createConnectPost("/enc", form);
	}

	/// <summary>
	/// 成績など (EBP) を暗号化して送る
	/// </summary>
	public void createConnectPost_SID_EBP(string path, string ebp, string time, Dictionary<string, string> headers)
	{
		// Only the encrypted ebp field and time are posted, along with the caller's headers.
		Dictionary<string, string> form = new Dictionary<string, string>();
		form.Add("ebp", DCrypt.Encrypt(ebp));
		createConnectPost(path, form, null, time, headers);
	}

	//----------------------------------------------------------------
	// 時刻 (サーバ時刻はミリ秒)
	//----------------------------------------------------------------
	/// <summary>
	/// 今のサーバ時刻 (最後に受け取った時刻から経った分を足す)
	/// </summary>
	public long ServerTime
	{
		get
		{
			// Stays 0 until the first UpdateServerTime. After that, the real time elapsed since
			// receipt is added; for example, 1,000,000 received at 10.0 s and read at 12.5 s gives
			// 1,002,500.
			if (serverTime == 0)
			{
				return 0;
			}
			return serverTime + (long)((Time.realtimeSinceStartup - serverTimeReceived) * 1000f);
		}
	}

	/// <summary>
	/// 返信の CURRENT_TIME を受け取る
	/// </summary>
	public void UpdateServerTime(long time)
	{
		// Zero or negative times are ignored and keep the last good value.
		if (time > 0)
		{
			serverTime = time;
			serverTimeReceived = Time.realtimeSinceStartup;
		}
	}

	/// <summary>
	/// サーバ時刻 (UTC)
	/// </summary>
	public DateTime GetDateTime(long time)
	{
		// Server times are milliseconds since the Unix epoch.
		return DateTimeOffset.FromUnixTimeMilliseconds(time).UtcDateTime;
	}

	/// <summary>
	/// サーバ時刻 (端末の時間帯)
	/// </summary>
	public DateTime GetTimeLocalTime(long time)
	{
		return GetDateTime(time).ToLocalTime();
	}

	/// <summary>
	/// 日時の表示
	/// </summary>
	public string GetTimeString(long time)
	{
		return GetTimeLocalTime(time).ToString("yyyy/MM/dd HH:mm");
	}

	/// <summary>
	/// 終了日時の表示
	/// </summary>
	public string GetEndTimeString(long time)
	{
		return GetTimeLocalTime(time).ToString("M/d HH:mm");
	}

	/// <summary>
	/// その時刻から今までの時間
	/// </summary>
	public TimeSpan GetTimeSpan(long time)
	{
		// A time in the future gives a negative span.
		return TimeSpan.FromMilliseconds(ServerTime - time);
	}

	/// <summary>
	/// その時刻を過ぎた
	/// </summary>
	public bool IsTimeOver(long time)
	{
		return ServerTime >= time;
	}

	//----------------------------------------------------------------
	// 文字列
	//----------------------------------------------------------------
	/// <summary>
	/// MD5 の16進表記 (小文字) の先頭 length 文字
	/// </summary>
	public string MD5Hash(string text, int length)
	{
		// The hex string has 32 characters, so a length above 32 makes Substring throw.
		using (MD5 md5 = MD5.Create())
		{
			byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(text));
			StringBuilder sb = new StringBuilder();
			foreach (byte b in hash)
			{
				sb.Append(b.ToString("x2"));
			}
			return sb.ToString().Substring(0, length);
		}
	}

	/// <summary>
	/// 入力されたコード類から送れない文字 (空白・記号以外の非ASCII・制御文字) を除く
	/// </summary>
	public static string RequestString(string text)
	{
		if (text == null)
		{
			return string.Empty;
		}
		// Keeps only the characters from '!' through '~'; for example, "ab c\n" becomes "abc".
		return new string(text.Where(c => c > ' ' && c < 0x7f).ToArray());
	}

	/// <summary>
	/// ユーザー名に使えるか (空白だけでなく、制御文字・絵文字など表示できない文字がない)
	/// </summary>
	public static bool EnableUserName(string name)
	{
		// Null, empty or whitespace-only names are rejected.
		if (name == null || name.Trim().Length == 0)
		{
			return false;
		}
		foreach (char c in name)
		{
			// Rejecting any surrogate blocks every character outside the Basic Multilingual Plane,
			// most emoji among them; U+FFFD is the replacement character.
			if (char.IsControl(c) || char.IsSurrogate(c) || c == '\uFFFD')
			{
				return false;
			}
		}
		return true;
	}

	//----------------------------------------------------------------
	// パッチ
	//----------------------------------------------------------------
	/// <summary>
	/// 名前に kind を含むパッチがまだ取れていなければ、タイトルでダウンロードするよう知らせて true
	/// </summary>
	public bool CheckUpdatePatchFiles(string kind)
	{
		// A patch is missing when its name contains kind and the name is not in the saved patch
		// list; both patch lists are checked.
		bool update = DownloadPatchFiles.Concat(BackGroundDownloadPatchFiles).Any(x => x.name.Contains(kind) && !SaveData.Data.patchFileList.Contains(x.name));
		// No new popup is shown while one is already open, but the method still returns true.
		if (update && errorPopup == null)
		{
			MessageData message = SingletonMonoBehaviour<MessageData>.Instance;
			ShowErrorPopup(message.Get("menu", "sc_error_tt"), message.Get("menu", "sc_patch_update"), null, () =>
			{
				SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpTitle", false);
			});
		}
		return update;
	}

	//----------------------------------------------------------------
	// 通信中ポップアップ
	//----------------------------------------------------------------
	/// <summary>
	/// 通信中ポップアップを出す。autoHide なら通信が終わったら消す
	/// </summary>
	public void PopupConnectShow(bool autoHide)
	{
		// The auto-hide flag is updated even when the popup already exists.
		bPopupConnectAutoHide = autoHide;
		if (connectPopup == null)
		{
			connectPopup = NGUITools.AddChild(gameObject, prefabConnectPopup);
		}
	}

	public void PopupConnectHide()
	{
		// Clearing the flag stops HideConnectIfIdle from acting until the popup is shown again.
		bPopupConnectAutoHide = false;
		if (connectPopup != null)
		{
			NGUITools.Destroy(connectPopup);
			connectPopup = null;
		}
	}

	/// <summary>
	/// 通信時に通信中ポップアップを自動で出すか
	/// </summary>
	public void PopupConnectEnable(bool enable)
	{
		// When disabled, OpenCurrent shows no popup, but a popup that is already up stays.
		bPopupConnectEnable = enable;
	}

	public bool IsPopupShow()
	{
		// Either popup counts, so IsBusyUI also blocks while only a popup shown by hand is up.
		return connectPopup != null || errorPopup != null;
	}
}
