/*
 * Carries parameters between scenes in one persistent Unity singleton: the selected stage and its
 * info, event and ranking settings, the special stage type, clear and continue state, party
 * members and drop lists. Start fills the party list from save data, and SetupStageInfo picks the
 * stage from save data once the first tutorial is done. SetReturnTargetQuest records which quest
 * to return to, and ClearStageInfo resets those values. Lookup helpers map element indexes to
 * colours and area IDs to piece IDs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// シーン間のパラメータ管理
/// </summary>
public class GlobalParamObject : SingletonMonoBehaviour<GlobalParamObject>
{
	[NonSerialized] public int					stage_scroll_pos						= 0;
	[NonSerialized] public int					stageNo;
	[NonSerialized] public int 					ScheduleMasterID						= 0;		//!< イベントのマスターID
	[NonSerialized] public int 					EventMasterID							= 0;		//!< イベントのマスターID
	[NonSerialized] public int 					EventStageID							= 0;		//!< イベントのステージID
	[NonSerialized] public int 					EventClearCount							= 0;		//!< イベントのクリア回数
	[NonSerialized] public bool					ScoreRankingFlag						= false;	//!< スコアランキングを参照するか
	[NonSerialized] public bool					PointRankingFlag						= false;	//!< ポイントランキングを参照するか
	[NonSerialized] public bool					PointRewardFlag							= false;	//!< ポイント交換を参照するか
	[NonSerialized] public long					RankingStartAt							= 0;		//!< ランキング開始時刻
	[NonSerialized] public long					RankingEndAt							= 0;		//!< ランキング終了時刻
	[NonSerialized] public bool 				isResult 								= false;	//!< リザルト画面で戻ってきたか
	[NonSerialized] public int 					RewardTab								= 0;		//!< トップ画面から遷移した場合にどのタブを開くか
	[NonSerialized] public bool 				EventStageIPFlag 						= false;	//!< ステージキャラ関連の追加が必要か
	[NonSerialized] public int 					CooperatorEnable 						= 0;		//!< サポーターが機能するか
	[NonSerialized] public RankingType			SpecialRankingType;									//!< スペシャルステージのランキングタイプ
	[NonSerialized] public int 					SpecialRankingAttribution 				= 0;		//!< スペシャルステージのランキング属性
	/// <summary>
	/// Holds a StageType cast to int, or a value beyond it such as SPEICAL_STAGE_TYPE.HARD.
	/// GameSystem casts it back when a game ends.
	/// </summary>
	[NonSerialized] public int					SpecialStageType 						= 0;		//!< スペシャルステージの種類
	[NonSerialized] public bool					GameCleard								= false;	//!< ゲームをクリアしたか
	[NonSerialized] public int					GameContinueCount						= 0;		//!< ゲームのコンティニューした回数
	/// <summary>
	/// Set by SetupStageInfo from RootController's map data; GameSystem.Reset reads its info for
	/// the ticket limits.
	/// </summary>
	[NonSerialized] public MapData.AreaStageInfo			stageInfo;					//!< 現在のステージ情報
	[NonSerialized] public List<int>			divers									= new List<int>();
	/// <summary>
	/// SetupStageInfo writes -1 here as its reset value.
	/// </summary>
	[NonSerialized] public int 					friendIndex 							= -1;
	[NonSerialized] public int 					UnlockedGoddesID 						= 0;		// アンロックされたコラボの神ID
	[NonSerialized] public int 					UnlockedAreaID 							= 0;		// アンロックされたコラボエリアID
	[NonSerialized] public int 					UnlockedStageNo 						= 0;		// アンロックされたステージNo
	[NonSerialized] public bool 				IsAllStageClear 						= false;	// SPの全てのクリア
	[NonSerialized] public bool					UnlockedEvent							= false;	//!< イベントアンロックされたか
	[NonSerialized] public bool					loginDayChange							= false;	// 今日初回ログインかどうか（トップ画面でボーナスを配る予定だが、置き場所が明示されていないので、ここで持っておく）
	[NonSerialized] public int					ScoreType;											// スコアの加算タイプ
	[NonSerialized] public string				EventStageName 							= string.Empty;		//!< イベントのステージ名
	[NonSerialized] public string				EventTitle 								= string.Empty;
	[NonSerialized] public string				EventSubTitle 							= string.Empty;
	[NonSerialized] public int					ExtraDropInfo							= 0;		// 道中のドロップ内容
	[NonSerialized] public bool					GameContinueEnable						= true;
	[NonSerialized] public int 					ScoreRankingStageNo 					= -1;
	[NonSerialized] public bool 				isEventRecollectionFlag 				= false;	// イベント再集結が参加中かどうかのフラグ
	[NonSerialized] public List<int>			dropBoxs								= new List<int>();
	[NonSerialized] public List<int>			dropBoxsImage							= new List<int>();
	[NonSerialized] public string				gachaWebID;											// ガチャ遷移時に開くWebからのID

	[NonSerialized] public TermStageType		TermStageType							= TermStageType.Normal;	// 期間限定ステージ種別

	[NonSerialized] public int 					group_flag 								= 0;		// D グループにパーティが入っているかのフラグ
	[NonSerialized] public bool 				isStageNewCoefficient 					= false;	// ステージにIFWSを登録出来ているかの判定
	[NonSerialized] public bool 				isScoreOn;

	/// <summary>
	/// Unlike most fields here it is serialized, so an inspector value replaces the initializer.
	/// GameSystem overwrites it each time a game ends.
	/// </summary>
	public int	toMenuScreen	= 41;
	[NonSerialized] public	List<ELEMENT>	getElement	= new	List<ELEMENT>();
	/// <summary>
	/// Has seven entries, but getElementColor reads through index % 5, so only the first five are
	/// ever returned.
	/// </summary>
	public	Color[]	ElementColors	= new Color[]	{	//!< ブロックエフェクト色
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1)
	};

	public	Color[]	ElementGaugeColors	= new Color[]	{	//!< エフェクト色
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1),
		new Color(1,1,1)
	};

	/// <summary>
	/// Channels are written as 0–255 values divided by 255 to fit Unity's 0–1 colour range.
	/// </summary>
	Color[]	ElementDarkColors	= new Color[]	{	//!< ブロックエフェクト色
		new Color(98/255.0f,	98/255.0f, 98/255.0f),
		new Color(60/255.0f,	15/255.0f, 22/255.0f),
		new Color(9/255.0f,		31/255.0f, 63/255.0f),
		new Color(23/255.0f,	53/255.0f, 11/255.0f),
		new Color(47/255.0f,	19/255.0f, 67/255.0f),
		new Color(1,1,1,1),
		new Color(1,1,1,1)
	};

	/// <summary>
	/// パズルスコア
	/// </summary>
	public Dictionary<GameFieldPuzzleScoreManager.SCORE_TYPE, long>			PuzzleScore{get;set;}

	/// <summary>
	/// パズルスコアボーナス
	/// </summary>
	public Dictionary<GameFieldPuzzleScoreManager.SCORE_BONUS_TYPE,	long>	PuzzleScoreBonus{get;set;}

	/// <summary>
	/// 初期化（初回１度のみ）
	/// </summary>
	public void Awake()
	{
		// Any copy other than the object that Instance returns destroys itself, so only one object
		// persists across scene loads.
		if (this != SingletonMonoBehaviour<GlobalParamObject>.Instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void Start()
	{
		// Reads the four slots of party set 0 and keeps only positive IDs, so slots holding 0 or
		// below are skipped. divers is appended to, not cleared first.
		for(int i = 0; i < 4; i++)
		{
			if (SaveData.GetPartySetsIndex(0, i) > 0)
				divers.Add(SaveData.GetPartySetsIndex(0, i));
		}
	}

	/// <summary>
	/// ステージ情報設定
	/// </summary>
	public void SetupStageInfo()
	{
		// Before the first tutorial ends, nothing changes: stageNo and stageInfo keep their
		// previous values.
		if (!SaveData.Data.bFirstTutorialEnd) return;

		if (SaveData.IsOpenStage(SaveData.Data.selectStageNo))
		{
			stageNo = SaveData.Data.selectStageNo;
		}
		else
		{
			// A stage that is not open falls back to stage 1, and the fallback is also written
			// into the save data's selection.
			stageNo = SaveData.Data.selectStageNo = 1;
		}
		// Indexed by stage number, so AreaStageInfoSets must have an entry at stageNo.
		stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[stageNo];
		friendIndex = -1;		// フレンドの情報に応じてもらうアイテム居設定する故のリセット
	}

	/// <summary>
	/// 更新
	/// </summary>
	private void Update()
	{

	}

	/// <summary>
	/// Elementカラー取得
	/// </summary>
	public Color getElementColor(int index)
	{
		// The index wraps every five, so 7 gives entry 2. C# keeps the sign of the remainder, so a
		// negative index gives a negative position and is out of range.
		return ElementColors[index % 5];		
	}

	/// <summary>
	/// ゲージカラー取得
	/// </summary>
	public Color getGaugeColor(int index)
	{
		return ElementGaugeColors[index % 5];		
	}

	/// <summary>
	/// Elementカラー取得
	/// </summary>
	public Color getElementDarkColor(int index)
	{
		return ElementDarkColors[index % 5];		
	}

	/// <summary>
	/// Areas 1 to 10 map to the same piece number, area 11 maps to 3, and area 12 or any other
	/// value maps to 1. For example, getPieceId(11) returns 3 and getPieceId(0) returns 1.
	/// </summary>
	public int getPieceId(int areaId)
	{
		int piece = 1;

		switch (areaId) {
			case 1: piece = 1;	break;
			case 2: piece = 2;	break;
			case 3: piece = 3;	break;
			case 4: piece = 4;	break;
			case 5: piece = 5;	break;
			case 6: piece = 6;	break;
			case 7: piece = 7;	break;
			case 8: piece = 8;	break;
			case 9: piece = 9;	break;
			case 10: piece = 10;	break;
			case 11: piece = 3;	break;
			case 12: piece = 1;	break;
			default: piece = 1;	break;
		}
		return piece;
	}

	/// <summary>
	/// ステージ情報クリア
	/// </summary>
	public void ClearStageInfo()
	{
		// Resets only the stage types, the clear flag and the event IDs; EventClearCount,
		// stageInfo and the other event fields are kept.
		GameCleard = false;
		SpecialStageType = 0;
		TermStageType = TermStageType.Normal;
		EventMasterID = 0;
		EventStageID =  0;
	}

	/// <summary>
	/// ステージ情報設定
	/// </summary>
	public void SetReturnTargetQuest(int masterID, int stageID, StageType type, TermStageType termType = TermStageType.Normal)
	{
		// Sets the same fields that ClearStageInfo resets, except that GameCleard is set to true
		// here.
		EventMasterID			= masterID;
		EventStageID			= stageID;
		SpecialStageType		= (int)type;
		TermStageType			= termType;
		GameCleard				= true;
	}

	/// <summary>
	/// スペシャルステージの種類 (SpecialStageType の値). 難しい特別ステージはこの版のステージの種類
	/// (StageType) には無い.
	/// </summary>
	public static class SPEICAL_STAGE_TYPE
	{
		/// <summary>
		/// One above Substory, so when stored in SpecialStageType it differs from the Substory
		/// value.
		/// </summary>
		public const int HARD = (int)StageType.Substory + 1;
	}
}
