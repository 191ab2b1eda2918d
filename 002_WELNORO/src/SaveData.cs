/*
 * Holds the player's state in static members: the saved GameData in Data, plus lists that last
 * only for the session. Data is loaded through FileIO when the class is first used, or created
 * new, and Save writes it back; CreateSaveFile builds a fresh save. Divers are addressed by index
 * into diverList, with a blank diver kept at index 0 to mean an empty slot. Party slots store
 * those indexes, so removing a diver has to shift the party entries. Stages are found by searching
 * every area, and stage, option, debug and drop-box state are bit masks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// セーブデータ
/// The player's data as the game reads and writes it. Data is kept in a JSON file under the
/// persistent data folder (Save / Load); the other static lists live only while the app runs.
/// </summary>
public class SaveData
{
	// ダイバー枠を一度に購入する数
	public const int DIVER_FRAME_BUY_NUM = 5;

	// ステージフラグ
	[Flags]
	public enum FLAG
	{
		/// <summary>
		/// The bits combine, so a cleared stage can also carry OPEN and CHECK; IsOpenStage accepts
		/// either OPEN or CLEAR.
		/// </summary>
		OPEN	= 1 << 0,	// 解放済み
		CLEAR	= 1 << 1,	// クリア済み
		CHECK	= 1 << 2,	// 解放を確認済み
	}

	// システムフラグ(オプション)
	[Flags]
	public enum SYSTEM_FLAG
	{
		/// <summary>
		/// Stored in Data.systemFlag and changed only through SetFlag, ClearFlag and TestFlag.
		/// </summary>
		LOW_SPEC	= 1 << 0,	// エコモード
		HIDE_ATB	= 1 << 1,	// 属性表示を隠す
	}

	// デバッグフラグ
	[Flags]
	public enum DEBUG_FLAG
	{
		/// <summary>
		/// Kept in the unsaved debugFlag field, so every bit is off again after a restart.
		/// </summary>
		ENEMY_BREAK	= 1 << 0,	// 敵を一撃で倒す
		GEM_WL		= 1 << 1,	// ジェムを白とライフだけにする
		GAME_CLEAR	= 1 << 2,	// 即クリア
	}

	// 音量(サウンドオプションのスライダー順)
	public enum VOLUME_ID
	{
		/// <summary>
		/// The values are indexes into Data.volume; GetVolume gives the default 100 for an index
		/// the list does not reach yet.
		/// </summary>
		VOLUME_BGM = 0,
		VOLUME_SE,
		VOLUME_VOICE,
	}

	// アイテムカテゴリ(サーバの item_category)
	public enum ITEM_CATEGORY
	{
		/// <summary>
		/// Compared against raw server numbers after a cast, so the values have to match the
		/// server's categories. Unknown numbers fall through the switches below.
		/// </summary>
		GEM				= 1,
		COIN			= 2,
		GACHA_P			= 3,
		DIVER			= 4,
		ITEM			= 5,
		CARD_SELECTION	= 6,
	}

	/// <summary>
	/// One owned diver. Entries with scitem_id set are custom skill items kept in the same list.
	/// </summary>
	public class DiverInfo
	{
		public int		DiverID;
		/// <summary>
		/// InventoryDID is the server-side inventory ID. The list index that parties store is a
		/// different number, and it changes when divers are removed.
		/// </summary>
		public int		InventoryDID;
		public int		Level;
		public int		Exp;
		public int		SkillLevel;
		public int		Flag;
		public long		CreatedAt;
		public int		hp;
		public int		atk;
		public int		heal;
		public bool		bLock;
		public bool		bNew;
		public int		overlap_count;
		public int		diver_life_promote;
		public int		diver_attack_promote;
		public int		diver_heal_promote;
		public int		diver_param_promote_count;
		public int		diver_param_promote_reset_count;
		public int		param_promote_limit_count;
		public int		diver_max_level;
		public int		diver_max_level_over;
		public int		diver_max_level_over_limit;
		public int		custom_od_skill_release_count;
		public int		scitem_id;
		public int		scitem_sid;
		public List<DiversData.JSON_OverDiveSkill> overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public DiversData.JSON_CustomOverDiveSkill customOverDiveSkill = new DiversData.JSON_CustomOverDiveSkill();

		/// <summary>
		/// Copies every field, but the two skill members are assigned by reference. Later changes
		/// to src's skill list therefore also show in this copy.
		/// </summary>
		public void Copy(DiverInfo src)
		{
			DiverID = src.DiverID;
			InventoryDID = src.InventoryDID;
			Level = src.Level;
			Exp = src.Exp;
			SkillLevel = src.SkillLevel;
			Flag = src.Flag;
			CreatedAt = src.CreatedAt;
			hp = src.hp;
			atk = src.atk;
			heal = src.heal;
			bLock = src.bLock;
			bNew = src.bNew;
			overlap_count = src.overlap_count;
			diver_life_promote = src.diver_life_promote;
			diver_attack_promote = src.diver_attack_promote;
			diver_heal_promote = src.diver_heal_promote;
			diver_param_promote_count = src.diver_param_promote_count;
			diver_param_promote_reset_count = src.diver_param_promote_reset_count;
			param_promote_limit_count = src.param_promote_limit_count;
			diver_max_level = src.diver_max_level;
			diver_max_level_over = src.diver_max_level_over;
			diver_max_level_over_limit = src.diver_max_level_over_limit;
			custom_od_skill_release_count = src.custom_od_skill_release_count;
			scitem_id = src.scitem_id;
			scitem_sid = src.scitem_sid;
			overDiveSkill = src.overDiveSkill;
			customOverDiveSkill = src.customOverDiveSkill;
		}
	}

	/// <summary>
	/// A friend, helper or guest, with the diver they lend.
	/// </summary>
	public class FriendInfo
	{
		public string	Type;			// "friend" / "fbfriend" / "guest"
		public int		UserID;
		public string	UserName;
		public int		FriendListID;
		public string	FaceBookListID;
		public int		Rank;
		public int		GradeLevel;
		public int		MasterCnt;
		public int		TotalStars;
		public int		ClearStageNo;
		public long		PlayTime;
		public int		GachaPoint;
		public int		InventoryDID;
		public int		DiverID;
		public int		Level;
		public int		SkillLevel;
		public int		Cost;
		public int		Life;
		public int		Attack;
		public int		Heal;
		public int		LifePromote;
		public int		AttackPromote;
		public int		HealPromote;
		public int		OverlapCount;
		public int		custom_od_skill_release_count;
		public List<DiversData.JSON_OverDiveSkill> overDiveSkill = new List<DiversData.JSON_OverDiveSkill>();
		public DiversData.JSON_CustomOverDiveSkill customOverDiveSkill = new DiversData.JSON_CustomOverDiveSkill();
	}

	public class ItemInfo
	{
		public int		ID;				// インベントリID
		public int		ItemID;			// アイテムマスターID
		public int		ItemNum;
		/// <summary>
		/// AddItem sets this to "item" for entries it creates.
		/// </summary>
		public string	Type;
	}

	public class PresentInfo
	{
		public long		ID;
		public int		Category;
		public string	Type;
		public int		Num;
		public int		ItemID;
		public int		ItemIcon;
		public string	Subject;
		public string	Message;
	}

	public class StageInfo
	{
		public int		StageNo;
		public int		Flag;			// FLAG
		public int		StarNum;
		public long		HighScore;
		/// <summary>
		/// SetDropBox and TestDropBox use bit number box here, so box 2 is the value 4.
		/// </summary>
		public int		DropBox;		// 宝箱ごとの入手ビット
	}

	public class AreaInfo
	{
		public int		AreaID;
		/// <summary>
		/// Kept in the order UpdateStageInfo added them; IsOpenArea treats the first entry as the
		/// area's entry stage.
		/// </summary>
		public List<StageInfo> Stage = new List<StageInfo>();
		public int		GoddessID;
		/// <summary>
		/// Counts for goddess pieces 1 to 6, read by number through GoddessPiece; ClearGoddessPiece
		/// zeroes them.
		/// </summary>
		public int		PieceCount1;
		public int		PieceCount2;
		public int		PieceCount3;
		public int		PieceCount4;
		public int		PieceCount5;
		public int		PieceCount6;
		public int		PieceCompleteCount;
	}

	public class GoddessInfo
	{
		public int		GoddessID;
		public int		InventoryGID;
	}

	// パーティ(スロットはダイバーリストのインデックス、0は空き)
	public class PartyInfo
	{
		public int		party_id;
		/// <summary>
		/// Sized PARTY_MEMBER_NUM (4) when created; each entry is a diverList index, and 0 means
		/// empty.
		/// </summary>
		public int[]	partys = new int[PARTY_MEMBER_NUM];
	}

	// 招待情報
	public class InvitedInfo
	{
		public string	InviteCode;
		public string	AccessToken;
		public bool		IsSavedOnAppServer;
		public bool		IsSavedOnZeroServer;
	}

	/// <summary>
	/// Everything that is written to the save file.
	/// </summary>
	public class GameData
	{
		// ユーザー
		public int		USER_ID;
		/// <summary>
		/// New data starts with empty strings rather than null for the name and invite code.
		/// </summary>
		public string	UserName = string.Empty;
		public string	INVITE_CODE = string.Empty;
		/// <summary>
		/// New data starts at rank 1, with 10 friends, party cost 28, 10 of 10 AP and 50 diver
		/// frames.
		/// </summary>
		public int		playerRank = 1;
		public int		playerRankMax;
		public int		Exp;
		public int		rankupNowExp;
		public int		rankupNextExp;
		public int		rankupRemainExp;
		public int		GradeLevel;
		public int		MasterCnt;
		public int		TotalStars;
		public int		friendMax = 10;
		public int		partyCost = 28;

		// AP (時刻はミリ秒)
		public int		ap = 10;
		public int		apMax = 10;
		public long		ap_recovery_at;
		/// <summary>
		/// 480 * 1000 ms, which is 8 minutes between AP recoveries.
		/// </summary>
		public double	ap_recovery_interval = 480 * 1000;
		public long		playTimeNow;
		public double	apTime;

		// 通貨
		public int		Money;
		public int		GiftPoint;
		public int		BuyPoint;
		public int		GachaPoint;
		public int		ExChangePoint;
		public bool		bSaleExShop;

		// ダイバー
		public List<DiverInfo> diverList = new List<DiverInfo>();
		/// <summary>
		/// Master IDs the player has ever owned. UpdateGetDiverList adds each one only once, and
		/// CheckNewDiverID tests against it.
		/// </summary>
		public List<int> get_diver_list = new List<int>();
		/// <summary>
		/// CardMax is the current diver frame count and CardFrameMax the most it can be raised to;
		/// IsCardMax and IsCardFrameMax compare against them.
		/// </summary>
		public int		CardMax = 50;
		public int		CardFrameMax;
		/// <summary>
		/// CreateSaveFile fills this with PARTY_SET_NUM (5) parties; SetPartySetsIndex grows it on
		/// demand.
		/// </summary>
		public List<PartyInfo> partySets = new List<PartyInfo>();
		public int		partyIndex;
		/// <summary>
		/// Indexed by element and holding an inventory ID; UpdateElementLeader pads it with zeros
		/// as needed.
		/// </summary>
		public List<int> elementLeader = new List<int>();
		public bool		bSwitchPramTab;

		// 女神
		public List<GoddessInfo> goddessList = new List<GoddessInfo>();
		public int		setGoddess;

		// ステージ
		public List<AreaInfo> areaList = new List<AreaInfo>();
		public int		selectStageNo = 1;
		public List<int> specialStageList = new List<int>();
		/// <summary>
		/// Computed on each read from playerRank. For example, rank 12 against an unlock rank of 10
		/// gives true, and rank 9 gives false.
		/// </summary>
		public bool		isUnlockMasters { get { return playerRank >= rankingStageUnlockUesrRank; } }	// ランキングステージ解放 (設定の解放ランク以上)
		public int		rankingStageUnlockUesrRank;

		// フレンド
		public List<FriendInfo> friendList = new List<FriendInfo>();
		public List<FriendInfo> noticeList = new List<FriendInfo>();
		public List<FriendInfo> cooperatorList = new List<FriendInfo>();
		public int		FriendSortID = 1;	// MenuFriendSort の並び (1 は取得順)
		public InvitedInfo invitedInfo = new InvitedInfo();
		public int		friend_invite_flag;
		public int		serial_code_flag;

		// アイテム
		public List<ItemInfo> itemList = new List<ItemInfo>();
		public List<ExchangeItemInfo> ExchangeItemList = new List<ExchangeItemInfo>();	// 交換所の品目
		public MenuMission.MissionMode missionMode;	// ミッション画面で最後に選んだ種類
		public int		PresentListCount;

		// チュートリアル・イベント
		public bool		bFirstTutorialEnd;
		public bool		bTutorialEnd;
		public bool		bTutorialGacha;
		public bool		bEnable18;
		public bool		isShownRankingTutorial;
		public string	resumeEvent = string.Empty;
		public string	eventTitle = string.Empty;

		// ログインボーナス
		public int		LoginBonusCount;
		public int		LoginBonusTotalCount;
		public bool		bUpdateLoginCount;

		// ダウンロード
		public List<string> patchFileList = new List<string>();
		public bool		isFirstDownloadComplete;
		public bool		isUnity5AssetBundleDownloadComplete;

		// 設定
		public int		systemFlag;			// SYSTEM_FLAG
		public List<int> volume = new List<int>();	// VOLUME_ID 順、百分率
		public bool		canLobiRecord = true;
		public bool		isLobiRecordPermit;
		public string	webview_url_grade = string.Empty;
	}

	/// <summary>
	/// A new save gets five party sets of four member slots each.
	/// </summary>
	private const int PARTY_SET_NUM = 5;
	public const int PARTY_MEMBER_NUM = 4;

	/// <summary>
	/// Returned for any volume id not yet stored in Data.volume, and used to pad that list.
	/// </summary>
	private const int VOLUME_DEFAULT = 100;

	/// <summary>
	/// All loading and saving of GameData goes through this one FileIO instance.
	/// </summary>
	private static readonly FileIO<GameData> file = new FileIO<GameData>("GameData", "SaveData.dat");

	// 起動時はセーブファイルから(なければ新規)
	public static GameData Data = file.LoadDataFromFile(true) ?? new GameData();

	// セーブしない情報
	public static List<FriendInfo> friendSearchList = new List<FriendInfo>();
	/// <summary>
	/// Session-only: a friend's party as diver entries, with the owner's name kept in
	/// friendPartySetsUserName.
	/// </summary>
	public static List<DiverInfo> friendPartySets = new List<DiverInfo>();
	public static string friendPartySetsUserName = string.Empty;
	/// <summary>
	/// Session-only display flags that start false on each launch.
	/// </summary>
	public static bool bDisplayGradeLevelUp;
	public static bool bDisplaySeasonChange;
	public static bool bGetCooperatorBonus;

	/// <summary>
	/// The present box, reached only through the present methods at the end of the class and never
	/// written to the save file.
	/// </summary>
	private static List<PresentInfo> presentList = new List<PresentInfo>();
	/// <summary>
	/// DEBUG_FLAG bits, starting at 0 on each launch.
	/// </summary>
	private static int debugFlag;

	//--------------------
	//	ファイル
	//--------------------

	/// <summary>
	/// Reads the save file into Data. Without a file, or with one that cannot be read, Data stays
	/// as it is.
	/// </summary>
	public static void Load()
	{
		GameData data = file.LoadDataFromFile(true);
		if (data != null)
		{
			Data = data;
		}
	}

	public static void Save()
	{
		file.SaveDataToFile(Data, true);
	}

	/// <summary>
	/// Starts a new save: fresh data with the empty diver slot 0, empty parties and the areas and
	/// stages of the map data with the first stage open, written at once.
	/// </summary>
	public static void CreateSaveFile()
	{
		// Data is replaced first because every step below works on Data.
		Data = new GameData();
		// Slot 0 must exist before any party is used, since 0 in a party slot points at it.
		InitDiverList();
		// Five empty parties, each with four slots of 0.
		for (int i = 0; i < PARTY_SET_NUM; i++)
		{
			Data.partySets.Add(new PartyInfo());
		}
		// Needs map data. Without it no areas are added, and SetStageFlag below finds no stage 1
		// and does nothing.
		UpdateStageInfo();
		SetStageFlag(1, FLAG.OPEN);
		Save();
	}

	//--------------------
	//	フラグ
	//--------------------

	public static void SetFlag(SYSTEM_FLAG flag)
	{
		// Sets only this bit: systemFlag 1 with HIDE_ATB becomes 3.
		Data.systemFlag |= (int)flag;
	}

	public static void ClearFlag(SYSTEM_FLAG flag)
	{
		// Clears only this bit: systemFlag 3 with LOW_SPEC cleared becomes 2.
		Data.systemFlag &= ~(int)flag;
	}

	public static bool TestFlag(SYSTEM_FLAG flag)
	{
		return (Data.systemFlag & (int)flag) != 0;
	}

	public static bool TestDebugFlag(DEBUG_FLAG flag)
	{
		return (debugFlag & (int)flag) != 0;
	}

	public static void FlipDebugFlag(DEBUG_FLAG flag)
	{
		// XOR toggles the bit, so two calls restore the original state.
		debugFlag ^= (int)flag;
	}

	public static int GetVolume(VOLUME_ID id)
	{
		int i = (int)id;
		// Missing entries read as 100 without growing the list.
		return i < Data.volume.Count ? Data.volume[i] : VOLUME_DEFAULT;
	}

	public static void SetVolume(VOLUME_ID id, int volume)
	{
		// Pads with defaults up to id. For example, an empty list with VOLUME_VOICE (2) becomes
		// [100, 100, volume].
		while (Data.volume.Count <= (int)id)
		{
			Data.volume.Add(VOLUME_DEFAULT);
		}
		Data.volume[(int)id] = volume;
	}

	//--------------------
	//	ダイバー
	//--------------------

	/// <summary>
	/// Empties the diver list down to the blank diver at index 0, which party slots use for
	/// "empty".
	/// </summary>
	public static void InitDiverList()
	{
		Data.diverList.Clear();
		Data.diverList.Add(new DiverInfo());
	}

	public static void AddDiver(DiverInfo info)
	{
		// An empty list gets the blank slot 0 first, so the first real diver lands at index 1.
		if (Data.diverList.Count == 0)
		{
			InitDiverList();
		}
		Data.diverList.Add(info);
	}

	/// <summary>
	/// Adds a newly got diver at level 1, marked new.
	/// </summary>
	public static void AddDiver(int diverID)
	{
		DiverInfo info = new DiverInfo();
		info.DiverID = diverID;
		info.Level = 1;
		info.bNew = true;
		AddDiver(info);
	}

	/// <summary>
	/// Removes the diver at index. Party slots that held it become empty and slots after it
	/// follow the shift.
	/// </summary>
	public static void DeleteDiverIndex(int index)
	{
		// Index 0, the blank diver, is never removed, and out-of-range indexes do nothing.
		if (index <= 0 || index >= Data.diverList.Count)
		{
			return;
		}
		Data.diverList.RemoveAt(index);
		foreach (PartyInfo party in Data.partySets)
		{
			for (int i = 0; i < party.partys.Length; i++)
			{
				// Example: removing index 3 turns slots [3, 5, 2, 0] into [0, 4, 2, 0].
				if (party.partys[i] == index)
				{
					party.partys[i] = 0;
				}
				else if (party.partys[i] > index)
				{
					party.partys[i]--;
				}
			}
		}
	}

	public static DiverInfo GetDiverInfoIndex(int index)
	{
		// Index 0 returns the blank diver, not null; only out-of-range indexes give null.
		if (index < 0 || index >= Data.diverList.Count)
		{
			return null;
		}
		return Data.diverList[index];
	}

	public static DiverInfo GetDiverInfoDiverInventoryId(int inventoryID)
	{
		// An unknown inventory ID maps to index 0, so this returns the blank diver rather than
		// null while the list has its slot 0.
		return GetDiverInfoIndex(DiverInventoryIDToIndex(inventoryID));
	}

	/// <summary>
	/// The list index of the diver with this inventory ID, or 0 (the blank diver) when none has it.
	/// </summary>
	public static int DiverInventoryIDToIndex(int inventoryID)
	{
		// IDs of 0 or below are not searched for, so they also map to the blank slot.
		if (inventoryID <= 0)
		{
			return 0;
		}
		// Starts at 1 to skip the blank diver; if inventory IDs repeat, the first match wins.
		for (int i = 1; i < Data.diverList.Count; i++)
		{
			if (Data.diverList[i].InventoryDID == inventoryID)
			{
				return i;
			}
		}
		return 0;
	}

	/// <summary>
	/// Same as DiverInventoryIDToIndex: the inventory index of the diver, not its master ID.
	/// </summary>
	public static int DiverInventoryIdToDiverId(int inventoryID)
	{
		return DiverInventoryIDToIndex(inventoryID);
	}

	public static int DiverIndexToInventoryID(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		// Gives 0 for bad indexes and also for the blank diver.
		return info != null ? info.InventoryDID : 0;
	}

	public static int DiverIndexToDiverID(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		return info != null ? info.DiverID : 0;
	}

	// 所持ダイバー数(空きダイバーとカスタムスキルを除く)
	private static int GetCardNum()
	{
		int num = 0;
		// Starts at 1 and counts only DiverID > 0, which leaves out the blank slot and any entry
		// without a diver ID.
		for (int i = 1; i < Data.diverList.Count; i++)
		{
			if (Data.diverList[i].DiverID > 0)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// Whether the diver frames are full with add more divers: at or over CardMax when
	/// bEqual, over it otherwise.
	/// </summary>
	public static bool IsCardMax(bool bEqual, int add = 0)
	{
		int num = GetCardNum() + add;
		// Example with 48 divers and CardMax 50: IsCardMax(true, 2) is true (50 >= 50), but
		// IsCardMax(false, 2) is false.
		return bEqual ? num >= Data.CardMax : num > Data.CardMax;
	}

	// 枠を超えているダイバー数
	public static int GetCardOverNum()
	{
		// Never negative: with CardMax 50, 48 divers give 0 and 53 give 3.
		return Mathf.Max(0, GetCardNum() - Data.CardMax);
	}

	/// <summary>
	/// Whether buying num more frames would go past the frame limit.
	/// </summary>
	public static bool IsCardFrameMax(int num)
	{
		// Example with CardFrameMax 60: CardMax 55 plus 5 is 60, which is not over, so the
		// purchase is allowed. CardMax 60 plus 5 is 65, which is refused.
		return Data.CardMax + num > Data.CardFrameMax;
	}

	public static bool IsDiverLevelMax(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		// The cap includes the over-limit levels, so diver_max_level 50 plus diver_max_level_over
		// 10 makes level 60 the maximum.
		return info != null && info.Level >= info.diver_max_level + info.diver_max_level_over;
	}

	// 進化に必要な(上限解放前の)最大レベルか
	public static bool IsDiverLevelMaxEvolve(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		// Ignores diver_max_level_over, so a level-50 diver with a base cap of 50 counts as max
		// here even when it can go higher.
		return info != null && info.Level >= info.diver_max_level;
	}

	// 覚醒(重ね)が上限か
	public static bool IsDiverOverlapMax(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		DiversData.DiverData data;
		// A diver missing from DiversData.DiverSets counts as not at the limit.
		return info != null && SingletonMonoBehaviour<DiversData>.Instance.DiverSets.TryGetValue(info.DiverID, out data)
			&& info.overlap_count >= data.overlap_reinforce_limit_count;
	}

	// 上限覚醒レベルが最大か
	public static bool IsSkillLevelMax(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		// Compares limit-break steps done with the allowed steps, so 3 of 3 is max.
		return info != null && info.diver_max_level_over >= info.diver_max_level_over_limit;
	}

	// パラメータ強化の残りがないか
	public static bool IsPromoteLimitZero(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		// A missing diver counts as having nothing left. A limit of 10 with 10 promotions done
		// gives 0, so the result is true.
		return info == null || info.param_promote_limit_count - info.diver_param_promote_count <= 0;
	}

	public static bool CheckNewDiverIndex(int index)
	{
		DiverInfo info = GetDiverInfoIndex(index);
		return info != null && info.bNew;
	}

	public static bool CheckNewDiver()
	{
		return Data.diverList.Exists(d => d.bNew);
	}

	/// <summary>
	/// Whether the player has never had a diver of this master ID.
	/// </summary>
	public static bool CheckNewDiverID(int diverID)
	{
		// True for any ID not in get_diver_list, even one the player owns when the history has not
		// been updated.
		return !Data.get_diver_list.Contains(diverID);
	}

	/// <summary>
	/// Clears every new mark; true when there was one.
	/// </summary>
	public static bool UpdateDisableNewFlag()
	{
		bool changed = false;
		foreach (DiverInfo info in Data.diverList)
		{
			if (info.bNew)
			{
				// The return value tells callers whether anything changed.
				info.bNew = false;
				changed = true;
			}
		}
		return changed;
	}

	// 入手履歴に所持ダイバーを加える
	public static void UpdateGetDiverList()
	{
		// Starts at 1 to skip the blank diver; the single-ID overload skips ID 0 and IDs already
		// listed.
		for (int i = 1; i < Data.diverList.Count; i++)
		{
			UpdateGetDiverList(Data.diverList[i].DiverID);
		}
	}

	public static void UpdateGetDiverList(int diverID)
	{
		if (diverID > 0 && !Data.get_diver_list.Contains(diverID))
		{
			Data.get_diver_list.Add(diverID);
		}
	}

	public static void SortGetDiverList()
	{
		// Sorts master IDs in ascending order.
		Data.get_diver_list.Sort();
	}

	/// <summary>
	/// The friend's lent diver as a diver entry.
	/// </summary>
	public static DiverInfo GetFriendInfoToDiverInfo(FriendInfo friend)
	{
		// Fields the friend data lacks, such as Exp and the level caps, stay 0. The skill members
		// share the friend's objects.
		DiverInfo info = new DiverInfo();
		info.DiverID = friend.DiverID;
		info.InventoryDID = friend.InventoryDID;
		info.Level = friend.Level;
		info.SkillLevel = friend.SkillLevel;
		info.hp = friend.Life;
		info.atk = friend.Attack;
		info.heal = friend.Heal;
		info.overlap_count = friend.OverlapCount;
		info.diver_life_promote = friend.LifePromote;
		info.diver_attack_promote = friend.AttackPromote;
		info.diver_heal_promote = friend.HealPromote;
		info.custom_od_skill_release_count = friend.custom_od_skill_release_count;
		info.overDiveSkill = friend.overDiveSkill;
		info.customOverDiveSkill = friend.customOverDiveSkill;
		return info;
	}

	//--------------------
	//	パーティ
	//--------------------

	public static int GetPartySetsIndex(int party, int slot)
	{
		// Bad party or slot numbers read as 0, the empty slot, instead of throwing.
		if (party < 0 || party >= Data.partySets.Count || Data.partySets[party] == null)
		{
			return 0;
		}
		int[] partys = Data.partySets[party].partys;
		return slot >= 0 && slot < partys.Length ? partys[slot] : 0;
	}

	/// <summary>
	/// 全パーティの編成をサーバに送る. パーティごとに "番号/インベントリID,..." (空きは 0) を並べる.
	/// リーダーのいないパーティは送らない.
	/// </summary>
	public static void RequestPartyAllUpdate()
	{
		List<object> param = new List<object>();
		for (int party = 0; party < Data.partySets.Count; party++)
		{
			// A party whose slot 0 is empty is left out entirely.
			if (Data.partySets[party] == null || GetPartySetsIndex(party, 0) <= 0)
			{
				continue;
			}
			List<int> ids = new List<int>();
			foreach (int index in Data.partySets[party].partys)
			{
				// An index past the list end is sent as 0, like an empty slot.
				DiverInfo info = index > 0 ? GetDiverInfoIndex(index) : null;
				ids.Add(info != null ? info.InventoryDID : 0);
			}
			// Party numbers and ID lists alternate, so parties 0 and 2 give [0, ids0, 2, ids2].
			param.Add(party);
			param.Add(ids);
		}
		// No request is made when no party has a leader.
		if (param.Count > 0)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_ALL_UPDATE, param.ToArray());
		}
	}

	public static void SetPartySetsIndex(int party, int slot, int index)
	{
		// Grows partySets until the party number exists. slot has to be 0 to PARTY_MEMBER_NUM - 1
		// for the array.
		while (Data.partySets.Count <= party)
		{
			Data.partySets.Add(new PartyInfo());
		}
		if (Data.partySets[party] == null)
		{
			Data.partySets[party] = new PartyInfo();
		}
		Data.partySets[party].partys[slot] = index;
	}

	// パーティのダイバー(空き枠を除く)
	public static List<int> GetPartySetsList(int party)
	{
		List<int> list = new List<int>();
		// Keeps slot order and drops empty slots: [3, 0, 5, 0] gives [3, 5].
		for (int slot = 0; slot < PARTY_MEMBER_NUM; slot++)
		{
			int index = GetPartySetsIndex(party, slot);
			if (index > 0)
			{
				list.Add(index);
			}
		}
		return list;
	}

	/// <summary>
	/// Whether the diver at index is in a party; if so party and slot tell where.
	/// </summary>
	public static bool CheckPartyInDiverIndex(int index, ref int party, ref int slot)
	{
		for (int p = 0; p < Data.partySets.Count; p++)
		{
			for (int s = 0; s < PARTY_MEMBER_NUM; s++)
			{
				// Index 0 never matches, so the blank diver is never reported as in a party. party
				// and slot are left unchanged when nothing matches.
				if (index > 0 && GetPartySetsIndex(p, s) == index)
				{
					party = p;
					slot = s;
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Sets the leader of one element (by inventory ID; -1 clears it).
	/// </summary>
	public static void UpdateElementLeader(int element, int inventoryID)
	{
		// Pads with 0 up to element, so an empty list with element 2 becomes [0, 0, inventoryID].
		while (Data.elementLeader.Count <= element)
		{
			Data.elementLeader.Add(0);
		}
		Data.elementLeader[element] = inventoryID;
	}

	//--------------------
	//	フレンド
	//--------------------

	public static FriendInfo GetFriendIndex(int index)
	{
		// Out-of-range indexes give null; the two lookups below work the same way.
		return index >= 0 && index < Data.friendList.Count ? Data.friendList[index] : null;
	}

	public static FriendInfo GetFriendNoticeIndex(int index)
	{
		return index >= 0 && index < Data.noticeList.Count ? Data.noticeList[index] : null;
	}

	public static FriendInfo GetCooperatorIndex(int index)
	{
		return index >= 0 && index < Data.cooperatorList.Count ? Data.cooperatorList[index] : null;
	}

	public static FriendInfo GetFriendUserID(int userID)
	{
		// Returns the first friend with that user ID, or null.
		return Data.friendList.Find(f => f.UserID == userID);
	}

	//--------------------
	//	女神
	//--------------------

	public static void AddGoddess(int goddessID, int inventoryGID)
	{
		// An existing goddess only gets its inventory ID replaced, so goddessList keeps one entry
		// per goddess ID.
		GoddessInfo info = GetGoddessInfo(goddessID);
		if (info == null)
		{
			info = new GoddessInfo();
			info.GoddessID = goddessID;
			Data.goddessList.Add(info);
		}
		info.InventoryGID = inventoryGID;
	}

	public static GoddessInfo GetGoddessInfo(int goddessID)
	{
		return Data.goddessList.Find(g => g.GoddessID == goddessID);
	}

	public static bool CheckGoddessID(int goddessID)
	{
		return GetGoddessInfo(goddessID) != null;
	}

	public static void ClearGoddessPiece()
	{
		// Resets the goddess and piece counts in every area and leaves stage data alone.
		foreach (AreaInfo area in Data.areaList)
		{
			area.GoddessID = 0;
			area.PieceCount1 = area.PieceCount2 = area.PieceCount3 = 0;
			area.PieceCount4 = area.PieceCount5 = area.PieceCount6 = 0;
			area.PieceCompleteCount = 0;
		}
	}

	/// <summary>
	/// How many of goddess piece no (1 to 6) the player has for the area.
	/// </summary>
	public static int GoddessPiece(int areaID, int no)
	{
		AreaInfo area = Area(areaID);
		if (area == null)
		{
			return 0;
		}
		// Numbers outside 1 to 6 give 0.
		switch (no)
		{
			case 1: return area.PieceCount1;
			case 2: return area.PieceCount2;
			case 3: return area.PieceCount3;
			case 4: return area.PieceCount4;
			case 5: return area.PieceCount5;
			case 6: return area.PieceCount6;
		}
		return 0;
	}

	//--------------------
	//	エリア・ステージ
	//--------------------

	public static AreaInfo Area(int areaID)
	{
		return Data.areaList.Find(a => a.AreaID == areaID);
	}

	public static StageInfo Stage(int stageNo)
	{
		// Searches the areas in order and returns the first stage with that number, or null.
		foreach (AreaInfo area in Data.areaList)
		{
			StageInfo stage = area.Stage.Find(s => s.StageNo == stageNo);
			if (stage != null)
			{
				return stage;
			}
		}
		return null;
	}

	/// <summary>
	/// Adds the areas and stages of the map data that the save does not have yet (none without map
	/// data).
	/// </summary>
	public static void UpdateStageInfo()
	{
		MapData map = SingletonMonoBehaviour<MapData>.Instance;
		if (map == null)
		{
			return;
		}
		List<MapData.Area> areas = new List<MapData.Area>(map.AreaSets.Values);
		// Sorted by id, so newly added areas are appended in ascending id order.
		areas.Sort((a, b) => a.id - b.id);
		foreach (MapData.Area area in areas)
		{
			AreaInfo info = Area(area.id);
			if (info == null)
			{
				info = new AreaInfo();
				info.AreaID = area.id;
				Data.areaList.Add(info);
			}
			foreach (MapData.AreaStageInfo stage in area.stageList)
			{
				// Checked across all areas, so a stage already saved under another area is not
				// added again.
				if (Stage(stage.StageNo) == null)
				{
					StageInfo add = new StageInfo();
					add.StageNo = stage.StageNo;
					info.Stage.Add(add);
				}
			}
		}
	}

	public static int GetStageMax()
	{
		// Counts stage entries in the save, not in the map data.
		int num = 0;
		foreach (AreaInfo area in Data.areaList)
		{
			num += area.Stage.Count;
		}
		return num;
	}

	public static void SetStageFlag(int stageNo, FLAG flag)
	{
		StageInfo stage = Stage(stageNo);
		if (stage != null)
		{
			// Unknown stage numbers are ignored.
			stage.Flag |= (int)flag;
		}
	}

	public static void ClearStageFlag(int stageNo, FLAG flag)
	{
		StageInfo stage = Stage(stageNo);
		if (stage != null)
		{
			stage.Flag &= ~(int)flag;
		}
	}

	public static bool IsClearStage(int stageNo)
	{
		StageInfo stage = Stage(stageNo);
		return stage != null && (stage.Flag & (int)FLAG.CLEAR) != 0;
	}

	// 解放済み(クリア済みを含む)か
	public static bool IsOpenStage(int stageNo)
	{
		StageInfo stage = Stage(stageNo);
		// Either bit counts: Flag 2 (CLEAR only) is open, while Flag 4 (CHECK only) is not.
		return stage != null && (stage.Flag & (int)(FLAG.OPEN | FLAG.CLEAR)) != 0;
	}

	// エリアの最初のステージが解放されているか
	public static bool IsOpenArea(int areaID)
	{
		AreaInfo area = Area(areaID);
		// An area with no stages counts as closed.
		return area != null && area.Stage.Count > 0 && IsOpenStage(area.Stage[0].StageNo);
	}

	public static void ClearScoreInfo()
	{
		foreach (AreaInfo area in Data.areaList)
		{
			foreach (StageInfo stage in area.Stage)
			{
				stage.StarNum = 0;
				stage.HighScore = 0;
			}
		}
	}

	public static void SetScoreInfo(int stageNo, int starNum, long highScore)
	{
		StageInfo stage = Stage(stageNo);
		if (stage != null)
		{
			// Both values are overwritten, so a lower score passed in replaces a higher one.
			stage.StarNum = starNum;
			stage.HighScore = highScore;
		}
	}

	public static void ClearDropBox()
	{
		foreach (AreaInfo area in Data.areaList)
		{
			foreach (StageInfo stage in area.Stage)
			{
				stage.DropBox = 0;
			}
		}
	}

	// 宝箱 box (0 から) を入手済みにする
	public static void SetDropBox(int stageNo, int box)
	{
		StageInfo stage = Stage(stageNo);
		if (stage != null)
		{
			// Box 0 adds the value 1 and box 3 adds 8; boxes already set stay set.
			stage.DropBox |= 1 << box;
		}
	}

	public static bool TestDropBox(int stageNo, int box)
	{
		StageInfo stage = Stage(stageNo);
		// False for unknown stages.
		return stage != null && (stage.DropBox & (1 << box)) != 0;
	}

	//--------------------
	//	通貨・アイテム
	//--------------------

	// 所持ジェム(無償＋有償)
	public static int GetDCNum()
	{
		return Data.GiftPoint + Data.BuyPoint;
	}

	/// <summary>
	/// Spends gems, free ones (GiftPoint) first and the rest from bought ones.
	/// </summary>
	public static void SubDC(int num)
	{
		// Example with GiftPoint 30 and BuyPoint 100, spending 50: gift is -20, BuyPoint drops to
		// 80 and GiftPoint becomes 0.
		int gift = Data.GiftPoint - num;
		if (gift < 0)
		{
			Data.BuyPoint += gift;
			gift = 0;
		}
		Data.GiftPoint = gift;
	}

	public static int GetTotallMaxAP()
	{
		// Returns apMax as it stands.
		return Data.apMax;
	}

	public static ItemInfo FindItem(int itemID)
	{
		return Data.itemList.Find(i => i.ItemID == itemID);
	}

	public static void AddItem(int itemID, int num)
	{
		// An existing entry just gains num; a new one starts at 0 with Type "item".
		ItemInfo item = FindItem(itemID);
		if (item == null)
		{
			item = new ItemInfo();
			item.ItemID = itemID;
			item.Type = "item";
			Data.itemList.Add(item);
		}
		item.ItemNum += num;
	}

	public static void SubItem(int itemID, int num)
	{
		ItemInfo item = FindItem(itemID);
		if (item != null)
		{
			// Floors at 0, so 3 held minus 5 leaves 0; unknown items are ignored.
			item.ItemNum = Mathf.Max(0, item.ItemNum - num);
		}
	}

	public static string GetItemCategoryName(int category)
	{
		switch ((ITEM_CATEGORY)category)
		{
			case ITEM_CATEGORY.GEM:				return "Gems";
			case ITEM_CATEGORY.COIN:			return "Coins";
			case ITEM_CATEGORY.GACHA_P:			return "Diver Points";
			case ITEM_CATEGORY.DIVER:			return "Diver";
			case ITEM_CATEGORY.ITEM:			return "Item";
			case ITEM_CATEGORY.CARD_SELECTION:	return "Custom Skill";
		}
		// Unknown categories give an empty string.
		return string.Empty;
	}

	// アイテムアイコン
	public static string GetIconSpriteName(int icon)
	{
		// Zero-padded to four digits, so icon 7 becomes chI_0007.
		return string.Format("chI_{0:D4}", icon);
	}

	// ジェム・回復ドリンク・スキルチャージは金枠
	public static string GetIconFrameSpriteName(int icon)
	{
		switch (icon)
		{
			case 1: case 6: case 7: case 11: case 12:
				return "icon_frame_gold";
		}
		return "icon_frame_silver";
	}

	// 背景: 8〜11 (ダイバー枠・おはよう/おやすみアイテム・ガチャチケット) は青, ほかは緑
	public static string GetIconBGSpriteName(int icon)
	{
		return (icon >= 8 && icon <= 11) ? "icon_bg_01" : "icon_bg_00";
	}

	// 鍵 (アイコン 100〜110) は同じ形 (ロックや鍵のスプライト) を色で分ける. ほかは色を付けない
	private const int ICON_KEY = 100;
	/// <summary>
	/// Icons 100 to 110 are keys, 11 values in all.
	/// </summary>
	private const int ICON_KEY_NUM = 11;
	private static readonly Color[] keyColors = { Color.red, Color.blue, Color.green, Color.yellow, Color.magenta, Color.cyan };

	public static Color GetIconSpriteColor(int icon)
	{
		// The six colours cycle: 100 is red, 105 cyan, 106 red again and 110 magenta. Every other
		// icon gets white.
		return (icon >= ICON_KEY && icon < ICON_KEY + ICON_KEY_NUM) ? keyColors[(icon - ICON_KEY) % keyColors.Length] : Color.white;
	}

	//--------------------
	//	プレゼント
	//--------------------

	public static void ClearPresentInfo()
	{
		presentList.Clear();
	}

	public static void AddPresentInfo(PresentInfo present)
	{
		presentList.Add(present);
	}

	public static int GetPresentInfoMax()
	{
		return presentList.Count;
	}

	public static PresentInfo GetPresentInfo(int index)
	{
		// Out-of-range indexes give null.
		return index >= 0 && index < presentList.Count ? presentList[index] : null;
	}
}
