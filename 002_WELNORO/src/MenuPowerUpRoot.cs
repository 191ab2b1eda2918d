/*
 * Runs the diver power-up menu as a state machine driven once per frame. Update picks a screen
 * handler by Seq: base select, base check, parameter base check, material select, synthesis
 * effect, result, the two sorts or the error popup. Each handler steps through SubSeq, where step
 * 0 waits for its sub menu to become active, builds it and moves to an idle step. Buttons carry
 * one integer param that encodes both the screen and the control, and selectCallback routes on
 * ranges of that value to change Seq and SubSeq through ChangeScreen, callErrorPopup or SetWait.
 * The base and the materials are kept both as positions in the current lists and as inventory IDs,
 * so the positions can be rebuilt after a refresh, a sort or a synthesis.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 和名
/// </summary>
public class MenuPowerUpRoot : MonoBehaviour
{
	/// <summary>
	/// Icon grid used by listPos: grid_x columns per row, grid_dx and grid_dy as the column and row
	/// steps, and grid_sx, grid_sy as the position of the first cell. Rows grow downward because
	/// grid_dy is negative.
	/// </summary>
	private int grid_x = 5;
	private float grid_dx = 120;
	private float grid_dy = -150f;
	private float grid_sx = -256f;
	private float grid_sy = -80f;

	/// <summary>
	/// Each value is also the base for the callback params of that screen's buttons: a control
	/// sends the base plus a small offset, and selectCallback decodes it by range. For example,
	/// material list entry 3 sends MATERIAL_SELECT + 4 + 3 = 20007. ERROR and WAITE are the
	/// negative states used for the popup and the frame wait.
	/// </summary>
	public enum POWERUP_SEQ : int
	{
		ERROR = -10,
		REMOVE = -1,
		WAITE = -1,
		BASE_SELECT = 0,
		BASE_CHECK = 10000,
		MATERIAL_SELECT = 20000,
		GO_POWERUP = 30000,
		RESULT = 30001,
		BASE_SORT = 30002,
		MATERIAL_SORT = 30003,
		BASE_CHECK_PARAM = 90000,
		END = 99999,
	};

	/// <summary>
	/// Seq selects the handler in Update. BackSeq is the Seq restored when a WAITE countdown ends.
	/// SubSeq is the step inside the current screen, and ChangeScreen resets it to 0 so that the
	/// screen's Init runs again.
	/// </summary>
	private int Seq;
	private int BackSeq;
	private int SubSeq;

	/// <summary>
	/// Frames left in the WAITE state. Update pre-decrements it and returns to BackSeq once it goes
	/// below zero, so SetWait(seq, 20) holds for 21 frames.
	/// </summary>
	public int WaitCount;

	/// <summary>
	/// Menu id to return to when this menu was opened directly for one diver through
	/// BaseDiverIndex. The back buttons and the popups for that entry pass it to ChangeMenu and
	/// then set Seq to END.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public static int BaseDiverIndexPrevMenu;

	/// <summary>
	/// Stored in ErrorID by callErrorPopup. InitErrorPopup splits these values into one-button
	/// popups (network, all-max, no material) and yes/no popups (level cap, 3-star material,
	/// over-dive only). The _DIRECT, _CHECK and plain variants show the same text but return to
	/// different screens.
	/// </summary>
	public enum ERROR_ID : int
	{
		NONE,												// なし
		NETWORK_ERROR,						// ネット通信エラー
		LEVELMAX_POPUP,						// ベースLV上限引っかかりポップ
		ALL_LEVELMAX,							// 全ダイバーLV上限
		LEVELMAX_POPUP_DIRECT,		// ダイレクトベースLV上限引っかかりポップ
		ALL_LEVELMAX_DIRECT,			// ダイレクト合成で全ダイバーLV上限
		LEVELMAX_POPUP_CHECK,			// 確認画面でベースLV上限引っかかりポップ
		ALL_LEVELMAX_CHECK,				// 確認画面で全ダイバーLV上限引っかかりポップ
		IN_RARE3_POPUP_CHECK,			// 確認画面のみ３つ星ダイバー入り
		NO_MATERIAL,							// 素材未設定
		OVERDIVE_ONLY,						// 確認画面にて素材が限界突破ポイント付与のみの素材で構成されている場合
		OVERDIVE_ONLY_DIRECT,			// ダイレクト合成にて素材が限界突破ポイント付与のみの素材で構成されている場合
	}

	/// <summary>
	/// Running count of icons made by the scroll-list callbacks. It is reset to 0 before each
	/// CreateListStart, and on base select it is the diversID position used for the next icon.
	/// </summary>
	public int diverListCount;
	
	/// <summary>
	/// Icons in list order. On the material screen position 0 is the blank release icon, so the
	/// icon for diversID[i] (or diversParam[i]) is divers[i + 1]. On base select there is no blank,
	/// so positions match directly.
	/// </summary>
	public List<GameObject> divers = new List<GameObject>();
	/// <summary>
	/// Diver data indices of owned divers in the current sort order, refilled by
	/// MenuDiverInventory.updateDiverInventory. baseIndex, materials and every list callback param
	/// refer to positions in this list.
	/// </summary>
	public List<int> diversID = new List<int>();
	/// <summary>
	/// Position of the base diver in diversID, or -1 when no base is chosen. getDiversID uses it
	/// before it falls back to the inventory ID.
	/// </summary>
	private int baseIndex = -1;

	/// <summary>
	/// Positions of the chosen materials in diversID, or in diversParam in parameter mode, in the
	/// order they were tapped. Whenever those lists are refilled, these positions are rebuilt from
	/// materialDiverInventoryIds.
	/// </summary>
	public List<int> materials = new List<int>();

	/// <summary>
	/// Diver indices of the selection, captured when the material sort popup opens.
	/// InitPowerUpGoPowerUp fills it and then empties it again.
	/// </summary>
	public List<int> materials_back = new List<int>();
	/// <summary>
	/// DiverIDs of the materials used in the synthesis. The effect builds one material icon per
	/// entry and sends the count to the animator as mat_count.
	/// </summary>
	public List<int> materials_event = new List<int>();
	/// <summary>
	/// DiverIDs added while the material slot icons are drawn. It is cleared together with the
	/// selection.
	/// </summary>
	public List<int> materials_id = new List<int>();
	/// <summary>
	/// Diver data indices that setDiver marks as usable over-dive material while the base has
	/// maximum level and skill. Icons add entries each time they are built, so the list can hold
	/// repeats, and the tap handler guards against them.
	/// </summary>
	private List<int> sameMaterial = new List<int> ();

	/// <summary>
	/// 選択中の素材ダイバー選択のインベントリーID群(ワールド全体とやり取りを行うのでアイテムID ではない)
	/// </summary>
	[SerializeField]
	public List<int> materialDiverInventoryIds = new List<int>();

	/// <summary>
	/// Slot number tapped on the check screen before material select opened, or -1. While it is set
	/// and in range, the blank icon releases that slot instead of the last material.
	/// </summary>
	private int materialsIndex = -1;
	/// <summary>
	/// Diver data index of the material that the bonus estimate reports as same-kind, or -1. List
	/// icons with that index show the bonus mark.
	/// </summary>
	private int bonusMaterialIndex = -1;
	/// <summary>
	/// Maximum number of materials, and the number of material slots drawn on the check screen.
	/// </summary>
	private const int materials_max = 10;
	/// <summary>
	/// Category value that normal-mode materials must have, checked by setDiver, checkMaterial and
	/// diverSelectLock.
	/// </summary>
	private int material_category = (int)DiversData.DiverData.Category.MATERIAL;

	/// <summary>
	/// Current experience and level of the base, as shown in the base window. After a synthesis
	/// they are reloaded from the post-synthesis estimate.
	/// </summary>
	private int now_exp;
	private int now_lev;

	/// <summary>
	/// Experience at the start of the current level and at the next one, used for the gauge.
	/// base_exp is -1 at maximum level, which fills the gauge.
	/// </summary>
	private int base_exp;
	private int next_exp;

	/// <summary>
	/// Estimated gains of the current selection, recomputed on every check-screen init: experience,
	/// stats, levels, coin price, skill-up chance in percent (capped at 100), over-dive points and
	/// extra maximum levels.
	/// </summary>
	private int add_exp;
	private int add_hp;
	private int add_atk;
	private int add_rec;
	private int add_lev;
	private int price;
	private int skillup_rate;
	private int add_overlap;
	private int add_max_level;

	/// <summary>
	/// Inventory ID of the base diver. It does not depend on list order, so it is used to find the
	/// base again after a refresh, a sort or a synthesis. Values above 0 count as set.
	/// </summary>
	private int baseIndex_BackInventoryID;
	private bool bBaseLvSkillMax;
	/// <summary>
	/// DiverID of the base, stored by setBaseWindow and InitPowerUpGoPowerUp. When it is 0,
	/// CalculateDiverOverlapCount returns 0, and the bonus check compares icons against it.
	/// </summary>
	private int baseDiverID;
	/// <summary>
	/// Totals for the current selection, written by updateMaterialInfo. IsDiverMoneyOver adds one
	/// candidate's price to materialsPrice, so that method must run first for a fresh answer.
	/// </summary>
	private int materialsExp;
	private int materialsPrice;

	/// <summary>
	/// List icon prefab loaded in Start. faceIconS is the simpler icon used for the materials in
	/// the effect.
	/// </summary>
	GameObject faceIcon;
	GameObject faceIconS;

	// 進化エフェクト
	private GameObject prd_synthesis_rc;
	/// <summary>
	/// Instance of prd_synthesis_rc that exists while the effect plays. It is destroyed in END_WAIT
	/// and set to null.
	/// </summary>
	private GameObject prd_synthesis;
	/// <summary>
	/// Result grade sent to the animator as success: 2 for SUPER, 1 for GREAT, 0 for any other
	/// result. prd_skill and prd_overlap are the skill levels and over-dive points gained, each
	/// animated only when above 0.
	/// </summary>
	private int prd_lot;
	private int prd_skill;
	private int prd_overlap;

	/// <summary>
	/// Taken from the reinforce result together with releaseOverDiveSkillId. Both choose the
	/// skill-get animation and the popup shown on the next base-check init, which then resets them.
	/// </summary>
	private bool isCustomSkillRelease;
	/// <summary>
	/// Effect steps advanced by UpdatePowerUpGoPowerUp while Seq is GO_POWERUP, one step per frame
	/// at most. ChangeScreen("go_powerup") resets them to INIT.
	/// </summary>
	public enum POWER_UP_EFFECT_SEQ : int {
		INIT,
		START,
		START_WAIT,
		GAUGE_UP_START,
		GAUGE_UP,
		SKILL_UP,					// スキルアップ
		OVER_DIVE_UP,     // 限界突破ポイント付与アップ
		OVER_DIVE_SKILL,  // 限界突破スキル解放演出
		TOUCH_WAIT,				// タッチ待ち
		END_WAIT,
		GET_DIVER_LIST,
		END,
	}
	private POWER_UP_EFFECT_SEQ powerUpSeq;
	/// <summary>
	/// src is copied from the base on each check-screen init before anything changes. cur starts as
	/// a copy of src and gets each experience chunk as the gauge plays, and dst is the saved state
	/// after the synthesis.
	/// </summary>
	private SaveData.DiverInfo prd_dinfo_src = new SaveData.DiverInfo();		// 前回値ダイバー
	private SaveData.DiverInfo prd_dinfo_cur = new SaveData.DiverInfo();		// 現在値ダイバー
	private SaveData.DiverInfo prd_dinfo_dst = new SaveData.DiverInfo();		// 合成後ダイバー情報
	/// <summary>
	/// 解放スキルのIDリストを取り扱う用の変数
	/// 値を入れて、アニメーションの演出の管理などに利用する
	/// </summary>
	private List<int> releaseOverDiveSkillId = new List<int>();
	/// <summary>
	/// prd_exp holds the experience chunks from Split_Exp and prd_index is the next one to apply.
	/// prd_count is a frame countdown that every effect step shares.
	/// </summary>
	private int prd_index;
	private int prd_count;
	private List<int> prd_exp = new List<int>();

	//エラー時
	private int ErrorID = 0;
	private System.Action actionButton0 = null;
	private System.Action actionButton1 = null;
	private int errorSelect = 0;

	/// <summary>
	/// Set once the user accepts the level-cap warning, so the next OK on the check screen goes
	/// ahead without the warning. Base select init clears it.
	/// </summary>
	private bool bLevelMaxSkillUpPopOFF = false;
	/// <summary>
	/// True while the parameter check screen is in use: materials then index diversParam, prices
	/// come from param_promote_coin, and the parameter reinforce request is sent. Each check-screen
	/// init sets it for its own screen.
	/// </summary>
	private bool isParamMode = false;
	/// <summary>
	/// Set when a base is tapped: true when level and skill are both at maximum. Material choice is
	/// then limited to the base's over-dive card divers collected in sameMaterial.
	/// </summary>
	private bool isBaseMaxLeveAndlSkill = false;
	/// <summary>
	/// Set when a base is tapped: true when the base has no parameter promotions left, which makes
	/// every parameter material unusable.
	/// </summary>
	private bool isBaseParamLimitZero = false;
	/// <summary>
	/// Diver data indices of parameter-type candidates, filled by updateDiverInventoryParameter. In
	/// parameter mode, materials and the list callbacks index this list instead of diversID.
	/// </summary>
	public List<int> diversParam = new List<int>();
	/// <summary>
	/// Promotions left after the chosen parameter materials, set by setBaseWindow in parameter
	/// mode. Below zero, the price and OK visuals are hidden. 99 is the reset value before each
	/// parameter init.
	/// </summary>
	private int promote_limit;

	private List<int> slists;

	/// <summary>
	/// Scroll view and content widget of the list that is on screen now. setDiver grows the widget
	/// to cover each new icon and refreshes the scrollbars.
	/// </summary>
	private UIScrollView scrollView;
	private UIWidget widget;

	/// <summary>
	/// Clears the state so that Start and the first Update begin at base select step 0 with no base
	/// and no materials.
	/// </summary>
	private void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		baseIndex = -1;
		baseIndex_BackInventoryID = 0;

		diversID.Clear();

		materials.Clear();
		materials_id.Clear();

		promote_limit = 99;
		diversParam.Clear();
		
		//進化エフェクト
		powerUpSeq = POWER_UP_EFFECT_SEQ.INIT;
	}

	/// <summary>
	/// Diver data index set before this menu opens, to skip base selection; -1 means a normal
	/// entry. The back paths reset it to -1 before they leave.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	public static int BaseDiverIndex = -1;

	/// <summary>
	/// Loads the prefabs, then picks the first screen. With BaseDiverIndex set, the base is found
	/// in the refreshed inventory and the check screen opens, or a popup opens when the diver
	/// cannot gain levels.
	/// </summary>
	private void Start()
	{
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		prd_synthesis_rc = Resources.Load("event/prd_synthesis") as GameObject;
		faceIconS = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
		if (BaseDiverIndex != -1)
		{
			diversID.Clear();

			baseIndex_BackInventoryID = 0;

			// The filter is restored and the list refilled so that BaseDiverIndex can be found in
			// diversID. If it is missing, baseIndex stays -1 and only the inventory ID is known,
			// which starts at 0 here.
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverFilterALL();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
			for (int i = 0; i < diversID.Count; ++i)
			{
				if (diversID[i] == BaseDiverIndex)
				{
					// インベントリIDを取得す
					baseIndex = i;
					baseIndex_BackInventoryID = SaveData.DiverIndexToInventoryID(diversID[i]);
					break;
				}
			}

			//パラメータ化限界突破
			diversParam.Clear();
			// diversParam is filled as well, because later screens index it once parameter mode is
			// on.
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

			// ダイバーが限界レベル (エラーメッセージを出す)
			if (isMaxLevel(BaseDiverIndex))
			{
				// 限界突破ポイントが上限もエラーメッセージを出す
				if (isSkillMaxLevel(BaseDiverIndex))
				{
					// ダイバーが覚醒レベルが上限に達した
					if (isMaxOverlap(BaseDiverIndex))
					{
						callErrorPopup((int)ERROR_ID.ALL_LEVELMAX_DIRECT);
					}
					else
					{
						// 限界突破ポイント付与しかできません
						callErrorPopup((int)ERROR_ID.OVERDIVE_ONLY_DIRECT);
					}
				}
				else
				{
					callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_DIRECT);
				}
			}
			else
			{ 
				ChangeScreen("base_check");
			}
		}
		else
		{
			ChangeScreen("base_select");
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
	}

	/// <summary>
	/// Calls the handler for the current Seq once per frame. END and any value without a case do
	/// nothing, which leaves this menu idle while another one takes over.
	/// </summary>
	private void Update()
	{
		switch (Seq)
		{
			// ウエイト
			case (int)POWERUP_SEQ.WAITE:
				// Counts down the wait set by SetWait. While Seq is WAITE, selectCallback and
				// ChangeScreen ignore input, so a popup button cannot fire twice.
				if (--WaitCount < 0)
				{
					Seq = BackSeq;
					WaitCount = 0;
				}
				break;

			// ポップアップエラー画面
			case (int)POWERUP_SEQ.ERROR:
				UpdateErrorPopup();
				break;

			// ベース確認画面
			case (int)POWERUP_SEQ.BASE_CHECK:
				UpdatePowerUpBaseCheck();
				break;

			// 素材選択画面
			case (int)POWERUP_SEQ.MATERIAL_SELECT:
				UpdatePowerUpMaterialSelect();
				break;

			// 合成演出画面
			case (int)POWERUP_SEQ.GO_POWERUP:
				UpdatePowerUpGoPowerUp();
				break;

			// 合成結果画面
			case (int)POWERUP_SEQ.RESULT:
				UpdatePowerUpResult();
				break;

			// ベースソート画面
			case (int)POWERUP_SEQ.BASE_SORT:
				UpdatePowerUpBaseSort();
				break;

			// 素材ソート画面
			case (int)POWERUP_SEQ.MATERIAL_SORT:
				UpdatePowerUpMaterialSort();
				break;

			// ベース確認画面の誓言バージョン
			case (int)POWERUP_SEQ.BASE_CHECK_PARAM:
				UpdatePowerUpBaseCheckParam();
				break;

			// ベース選択画面
			case (int)POWERUP_SEQ.BASE_SELECT:
				UpdatePowerUpBaseSelect();
				break;
		}
	}

	/// <summary>
	/// ダイバーアイコンの一覧表示用の区切り位置計算
	/// </summary>
	/// <returns>The position.</returns>
	/// <param name="num">Number.</param>
	private Vector3 listPos(int num)
	{
		// Example with 5 columns: num 7 gives column 2 and row 1, so the position is (2*120 - 256,
		// 1*(-150) - 80) = (-16, -230).
		int x = num % grid_x;
		int y = num / grid_x;
		return new Vector3(x * grid_dx + grid_sx, y * grid_dy + grid_sy, 0);
	}

	/// <summary>
	/// ダイバーアイコンの解放
	/// </summary>
	private void releaseDiverList()
	{
		// Destroys every icon and empties divers. This must run before a list is rebuilt, because
		// the material callback reuses any icon already stored at an index.
		for (int i = 0; i < divers.Count; ++i)
		{
			Destroy(divers[i]);
		}
		divers.Clear();
	}

	/// <summary>
	/// ダイバーの売却フラグ判定
	/// </summary>
	/// <returns>売却可能なら true を返す</returns>
	/// <param name="diverIndex">ダイバーのデータインデックス</param>
	private bool IsSell(int diverIndex)
	{
		// True only when the diver is unlocked and its master data has sell_flag above 0. A
		// DiverID missing from DiverSets counts as not sellable, which also makes the icon
		// unusable as material.
		var diver = SaveData.GetDiverInfoIndex(diverIndex);
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
			return !diver.bLock && (diver_data.sell_flag > 0);
		}
		return false;
	}

	/// <summary>
	/// ダイバー情報を配置
	/// </summary>
	/// <param name="listView">リストの親</param>
	/// <param name="diverIndex">ダイバーのデータインデックス</param>
	/// <param name="index">ソート順で配置した場合のインデックス</param>
	/// <param name="offsetIndex">タップした時に返却されるインデックスに加算するオフセット値</param>
	/// <param name="bBase">true の場合、ベースを選択する画面なので、素材として選択不可状態にする & select num不要</param>
	private GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex, bool bBase)
	{
		// Builds one list icon, wires its tap and long-tap callbacks, and decides whether it is
		// greyed out. It also sets the selection number and bonus mark and grows the scroll
		// content to reach it. It returns null, and adds nothing, when the DiverID is missing from
		// master data.
		SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(diverIndex);

		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return null;
		}

		GameObject UIIconP = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon iconP = UIIconP.GetComponent<MenuFaceIcon>();
		ButtonObject buttonP = UIIconP.GetComponent<ButtonObject>();
		if (buttonP != null)
		{
			// The param is offset plus list position. With offset 2 on base select, position 5
			// sends 7, and selectCallback subtracts the offset to get diversID[5] back.
			buttonP.callBackParam = offsetIndex + index;
			buttonP.callBack = selectCallback;
			buttonP.callBackTap = selectCallbackTap;
		}
		iconP.Position(pos);
		iconP.SetFaceIconUserID(diverIndex);
		iconP.ChangeSubDispSortID((int)(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType));
		iconP.SetActiveUse(MenuUtil.CheckPartyAll(diverIndex));
		iconP.SetActiveNew(SaveData.CheckNewDiverIndex(diverIndex));
		// ダイバーのリーダー表示
		if (MenuUtil.IsLeaderDiver(diverIndex))
		{
			iconP.SetActiveUse(true);
		}

		// Every rule below can only grey the icon out. The rules are checked in order and none of
		// them clears an earlier result, except the over-dive card and parameter category checks.
		bool bNotUse = false;

		// On base select, a diver is greyed out when IsSelectableForBase rejects it for the active
		// tab or when it is not in the base category.
		if (bBase)
		{
			if (!IsSelectableForBase(diverIndex))
			{
				bNotUse = true;
			}

			if (!MenuUtil.isDiverCategory(diver.DiverID, (int)DiversData.DiverData.Category.BASE))
			{
				bNotUse = true;
			}
		}
		else
		{
			// 素材編成でベースの場合、使用不可
			if (baseIndex == index)
			{
				iconP.SetActiveBaseIcon(true);
				bNotUse = true;
			}

			// 編成にいる場合は、使用不可
			if (MenuUtil.CheckPartyAll(diverIndex))
			{
				bNotUse = true;
			}

			// 編成リーダーの場合は、使用不可
			if (MenuUtil.IsLeaderDiver(diverIndex))
			{
				bNotUse = true;
			}

			// Normal mode accepts only material-category divers. When the base has maximum level
			// and skill, everything starts greyed and only the base's over-dive card divers are
			// enabled again, each one found being added to sameMaterial.
			if (!isParamMode)
			{
				if (!MenuUtil.isDiverCategory(diver.DiverID, material_category))
				{
					bNotUse = true;
				}

				// 全てのパラメータの上限状態かどうか
				if (isBaseMaxLeveAndlSkill)
				{
					bNotUse = true;
					var ownerDaiberInfo = SaveData.GetDiverInfoIndex(getDiversID());
					var ownerDiberData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[ownerDaiberInfo.DiverID];							
					if (ownerDiberData.overlap_reinforce_card_ids != null)
					{
						// 覚醒素材ダイバーを取得し素材に選択可に
						foreach(var overlap_reinforce_card_ids in ownerDiberData.overlap_reinforce_card_ids)
						{
							if (overlap_reinforce_card_ids == diver.DiverID){
								bNotUse = false;
								sameMaterial.Add (diverIndex);
								break;
							}
						}
					}

					if( baseIndex == index )
					{
						bNotUse = true;
					}
				}
			} 
			else 
			{
				// Parameter mode uses bBase to hide the selection number. Everything starts
				// greyed, parameter-category divers are enabled again, and they are greyed again
				// if the base has no promotions left.
				bNotUse = true;
				bBase = true;

				// パラメータ型はアイコンの●を消す
				if (MenuUtil.isParamCategory(diver.DiverID))
				{
					bNotUse = false;
					bBase = false;
					iconP.SetActiveBaseIcon(false);
				}

				// パラメータが全て上限だったら
				if (isBaseParamLimitZero)
				{
					bNotUse = true;
				}
			}

			// Greyed out when the current selection already costs more than the money held, or
			// when IsDiverMoneyOver reports that adding this diver would exceed it (it also
			// returns true for a diver already selected).
			if( materialsPrice > SaveData.Data.Money )
			{
				bNotUse = true;
			}

			// 編成ダイバーの所持金が空とかだったら選択不可にしちゃう
			if (IsDiverMoneyOver(diverIndex))
			{
				bNotUse = true;
			}

			if(!IsSell(diverIndex))
			{
				bNotUse = true;
			}
		}

		if (bNotUse)
		{
			iconP.SetActiveNotUse(true);
		}
		else
		{
			iconP.SetActiveNotUse(false);
		}

		// Base-style icons (base select, or non-parameter divers in parameter mode) get no
		// selection number.
		if(!bBase)
		{
			SetSelectNum(UIIconP, index);
		}

		// Bonus mark: the server-reported bonus material when there is one. Otherwise any other
		// diver with the base's DiverID gets the mark. Parameter mode and base select show no
		// mark.
		bool bBonus = false;
		if (!isParamMode)
		{
			if (!bBase)
			{
				// サーバから取ってきた特別素材を使用
				if (bonusMaterialIndex >= 0)
				{
					if (diverIndex == bonusMaterialIndex)
					{
						bBonus = true;
					}
				}
				else if (baseIndex >= 0 && getDiversID() != diverIndex && baseDiverID == diver.DiverID)
				{
					// サーバからの同族素材リストがない場合は見た目だけ同族とする
					bBonus = true;
				}
			}
		}
		iconP.SetActiveBonus(bBonus);

		// ロック表示
		iconP.SetActiveLock(diver.bLock);
		// ダイバーの index を保持しておく
		iconP.DiverFindIndex = diverIndex;

		divers.Add(UIIconP);

		// Content height covers the lowest icon plus half a row and a margin. An icon at y -230
		// gives 230 + (10 + 150/2) = 315.
		int vpos = Mathf.Abs((int)(pos.y));
		int dheight = materials_max + Mathf.Abs((int)(grid_dy) / 2);
		widget.SetDimensions(600, vpos + dheight);
		scrollView.UpdateScrollbars(true);

		return UIIconP;
	}

	/// <summary>
	/// ベース選択画面初期化
	/// </summary>
	private void InitPowerUpBaseSelect()
	{
		// Returns until the base-select sub menu is active, so Update calls this again on later
		// frames. SubSeq moves to 1 only once the whole screen is built.
		if (!isScreen("base_select"))
		{
			return;
		}

		// The diver select screen lives as a sibling clone, and its scroll view, grid and widget
		// are used here for the list.
		GameObject objs = gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect diverSelectMenu = objs.GetComponent<MenuDiverSelect>();
		Menu.MenuSubRoot.showItemResources(-365f);

		// スクロールビュー
		GameObject scrollViewObj = diverSelectMenu.getScrollViewObject();
		GameObject scrollGridObj = diverSelectMenu.getScrollGridObject();
		widget = diverSelectMenu.getWidget();
		scrollView = diverSelectMenu.getScrollView();

		// Title 表示
		var diverType = SaveData.Data.bSwitchPramTab ? MenuDiverType.PARAM : MenuDiverType.EXPAND;
		diverSelectMenu.setPageTitle(diverType);

		diverSelectMenu.setSortButton(selectCallback, 1);
		diverSelectMenu.setBackButton(selectCallback, 0);

		// ロゴ切り替え
		MenuUtil.Active(objs, "title/title_bg/title_logo_base", !SaveData.Data.bSwitchPramTab);
		MenuUtil.Active(objs, "title/title_bg/title_logo_param", SaveData.Data.bSwitchPramTab);
	
		// Entering base select drops the base and every material, because a new base makes the
		// earlier choices invalid.
		baseIndex = -1;
		diversID.Clear();

		materials.Clear();
		materials_id.Clear();
		
		// 一回リリースする
		releaseDiverList();
		materialDiverInventoryIds.Clear();

		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);

		// ソートメッセージ表示 切り替え
		diverSelectMenu.showSortNoneMessage(diversID.Count <= 0);

		// 素材候補(青で表示するダイバー一色のインデックス)
		diversParam.Clear();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

		sameMaterial.Clear();

		ScrollViewController svC = scrollViewObj.GetComponent<ScrollViewController>();
		// The scroll controller builds the first 20 icons through the callback. diverListCount
		// restarts at 0 because the base callback uses it as the list position.
		svC.firstSetNum = 20;
		diverListCount = 0;

		// ボーナス計算
		checkBonusMaterial();

		svC.CreateListStart(scrollGridObj, diversID.Count, callbackCreateDiverListBaseSelect, listPos);
	
		GameObject diverProfileGameObject = UnityEngine.GameObject.Find("menu_sub_root/scroll_side");
		if(diverProfileGameObject != null )
		{
			DiverProfileScroller profileScroller = diverProfileGameObject.GetComponent<DiverProfileScroller>();
			profileScroller.CreateList(diversID);
		}

		materials.Clear();
		materials_id.Clear();
		
		diverSelectMenu.setSortTitle();

		// A new base must confirm the level-cap warning again.
		bLevelMaxSkillUpPopOFF = false;

		++SubSeq;
	}

	/// <summary>
	/// ダイバー一覧作成スタートコールバック
	/// </summary>
	/// <returns>The create diver list base select.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="index">Index.</param>
	private GameObject callbackCreateDiverListBaseSelect(GameObject parent, int index)
	{
		// Takes the data position from diverListCount and not from index, so the calls must arrive
		// in list order. index still chooses the grid cell.
		if (diversID.Count > 0)
		{
			GameObject obj = setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, (int)POWERUP_SEQ.BASE_SELECT + 2, true);
			++diverListCount;

			return obj;
		}

		return null;
	}
	
	/// <summary>
	/// ベース選択画面更新
	/// </summary>
	private void UpdatePowerUpBaseSelect()
	{
		// Step 0 builds the screen and step 1 is idle. Taps and the sort callback change screens
		// from step 1.
		switch (SubSeq)
		{
			case 0:
				InitPowerUpBaseSelect();
				break;
			case 1:
				break;
		}
	}

	/// <summary>
	/// ベース確認画面初期化
	/// </summary>
	private void InitPowerUpBaseCheck()
	{
		// A base is needed, either as a list position or as an inventory ID. Without one, the init
		// returns and Update tries again on the next frame.
		if (baseIndex < 0 && baseIndex_BackInventoryID < 0)
		{
			return;
		}

		if (!isScreen("base_check"))
		{
			return;
		}

		var diver = SaveData.GetDiverInfoIndex(getDiversID());

		// materials is rebuilt from the inventory IDs first, because diversID may have been
		// refilled or re-sorted since the selection was made.
		setMaterialInventoryToMaterials();

		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}

		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		GameObject objs = gameObject.transform.Find("../powerup_check(Clone)").gameObject;

		Menu.MenuSubRoot.showItemResources(-420f);

		// Snapshot of the base before synthesis. The effect later shows its gains as differences
		// from this copy.
		prd_dinfo_src.Copy(diver);

		ButtonObject btn;

		btn = objs.transform.Find("btn_back").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			// Back sends BASE_CHECK, OK sends BASE_CHECK + 1, the switch sends BASE_CHECK_PARAM,
			// the base icon sends BASE_CHECK + 2, and the material slots send BASE_CHECK + 3 +
			// slot.
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		btn = objs.transform.Find("btn_ok").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.BASE_CHECK + 1);
			btn.callBack = selectCallback;
		}

		// 配置トーグル変更
		btn = objs.transform.Find("btn_switch").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK_PARAM;
			btn.callBack = selectCallback;
		}

		MenuUtil.SpriteName(objs, "faceicon_pos/icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));

		var cell = NGUITools.AddChild(objs.transform.FindChild("faceicon_pos/local").gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		cell.GetComponent<MenuDiverInfo>().initWithDiverInfo(diver);
		cell.GetComponent<MenuDiverInfo>().setMiniMode();
		btn = cell.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBack = selectCallback;
            btn.callBackTap = selectCallbackTap;
			btn.callBackParam = (int)(POWERUP_SEQ.BASE_CHECK + 2);
		}
		
		// All gains restart from 0 because they are summed again from the current selection below.
		now_exp  = diver.Exp;
		now_lev = diver.Level;
		add_exp = 0;
		add_hp = 0;
		add_atk = 0;
		add_rec = 0;
		add_lev = 0;
		price = 0;
		skillup_rate = 0;
		add_overlap = 0;
		add_max_level = 0;
		// ここは動きが通常の合成枠になるので合成済みフラグをACTIVEな
		if (isParamMode)
		{
			isParamMode = false;
		}

		// BASE_CHECK || BASE_CHECK_PARAM 共通処理
		materials_id.Clear();
		List<int> _materials_id = new List<int>();	// 素材DiverIDではない
		// Draws all 10 slots. The first materialDiverInventoryIds.Count slots show the chosen
		// divers in tap order and the rest are hidden. For each chosen material the price,
		// experience and skill-up chance of its estimate are added.
		for (int i = 0; i < materials_max; ++i)
		{
			if (i < materialDiverInventoryIds.Count)
			{
				// 編成からインベントリインデックスを取り出す
				int diver_index = SaveData.DiverInventoryIdToDiverId(materialDiverInventoryIds[i]);
				
				// ワールド上の素材ダイバー候補インデックスではない
				setMaterialFaceIcon_InventoryId(objs, i, materialDiverInventoryIds[i], true);

				// Each estimate is followed at once by reading ExpResult, which pairs every result
				// with its own material.
				SingletonMonoBehaviour<ServerClientDB>.Instance.EStimateExpRainforceInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds[i]);
				
				_materials_id.Add(diver_index);
				
				price += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
				add_exp += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				skillup_rate += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.skillUpRate;
			}
			else
			{
				setMaterialFaceIcon(objs, i, -1, false);
			}
		}

		// The bonus estimate for the whole selection yields a multiplier and the bonus flags. For
		// example, 400 summed experience with rate 1.5 becomes 600.
		SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonusInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds);
		add_exp = (int)(add_exp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);

		// Up to two bonus labels are filled in order: same-kind first, then one leader bonus. With
		// only a type-2 leader bonus, bonus_A shows pr_bonus_c_txt and bonus_B is hidden.
		string[] bonus_txt = {"set_bonus/bonus_A","set_bonus/bonus_B"};
		int bonus_cnt = 0;
		if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
		{
			//同族補正
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_a_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_rate));
			++bonus_cnt;
		}
		if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID == 1)
		{
			//リーダー補正(同系)
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_b_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate));
			++bonus_cnt;
		}
		else if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID == 2)
		{
			//リーダー補正(属性)
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_c_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate));
			++bonus_cnt;
		}
		// 表示OFF
		for (int i = bonus_cnt; i < 2; ++i) 
		{
			MenuUtil.Active (objs, bonus_txt [i], false);
		}

		// Skill-up chances from several materials are summed, so three materials at 40% each give
		// 120, shown as 100.
		if (skillup_rate > 100)
		{
			skillup_rate = 100;
		}

		// MaxLevelのEXP計算だとNull扱いになる対応（強化ボタンのOnClickで強化ができなくなる。のCLient部の修正）
		if (isMaxLevel(getDiversID()) == false)
		{
			SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), add_exp);
			base_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.baseExp;
			next_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;
			SaveData.DiverInfo infoAfter = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.infoEstimate;
			// Stat gains are the estimated post-synthesis values minus the current ones, e.g. hp
			// 1200 estimated against 1000 now gives +200.
			add_hp = infoAfter.hp - diver.hp;
			add_atk = infoAfter.atk - diver.atk;
			add_rec = infoAfter.heal - diver.heal;
			add_lev = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.upLevel;
			add_overlap = CalculateDiverOverlapCount();
		}
		else
		{
			base_exp = -1;
			next_exp = 0;
			add_hp = 0;
			add_atk = 0;
			add_rec = 0;
			add_lev = 0;
			add_overlap = CalculateDiverOverlapCount();
		}

		// A maxed skill cannot rise, so the chance is hidden.
		if (isSkillMaxLevel(getDiversID()))
		{
			skillup_rate = 0;
		}

		MenuUtil.LabelText(objs, "material_select/msg_tap_here/message", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_text"), false);
		// The "tap here" hint shows only while the selection gives no experience.
		MenuUtil.Active(objs, "material_select/msg_tap_here", add_exp > 0 ? false : true);
		setBaseWindow(objs, baseIndex, false);

		// A price above 0 means materials are chosen, so the cost and the OK button appear. The
		// grey overlay marks OK when the price exceeds the money held below maximum level. The OK
		// handler checks the money again.
		if (price > 0)
		{
			MenuUtil.LabelText(objs, "btn_ok/gousei_price", price.ToString(), false);
			MenuUtil.Active(objs, "btn_ok/gousei_price", true);
			MenuUtil.Active(objs, "btn_ok/gousei_txt", true);
			MenuUtil.Active(objs, "btn_ok/coin_icon", true);

			MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat", true);

			MenuUtil.Active(objs, "material_select/get_exp", true);
			if (price > SaveData.Data.Money)
			{
				if (isMaxLevel(getDiversID()) == false)
				{
					MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", true);
				}
			}
		}
		else
		{
			MenuUtil.Active(objs, "btn_ok/gousei_price", false);
			MenuUtil.Active(objs, "btn_ok/gousei_txt", false);
			MenuUtil.Active(objs, "btn_ok/coin_icon", false);

			MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat", false);

			MenuUtil.Active(objs, "material_select/get_exp", false);
		}

		MenuUtil.LabelText(objs, "material_select/get_exp", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_get_exp") + add_exp.ToString(), false);
		
		// sameMaterial is kept only while the base has maximum level and skill. Otherwise it is
		// emptied for the next list build.
		if (!isBaseMaxLeveAndlSkill)
		{
			sameMaterial.Clear ();
		}

		// After a synthesis, over-dive skills it released are announced once here, and the fields
		// are reset so the popup does not show again.
		if(this.releaseOverDiveSkillId.Count > 0 || isCustomSkillRelease)
		{
			var popup = Menu.MenuSubRoot.OpenGetOverDiveSkillPopup();
			if(popup != null)
			{
				popup.Initialize(this.releaseOverDiveSkillId, isCustomSkillRelease, () => 
				{
					Menu.MenuSubRoot.ClosePopup();
				});
				this.releaseOverDiveSkillId = new List<int>();
				this.isCustomSkillRelease = false;
			}
		}
		
		++SubSeq;
	}


	/// <summary>
	/// ベース確認 パラメータ画面初期化
	/// </summary>
	private void InitPowerUpBaseCheckParam()
	{
		// Parameter version of the check screen. It fills the slots from materials indexing
		// diversParam, sums the stats of each material and its param_promote_coin price, and shows
		// how many promotions remain. It turns isParamMode on before the base window is drawn.
		if (baseIndex < 0 && baseIndex_BackInventoryID < 0)
		{
			return;
		}
		
		if (!isScreen("base_check_param"))
		{
			return;
		}
		
		var diver = SaveData.GetDiverInfoIndex(getDiversID());
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}
		
		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		GameObject objs = gameObject.transform.Find("../powerup_check_param(Clone)").gameObject;
		
		Menu.MenuSubRoot.showItemResources(-420f);
		
		prd_dinfo_src.Copy(diver);
		
		ButtonObject btn;
		
		btn = objs.transform.Find("btn_back").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			// Back sends BASE_CHECK_PARAM + 2, which goes to base select with the parameter tab
			// on. The switch sends + 1 to return to the normal check screen.
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK_PARAM+2;
			btn.callBack = selectCallback;
			btn.enableBack();
		}
		
		btn = objs.transform.Find("btn_ok").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.BASE_CHECK + 1);
			btn.callBack = selectCallback;
		}
		
		// 配置トーグル変更
		btn = objs.transform.Find("btn_switch").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK_PARAM+1;
			btn.callBack = selectCallback;
		}
		
		MenuUtil.SpriteName(objs, "faceicon_pos/icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
		
		var cell = NGUITools.AddChild(objs.transform.FindChild("faceicon_pos/local").gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		cell.SendMessage("initWithDiverInfo", diver);
		cell.SendMessage("setMiniMode");
		btn = cell.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBack = selectCallback;
            btn.callBackTap = selectCallbackTap;
			btn.callBackParam = (int)(POWERUP_SEQ.BASE_CHECK + 2);
		}
		
		now_exp  = diver.Exp;
		now_lev = diver.Level;
		add_exp = 0;
		add_hp = 0;
		add_atk = 0;
		add_rec = 0;
		add_lev = 0;
		price = 0;
		skillup_rate = 0;
		add_overlap = 0;
		// Reset so that a stale negative value from an earlier selection cannot hide the buttons
		// before setBaseWindow computes it again.
		promote_limit = 99;
		// ここは動きがパラメータ素材枠になるので合成済みフラグをINACTIVEな
		if (!isParamMode)
		{
			// Set before the slots and the base window are drawn, because both branch on parameter
			// mode.
			isParamMode = true;
		}
		
		// BASE_CHECK || BASE_CHECK_PARAM 共通処理
		List<int> _materials_id = new List<int>();
		for (int i = 0; i < materials_max; ++i)
		{
			if (i < materials.Count)
			{
				setMaterialFaceIcon(objs, i, materials[i], true);
				// In parameter mode each material is estimated by diver data index through
				// diversParam, and not by inventory ID.
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diversParam[materials[i]]);
				_materials_id.Add(diversParam[materials[i]]);
				add_exp += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				skillup_rate += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.skillUpRate;
			}
			else
			{
				setMaterialFaceIcon(objs, i, -1, false);
			}
		}
		
		SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonus(getDiversID(), _materials_id);
		add_exp = (int)(add_exp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);
		
		string[] bonus_txt = {"set_bonus/bonus_A","set_bonus/bonus_B"};
		int bonus_cnt = 0;
		if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
		{
			//同族補正
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_a_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_rate));
			++bonus_cnt;
		}
		if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID == 1)
		{
			//リーダー補正(同系)
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_b_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate));
			++bonus_cnt;
		}
		else if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID == 2)
		{
			//リーダー補正(属性)
			MenuUtil.Active (objs, bonus_txt [bonus_cnt], true);
			MenuUtil.LabelText (objs, bonus_txt [bonus_cnt],
				string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_bonus_c_txt"), SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.fiveID_rate));
			++bonus_cnt;
		}
		// 表示OFF
		for (int i = bonus_cnt; i < 2; ++i) 
		{
			MenuUtil.Active (objs, bonus_txt [i], false);
		}
		
		if (skillup_rate > 100)
		{
			skillup_rate = 100;
		}
		
		// Unlike the normal screen, the experience estimate runs here without a maximum-level
		// check.
		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), add_exp);
		base_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.baseExp;
		next_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;
		DiversData.DiverData _diver_data = null;
		SaveData.DiverInfo _diver;

		// Parameter materials add their own stats, e.g. two materials with hp 50 and 70 give
		// add_hp 120. Their param_promote_coin values are summed into the price.
		foreach (int index in materials)
		{
			_diver = SaveData.GetDiverInfoIndex(diversParam[index]);
			_diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_diver.DiverID];
			add_hp += _diver.hp;
			add_atk += _diver.atk;
			add_rec += _diver.heal;
			price += _diver_data.param_promote_coin;
		}

		add_overlap = CalculateDiverOverlapCount();
		if (isSkillMaxLevel(getDiversID()))
		{
			skillup_rate = 0;
		}
		
		MenuUtil.LabelText(objs, "material_select/msg_tap_here/message", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_param_text"), false);
		MenuUtil.Active(objs, "material_select/msg_tap_here", add_exp > 0 ? false : true);
		
		setBaseWindow(objs, baseIndex, false);
		
		if (price > 0)
		{
			MenuUtil.LabelText(objs, "btn_ok/gousei_price", price.ToString(), false);
			MenuUtil.Active(objs, "btn_ok/gousei_price", true);
			MenuUtil.Active(objs, "btn_ok/gousei_txt", true);
			MenuUtil.Active(objs, "btn_ok/coin_icon", true);
			
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat", true);
			
			MenuUtil.Active(objs, "material_select/get_exp", true);
			if (price > SaveData.Data.Money)
			{
				if (isMaxLevel(getDiversID()) == false)
				{
					MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", true);
				}
			}
		}
		else
		{
			MenuUtil.Active(objs, "btn_ok/gousei_price", false);
			MenuUtil.Active(objs, "btn_ok/gousei_txt", false);
			MenuUtil.Active(objs, "btn_ok/coin_icon", false);
			
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat", false);
			
			MenuUtil.Active(objs, "material_select/get_exp", false);
		}
		
		// Parameter synthesis shows no experience gain, so the label is hidden after the price
		// branch.
		MenuUtil.Active(objs, "material_select/get_exp", false);
		MenuUtil.LabelText(objs, "material_select/get_exp", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_get_exp") + add_exp.ToString(), false);
		
		// When more materials are chosen than promotions remain, the cost and OK visuals are
		// hidden, even if the price is positive.
		if (promote_limit < 0)
		{
			MenuUtil.Active(objs, "btn_ok/gousei_price", false);
			MenuUtil.Active(objs, "btn_ok/gousei_txt", false);
			MenuUtil.Active(objs, "btn_ok/coin_icon", false);
			
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat_gray", false);
			MenuUtil.Active(objs, "btn_ok/btn_ok_mat", false);
		}
		
		++SubSeq;
	}
	
	/// <summary>
	/// Fills the base window from the current base and the add_* fields. bResult hides the "+gain"
	/// labels on the result screen. It also clamps add_overlap, sets add_max_level and
	/// promote_limit, and stores baseDiverID, so the callers read those fields after this call.
	/// </summary>
	private void setBaseWindow(GameObject parent, int baseIndex, bool bResult)
	{
		var diver = SaveData.GetDiverInfoIndex(getDiversID());
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}

		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		GameObject objs = parent.transform.Find("base_select_window").gameObject;

		// セルサイズおけなので共通枠化
		MenuValueDisp.Init(objs, null, "level", "level_max", now_lev, (diver.diver_max_level + diver.diver_max_level_over), "level_title", 0, false, false, null);

		SetParamText (objs, "level_add", "+", add_lev, bResult ? false : true);

		// Experience still needed after the selection. With next 200, current 150 and +30 it shows
		// 20. If a level is gained, or nothing is left, the zero text is shown.
		int _next_exp = next_exp - (now_exp + add_exp);

		if (add_lev == 0 && _next_exp > 0)
		{
			MenuUtil.LabelText(objs, "level_next", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_next") + _next_exp.ToString(), false);
		}
		else
		{
			MenuUtil.LabelText(objs, "level_next", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_next_zero"), false);
		}

		MenuUtil.LabelText(objs, "overlap_value", diver.overlap_count.ToString(), false);

		if (isParamMode)
		{
			// Promotions left minus the chosen materials, e.g. limit 5, used 2 and 1 material
			// leaves 2. A negative result is shown as 0.
			promote_limit = diver_data.param_promote_limit_count - diver.diver_param_promote_count;
			promote_limit = promote_limit - materials.Count;
			if (promote_limit < 0)
			{
				MenuUtil.LabelText(objs, "limit_count", "0", false);
			}
			else
			{
				MenuUtil.LabelText(objs, "limit_count", promote_limit.ToString(), false);
			}
			MenuUtil.LabelText(objs, "hp_param_value", string.Format("+{0}", diver.diver_life_promote.ToString()), false);
			MenuUtil.LabelText(objs, "atk_param_value", string.Format("+{0}", diver.diver_attack_promote.ToString()), false);
			MenuUtil.LabelText(objs, "rec_param_value", string.Format("+{0}", diver.diver_heal_promote.ToString()), false);

			// In parameter mode the base value is shown without the promoted part, which is shown
			// on its own, e.g. hp 1300 with promote 100 shows 1200 and +100.
			MenuUtil.LabelText(objs, "hp_value", (diver.hp - diver.diver_life_promote).ToString(), false);
			MenuUtil.LabelText(objs, "atk_value", (diver.atk - diver.diver_attack_promote).ToString(), false);
			MenuUtil.LabelText(objs, "rec_value", (diver.heal - diver.diver_heal_promote).ToString(), false);

		}
		else
		{
			MenuUtil.LabelText(objs, "hp_value", diver.hp.ToString(), false);
			MenuUtil.LabelText(objs, "atk_value", diver.atk.ToString(), false);
			MenuUtil.LabelText(objs, "rec_value", diver.heal.ToString(), false);
		}

		// Negative estimated differences are shown as +0.
		SetParamText (objs, "hp_add", "+", Mathf.Max(0, add_hp), bResult ? false : true);
		SetParamText (objs, "atk_add", "+", Mathf.Max(0, add_atk), bResult ? false : true);
		SetParamText (objs, "rec_add", "+", Mathf.Max(0, add_rec), bResult ? false : true);

		// 個数以上加算がおかしくなるのでチェック
		if (diver.overlap_count == diver_data.overlap_reinforce_limit_count)
		{
			add_overlap = 0;
		}
		else if (diver.overlap_count + add_overlap >= diver_data.overlap_reinforce_limit_count)
		{
			add_overlap = diver_data.overlap_reinforce_limit_count - diver.overlap_count;
		}
		MenuUtil.Active(objs, "level_next", isParamMode ? false : true);
		MenuUtil.Active(objs, "level_add", isParamMode ? false : true);
		SetParamText (objs, "overlap_add", "+", add_overlap, isParamMode ? false : true);
		// Extra maximum levels are half the over-dive total, rounded down and capped by
		// diver_max_level_over_limit, minus what is already unlocked. Overlap 3, +2, limit 5 and
		// unlocked 1 gives min(2, 5) - 1 = 1.
		add_max_level = CalculateDiverAddMaxLevelCount(diver, add_overlap);
		SetParamText (objs, "level_max_add", "+", add_max_level, isParamMode ? false : true);
		MenuUtil.Active (objs, "level_max_add", isParamMode ? false : true);

		// スキル
		if (diver_data.skill_id > 0)
		{
			// Only divers with a skill show its name, level and skill-up chance. The others show
			// the no-skill text and hide those fields.
			int skill_lv = diver.SkillLevel;
			SkillsData.SkillData skill_d = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[diver_data.skill_id];
			
			MenuUtil.LabelText(objs, "skill_name", skill_d.name, false);
			MenuValueDisp.Init(objs, null, "skill_lv_value", "skill_lv_value_max", skill_lv, skill_d.max_lv, "skill_lv_title", 0, false, false, null);

			if (skillup_rate > 0)
			{
				MenuUtil.Active(objs, "skill_levelup_logo", true);
				MenuUtil.Active(objs, "skill_levelup_value", true);
				MenuUtil.LabelText(objs, "skill_levelup_value", skillup_rate.ToString() + "%", false);
			}
			else
			{
				MenuUtil.Active(objs, "skill_levelup_logo", false);
				MenuUtil.Active(objs, "skill_levelup_value", false);
			}
		}
		else
		{
			MenuUtil.LabelText(objs, "skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_skill_no_name"), false);
			MenuUtil.Active(objs, "skill_lv_value", false);
			MenuUtil.Active(objs, "skill_levelup_logo", false);
			MenuUtil.Active(objs, "skill_levelup_value", false);
		}
		
		// Main gauge is the progress through the current level, and the add gauge is the progress
		// after the gain. Base 100, next 200, now 150 and +30 give 0.5 and 0.8. A level-up or
		// maximum level fills the add gauge.
		if (base_exp < 0)
		{
			MenuUtil.Gauge(objs, "exp_gauge/exp_gauge_main", 1.0f);
		}
		else
		{
			MenuUtil.Gauge(objs, "exp_gauge/exp_gauge_main", (float)(now_exp - base_exp) / (float)(next_exp - base_exp));
		}

		if (add_lev > 0 || base_exp < 0)
		{
			MenuUtil.Gauge(objs, "exp_gauge/exp_gauge_add", 1.0f);
		}
		else
		{
			MenuUtil.Gauge(objs, "exp_gauge/exp_gauge_add", (float)(now_exp + add_exp - base_exp) / (float)(next_exp - base_exp));
		}

		// Stored here so that the bonus check and CalculateDiverOverlapCount use the base shown on
		// screen.
		baseDiverID = diver.DiverID;
	}

	/// <summary>
	/// ダイバーの限界突破ポイントの手入力を計算
	/// </summary>
	/// <returns>The diver overlap count.</returns>
	private int CalculateDiverOverlapCount()
	{
		// Sums the over-dive points of the chosen materials whose DiverID is one of the base's
		// over-dive cards. Each counts as its overlap_count but at least 1, so materials with
		// overlap 0 and 3 give 1 + 3 = 4. Without a base DiverID it returns 0.
		int result = 0;
		if (this.baseDiverID == 0)
		{
			return result;
		}
		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];
		foreach (var id in this.materialDiverInventoryIds)
		{
			var diverInfo = SaveData.GetDiverInfoDiverInventoryId(id);
			foreach (var limitCardId in diver_data.overlap_reinforce_card_ids)
			{
				if (diverInfo.DiverID == limitCardId)
				{
					result = result + Mathf.Clamp(diverInfo.overlap_count, 1, diverInfo.overlap_count);
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// さらに解放できるダイバーの最大レベルの数を計算
	/// </summary>
	/// <param name="diverInfo">Diver info.</param>
	/// <param name="addOverDiveCount">Add over dive count.</param>
	private int CalculateDiverAddMaxLevelCount(SaveData.DiverInfo diverInfo, int addOverDiveCount)
	{
		// ダイバーの最大の解放値
		int _val = Mathf.Min(Mathf.FloorToInt((diverInfo.overlap_count + addOverDiveCount) / 2), diverInfo.diver_max_level_over_limit);
		// 差分
		return _val - diverInfo.diver_max_level_over;
	}

	/// <summary>
	/// Writes prefix + value into the named label and shows or hides it.
	/// </summary>
	private void SetParamText(GameObject obj, string name, string prefix, int param, bool bdisp)
	{
		MenuUtil.LabelText(obj, name, prefix + param.ToString(), false);
		MenuUtil.Active(obj, name, bdisp);
	}

	/// <summary>
	/// Draws material slot index from an inventory ID. It wires the slot tap to BASE_CHECK + 3 +
	/// index, shows or hides the slot, and, for an ID other than -1, adds a mini info icon whose
	/// own collider and button are turned off so that taps reach the slot.
	/// </summary>
	private void setMaterialFaceIcon_InventoryId(GameObject obj, int index, int inventoryId, bool active)
	{
		// search root
		string s = string.Format("material_select/faceicon_tree/faceicon_connect_{0}", index + 1);
		
		ButtonObject btn = obj.transform.Find(s).gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			// Slot numbers start at 0 here, but the object names start at 1, so slot 0 is
			// faceicon_connect_1.
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK + 3 + index;
			btn.callBack = selectCallback;
			btn.callBackTap = selectCallbackTap;
		}
		
		// active none
		MenuUtil.Active(obj, s + "/faceicon_for_list", active);
		
		// id is none
		if (inventoryId == -1)
		{
			// -1 marks an empty slot: only the button wiring and hiding are done.
			return;
		}
		
		// editor
		SaveData.DiverInfo diver = null;
		if (!isParamMode)
		{
			diver = SaveData.GetDiverInfoIndex(SaveData.DiverInventoryIDToIndex(inventoryId));
		}
		else 
		{
			if (diversParam.Count <= 0)
			{
				return;
			}
			diver = SaveData.GetDiverInfoIndex(SaveData.DiverInventoryIDToIndex(inventoryId));
		}

		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}

		// The DiverID is recorded for each drawn slot. Callers clear materials_id before they draw
		// again.
		materials_id.Add(diver.DiverID);
		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		
		MenuUtil.SpriteName(obj, s + "/faceicon_for_list/icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
		
		var cell = NGUITools.AddChild(obj.transform.FindChild(s + "/faceicon_for_list").gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		
		var m = cell.GetComponent<MenuDiverInfo>();
		
		m.GetComponent<BoxCollider>().enabled = false;
		m.GetComponent<UIButton>().enabled = false;
		m.initWithDiverInfo(diver, 0, true);
		m.setMiniMode();
	}

	/// <summary>
	/// Same as setMaterialFaceIcon_InventoryId, but id is a position in diversID, or in diversParam
	/// in parameter mode. It is used for empty slots and for the parameter screen.
	/// </summary>
	private void setMaterialFaceIcon(GameObject obj, int index, int id, bool active)
	{
		// search root
		string s = string.Format("material_select/faceicon_tree/faceicon_connect_{0}", index + 1);
		
		ButtonObject btn = obj.transform.Find(s).gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)POWERUP_SEQ.BASE_CHECK + 3 + index;
			btn.callBack = selectCallback;
			btn.callBackTap = selectCallbackTap;
		}

		// active none
		MenuUtil.Active(obj, s + "/faceicon_for_list", active);

		// id is none
		if (id == -1)
		{
			return;
		}

		// editor
		SaveData.DiverInfo diver = null;
		if (!isParamMode)
		{
			diver = SaveData.GetDiverInfoIndex(diversID[id]);
		}
		else 
		{
			if (diversParam.Count <= 0)
			{
				return;
			}
			diver = SaveData.GetDiverInfoIndex(diversParam[id]);
		}
		
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}

		materials_id.Add (diver.DiverID);
		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];
		
		var cell = NGUITools.AddChild(obj.transform.FindChild(s + "/faceicon_for_list").gameObject, Resources.Load("menu/menu_diver/diver_info") as GameObject);
		var m = cell.GetComponent<MenuDiverInfo>();
		m.GetComponent<BoxCollider>().enabled = false;
		m.GetComponent<UIButton>().enabled = false;
		m.initWithDiverInfo(diver, 0, true);
		m.setMiniMode();
	}

	/// <summary>
	/// サーバクライアント強化関係の初期化
	/// </summary>
	private void initServerClientPowerUp()
	{
		// Sends the reinforce request when connected. Normal mode sends the selected inventory IDs
		// as they are, and parameter mode turns each diversParam entry into its inventory ID.
		// Buttons stay locked until waitServerClientPowerUp finishes or fails, and the step then
		// moves on.
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			int base_diver_invetory_id = SaveData.DiverIndexToInventoryID(getDiversID());
			List<int> material_diver_inventory_idList = new List<int>();
			if (!isParamMode)
			{
				for(int i = 0; i < materialDiverInventoryIds.Count; i++)
				{
					material_diver_inventory_idList.Add(materialDiverInventoryIds[i]);
				}
			}
			else 
			{
				for (int i = 0; i < materials.Count; ++i)
				{
					int ownnerId = SaveData.DiverIndexToInventoryID(diversParam[materials[i]]);
					material_diver_inventory_idList.Add(ownnerId);
				}
			}
			
			if(!isParamMode)
			{
				// Normal and parameter synthesis use different request types with the same
				// arguments: the base inventory ID and the material inventory IDs.
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_REINFORCE, base_diver_invetory_id, material_diver_inventory_idList);
			}
			else 
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DVVER_REINFORCE_PARAMETER, base_diver_invetory_id, material_diver_inventory_idList);
			}
		}
		
		Menu.Instance.WaitButtonLock(true);

		++SubSeq;
	}
	
	/// <summary>
	/// サーバクライアント強化関係の待機
	/// </summary>
	private void waitServerClientPowerUp()
	{
		// A success result moves on; an error result, which the server client has shown, returns to
		// the idle step 1 of the check screen.
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					Menu.Instance.WaitButtonLock(false);
					SubSeq = 1;
				}
				else
				{
					++SubSeq;
				}
			}
		}
		else
		{
			// Without a connection no request was sent, so the flow moves on to the effect at
			// once.
			++SubSeq;
		}
	}

	/// <summary>
	/// ベース確認画面更新
	/// </summary>
	private void UpdatePowerUpBaseCheck()
	{
		// Steps: 0 build, 1 idle until OK, 2 send the request, 3 wait for the reply, 4 unlock the
		// buttons and start the effect. An error sends the flow back to 1.
		switch (SubSeq)
		{
			case 0:
				InitPowerUpBaseCheck();
				break;
			case 1:	
				break;
			case 2:
				initServerClientPowerUp();
				break;
			case 3:
				waitServerClientPowerUp();
				break;
			case 4:
				Menu.Instance.WaitButtonLock(false);
				ChangeScreen("go_powerup");
				break;
		}
	}

	/// <summary>
	/// 素材選択画面初期化
	/// </summary>
	private void InitPowerUpMaterialSelect()
	{
		// Builds the material list, or reuses it, then maps the chosen inventory IDs back to list
		// positions and shows the totals. In parameter mode with no candidates it opens
		// NO_MATERIAL instead of moving to the idle step.
		if (!isScreen("material_select"))
		{
			return;
		}

		GameObject objs = gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;
		ButtonObject btn;

		btn = objs.transform.Find("btn_back").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)POWERUP_SEQ.MATERIAL_SELECT;
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		// OK and back both return to the check screen. Reset clears the selection and sort opens
		// the sort popup.
		btn = objs.transform.Find("btn_ok").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.MATERIAL_SELECT + 1);
			btn.callBack = selectCallback;
		}

		btn = objs.transform.Find("btn_reset").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.MATERIAL_SELECT + 2);
			btn.callBack = selectCallback;
		}

		btn = objs.transform.Find("btn_sort").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.MATERIAL_SELECT + 3);
			btn.callBack = selectCallback;
		}

		// ロゴ切り替え
		if (isParamMode)
		{
			MenuUtil.Active(objs, "title/title_bg/logo_img_1", false);
			MenuUtil.Active(objs, "title/title_bg/logo_img_2", true);
			// Parameter mode hides the sort button by making its panel transparent. The sort logic
			// itself works on diversID only.
			objs.transform.Find("btn_sort").gameObject.GetComponent<UIPanel>().alpha = 0;
		}
		else
		{
			MenuUtil.Active(objs, "title/title_bg/logo_img_1", true);
			MenuUtil.Active(objs, "title/title_bg/logo_img_2", false);
		}

		GameObject scr = objs.transform.Find("scroll_offset/scroll").gameObject;
		GameObject cont = scr.transform.Find("container").gameObject;
		widget = cont.GetComponent<UIWidget>();
		scrollView = scr.GetComponent<UIScrollView>();

		// The list is only rebuilt when the container is empty. Otherwise the icons in divers are
		// kept and reused by the callback.
		if (cont.transform.childCount == 0)
		{
			releaseDiverList();

            diversID.Clear();
            SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.RAINFORCE;
            SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
		}

        // 素材候補(青で表示するダイバー一色のインデックス)
        diversParam.Clear();
        SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);

		// インベントリIDから各ワールド上のインデックスを取り扱う
		materials.Clear();
		// Turns each chosen inventory ID into a diver index and records every list position
		// holding it, so the positions follow the current list order.
		foreach(var materialDiverInventoryId in materialDiverInventoryIds)
		{
			int _materialdiverId = SaveData.DiverInventoryIDToIndex(materialDiverInventoryId);
			if (!isParamMode)
			{
				// ワールド上での所持ダイバーを対象とする
				for (int j = 0; j < diversID.Count; ++j)
				{
					if (diversID[j] == _materialdiverId)
					{
						materials.Add(j);
					}
				}
			}
			else
			{
				for (int j = 0; j < diversParam.Count; ++j) 
				{
					if (diversParam[j] == _materialdiverId)
					{
						materials.Add(j);
					}
				}
			}
		}

		// ScrollList
		ScrollViewController svC = scrollView.GetComponent<ScrollViewController>();
		svC.firstSetNum = 20;
		diverListCount = 0;

		// 画面上部に素材で初期化
		if (!isParamMode)
		{
			checkBonusMaterial();
			// One extra entry for the blank release icon at position 0.
			svC.CreateListStart(cont, diversID.Count + 1, callbackCreateDiverListMaterialSelect, listPos);

			GameObject diverProfileGameObject = UnityEngine.GameObject.Find("menu_sub_root/scroll_side");
			if(diverProfileGameObject != null )
			{
				DiverProfileScroller profileScroller = diverProfileGameObject.GetComponent<DiverProfileScroller>();
				profileScroller.CreateList(diversID);
			}
		}
		else 
		{
			svC.CreateListStart(cont, diversParam.Count + 1, callbackCreateDiverListMaterialSelect, listPos);

			GameObject diverProfileGameObject = UnityEngine.GameObject.Find("menu_sub_root/scroll_side");
			if(diverProfileGameObject != null )
			{
				DiverProfileScroller profileScroller = diverProfileGameObject.GetComponent<DiverProfileScroller>();
				profileScroller.CreateList(diversParam);
			}
		}

		GameObject non = objs.transform.FindChild("title/info_none").gameObject;
		non.SetActive(diversID.Count <= 0 ? true : false);
		
		// Passing true skips the lock pass, because the icons were just given their state by
		// setDiver.
		updateMaterialInfo(true);

		MenuUtil.LabelText(objs.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType), false);

		if (isParamMode && diversParam.Count == 0)
		{
			callErrorPopup((int)ERROR_ID.NO_MATERIAL);
		}
		else
		{
			++SubSeq;
		}
	}

	/// <summary>
	/// ダイバー一覧作成スタートコールバック
	/// </summary>
	/// <returns>The create diver list base select.</returns>
	/// <param name="parent">Parent.</param>
	/// <param name="index">Index.</param>
	private GameObject callbackCreateDiverListMaterialSelect(GameObject parent, int index)
	{
		// With no parameter candidates the list is left empty, and the init opens the NO_MATERIAL
		// popup.
		if (isParamMode && diversParam.Count <= 0)
		{
			return null;
		}

		GameObject UIFaceIconP = null;

		// An icon already at this index is returned as it is, which keeps the list when the screen
		// is entered again without a rebuild.
		if (divers.Count > index)
		{
			// 2ボタンでのダイバー一覧作成時で作成済み
			UIFaceIconP = divers[(int)index];
		}
		else
		{
			// Entry 0 is the blank icon. Its param -1 makes selectCallback release a material
			// instead of adding one.
			if (index == 0)
			{
				// 空白
				UIFaceIconP = NGUITools.AddChild(parent, faceIcon);
				MenuFaceIcon iconP = UIFaceIconP.GetComponent<MenuFaceIcon>();
				ButtonObject buttonP = UIFaceIconP.GetComponent<ButtonObject>();
				if (buttonP != null)
				{
					// 素材解除ボタン
					buttonP.callBackParam = -1;
					buttonP.callBack = selectCallback;
					buttonP.callBackTap = selectCallbackTap;
				}
				iconP.Position(listPos(0));
				iconP.SetFaceIconUserID(0);
				iconP.ChangeSubDispSortID((int)(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType));
				iconP.SetActiveUse(false);
				iconP.SetActiveNew(false);
				iconP.SetActiveBonus(false);

				divers.Add(UIFaceIconP);
			}
			else
			{
				if (!isParamMode)
				{
					// List entry index shows data position index - 1, because of the blank at 0.
					UIFaceIconP = setDiver(parent, listPos(index), diversID[index - 1], index - 1, (int)POWERUP_SEQ.MATERIAL_SELECT + 4, false);
				}
				else
				{
					UIFaceIconP = setDiver(parent, listPos(index), diversParam[index - 1], index - 1, (int)POWERUP_SEQ.MATERIAL_SELECT + 4, false);
				}
				++diverListCount;
			}
		}

		return UIFaceIconP;
	}

	/// <summary>
	/// 素材選択画面更新
	/// </summary>
	private void UpdatePowerUpMaterialSelect()
	{
		// Step 0 builds the screen and step 1 is idle. Taps, the sort callback and the popups act
		// from step 1.
		switch (SubSeq)
		{
			case 0:
				InitPowerUpMaterialSelect();
				break;
			case 1:
				break;
		}

	}


	/// <summary>
	/// ダイバー合成演出, 合成結果を表示
	/// </summary>
	private void InitPowerUpGoPowerUp()
	{
		// Prepares the effect from the server result. It computes the skill, grade and over-dive
		// gains, applies the experience to the base, reloads level and experience, and collects
		// the material DiverIDs for the icons before the START step uses them.
		if (!isScreen("go_powerup"))
		{
			return;
		}
		Menu.Instance.ActiveFooter(false);
		SaveData.DiverInfo diver = null;

		prd_lot = 0;
		prd_index = 0;
		prd_skill = 0;
		prd_overlap = 0;
		releaseOverDiveSkillId = new List<int>();
		isCustomSkillRelease = false;
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			if (!isParamMode)
			{
				// Gains are the server's post-synthesis values minus the snapshot taken on the
				// check screen, e.g. skill 5 after and 4 before gives 1.
				prd_skill = SCAPI_DiverReinforce.Data.BASE_DIVER.skillLevel - prd_dinfo_src.SkillLevel;
				add_exp = SCAPI_DiverReinforce.Data.BASE_DIVER.diverExpAfter - prd_dinfo_src.Exp;
				if (SCAPI_DiverReinforce.Data.RESULT_TYPE == "SUPER")
				{
					prd_lot = 2;
				}
				else if (SCAPI_DiverReinforce.Data.RESULT_TYPE == "GREAT")
				{
					prd_lot = 1;
				}
				else {
					prd_lot = 0;
				}
				prd_overlap = SCAPI_DiverReinforce.Data.OVERLAP_REINFORCE_DATA.diverOverlapReinforceCountChangeAmount;
				this.releaseOverDiveSkillId = SCAPI_DiverReinforce.Data.RELEASE_OD_SKILL_ID;
				this.isCustomSkillRelease = SCAPI_DiverReinforce.Data.IS_CUSTOM_SKILL_RELEASE;
			}
			
			prd_exp.Clear();
			// Experience is split into chunks for the gauge animation. The list is cleared and
			// filled again below against dst, so the second split is the one the animation plays.
			SingletonMonoBehaviour<ServerClientDB>.Instance.Split_Exp(prd_exp, prd_dinfo_src, add_exp);
		}
		diver = SaveData.GetDiverInfoIndex(getDiversID());
		baseDiverID = diver.DiverID;

		// 現在の状態に上書きしておお
		prd_dinfo_cur.Copy(prd_dinfo_src);
		
		// プロモーション中の強化は番号が次の物で初期化
		prd_dinfo_dst.Copy(SaveData.GetDiverInfoIndex( getDiversID() ));
		// dst was copied from the saved base just above, and the chunks are built from src toward
		// it.
		prd_exp.Clear();
		SingletonMonoBehaviour<ServerClientDB>.Instance.Split_Exp(prd_exp, prd_dinfo_src, add_exp, prd_dinfo_dst);
		
		// add_exp分プラス
		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_Exp(getDiversID(), add_exp);
		
		// 最終結果に切り替え(ダイバーのプロモーション番号が変わっていると足りない情報がある為、この時点で切り替え)
		SingletonMonoBehaviour<ServerClientDB>.Instance.PostDiver_ExpEstimate(getDiversID(), 0);

		// Level and experience come from a zero-gain estimate made after the experience was
		// posted, so they describe the base after the synthesis.
		next_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nextExp;
		now_exp = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.nowExp;		// 直接nowExp
		now_lev = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.level;

		add_exp = 0;
		add_hp = 0;
		add_atk = 0;
		add_rec = 0;
		add_lev = 0;
		price = 0;
		skillup_rate = 0;

		materials_event.Clear();

		materials_back.Clear();
		
		if(!isParamMode)
		{
			for (int i = 0; i < materialDiverInventoryIds.Count; i++)
			{
				// Only inventory IDs above 0 are shown as material icons.
				if (materialDiverInventoryIds[i] > 0)
				{
					diver = SaveData.GetDiverInfoDiverInventoryId(materialDiverInventoryIds[i]);
					materials_back.Add(diver.DiverID);
					materials_event.Add(diver.DiverID);
				}
			}
		}
		else 
		{
			for (int i = 0; i < materials.Count; ++i)
			{
				materials_back.Add(diversParam[materials[i]]);
				diver = SaveData.GetDiverInfoIndex(diversParam[materials[i]]);
				materials_event.Add(diver.DiverID);
			}
		}

		// The inventory ID is refreshed so that END can find the base in the refilled diversID.
		baseIndex_BackInventoryID = SaveData.DiverIndexToInventoryID(getDiversID());
		materials_back.Clear();

		// Starts the effect steps on the next frame.
		powerUpSeq = POWER_UP_EFFECT_SEQ.START;
	}

	/// <summary>
	/// Writes the current effect values into the result labels. In normal mode the "+" values are
	/// cur minus src and clamp at 0. In parameter mode the stats come from the parameter reinforce
	/// result and the experience gauge and level labels are hidden.
	/// </summary>
	private void update_param()
	{
		if (!isParamMode)
		{
			int _val = 0;
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/hp_param_root/hp_param", prd_dinfo_cur.hp.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/hp_param_root/hp_up_param", "+" + Mathf.Max(0, prd_dinfo_cur.hp - prd_dinfo_src.hp).ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/attack_param_root/attack_param", prd_dinfo_cur.atk.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/attack_param_root/attack_up_param", "+" + Mathf.Max(0, prd_dinfo_cur.atk - prd_dinfo_src.atk).ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/rec_param_root/rec_param", prd_dinfo_cur.heal.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/rec_param_root/rec_up_param", "+" + Mathf.Max(0, prd_dinfo_cur.heal - prd_dinfo_src.heal).ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param", prd_dinfo_cur.SkillLevel.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param", "+" + (prd_dinfo_cur.SkillLevel - prd_dinfo_src.SkillLevel).ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/exp_gauge/LV/lv_count_label", prd_dinfo_cur.Level.ToString(), false);
			_val = prd_dinfo_cur.Level - prd_dinfo_src.Level;
			if (_val > 0)
			{
				MenuUtil.LabelText(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label", "+" + _val.ToString(), false);
			}
			else
			{
				MenuUtil.LabelText(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label", string.Empty, false);
			}

			MenuUtil.Active(prd_synthesis, "prd_success/result_param/ui_base/base_02", false);

			// 覚醒レベル
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param", prd_dinfo_cur.overlap_count.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param", "+" + (prd_dinfo_cur.overlap_count - prd_dinfo_src.overlap_count).ToString(), false);
		}
		else
		{
			// Parameter mode shows the stat without its promoted part and the promoted part as the
			// gain, e.g. diver_life 1300 with promote 100 shows 1200 and +100.
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/hp_param_root/hp_param", (SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life-SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote).ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/hp_param_root/hp_up_param", "+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_life_promote.ToString(), false);
			
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/attack_param_root/attack_param", (SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack - SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote).ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/attack_param_root/attack_up_param", "+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_attack_promote.ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/rec_param_root/rec_param", (SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal - SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote).ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/rec_param_root/rec_up_param", "+" + SCAPI_DiverReinforcePrameter.Data.REINFORCED_BASE_DIVER_DATA.diver_heal_promote.ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param", prd_dinfo_cur.SkillLevel.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param", "+" + (prd_dinfo_cur.SkillLevel - prd_dinfo_src.SkillLevel).ToString(), false);

			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param", prd_dinfo_cur.overlap_count.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param", "+" + (prd_dinfo_cur.overlap_count - prd_dinfo_src.overlap_count).ToString(), false);

			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_BG", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_frame", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_count_label", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_add_label", false);
			MenuUtil.Active(prd_synthesis, "prd_success/exp_gauge/LV/lv_tex", false);

			MenuUtil.Active(prd_synthesis, "prd_success/result_param/ui_base/base_02", false);
			
			// 覚醒レベル
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param", prd_dinfo_cur.overlap_count.ToString(), false);
			MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param", "+0", false);
		}
	}

	/// <summary>
	/// ダイバー合成演出更新
	/// </summary>
	private void UpdatePowerUpGoPowerUp()
	{

		// One effect step per frame. The counters give fixed pauses, and a tap skips the gauge or
		// ends the wait.
		switch (powerUpSeq)
		{
                case POWER_UP_EFFECT_SEQ.INIT:
                    {
                        InitPowerUpGoPowerUp();
                    }
				break;

                case POWER_UP_EFFECT_SEQ.START:
                    {
                        // 演出開始
                        GameObject effsynth_root = gameObject.transform.Find("../powerup_event(Clone)").gameObject;
                        // The effect is added under the event sub menu. Under the 5:8 aspect its
                        // background is resized to the full frame.
                        prd_synthesis = NGUITools.AddChild(effsynth_root, prd_synthesis_rc);
					
                        if (RootViewController.aspect5x8)
                        {
                            MenuUtil.WidgetSize(prd_synthesis, "prd_success/success_bg/bg_image", RootViewController.fw, RootViewController.fh);
                        }
					
                        // The animator gets the grade and the number of materials before playback
                        // starts with play_stat 1.
                        MenuUtil.SetInteger(prd_synthesis, "prd_success", "success", prd_lot);
                        MenuUtil.SetInteger(prd_synthesis, "prd_success", "mat_count", materials_event.Count);
                        DiversData.DiverData diver_d = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverID];
                        // Image names are zero-padded to four digits, so image_id 12 loads
                        // chB_0012.
                        MenuUtil.TextureASync(prd_synthesis, "prd_success/success_main/mat_main", "chB_" + string.Format("{0:D4}", diver_d.image_id), null, ".png");
					
                        for (int i = 0; i < materials_event.Count; i++)
                        {
                            DiversData.DiverData mat_d = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[materials_event[i]];
                            GameObject mat = prd_synthesis.transform.Find("prd_success/success_mat/mat_" + string.Format("{0:D2}", i + 1)).gameObject;
                            GameObject mat_icon = NGUITools.AddChild(mat, faceIconS);

                            if (mat_icon != null)
                            {
                                MenuUtil.TextureASync(mat_icon, "faceicon", "chF_" + string.Format("{0:D4}", mat_d.image_id), null, ".png");
                                MenuUtil.SpriteName(mat_icon, "icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)mat_d.attribution));
                                // 新しいスプライト置き換え▼
                                MenuUtil.SpriteName(mat_icon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)mat_d.attribution));
                                MenuUtil.SpriteName(mat_icon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)mat_d.attribution));
                                MenuUtil.SpriteName(mat_icon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(mat_d.rarity));

                                SaveData.DiverInfo diver = null;
                                // The material lists are read here, before they are cleared at the
                                // end of this step. Clearing them earlier would break this lookup.
                                if (!isParamMode)
                                {
                                    diver = SaveData.GetDiverInfoDiverInventoryId(this.materialDiverInventoryIds[i]);
                                }
                                else
                                {
                                    diver = SaveData.GetDiverInfoIndex(this.diversParam[this.materials[i]]);
                                }

                                if (mat_d.attribution_sub != -1)
                                {
                                    MenuUtil.Active(mat_icon, "atb_icon_sub", true);
                                    // 別スプライトで置き換え▼
                                    MenuUtil.SpriteName(mat_icon, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)mat_d.attribution_sub));
                                }
                                // パラメータダイバーは属性を表示しない
                                if (mat_d.category == "grow_param")
                                {
                                    MenuUtil.Active(mat_icon, "atb_icon", false);
								
                                    MenuUtil.SpriteName(mat_icon, "rare_frame", "atb_frame_x");
                                    Transform atb_frame = mat_icon.transform.Find("rare_frame");
									atb_frame.GetComponent<UIWidget>().depth = 12;
								
                                    MenuUtil.SpriteName(mat_icon, "atb_frame", "party_whitemat");
                                    atb_frame = mat_icon.transform.Find("atb_frame");
                                    atb_frame.GetComponent<UIWidget>().depth = materials_max;
                                    atb_frame.gameObject.GetComponent<UISprite>().color = Color.gray;
                                }
                            }
                        }
                        // The selection is consumed by the synthesis, so it is cleared for the
                        // return to the check screen.
                        materials.Clear();
                        materials_id.Clear();
                        materialDiverInventoryIds.Clear();
                        update_param();
                        MenuUtil.SetInteger(prd_synthesis, "prd_success", "play_stat", (int)1);

                        powerUpSeq = POWER_UP_EFFECT_SEQ.START_WAIT;
                        // Waits 240 frames after playback starts before the gauge begins to fill.
                        prd_count = 240;
                    }
				break;

                case POWER_UP_EFFECT_SEQ.START_WAIT:
			    if (--prd_count <= 0)
			    {
			        powerUpSeq = POWER_UP_EFFECT_SEQ.GAUGE_UP_START;
			    }
				break;

                case POWER_UP_EFFECT_SEQ.GAUGE_UP_START:
                    {
                        // Range_Exp sets the level range that the next chunk is drawn against.
                        SingletonMonoBehaviour<ServerClientDB>.Instance.Range_Exp(prd_dinfo_cur, prd_dinfo_dst);
                        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 9);
					
                        // With no chunks there is no gauge to play, so the skill step follows
                        // after 30 frames.
                        if (prd_exp.Count <= 0)
                        {
						// 演出無し
                            powerUpSeq = POWER_UP_EFFECT_SEQ.SKILL_UP;
                            prd_count = 30;
                        }
                        else
                        {
                            // The fill time grows with the share of a level that the chunk covers.
                            // A chunk of 50 in a range of 100 gives 60 * 50 / 100 = 30 frames,
                            // clamped to 0..60.
                            prd_count = 60 * prd_exp[prd_index] / (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp);
                            if (prd_count < 0) prd_count = 0;
                            else if (prd_count > 60) prd_count = 60;
                            MenuUtil.Gauge(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp), (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp + prd_exp[prd_index] - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp), prd_count, 0);
                            powerUpSeq = POWER_UP_EFFECT_SEQ.GAUGE_UP;
                        }
                    }
				break;
			
                case POWER_UP_EFFECT_SEQ.GAUGE_UP:
                    {
                        // A tap, or parameter mode, applies every remaining chunk at once, redraws
                        // the values and sets the gauge to its final position, or full at maximum
                        // level.
                        if (Input.GetMouseButtonDown(0) || isParamMode)
                        {
                            // マウスで強制カウントアップ
                            while (prd_index < prd_exp.Count)
                            {
                                SingletonMonoBehaviour<ServerClientDB>.Instance.Diver_Exp(prd_dinfo_cur, prd_exp[prd_index]);
                                ++prd_index;
                            }
						
                            update_param();
                            SingletonMonoBehaviour<ServerClientDB>.Instance.Range_Exp(prd_dinfo_cur, prd_dinfo_dst);
                            MenuUtil.GaugeCancel(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main");
                            if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.maxLevel)
                            {
                                MenuUtil.Gauge(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", 1.0f);
                            }
                            else
                            {
                                MenuUtil.Gauge(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp) / (float)(SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.next_exp - SingletonMonoBehaviour<ServerClientDB>.Instance.ExpRange.base_exp));
                            }
						
                            powerUpSeq = POWER_UP_EFFECT_SEQ.SKILL_UP;
                            prd_count = 30;
                        }
                        else if (--prd_count <= 0)
                        {
						    // 自動で飛ばし
                            if (SingletonMonoBehaviour<ServerClientDB>.Instance.Diver_Exp(prd_dinfo_cur, prd_exp[prd_index]))
                            {
                                update_param();
                                MenuUtil.Gauge(prd_synthesis, "prd_success/exp_gauge/exp_gauge_main", 1.0f);
                            }

                            ++prd_index;

                            if (prd_index >= prd_exp.Count)
                            {
                                powerUpSeq = POWER_UP_EFFECT_SEQ.SKILL_UP;
                                prd_count = 30;
                            }
                            else
                            {
                                MenuUtil.SetTrigger(prd_synthesis, "prd_success", "lvup");
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 19);
                                powerUpSeq = POWER_UP_EFFECT_SEQ.GAUGE_UP_START;
                            }
                        }
                    }
				break;

                case POWER_UP_EFFECT_SEQ.SKILL_UP:
                    {
                        // A skill gain waits out the count, then shows the new level and gain.
                        // Over-dive gets 60 frames when it will animate, 30 otherwise.
                        if (prd_skill > 0)
                        {
                            if (--prd_count <= 0)
                            {
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 19);
                                MenuUtil.SetTrigger(prd_synthesis, "prd_success", "skill_up");
						
                                MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_param", (prd_dinfo_cur.SkillLevel + prd_skill).ToString(), false);
                                MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/skill_param_root/skill_up_param", "+" + prd_skill.ToString(), false);
						
                                powerUpSeq = POWER_UP_EFFECT_SEQ.OVER_DIVE_UP;
                                if (prd_overlap > 0)
                                {
                                    prd_count = 60;
                                }
                                else
                                {
                                    prd_count = 30;
                                }
                            }
                        }
                        else
                        {
                            powerUpSeq = POWER_UP_EFFECT_SEQ.OVER_DIVE_UP;
                            prd_count = 30;
                        }
                    }
				break;
				
                case POWER_UP_EFFECT_SEQ.OVER_DIVE_UP:
                    {
                        // An over-dive gain waits out the count, then shows the new count and
                        // gain.
                        if (prd_overlap > 0)
                        {
                            if (--prd_count <= 0)
                            {
                                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 19);
                                MenuUtil.SetTrigger(prd_synthesis, "prd_success", "overlap_up");
						
                                MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_param", (prd_dinfo_cur.overlap_count + prd_overlap).ToString(), false);
                                MenuUtil.LabelText(prd_synthesis, "prd_success/result_param/overlap_root/overlap_up_param", "+" + prd_overlap.ToString(), false);
						
                                powerUpSeq = POWER_UP_EFFECT_SEQ.OVER_DIVE_SKILL;
                                prd_count = 30;
                            }
                        }
                        else
                        {
                            powerUpSeq = POWER_UP_EFFECT_SEQ.OVER_DIVE_SKILL;
                        }
                    }
				break;
				
                case POWER_UP_EFFECT_SEQ.OVER_DIVE_SKILL:
                    {
					    //限界突破スキル取得演出
					    if( this.releaseOverDiveSkillId.Count > 0 && this.isCustomSkillRelease)
					    {
						    //カウントを切って先に進む
						    if (prd_count <= 0)
						    {
							    //解放モーションへ移行
							    MenuUtil.SetTrigger(prd_synthesis, "prd_success", "odskill_get");
							    prd_count = 30;
							    powerUpSeq = POWER_UP_EFFECT_SEQ.TOUCH_WAIT;
						    }
						    //カウンタを進める
						    --prd_count;
					    }
					    //強化解放
					    else if(this.releaseOverDiveSkillId.Count > 0 )
					    {
						    //カウントを切って先に進む
						    if (prd_count <= 0)
						    {
								//解放モーションへ移行
								MenuUtil.SetTrigger(prd_synthesis, "prd_success", "odskill_get");
							
							    prd_count = 30;
							    powerUpSeq = POWER_UP_EFFECT_SEQ.TOUCH_WAIT;
						    }
						    //カウンタを進める
						    --prd_count;
					    }
					    //それ以外は何もしない
					    else
					    {
						    // With no released over-dive skills the step moves on at once, without
						    // the get animation.
						    powerUpSeq = POWER_UP_EFFECT_SEQ.TOUCH_WAIT;
					    }
                    }
				break;
				
                case POWER_UP_EFFECT_SEQ.TOUCH_WAIT:
				// Input is ignored until the count runs out, so an early tap does not skip the
				// last animation. A tap then starts the closing animation with play_stat 2.
				if (prd_count>0)
				{
					prd_count --;
				}
				else
				{
	                    if (Input.GetMouseButtonDown(0))
	                    {
							MenuUtil.SetInteger(prd_synthesis, "prd_success", "play_stat", (int)2);
	                        prd_count = 60;
	                        powerUpSeq = POWER_UP_EFFECT_SEQ.END_WAIT;
	                    }
				}
				break;

                case POWER_UP_EFFECT_SEQ.END_WAIT:
				// The effect object is destroyed 60 frames after the closing animation starts.
				if ((-- prd_count)<=0)
				{
	                    Destroy(prd_synthesis);
	                    prd_synthesis = null;
	                    powerUpSeq = POWER_UP_EFFECT_SEQ.GET_DIVER_LIST;
				}
                    break;
                // Diver and party lists are requested again so that the consumed materials and the
                // new stats are reflected. END waits for the replies.
                case POWER_UP_EFFECT_SEQ.GET_DIVER_LIST:
                    //ダイバーリストを取得
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
                    powerUpSeq = POWER_UP_EFFECT_SEQ.END;
                    break;

                case POWER_UP_EFFECT_SEQ.END:
				// Once the requests are done, the inventory is refilled, the base position is
				// found again through its inventory ID, and the flow returns to the check screen
				// of the current mode.
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
				{
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					{
					}
					
					if (0 < baseIndex_BackInventoryID)
					{
                        // ベースを現在のベースに設定
						diversID.Clear();
						SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
						diversParam.Clear();
						SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventoryParameter(diversParam);
						int diver_id = SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
						for (int j = 0; j < diversID.Count; ++j)
						{
							if (diversID[j] == diver_id)
							{
								baseIndex = j;
							}
						}
					}
				
					Menu.Instance.ActiveFooter(true);

					if (!isParamMode) 
					{
						ChangeScreen ("base_check");
					} 
					else 
					{
						ChangeScreen("base_check_param");
					}
				}
                    break;
			}
	}

	/// <summary>
	/// Shows the base window in result mode, with the gains hidden, and wires back and OK, both of
	/// which return to the check screen.
	/// </summary>
	private void InitPowerUpResult()
	{
		if (!isScreen("result"))
		{
			return;
		}
		var diver = SaveData.GetDiverInfoIndex(getDiversID());

		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diver.DiverID))
		{
			return;
		}

		var diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diver.DiverID];

		GameObject objs = gameObject.transform.Find("../powerup_result(Clone)").gameObject;

		MenuUtil.TextureASync(objs, "faceicon_pos/faceicon_for_list/faceicon", "chF_" + string.Format("{0:D4}", diver_data.image_id), null, ".png");
		MenuUtil.SpriteName(objs, "faceicon_pos/faceicon_for_list/icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)diver_data.attribution));
		
		setBaseWindow(objs, baseIndex, true);

		ButtonObject btn;

		btn = objs.transform.Find("btn_back").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.RESULT);
			btn.callBack = selectCallback;
			btn.enableBack();
		}

		btn = objs.transform.Find("btn_ok").gameObject.GetComponent<ButtonObject>();
		if (btn != null)
		{
			btn.callBackParam = (int)(POWERUP_SEQ.RESULT + 1);
			btn.callBack = selectCallback;
		}

		++SubSeq;
	}

	/// <summary>
	/// 合成結果画面更新
	/// </summary>
	private void UpdatePowerUpResult()
	{
		switch (SubSeq)
		{
			case 0:
				InitPowerUpResult();
				break;
			case 1:
				break;
		}
	}

	/// <summary>
	/// ベースソート画面初期化
	/// </summary>
	private void InitBaseSort()
	{
		if (!isScreen("base_sort"))
		{
			return;
		}

		// Hands diversID to the sort popup. On return, sortCallBack rebuilds the list with
		// BASE_SORT as the param.
		GameObject objs = gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort sort = objs.GetComponent<MenuDiverSort>();
		if (sort != null)
		{
			sort.callBackSortBack = sortCallBack;
			sort.callBackParam = (int)POWERUP_SEQ.BASE_SORT;
			sort.callBackList = diversID;
		}
	}

	private void UpdatePowerUpBaseSort()
	{
	}

	/// <summary>
	/// 素材ソート画面初期化
	/// </summary>
	private void InitMaterialSort()
	{
		if (!isScreen("material_sort"))
		{
			return;
		}

		// Like InitBaseSort, but also snapshots the selection and refreshes the base inventory ID,
		// so that sortCallBack can rebuild the positions after the order changes.
		GameObject objs = gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort sort = objs.GetComponent<MenuDiverSort>();
		if (sort != null)
		{
			sort.callBackSortBack = sortCallBack;
			sort.callBackParam = (int)POWERUP_SEQ.MATERIAL_SORT;
			// リスト化
			sort.callBackList = this.diversID;
		}

		if (0 < materials_back.Count) {
			materials_back.Clear ();
		}
		for(int i = 0; i < materials.Count; ++i)
		{
			//index -1で読み込もうとしたので対処
			if(materials[i] >= 0)
			{
				materials_back.Add(diversID[materials[i]]);
			}
			else
			{
				// Negative positions are recorded as 0, so materials_back keeps one entry per
				// material.
				materials_back.Add(0);
			}
		}
		
		if(0 < baseIndex)
		{
			// ソートがかかっても良いように再度取ってきたりする
			baseIndex_BackInventoryID = SaveData.DiverIndexToInventoryID(getDiversID());
		}
	}

	private void UpdatePowerUpMaterialSort()
	{
	}

	/// <summary>
	/// ベース確認の誓言版画面更新
	/// </summary>
	private void UpdatePowerUpBaseCheckParam()
	{
		// Same steps as UpdatePowerUpBaseCheck, run for the parameter check screen.
		switch (SubSeq)
		{
			case 0:
				InitPowerUpBaseCheckParam();
				break;
			case 1:	
				break;
			case 2:
				initServerClientPowerUp();
				break;
			case 3:
				waitServerClientPowerUp();
				break;
			case 4:
				Menu.Instance.WaitButtonLock(false);
				ChangeScreen("go_powerup");
				break;
		}
	}

	/// <summary>
	/// ポップアップエラー画面初期化
	/// </summary>
	private void InitErrorPopup()
	{
		// Opens the popup that ErrorID chooses and sets its texts. It binds the actions each
		// button will run, points the buttons at params -10 and -9, and then moves to the idle
		// step 1.
		GameObject objs = null;
		errorSelect = 0;

		actionButton0 = null;
		actionButton1 = null;

		// Warnings that can be passed open a yes/no popup. Errors with no way forward open a
		// single OK popup, whose button runs actionButton0.
		switch (ErrorID)
		{
			case (int)ERROR_ID.NETWORK_ERROR:		// ネット通信エラー
			case (int)ERROR_ID.ALL_LEVELMAX:		// 全ダイバーLV上限
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:	// ダイレクト合成で全ダイバーLV上限
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:	// 確認画面で全ダイバーLV上限引っかかりポップ
			case (int)ERROR_ID.NO_MATERIAL: 		// 素材未設定
				Menu.MenuSubRoot.OpenPopup(POPUP_STATE.COMMON_POPUP_1BTN, null, false);
				objs = gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				break;
			case (int)ERROR_ID.LEVELMAX_POPUP:			// ベースLV上限引っかかりポップ
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:	// ダイレクトベースLV上限引っかかりポップ
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:	// 確認画面でベースLV上限引っかかりポップ
			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:	// 確認画面のみ３つ星ダイバー入り
			case (int)ERROR_ID.OVERDIVE_ONLY:			// 確認画面にて素材が限界突破ポイントの付与のみになっている場合
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT: // ダイレクト合成時に限界突破ポイントの付与のみの素材
				Menu.MenuSubRoot.OpenPopup(POPUP_STATE.COMMON_POPUP_2BTN, null, false);
				objs = gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				break;
		}

		switch (ErrorID)
		{
			case (int)ERROR_ID.NETWORK_ERROR:
				MenuUtil.LabelText(objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"), false);
				string message_net = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt"));
				MenuUtil.LabelText(objs, "pos/txt", message_net, false);

				// Both buttons return to the idle step of material select without building it
				// again.
				actionButton0 = delegate()
				{
					Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
					SubSeq = 1;
				};

				actionButton1 = delegate()
				{
					Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
					SubSeq = 1;
				};

				break;

			case (int)ERROR_ID.LEVELMAX_POPUP:
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:
				MenuUtil.LabelText(objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_title"), false);
				string message_lv = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_txt"));
				MenuUtil.LabelText(objs, "pos/txt", message_lv, false);

				// For the direct entry, "no" goes back to the menu it came from. For the check
				// screen, "yes" sets the flag and jumps to SubSeq 2, which sends the request. For
				// base select, "yes" opens the check screen with the warning already accepted.
				if (ErrorID == (int)ERROR_ID.LEVELMAX_POPUP)
				{
					actionButton0 = delegate() 
					{
						SubSeq = 1;
						Seq = (int)POWERUP_SEQ.BASE_SELECT;
					};

					actionButton1 = delegate() 
					{
						bLevelMaxSkillUpPopOFF = true;
						ChangeScreen("base_check");
					};
				}
				else if (ErrorID == (int)ERROR_ID.LEVELMAX_POPUP_DIRECT)
				{
					actionButton0 = delegate() 
					{
						BaseDiverIndex = -1;
						Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu);
						Seq = (int)POWERUP_SEQ.END;
					};

					actionButton1 = delegate() 
					{
						bLevelMaxSkillUpPopOFF = true;
						ChangeScreen("base_check");
					};
				}
				else if (ErrorID == (int)ERROR_ID.LEVELMAX_POPUP_CHECK)
				{
					actionButton0 = delegate() 
					{
						SubSeq = 1;
						Seq = (int)POWERUP_SEQ.BASE_CHECK;	
					};

					actionButton1 = delegate() 
					{
						bLevelMaxSkillUpPopOFF = true;
						SubSeq = 2;
						Seq = (int)POWERUP_SEQ.BASE_CHECK;
					};
				}

				break;

			case (int)ERROR_ID.ALL_LEVELMAX:
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:
				MenuUtil.LabelText(objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_lv_max_title"), false);
				string message_lv_all = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_all_lv_max_txt"));
				MenuUtil.LabelText(objs, "pos/txt", message_lv_all, false);

				if (ErrorID == (int)ERROR_ID.ALL_LEVELMAX)
				{
					actionButton0 = delegate() 
					{
						SubSeq = 1;
						Seq = (int)POWERUP_SEQ.BASE_SELECT;
					};
				}
				else if (ErrorID == (int)ERROR_ID.ALL_LEVELMAX_DIRECT)
				{
					actionButton0 = delegate() 
					{
						BaseDiverIndex = -1;
						Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu);
						Seq = (int)POWERUP_SEQ.END;
					};
				}
				else if (ErrorID == (int)ERROR_ID.ALL_LEVELMAX_CHECK)
				{
					actionButton0 = delegate() 
					{
						SubSeq = 1;
						Seq = (int)POWERUP_SEQ.BASE_CHECK;	
					};		
				}

				break;

			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:
				MenuUtil.LabelText(objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_in_rare3_title"), false);
				string message_sp = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_in_rare3_txt"));
				MenuUtil.LabelText(objs, "pos/txt", message_sp, false);

				actionButton0 = delegate()
				{
					SubSeq = 1;
					Seq = (int)POWERUP_SEQ.BASE_CHECK;
				};

				// "Yes" sends the request when the base can still level or the level-cap warning
				// was already accepted. Otherwise the level-cap warning is opened next, so both
				// warnings must be accepted.
				actionButton1 = delegate() 
				{
					// レベルが上限じゃない
					if (!isMaxLevel(getDiversID()))
					{
						Seq = (int)POWERUP_SEQ.BASE_CHECK;
						SubSeq = 2;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
					}
					else if (bLevelMaxSkillUpPopOFF)
					{
						Seq = (int)POWERUP_SEQ.BASE_CHECK;
						SubSeq = 2;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
					}
					else
					{
						callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_CHECK); 
					}
				};
				break;

			case (int)ERROR_ID.NO_MATERIAL:
				MenuUtil.LabelText(objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "divers_param_no_material_title"), false);
				string message_m = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "divers_param_no_material_txt"));
				MenuUtil.LabelText(objs, "pos/txt", message_m, false);
				
				// SubSeq 2 matches no step of UpdatePowerUpMaterialSelect, so the material screen
				// stays as built and its init does not run again.
				actionButton0 = delegate() 
				{
					Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
					SubSeq = 2;
				};

				actionButton1 = delegate() 
				{
					Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
					SubSeq = 2;
				};
				break;
			case (int)ERROR_ID.OVERDIVE_ONLY:
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT:
				MenuUtil.LabelText (objs, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_overdive_only_title"), false);
				string message = string.Format (SingletonMonoBehaviour<MessageData>.Instance.Get ("menu", "pr_overdive_only_txt"));
				MenuUtil.LabelText (objs, "pos/txt", message, false);

				if (ErrorID == (int)ERROR_ID.OVERDIVE_ONLY) {
					actionButton0 = delegate() {
						Seq = (int)POWERUP_SEQ.BASE_CHECK;
						SubSeq = 1;
					};

					actionButton1 = delegate() {
						Seq = (int)POWERUP_SEQ.BASE_CHECK;
						SubSeq = 2;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix ();
					};
				} else if (ErrorID == (int)ERROR_ID.OVERDIVE_ONLY_DIRECT) {
					actionButton0 = delegate() {
						BaseDiverIndex = -1;
						Menu.MenuSubRoot.ChangeMenu (BaseDiverIndexPrevMenu);
						Seq = (int)POWERUP_SEQ.END;
					};	

					actionButton1 = delegate() {
						bLevelMaxSkillUpPopOFF = true;
						ChangeScreen ("base_check");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix ();
					};
				}
				break;
		}

		switch (ErrorID)
		{
			case (int)ERROR_ID.NETWORK_ERROR:
			case (int)ERROR_ID.ALL_LEVELMAX:
			case (int)ERROR_ID.ALL_LEVELMAX_DIRECT:
			case (int)ERROR_ID.ALL_LEVELMAX_CHECK:
			case (int)ERROR_ID.NO_MATERIAL:
				{
					// The single button sends -10, which runs actionButton0 through
					// UpdateErrorPopup.
					ButtonObject btn = objs.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
					if (btn != null)
					{
						btn.callBackParam = -10;
						btn.callBack = selectCallback;
					}
				}
				break;

			case (int)ERROR_ID.LEVELMAX_POPUP:
			case (int)ERROR_ID.LEVELMAX_POPUP_DIRECT:
			case (int)ERROR_ID.LEVELMAX_POPUP_CHECK:
			case (int)ERROR_ID.IN_RARE3_POPUP_CHECK:
			case (int)ERROR_ID.OVERDIVE_ONLY:
			case (int)ERROR_ID.OVERDIVE_ONLY_DIRECT:
				{
					// "No" sends -10 for actionButton0 and "yes" sends -9 for actionButton1.
					ButtonObject btn = objs.transform.Find("pos/btn_no").gameObject.GetComponent<ButtonObject>();
					if (btn != null)
					{
						btn.callBackParam = -10;
						btn.callBack = selectCallback;
					}

					btn = objs.transform.Find("pos/btn_yes").gameObject.GetComponent<ButtonObject>();
					if (btn != null)
					{
						btn.callBackParam = -9;
						btn.callBack = selectCallback;
					}
				}
				break;
		}

		SubSeq++;
	}

	/// <summary>
	/// ポップアップエラー画面更新
	/// </summary>
	private void UpdateErrorPopup()
	{
		// Step 2 is reached after selectCallback stored the choice and the 20-frame wait ended.
		// The chosen action sets a new Seq or a new popup, which moves the flow out of this step.
		switch (SubSeq)
		{
			case 0:
				InitErrorPopup();
				break;

			case 1:
				break;

			case 2:
				switch (errorSelect)
				{
					case -10:	// 閉じる
						if (actionButton0 != null)
						{
							actionButton0();
						}
						break;

					case -9:	// はい
				if (actionButton1 != null)
				{
					actionButton1();
				}
						break;
				}
				break;
		}
	}

	/// <summary>
	/// Switching Seq and resetting SubSeq makes the next Update build the popup, whatever screen
	/// was active.
	/// </summary>
	private void callErrorPopup(int error_id)
	{
		ErrorID = error_id;
		Seq = (int)POWERUP_SEQ.ERROR;
		SubSeq = 0;
	}

	/// <summary>
	/// ソートポップアップから帰ってきた
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void sortCallBack(int idx, int param, List<int> lists)
	{
		// A non-null list means a sort was applied. The positions in materials and baseIndex are
		// then recomputed from the inventory IDs, and the list is rebuilt in the new order. The
		// popup is closed in either case.
		if (lists != null)
		{
			if (param == (int)POWERUP_SEQ.MATERIAL_SORT)
			{
				// 素材ダイバーの抑え込み
				GameObject objs = gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;
				GameObject scr = objs.transform.Find("scroll_offset/scroll").gameObject;
				GameObject cont = scr.transform.Find("container").gameObject;

				// Every list position whose diver matches a chosen inventory ID is recorded, as in
				// InitPowerUpMaterialSelect.
				materials.Clear();
				materials_id.Clear();
				foreach (var materialDiverInventoryId in materialDiverInventoryIds)
				{
					int _materialdiverId = SaveData.DiverInventoryIDToIndex(materialDiverInventoryId);
					for (int j = 0; j < diversID.Count; ++j)
					{
						if (diversID[j] == _materialdiverId)
						{
							materials.Add(j);
						}
					}
				}
				
				// ベースダイバーの抑え込み
				int diver_id = SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
				// If the base is no longer in the list, baseIndex becomes -1 and the inventory ID
				// is kept.
				bool find = false;
				for (int j = 0; j < diversID.Count; ++j)
				{
					if (diversID[j] == diver_id)
					{
						baseIndex = j;
						find = true;
						break;
					}
				}

				if (!find)
				{
					baseIndex = -1;
				}

				// No Data
				GameObject non = objs.transform.FindChild("title/info_none").gameObject;
				non.SetActive(diversID.Count <= 0 ? true : false);

				// Scroll create
				releaseDiverList();

				// The list restarts from the first 20 icons with a fresh diverListCount, and the
				// bonus material is checked again before the icons are built.
				ScrollViewController svC = scr.GetComponent<ScrollViewController>();
				svC.firstSetNum = 20;
				diverListCount = 0;

				// ボーナス切り替え
				checkBonusMaterial();
				
				svC.CreateListStart(cont, diversID.Count + 1, callbackCreateDiverListMaterialSelect, listPos);
				updateMaterialInfo(true);

				// Returns to the idle step, so the material screen is not built again.
				this.Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
				this.SubSeq = 1;
			}
			else
			{
				// ベースダイバー一覧
				GameObject objs = gameObject.transform.Find("../diver_select(Clone)").gameObject;
				MenuDiverSelect diverSelectMenu = objs.GetComponent<MenuDiverSelect>();
				GameObject scrollViewObj = diverSelectMenu.getScrollViewObject();
				GameObject scrollGridObj = diverSelectMenu.getScrollGridObject();

				diverSelectMenu.setSortTitle();

				if (param == (int)POWERUP_SEQ.BASE_SORT)
				{
					// リセット
					releaseDiverList();
					ScrollViewController svC = scrollViewObj.GetComponent<ScrollViewController>();
					svC.firstSetNum = 20;
					diverListCount = 0;

					// ボーナス切り替え
					checkBonusMaterial();
					svC.CreateListStart(scrollGridObj, diversID.Count, callbackCreateDiverListBaseSelect, listPos);

					// Returns to the idle step of base select.
					this.Seq = (int)POWERUP_SEQ.BASE_SELECT;
					this.SubSeq = 1;
				}

				diverSelectMenu.showSortNoneMessage(diversID.Count <= 0 ? true : false);
			}

			// The scroll view jumps back to the top for the new order.
			scrollView.ResetPosition();
			scrollView.UpdateScrollbars(true);
		}

		Menu.MenuSubRoot.ClosePopup();
	}


	/// <summary>
	/// ボタン押下
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallback(int idx, int param)
	{
		// Routes every button by its param range. Input is dropped while a menu moves or a WAITE
		// countdown runs, and each branch also checks that Seq belongs to the screen the button is
		// on.
		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		
		if (Seq == (int)POWERUP_SEQ.WAITE)
		{
			return;
		}

		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);

		// Params -10 to -2 are popup buttons. They are accepted only while the error popup is
		// showing. The choice is stored, the popup closed, a 20-frame wait started, and SubSeq
		// moved to 2 so the action runs when the wait ends.
		if (param >= -10 && param < -1)
		{
			// エラーポップアップ
			if (Seq != (int)POWERUP_SEQ.ERROR)
			{
				return;
			}

			errorSelect = param;
			Menu.MenuSubRoot.ClosePopup();

			SetWait(Seq, 20);
			SubSeq++;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		}
		else if (param == -1)
		{
			// The blank icon releases the slot tapped on the check screen when one is set, or else
			// the most recently added material.
			if (Seq != (int)POWERUP_SEQ.MATERIAL_SELECT)
			{
				return;
				
			}
			// 解除
			if (materialsIndex != -1 && materialsIndex < materials.Count) 
			{
				int material = materials[materialsIndex];
				releaseMaterial(material);
				updateMaterialInfo(false);

				materialsIndex = -1;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (materials.Count > 0)
			{
				int material = materials[materials.Count - 1];
				releaseMaterial(material);
				updateMaterialInfo(false);

				materialsIndex = -1;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
		}
		else if (param == (int)POWERUP_SEQ.BASE_CHECK_PARAM)
		{
			// The switch flips the saved tab, drops the materials and reopens as the other check
			// screen. The parameter back button forces the parameter tab and goes to base select.
			SaveData.Data.bSwitchPramTab = !SaveData.Data.bSwitchPramTab;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_check_param");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		}
		else if (param == (int)POWERUP_SEQ.BASE_CHECK_PARAM + 1)
		{
			SaveData.Data.bSwitchPramTab = !SaveData.Data.bSwitchPramTab;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_check");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		}
		else if (param == (int)POWERUP_SEQ.BASE_CHECK_PARAM + 2)
		{
			SaveData.Data.bSwitchPramTab = true;
			materials.Clear();
			materialDiverInventoryIds.Clear();
			ChangeScreen("base_select");
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		}
		else if (param >= (int)POWERUP_SEQ.BASE_SELECT && param < (int)POWERUP_SEQ.BASE_CHECK)
		{
			// Base select controls are ignored while a popup is open.
			if (Menu.MenuSubRoot.IsPopupActive())
			{
				return;
			}
			
			// ベース選択画面
			if (Seq != (int)POWERUP_SEQ.BASE_SELECT)
			{
				return;
			}

			if (param == (int)POWERUP_SEQ.BASE_SELECT)
			{
				// メニューに戻る
				ChangeScreen("back_to_party");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == (int)POWERUP_SEQ.BASE_SELECT + 1)
			{
				// ソート画面に
				ChangeScreen("base_sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);

			}
			else 
			{
				// Offset 2 is taken off to get the position in diversID. Only base-category divers
				// that IsSelectableForBase accepts for the active tab can be chosen.
				int _i = param - ((int)POWERUP_SEQ.BASE_SELECT + 2);
				
				if (MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversID[_i]), (int)DiversData.DiverData.Category.BASE) && IsSelectableForBase(diversID[_i]))
				{
					// 基本ベースダイバー
					if (isMaxLevel(diversID[_i]) && isSkillMaxLevel(diversID[_i]))
					{
						// あくまでベース選択時に判定←
						isBaseMaxLeveAndlSkill = true;
					}
					else
					{
						isBaseMaxLeveAndlSkill = false;
					}

					// パラメータ上限
					if (isPromoteLimitZero(diversID[_i]))
					{
						isBaseParamLimitZero = true;
					}
					else
					{
						isBaseParamLimitZero = false;
					}

					// The saved tab picks the normal or the parameter check screen. Both keep the
					// position and the inventory ID of the base.
					if (!SaveData.Data.bSwitchPramTab)
					{
						baseIndex = _i;
						// ベース再取得用 このタイミングで取る
						baseIndex_BackInventoryID = SaveData.DiverIndexToInventoryID(diversID[_i]);
						ChangeScreen("base_check");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
					}
					else
					{
						baseIndex = _i;
						baseIndex_BackInventoryID = SaveData.DiverIndexToInventoryID(diversID[_i]);
						ChangeScreen("base_check_param");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
					}
				}
			}
		}
		else if (param >= (int)POWERUP_SEQ.BASE_CHECK && param < (int)POWERUP_SEQ.MATERIAL_SELECT)
		{
			if (Menu.MenuSubRoot.IsPopupActive())
			{
				return;
			}
			
			// パラメータ強化か、誓言強化か、ここで切り替え分岐をかける
			if (isParamMode)
			{
				// Each mode only answers on its own check screen, so a tap cannot cross over to
				// the other screen.
				if (Seq != (int)POWERUP_SEQ.BASE_CHECK_PARAM)
				{
					return;
				}
			}
			else
			{
				if (Seq != (int)POWERUP_SEQ.BASE_CHECK)			// この条件をくっつけないと誓言強化画面でダイバー一覧に移行します
				{
					return;
				}
			}
			
			// ベース確認画面
			if (param == (int)POWERUP_SEQ.BASE_CHECK)
			{
				// Back leaves to the menu of a direct entry, or returns to base select.
				if (BaseDiverIndex != -1)
				{
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu);
					Seq = (int)POWERUP_SEQ.END;
				}
				else
				{
					ChangeScreen("base_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == (int)POWERUP_SEQ.BASE_CHECK + 1)
			{
				// OK is handled only in the idle step. Normal mode needs at least one material and
				// a price within the money held. With level and skill maxed it shows
				// OVERDIVE_ONLY. Below maximum level it warns about 3-star materials. At maximum
				// level it shows the level-cap warning unless that was already accepted. Passing
				// all checks moves SubSeq to 2, which sends the request.
				if (SubSeq == 1)
				{
					if (!isParamMode)
					{
						if (materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
						{
							if (isMaxLevel(getDiversID()) && isSkillMaxLevel(getDiversID()))
							{
								if (materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
								{
									// 限界突破ポイント振り分けのみパターン
									callErrorPopup((int)ERROR_ID.OVERDIVE_ONLY);
								}
							}
							else if (!isMaxLevel(getDiversID()))
							{
								if (isListInRareDiver())
								{
									// レアのみ
									callErrorPopup((int)ERROR_ID.IN_RARE3_POPUP_CHECK);
								}
								else
								{
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
									SubSeq++;
								}
							}
							else if (!isSkillMaxLevel(getDiversID()))
							{
								if (bLevelMaxSkillUpPopOFF)
								{
									if( isListInRareDiver() )
									{
										// レアのみ
										callErrorPopup((int)ERROR_ID.IN_RARE3_POPUP_CHECK);
									}
									else
									{
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
										SubSeq++;
									}
								}
								else
								{
									callErrorPopup((int)ERROR_ID.LEVELMAX_POPUP_CHECK);
								}
							}
							else
							{
								// レベルスキルは上限
								callErrorPopup((int)ERROR_ID.ALL_LEVELMAX_CHECK);
							}
						}
					}
					else
					{
						// Parameter mode only checks that there are materials and that the price
						// is within the money held.
						if (materialDiverInventoryIds.Count > 0 && price <= SaveData.Data.Money)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
							SubSeq++;
						}
					}
				}
			}
			else if (param == (int)POWERUP_SEQ.BASE_CHECK + 2)
			{
				// Tapping the base icon leaves a direct entry, or returns to base select.
				if (BaseDiverIndex != -1)
				{
					BaseDiverIndex = -1;
					Menu.MenuSubRoot.ChangeMenu(BaseDiverIndexPrevMenu);
					Seq = (int)POWERUP_SEQ.END;
				}
				else
				{
					ChangeScreen("base_select");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				}
			}
			else
			{
				// 素材選択画面へ
				int _i = param - ((int)POWERUP_SEQ.BASE_CHECK + 3);
				// Tapping material slot n opens material select and remembers n, so that the blank
				// icon can release that slot.
				materialsIndex = _i;
				ChangeScreen("material_select");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
		}
		else if (param >= (int)POWERUP_SEQ.MATERIAL_SELECT && param < (int)POWERUP_SEQ.GO_POWERUP)
		{
			if (Menu.MenuSubRoot.IsPopupActive())
			{
				return;
			}
			
			// 素材選択画面
			if (Seq != (int)POWERUP_SEQ.MATERIAL_SELECT)
			{
				return;
			}
			
			// Back and OK both return to the check screen of the current mode. That screen's init
			// reads the selection from materialDiverInventoryIds.
			if (param == (int)POWERUP_SEQ.MATERIAL_SELECT)
			{
				// もどる
				if (!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == (int)POWERUP_SEQ.MATERIAL_SELECT + 1)
			{
				// もどる
				if (!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			else if (param == (int)POWERUP_SEQ.MATERIAL_SELECT + 2)
			{
				// Reset clears the whole selection and unlocks or locks the icons again for the
				// new total.
				resetMaterial();
				updateMaterialInfo(false);
				materialsIndex = -1;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == (int)POWERUP_SEQ.MATERIAL_SELECT + 3)
			{
				// ソート画面に
				ChangeScreen("material_sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			else
			{
				// Offset 4 is taken off to get the data position, which matches the blank-shifted
				// list entry.
				int _i = param - ((int)POWERUP_SEQ.MATERIAL_SELECT + 4);

				if (!isParamMode)
				{
					// 習得素材
					if (baseIndex == _i)
					{
						// ベースは選択不可
					}
					else if (!MenuUtil.CheckPartyAll(diversID[_i]) && !MenuUtil.IsLeaderDiver(diversID[_i]) && IsSell(diversID[_i]))
					{
						// 編成にいるダイバー以外が素材に選択される
						if (isBaseMaxLeveAndlSkill)
						{
							// sameMaterial can hold the same diver more than once, so
							// alreadyIndices stops one tap from adding and then removing it in the
							// same pass.
							List<int> alreadyIndices = new List<int>();

							// 覚醒素材として選択可能なダイバー
							foreach (int diver_sameindex in sameMaterial) 
							{
								if (diver_sameindex == diversID [_i] && !alreadyIndices.Contains(_i))
								{
									materialsIndex = -1;
									// A tap toggles: a diver that is not chosen, in the right
									// category and affordable is added, and anything else goes to
									// releaseMaterial, which does nothing for a diver that was not
									// chosen.
									if (!checkMaterial(_i) && !IsDiverMoneyOver(diversID[_i]))
									{
										// 素材登録される
										registMaterial(_i);
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
									}
									else
									{
										// リリースされる
										releaseMaterial(_i);
										SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
									}

									alreadyIndices.Add(_i);

									updateMaterialInfo(false);
								}
							}
						}
						else 
						{
							materialsIndex = -1;
							if (!checkMaterial(_i) && !IsDiverMoneyOver(diversID[_i]))
							{
								// 素材登録される
								registMaterial(_i);
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
							}
							else
							{
								// リリースされる
								releaseMaterial(_i);
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
							}
							
							updateMaterialInfo(false);
						}
					}
				}
				else 
				{
					// パラメータダイバーは全素材
					if (!MenuUtil.CheckPartyAll(diversParam[_i]) 
					    && IsSell(diversParam[_i])
					    && !isBaseParamLimitZero)
					{
						// Parameter mode ignores party members, divers that cannot be sold, and
						// every tap when the base has no promotions left.
						materialsIndex = -1;
						
						var _diver = SaveData.GetDiverInfoIndex(getDiversID());
						if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(_diver.DiverID))
						{
							return;
						}
						var _diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_diver.DiverID];
						// Remaining promotions cap the selection. Limit 5 with 3 used leaves 2, so
						// a third tap releases instead of adding.
						int _prev_count = _diver_data.param_promote_limit_count - _diver.diver_param_promote_count;
						if (!checkMaterial(_i) && !IsDiverMoneyOver(diversParam[_i]) && _prev_count > materials.Count)
						{
							// 素材登録される
							registMaterial(_i);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
						}
						else
						{
							// リリースされる
							releaseMaterial(_i);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
						}
						updateMaterialInfo(false);
					}
				}
			}
		}
		else if (param >= (int)POWERUP_SEQ.RESULT && param < (int)POWERUP_SEQ.RESULT + 1)
		{
			// 合成結果画面
			if (Seq != (int)POWERUP_SEQ.RESULT)
			{
				return;
			}

			// Back and OK on the result screen both return to the check screen of the current
			// mode.
			if (param == (int)POWERUP_SEQ.RESULT)
			{
				if (!isParamMode)
				{
					// もどる
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if (param == (int)POWERUP_SEQ.RESULT + 1)
			{
				// もどる
				if (!isParamMode)
				{
					ChangeScreen("base_check");
				}
				else
				{
					ChangeScreen("base_check_param");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
		}
	}

	/// <summary>
	/// ボタンタップ（プロフィール画面へ）
	/// </summary>
	/// <param name="idx">Index.</param>
	/// <param name="param">Parameter.</param>
	private void selectCallbackTap(int idx, int param)
	{
		// A long tap opens the profile of the diver under it. Base select and material select pass
		// callBackProfile so that lock changes made there are applied when the profile closes.
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}

		// Base select entries send BASE_SELECT + 2 + position.
		if (param >= (int)POWERUP_SEQ.BASE_SELECT + 2 && param < (int)POWERUP_SEQ.BASE_CHECK)
		{
			if (Seq != (int)POWERUP_SEQ.BASE_SELECT)
			{
				return;
			}
			
			int _i = param - ((int)POWERUP_SEQ.BASE_SELECT + 2);

			// プロフィール画面へ
			Menu.MenuSubRoot.OpenProfileUserIndex(diversID[_i], true, true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		else if (param >= (int)POWERUP_SEQ.BASE_CHECK + 2 && param < (int)POWERUP_SEQ.MATERIAL_SELECT)
		{
			if (Seq != (int)POWERUP_SEQ.BASE_CHECK && Seq != (int)POWERUP_SEQ.BASE_CHECK_PARAM)
			{
				return;
			}
			
			if (param == (int)POWERUP_SEQ.BASE_CHECK + 2)
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(getDiversID(), false);

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			else if (param >= (int)POWERUP_SEQ.BASE_CHECK + 3)
			{
				int _i = param - ((int)POWERUP_SEQ.BASE_CHECK + 3);
				// 素材選択画面へ
				if (_i < materials.Count && materials[_i] >= 0)
				{
					// A slot profile opens only for a filled slot. Its position is read through
					// materials into diversParam or diversID, depending on the mode.
					int inter = isParamMode ? diversParam[materials[_i]] : diversID[materials[_i]];
					Menu.MenuSubRoot.OpenProfileUserIndex(inter, false);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		}
		else if (param >= (int)POWERUP_SEQ.MATERIAL_SELECT + 4 && param < (int)POWERUP_SEQ.GO_POWERUP)
		{
			if (Seq != (int)POWERUP_SEQ.MATERIAL_SELECT)
			{
				return;
			}
			
			// Material list entries use the same offset as the tap handler.
			int _i = param - ((int)POWERUP_SEQ.MATERIAL_SELECT + 4);
			if (!isParamMode)
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(diversID[_i], true, true, callBackProfile);
			}
			else 
			{
				Menu.MenuSubRoot.OpenProfileUserIndex(diversParam[_i], true, true, callBackProfile);
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>
	/// プロフィールから帰ってきた
	/// </summary>
	/// <param name="param">Parameter.</param>
	private void callBackProfile(int idx, int param)
	{
		// Applies lock changes made in the profile. On material select, a diver that is now locked
		// is removed from the selection and greyed out. The numbers and totals are then refreshed
		// and the save written, because the profile reads the lock from it.
		switch (Seq)
		{
			case (int)POWERUP_SEQ.BASE_SELECT:			// ベース選択でパーティーに配置された場合
				foreach (GameObject go in divers)
				{
					MenuFaceIcon icon = go.GetComponent<MenuFaceIcon>();
					int diver_id = icon.DiverFindIndex;
					SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(diver_id);
					icon.SetActiveLock(diver.bLock);
				}
				break;

			case (int)POWERUP_SEQ.BASE_CHECK:			// ベース確認
				break;

			case (int)POWERUP_SEQ.MATERIAL_SELECT:		// 素材選択でパーティーに配置された場合
				//素材選択解除
				foreach (GameObject go in divers)
				{
					MenuFaceIcon icon = go.GetComponent<MenuFaceIcon>();
					int diver_id = icon.DiverFindIndex;
					SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(diver_id);
					if (diver.bLock)
					{
						for (int j = 0; j < materials.Count; ++j)
						{
							int materials_i = materials[j];
							// Negative positions are skipped, and only the first matching material
							// is released.
							if (materials_i >= 0 && diver_id == diversID[materials_i])
							{
								releaseMaterial(materials_i);
								break;
							}
						}
						icon.SetActiveNotUse(true);
						icon.SetActiveLock(true);
					}
					else
					{
						icon.SetActiveLock(false);
					}
				}
				SetSelectNumAll();
				updateMaterialInfo(false);
				
				// プロフィールのロックを参照するのでセーブ！
				SaveData.Save ();
				break;

			case (int)POWERUP_SEQ.MATERIAL_SORT:		// 素材ソートで選択
			default:
				break;
		}
		
		Menu.MenuSubRoot.ClosePopup();
	}
	
	/// <summary>
	/// ダイバーが最大レベルかどうか取得
	/// </summary>
	/// <returns><c>true</c> if this instance is max level the specified diverID; otherwise, <c>false</c>.</returns>
	/// <param name="diverID">Diver I.</param>
	private bool isMaxLevel(int diverID)
	{
		return SaveData.IsDiverLevelMax( diverID );
	}

	/// <summary>
	/// ダイバーの上限覚醒レベルが最大かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is skill max level the specified diverID; otherwise, <c>false</c>.</returns>
	/// <param name="diverID">Diver I.</param>
	private bool isSkillMaxLevel(int diverID)
	{
		return SaveData.IsSkillLevelMax( diverID );
	}
	
	/// <summary>
	/// ダイバーの覚醒レベルが最大かどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is max overlap the specified diverID; otherwise, <c>false</c>.</returns>
	/// <param name="diverID">Diver I.</param>
	private bool isMaxOverlap(int diverID)
	{	
		return SaveData.IsDiverOverlapMax( diverID );
	}
	
	/// <summary>
	/// ダイバーのパラメータ強化上限がゼロかどうか
	/// </summary>
	/// <returns><c>true</c> if this instance is promote count zero the specified diverID; otherwise, <c>false</c>.</returns>
	/// <param name="diverID">Diver I.</param>
	private bool isPromoteLimitZero(int diverID)
	{
		return SaveData.IsPromoteLimitZero( diverID );
	}
	
	/// <summary>
	/// 素材ダイバーの中に３つ星ダイバーが混じっているか
	/// </summary>
	/// <returns><c>true</c> if this instance is list in rare diver; otherwise, <c>false</c>.</returns>
	private bool isListInRareDiver()
	{
		// Collects the diver indices of the chosen materials for the current mode and asks
		// MenuUtil whether any of them is a 3-star diver.
		List<int> m = new List<int>();
		foreach (int index in materials)
		{
			if (!isParamMode)
			{
				// Negative positions are skipped.
				if (index >= 0)
				{
					m.Add (diversID[index]);
				}
			}
			else if (index >= 0)
			{
				m.Add (diversParam[index]);
			}
		}

		bool result = MenuUtil.CheckListInRareDiver(m);
		m.Clear ();

		return result;
	}

	/// <summary>
	/// 素材に登録されているかをチェック
	/// </summary>
	/// <returns><c>true</c> if this instance is check material; otherwise, <c>false</c>.</returns>
	/// <param name="index">Index.</param>
	private bool checkMaterial(int index)
	{
		// True when position index is already chosen, or when its diver is in the wrong category
		// for the mode. Normal mode needs the material category and parameter mode rejects it. The
		// tap handler releases instead of adding when this is true.
		for (int i = 0; i < materials.Count; ++i)
		{
			if (index == materials[i])
			{
				return true;
			}
		}
		
		if (!isParamMode)
		{
			if (!MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversID[index]), material_category))
			{
				return true;
			}
		}
		else 
		{
			// パラメータモードでは素材カテゴリのダイバーは素材不可
			if (MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diversParam[index]), material_category))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// 素材登録
	/// </summary>
	/// <param name="index">Index.</param>
	private void registMaterial(int index)
	{
		// Adds position index while fewer than 10 materials are chosen, records its inventory ID,
		// and labels its icon with the new count. Adding a fourth material shows "4". The icon is
		// divers[index + 1] because of the blank at 0.
		if (materialDiverInventoryIds.Count < materials_max)
		{
			materials.Add(index);

			if (!isParamMode)
			{
				materialDiverInventoryIds.Add(SaveData.DiverIndexToInventoryID(diversID[index]));
			}
			else 
			{
				materialDiverInventoryIds.Add(SaveData.DiverIndexToInventoryID(diversParam[index]));
			}
			
			var iconP = divers[index + 1].GetComponent<MenuFaceIcon>();
			iconP.SetActiveSelectBadge(true);
			iconP.SetSelectBadgeLabel(string.Format("{0}", materialDiverInventoryIds.Count));

			updateBonusMaterial();
		}
	}

	/// <summary>
	/// 素材一覧黄色表示番号を更新
	/// </summary>
	private void SetSelectNumAll()
	{
		// Numbers every chosen icon by where its inventory ID stands in materialDiverInventoryIds.
		// After the second of three materials is released, the third is shown as "2". Icons not
		// built yet are skipped.
		for (int i = 0; i < materials.Count; ++i)
		{
			int indexMat = materials[i];
			// マテリアルに最低１要素は空白を入れていることを期待する
			if (indexMat + 1 < divers.Count)
			{
				int inventryId = SaveData.DiverIndexToInventoryID(isParamMode ? diversParam[indexMat] : diversID[indexMat]);
				var iconObj = divers[indexMat + 1].GetComponent<MenuFaceIcon>();
				iconObj.SetActiveSelectBadge(true);
				iconObj.SetSelectBadgeLabel(string.Format("{0}", materialDiverInventoryIds.IndexOf(inventryId) + 1));
			}
		}
		
		updateBonusMaterial();
	}

	/// <summary>
	/// 選択した素材を黄色く表示
	/// </summary>
	/// <param name="obj">Object.</param>
	/// <param name="index">Index.</param>
	private void SetSelectNum(GameObject obj, int index)
	{
        // Numbers one newly built icon when its position is chosen, so that rebuilt lists keep
        // their numbers.
        for (int i = 0; i < materials.Count; ++i)
        {
            int indexMat = materials[i];
            if (indexMat == index)
            {
                int inventryId = SaveData.DiverIndexToInventoryID(isParamMode ? diversParam[indexMat] : diversID[indexMat]);
				var iconObj = obj.GetComponent<MenuFaceIcon>();
				iconObj.SetActiveSelectBadge(true);
				iconObj.SetSelectBadgeLabel(string.Format("{0}", materialDiverInventoryIds.IndexOf(inventryId) + 1));
            }
        }

		updateBonusMaterial();
	}

	/// <summary>
	/// 素材登録の解除
	/// </summary>
	/// <param name="index">Index.</param>
	private void releaseMaterial(int index)
	{
		// Drops the first entry equal to index and every inventory ID of that diver, then numbers
		// the rest again. The badge of the released icon is hidden first, at divers[index + 1].
		bool bSet = false;

		for (int i = 0; i < materials.Count; ++i)
		{
			if (index == materials[i])
			{
				GameObject obj = divers[index + 1];
				MenuFaceIcon icon = obj.GetComponent<MenuFaceIcon>();
				icon.SetActiveSelectBadge(false);

				materials.RemoveAt(i);
				bSet = true;

				if (!isParamMode)
				{
					materialDiverInventoryIds.RemoveAll((int inventoryId) => 
					{
						return inventoryId == SaveData.DiverIndexToInventoryID(diversID[index]);
					});
				}
				else
				{
					materialDiverInventoryIds.RemoveAll((int inventoryId) => 
					{
						return inventoryId ==  SaveData.DiverIndexToInventoryID(diversParam[index]);
					});
				}
				break;
			}
		}

		// 踏みつぶされた表示もろともおｋ
		if (bSet)
		{
			SetSelectNumAll();
		}
	}

	/// <summary>
	/// 素材リセット
	/// </summary>
	private void resetMaterial()
	{
		// Hides every selection badge, then clears the positions, the DiverIDs and the inventory
		// IDs together.
		for (int i = 0; i < materials.Count; ++i)
		{
			int indexMat = materials[i];
			GameObject obj = divers[indexMat + 1];
			MenuFaceIcon icon = obj.GetComponent<MenuFaceIcon>();
			icon.SetActiveSelectBadge(false);
		}
		
		materials.Clear();
		materials_id.Clear();
		materialDiverInventoryIds.Clear();

		updateBonusMaterial();
	}

	/// <summary>
	/// ボーナス適用素材チェック
	/// </summary>
	private void checkBonusMaterial()
	{
		// In normal mode with a base, runs the bonus estimate on the chosen divers and keeps the
		// one at incID_index as the bonus material, or -1 without a same-kind bonus. Parameter
		// mode and the case without a base leave bonusMaterialIndex unchanged.
		if (!isParamMode)
		{
			List<int> _materials_id = new List<int>();

			for (int i = 0; i < materials.Count; ++i)
			{
				_materials_id.Add(diversID[materials[i]]);
			}
			
			if (baseIndex >= 0)
			{
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonus(getDiversID(), _materials_id);
				
				if (SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID)
				{
					// ボーナス反応素材登録
					bonusMaterialIndex = _materials_id[SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.incID_index];
				}
				else
				{
					bonusMaterialIndex = -1;
				}
			}
		}
		else 
		{
			// パラメータダイバーには基本的にはボーナスはないことになっている
		}
	}
	
	/// <summary>
	/// 素材自体のボーナス適用素材チェック
	/// </summary>
	private void updateBonusMaterial()
	{
		// Refreshes the bonus material and then the bonus mark on every icon, including the blank.
		// The fallback marks other divers with the base's DiverID.
		checkBonusMaterial();

		for (int i = 0; i < divers.Count; ++i)
		{
			bool bBonus = false;

			MenuFaceIcon icon = divers[i].GetComponent<MenuFaceIcon>();

			if (bonusMaterialIndex >= 0)
			{
				if (icon.DiverFindIndex == bonusMaterialIndex)
				{
					bBonus = true;
				}
			}
			else if (baseIndex >= 0 && getDiversID() != icon.DiverFindIndex && baseDiverID == icon.DiverID)
			{
				// サーバからの同族素材リストがない場合は見た目だけ同族とする
				bBonus = true;
			}
			
			icon.SetActiveBonus(bBonus);
		}
	}

	private void updateMaterialInfo(bool bInit)
	{
		// Recomputes the totals of the selection and shows them. In normal mode the price and
		// experience of each inventory ID are summed and the bonus rate is applied. In parameter
		// mode param_promote_coin is summed and the experience is hidden. Except on init, every
		// icon is then locked or unlocked against the money held.
		materialsExp = 0;
		materialsPrice = 0;

		// The base position is found again first, because the estimates below and the lock pass
		// depend on it.
		updateIndex();

		GameObject objs = gameObject.transform.Find("../powerup_material_select(Clone)").gameObject;
		if (!isParamMode)
		{
			List<int> _materials_id = new List<int>();
			for (int i = 0; i < materials_max; ++i)
			{
				if (i < this.materialDiverInventoryIds.Count)
				{
					// 編成からインベントリインデックスを取り出す
					int diver_index = SaveData.DiverInventoryIdToDiverId(materialDiverInventoryIds[i]);
					SingletonMonoBehaviour<ServerClientDB>.Instance.EStimateExpRainforceInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds[i]);
					_materials_id.Add(diver_index);
					// 売却予想価格
					materialsPrice += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
					// 予想取得量
					materialsExp += SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.result;
				}
			}
			SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforceBonusInventoryId(baseIndex_BackInventoryID, materialDiverInventoryIds);
			// Same rate as on the check screen, e.g. 400 experience at rate 1.5 shows 600.
			materialsExp = (int)(materialsExp * SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResultSp.rate);

			MenuUtil.LabelText(objs, "compose_info/money/money_value", materialsPrice.ToString(), false);
			MenuUtil.LabelText(objs, "compose_info/exp/exp_value", materialsExp.ToString(), false);
		}
		else
		{
			DiversData.DiverData _diver_data = null;
			SaveData.DiverInfo _diver;

			// 売却価格
			materialsPrice = 0;
			foreach (int index in materials)
			{
				// パラメータダイバーに 0 は入ってはならない
				_diver = SaveData.GetDiverInfoIndex(diversParam[index]);
				_diver_data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[_diver.DiverID];
				materialsPrice += _diver_data.param_promote_coin;
			}

			MenuUtil.LabelText (objs, "compose_info/money/money_value", materialsPrice.ToString (), false);
			MenuUtil.Active(objs, "compose_info/exp/exp_value", false);
			MenuUtil.Active(objs, "compose_info/exp/exp_logo", false);
		}

		// Over budget, every list icon is greyed. Otherwise each icon's usability is worked out
		// again.
		if (!bInit)
		{
			if (materialsPrice <= SaveData.Data.Money)
			{
				diverSelectLockAll(false);
			}
			else
			{
				diverSelectLockAll(true);
			}
		}
	}

	private void diverSelectLockAll(bool value)
	{

		// Starts at 1 to skip the blank icon, and passes i - 1 as the data position.
		for (int i = 1; i < divers.Count; ++i)
		{
			if (i < divers.Count)
			{
				diverSelectLock(divers[i], i - 1, value);
			}
		}

	}

	#region memo

	/// <summary>
	/// Greys the icon when value is true. Otherwise it applies the material rules of setDiver again
	/// for the current mode and selection, including the money check against materialsPrice.
	/// </summary>
	private void diverSelectLock(GameObject obj, int index, bool value)
	{
		if (value)
		{
			MenuFaceIcon iconFace = obj.GetComponent<MenuFaceIcon>();
			iconFace.SetActiveNotUse(true);
		}
		else
		{
			// パラメータで表示しているダイバーの抽出
			int diverID = 0;
			if (!isParamMode)
			{
				diverID = diversID[index];
			}
			else 
			{
				diverID = diversParam[index];
			}

			MenuFaceIcon icon = obj.GetComponent<MenuFaceIcon>();

			bool bNotUse = false;

			if (baseIndex == index)
			{
				bNotUse = true;
			}

			if (MenuUtil.CheckPartyAll(diverID) || MenuUtil.IsLeaderDiver(diverID))
			{
				bNotUse = true;
			}

			if (!isParamMode)
			{
				if (!MenuUtil.isDiverCategory(SaveData.DiverIndexToDiverID(diverID), material_category))
				{
					bNotUse = true;
				}

				if (isBaseMaxLeveAndlSkill)
				{
					// The connection popup is turned off during the estimates that
					// IsDiverMoneyOver runs here, and it is hidden again at the end of the pass.
					SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
					
					bNotUse = true;
					
					foreach (int diver_sameindex in sameMaterial) 
					{
						if (diver_sameindex == diverID) 
						{
							bNotUse = false;
						}
					}
					

					if( baseIndex == index )
					{
						bNotUse = true;
					}
				}
			}
			else 
			{
				bNotUse = true;
				// パラメータ型
				if (MenuUtil.isParamCategory(SaveData.DiverIndexToDiverID(diverID)))
				{
					bNotUse = false;
				}

				// パラメータが全て上限だったら
				if (isBaseParamLimitZero)
				{
					bNotUse = true;
				}
			}

			if (IsDiverMoneyOver(diverID))
			{
				bNotUse = true;
			}

			if(!IsSell(diverID))
			{
				bNotUse = true;
			}

			icon.SetActiveNotUse(bNotUse);
			
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
		}
	}
	#endregion
	/// <summary>
	/// 素材売却予定に加えた時の残りお金チカラ
	/// </summary>
	/// <returns><c>true</c> if this instance is diver money over the specified diverID; otherwise, <c>false</c>.</returns>
	/// <param name="diverID">Diver I.</param>
	private bool IsDiverMoneyOver(int diverID)
	{
		// True when the diver is already chosen, or when adding its estimated price would pass the
		// money held. The price comes from the estimate in normal mode and from param_promote_coin
		// in parameter mode.
		if (!isParamMode)
		{
			for (int i = 0; i < materials.Count; ++i)
			{
				if (diverID == diversID[materials[i]])
				{
					return true;
				}
			}
			
			if (0 < baseIndex)
			{
				SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diverID);
			}
			
			// 追加料金
			int _price = SingletonMonoBehaviour<ServerClientDB>.Instance.ExpResult.price;
			// Example: money 1000, chosen 800 and candidate 300 give 1100, so the candidate is
			// over budget.
			return (materialsPrice + _price) <= SaveData.Data.Money ? false : true;
		}
		else 
		{
			for (int i = 0; i < materials.Count; ++i)
			{
				if (diverID == diversParam[materials[i]])
				{
					return true;
				}
			}
			
			SingletonMonoBehaviour<ServerClientDB>.Instance.EstimateExpRainforce(getDiversID(), diverID);
			
			var _diver_data = MenuUtil.GetDiverData(diverID);
			
			// 追加料金
			int _price = _diver_data.param_promote_coin;
			return (materialsPrice + _price) <= SaveData.Data.Money ? false : true;
		}
	}
	
	/// <summary>
	/// 指定フレーム待ってから次のシーケンスへ
	/// </summary>
	/// <param name="nextSeq">Next sequence.</param>
	/// <param name="Count">Count.</param>
	private void SetWait(int nextSeq, int Count)
	{
		// Enters WAITE for Count frames and returns to nextSeq afterwards. SubSeq is left as it
		// is, so the caller can set the step that should run after the wait.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)POWERUP_SEQ.WAITE;
	}

	/// <summary>
	/// 指定のメニューにチェンジ
	/// </summary>
	/// <param name="tag">Tag.</param>
	private void ChangeScreen(string tag)
	{
		// Ignored during a wait. Each screen tag changes the sub menu and resets SubSeq to 0 so
		// the screen's Init runs. The sort tags only open the popup and leave Seq as it is.
		if (Seq == (int)POWERUP_SEQ.WAITE)
		{
			return;
		}

		if (tag == "base_select")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_BASE_SELECT);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.BASE_SELECT;
		}
		else if (tag == "base_check")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_CHECK);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.BASE_CHECK;
			// Entering the check screen hides the item resources that base select showed, and the
			// check init then shows them at its own offset.
			Menu.MenuSubRoot.hideItemResources ();
		}
		else if (tag == "base_check_param")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_CHECK_PARAM);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.BASE_CHECK_PARAM;
		}
		else if (tag == "material_select")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_MATERIAL_SELECT);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.MATERIAL_SELECT;
		}
		else if (tag == "back_to_party")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.END;
		}
		else if (tag == "go_powerup")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_EVENT);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.GO_POWERUP;
						
			// Resetting the effect step makes the GO_POWERUP handler start with
			// InitPowerUpGoPowerUp.
			powerUpSeq = POWER_UP_EFFECT_SEQ.INIT;
		}
		else if (tag == "result")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_RESULT);
			SubSeq = 0;
			Seq = (int)POWERUP_SEQ.RESULT;
		}
		else if (tag == "base_sort")
		{
			Menu.MenuSubRoot.OpenPopup(POPUP_STATE.SORT, null);
			InitBaseSort();
		}
		else if (tag == "material_sort")
		{
			Menu.MenuSubRoot.OpenPopup(POPUP_STATE.SORT, null);
			InitMaterialSort();
		}
	}
	
	/// <summary>
	/// 指定のメニューになっているか
	/// </summary>
	/// <returns><c>true</c>, if screen was ised, <c>false</c> otherwise.</returns>
	/// <param name="tag">Tag.</param>
	private bool isScreen(string tag)
	{
		// Maps a tag to its sub menu id and asks whether that menu task is active. The sort tags
		// count as active at once because they are popups. An unknown tag checks id 0.
		int stateID = 0;

		if (tag == "base_select")
		{
			stateID = (int)SUB_MENU.POWERUP_BASE_SELECT;
		}
		else if (tag == "base_check")
		{
			stateID = (int)SUB_MENU.POWERUP_CHECK;
		}
		else if (tag == "base_check_param")
		{
			stateID = (int)SUB_MENU.POWERUP_CHECK_PARAM;
		}
		else if (tag == "material_select")
		{
			stateID = (int)SUB_MENU.POWERUP_MATERIAL_SELECT;
		}
		else if (tag == "back_to_party")
		{
			stateID = (int)SUB_MENU.PARTY_SELECT;
		}
		else if (tag == "go_powerup")
		{
			stateID = (int)SUB_MENU.POWERUP_EVENT;
		}
		else if (tag == "result")
		{
			stateID = (int)SUB_MENU.POWERUP_RESULT;
		}
		else if (tag == "base_sort")
        {
            return true;
		}
		else if (tag == "material_sort")
		{
			return true;
		}

		return Menu.MenuSubRoot.IsMenuTask(stateID);
	}

	/// <summary>
	/// 現在のベースのダイバーインデックスを返却。
	/// ベースインデックスが無い場合はインベントリーIDからのインデックスを返却
	/// </summary>
	/// <returns>The divers I.</returns>
	private int getDiversID()
	{
		// Returns the base's diver index from its list position, or from its inventory ID when no
		// position is known, or 0 when neither is set.
		int _diverID = 0;

		if( 0<=baseIndex )
		{
			_diverID = diversID[baseIndex];
		}
		else if( 0<baseIndex_BackInventoryID )
		{
			_diverID = SaveData.DiverInventoryIDToIndex( baseIndex_BackInventoryID );
		}
		
		return _diverID;
	}

	private void updateIndex()
	{
		// Finds the base position from its inventory ID. With several matches the last one is
		// kept, and with none baseIndex is left as it was.
		int diverID = SaveData.DiverInventoryIDToIndex(baseIndex_BackInventoryID);
		for (int j = 0; j < diversID.Count; ++j)
		{
			if (diversID[j] == diverID)
			{
				baseIndex = j;
			}
		}
	}

	/// <summary>
	/// ベースとして選択可能なダイバーか
	/// </summary>
	/// <returns><c>true</c> if this instance is selectable for base the specified _diverId; otherwise, <c>false</c>.</returns>
	/// <param name="_diverId">_diver identifier.</param>
	private bool IsSelectableForBase(int _diverId)
	{
		// The normal tab refuses divers whose level, skill and over-dive are all at maximum. The
		// parameter tab refuses divers with no promotions left.
		if (!SaveData.Data.bSwitchPramTab)
		{
			if (isMaxLevel(_diverId) && isSkillMaxLevel(_diverId) && isMaxOverlap(_diverId))
			{
				return false;
			}
		}
		else
		{
			if (isPromoteLimitZero(_diverId))
			{
				return false;
			}
		}

		return true;
	}

	private void setMaterialInventoryToMaterials()
	{
		// Rebuilds materials from materialDiverInventoryIds against the current diversID, keeping
		// the tap order and every matching position.
		materials.Clear();
		for(int i = 0; i < materialDiverInventoryIds.Count; i++)
		{
			int _materialdiverId = SaveData.DiverInventoryIDToIndex(materialDiverInventoryIds[i]);
			for (int j = 0; j < diversID.Count; ++j) 
			{
				if (diversID[j] == _materialdiverId)
				{
					materials.Add(j);
				}
			}
		}
	}
}
