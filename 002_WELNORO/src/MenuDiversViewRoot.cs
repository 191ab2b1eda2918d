/*
 * Drives a grid screen that lists the player's divers, or their custom skill items, and lets the
 * player pick up to SELLMAX of them and sell them with a server request. Update dispatches on Seq:
 * 100 builds and then idles the list view, 1 walks the sell confirmation steps held in SubSeq, and
 * -1 counts WaitCount down before returning to BackSeq. Popup buttons only set bTouch and bOk,
 * which the per-frame steps then read. Selections live in selloutlist as positions into diversID
 * or into the custom skill list, and the icons in divers carry matching numbered badges, so list
 * rebuilds call SetSelectNumAll or SetSelectNum to restore them.
 */
using System.Collections.Generic;
using UnityEngine;

public class MenuDiversViewRoot : MonoBehaviour
{
	/// <summary>
	/// The numbers mirror the raw Seq values and the 105 button offset that the code uses as
	/// literals; REMOVE and WAITE share -1.
	/// </summary>
	public enum DIVERSVIEW_SEQ
	{
		REMOVE = -1,
		WAITE = -1,
		SORT = 0,
		SELLOUT_POPUP = 1,
		VIEW = 100,
		DIVER_ST = 105,
		END = 99999
	}

	/// <summary>
	/// Step within the current Seq: 0 or 1 for the view, 0 to 7 for the sell popup.
	/// </summary>
	private int SubSeq;

	/// <summary>
	/// Frames left in the -1 wait state; it is set back to 0 when the wait ends.
	/// </summary>
	public int WaitCount;

	/// <summary>
	/// Top-level state read by Update; 99999 has no case there, so the component does nothing once
	/// it is set.
	/// </summary>
	private int Seq = 100;

	/// <summary>
	/// State that Update restores after the -1 wait, set by SetWait.
	/// </summary>
	private int BackSeq = 100;

	/// <summary>
	/// Icon objects in creation order; a slot number from selloutlist is used directly as an index
	/// here.
	/// </summary>
	public List<GameObject> divers = new List<GameObject>();

	/// <summary>
	/// Diver indexes shown in the list, in display order; a cell button parameter maps back into
	/// this list as param - 105.
	/// </summary>
	public List<int> diversID = new List<int>();

	private GameObject faceIcon;

	private GameObject diversView;

	private bool bSelloutMode;

	private int SELLMAX = 50;

	private int sell_money;

	private int sell_point;

	/// <summary>
	/// Selected entries in the order picked: positions in diversID on the diver tab, positions in
	/// USER_CUSTOM_SKILL_LIST on the skill tab. Each icon's badge number is its place in this list
	/// plus one.
	/// </summary>
	public List<int> selloutlist = new List<int>();

	/// <summary>
	/// Scratch list: holds diver indexes across a sort so the selection can be found again, and a
	/// sorted copy of the selection while sold entries are removed.
	/// </summary>
	public List<int> selloutlist_back = new List<int>();

	/// <summary>
	/// Next data position handed to the list creation callbacks.
	/// </summary>
	private int diverListCount;

	/// <summary>
	/// Set by a popup button press and cleared at the end of every UpdateSelloutPopup call.
	/// </summary>
	private bool bTouch;

	/// <summary>
	/// Answer of the last popup button pressed: yes gives true, no gives false.
	/// </summary>
	private bool bOk;

	/// <summary>
	/// Grid layout: 5 columns 120 units apart, rows 150 units downwards, first cell at (-256, -70).
	/// </summary>
	private int grid_x = 5;

	private float grid_dx = 120f;

	private float grid_dy = -150f;

	private float grid_sx = -256f;

	private float grid_sy = -70f;

	[SerializeField]
	private GameObject prefabSubExchange;

	/// <summary>
	/// Coin sound playback after a sale request; se_count limits how many times it plays.
	/// </summary>
	private bool se_coin;

	private int se_count;

	[SerializeField]
	private GameObject prefabPopupCsItem;

	private UIScrollView scrollView;

	private UIWidget widget;

	/// <summary>
	/// True while the list shows custom skill items instead of divers; it chooses the callbacks,
	/// the price source and the request payload.
	/// </summary>
	private bool isTabCSItem;

	private void Awake()
	{
		// Starts in the view state with SubSeq 0, so the first Update runs InitDiversView.
		Seq = 100;
		SubSeq = 0;
		WaitCount = 0;
		diversID.Clear();
	}

	private void Start()
	{
		// Every cell is a copy of this prefab, so it has to be loaded before any list callback
		// runs.
		faceIcon = (Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject);
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
	}

	private void Update()
	{
		// States 0 and 1 are entered through ChangeScreen; any other value, such as 99999, leaves
		// the frame idle.
		switch (Seq)
		{
		case -1:
			// With WaitCount 20 the counter reaches -1 on the 21st frame, so the wait lasts one
			// frame more than the count.
			if (--WaitCount < 0)
			{
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		case 100:
			UpdateDiversView();
			break;
		case 0:
			UpdateSort();
			break;
		case 1:
			UpdateSelloutPopup();
			break;
		}
	}

	/// <summary>
	/// Cell position for a list index. Example: index 7 gives column 2 and row 1, so x = 2*120 -
	/// 256 = -16 and y = 1*-150 - 70 = -220.
	/// </summary>
	private Vector3 listPos(int index)
	{
		int column = index % grid_x;
		int row = index / grid_x;
		return new Vector3((float)column * grid_dx + grid_sx, (float)row * grid_dy + grid_sy, 0f);
	}

	/// <summary>
	/// Destroys every icon object; selloutlist is left as it is, so callers clear or rebadge it.
	/// </summary>
	private void releaseDiverList()
	{
		int i = 0;
		for (int count = divers.Count; i < count; i++)
		{
			UnityEngine.Object.Destroy(divers[i]);
		}
		divers.Clear();
	}

	/// <summary>
	/// Takes its data from diverListCount rather than index, which only sets the cell position; the
	/// counter advances even when setDiver returns null, so the two stay in step.
	/// </summary>
	private GameObject callbackCreateDiverList(GameObject parent, int index)
	{
		if (diversID.Count > 0)
		{
			GameObject result = setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, 105);
			diverListCount++;
			return result;
		}
		return null;
	}

	/// <summary>
	/// Skill tab version of callbackCreateDiverList; it returns null at once when the player has no
	/// custom skills.
	/// </summary>
	private GameObject callbackCreateCSItemList(GameObject parent, int index)
	{
		if (0 < SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.Count)
		{
			GameObject result = setCSItem(parent, listPos(index), diverListCount, 105);
			diverListCount++;
			return result;
		}
		return null;
	}

	/// <summary>
	/// A diver can be sold only when it is not locked and its master data has a positive sell_flag;
	/// a diver whose ID is missing from DiverSets is never sellable.
	/// </summary>
	private bool IsSell(int diverIndex)
	{
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfoIndex.DiverID))
		{
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
			return !diverInfoIndex.bLock && diverData.sell_flag > 0;
		}
		return false;
	}

	/// <summary>
	/// The button parameter is the bare list position, without the 105 offset, because it goes to
	/// selectCSItem and not selectCallback. Returns null without creating anything when the skill
	/// ID has no dictionary entry.
	/// </summary>
	private GameObject setCSItem(GameObject listView, Vector3 pos, int index, int offsetIndex)
	{
		int skill_id = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[index].skill_id;
		Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		if (!overDiveSkillDictionary.ContainsKey(skill_id))
		{
			return null;
		}
		GameObject iconObject = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon icon = iconObject.GetComponent<MenuFaceIcon>();
		ButtonObject button = iconObject.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = index;
			button.callBack = selectCSItem;
			button.callBackTap = selectCSItem;
		}
		icon.Position(pos);
		icon.SetCSIcon(overDiveSkillDictionary[skill_id].skill_icon);
		divers.Add(iconObject);
		// The content widget grows to the bottom edge of the newest cell plus one row. Example: a
		// cell at y = -220 sets the height to 220 + 150 = 370.
		int bottom = Mathf.Abs((int)pos.y);
		int rowHeight = Mathf.Abs((int)grid_dy);
		widget.SetDimensions(600, bottom + rowHeight);
		scrollView.UpdateScrollbars(true);
		return iconObject;
	}

	/// <summary>
	/// The button parameter is 105 plus the cell position, so selectCallback can tell list cells
	/// apart from the 100 to 104 screen buttons.
	/// </summary>
	private GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex)
	{
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfoIndex.DiverID))
		{
			return null;
		}
		GameObject iconObject = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon icon = iconObject.GetComponent<MenuFaceIcon>();
		ButtonObject button = iconObject.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = offsetIndex + index;
			button.callBack = selectCallback;
			button.callBackTap = selectCallbackTap;
		}
		icon.Position(pos);
		icon.SetFaceIconUserID(diverIndex);
		icon.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		icon.SetActiveUse(MenuUtil.CheckPartyAll(diverIndex));
		icon.SetActiveNew(SaveData.CheckNewDiverIndex(diverIndex));
		// The leader is marked as in use even when CheckPartyAll reports false.
		if (MenuUtil.IsLeaderDiver(diverIndex))
		{
			icon.SetActiveUse(true);
		}
		// Greyed when the diver cannot be picked for sale; SetSelectNum then greys it as well if
		// it is already selected.
		icon.SetActiveNotUse(isSetBlack(diverIndex));
		// Icons can be created after selections exist, so the badge is restored here from
		// selloutlist.
		SetSelectNum(iconObject, index);
		icon.SetActiveLock(diverInfoIndex.bLock);
		icon.DiverFindIndex = diverIndex;
		divers.Add(iconObject);
		int bottom = Mathf.Abs((int)pos.y);
		int rowHeight = Mathf.Abs((int)grid_dy);
		widget.SetDimensions(600, bottom + rowHeight);
		scrollView.UpdateScrollbars(true);
		return iconObject;
	}

	/// <summary>
	/// Runs every frame while SubSeq is 0 until menu task 31 is active, then wires the buttons,
	/// rebuilds diversID from the inventory, starts the list and moves SubSeq to 1.
	/// </summary>
	private void InitDiversView()
	{
		if (isScreen("view"))
		{
			GameObject diverList = base.gameObject.transform.Find("../diverlist(Clone)").gameObject;
			GameObject scroll = diverList.transform.Find("scroll_offset/scroll").gameObject;
			GameObject container = scroll.transform.Find("container").gameObject;
			Menu.MenuSubRoot.showItemResources(-290f);
			widget = container.GetComponent<UIWidget>();
			scrollView = scroll.GetComponent<UIScrollView>();
			ButtonObject button = diverList.transform.Find("btn_back").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 100;
				button.callBack = selectCallback;
				button.enableBack();
			}
			button = diverList.transform.Find("btn_sort").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 101;
				button.callBack = selectCallback;
			}
			button = diverList.transform.Find("sell/btn_sell").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 102;
				button.callBack = selectCallback;
			}
			button = diverList.transform.Find("sell/sell_info/btn_ok").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 103;
				button.callBack = selectCallback;
			}
			button = diverList.transform.Find("sell/sell_info/btn_reset").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 104;
				button.callBack = selectCallback;
			}
			// Old icons and IDs go first, so the list starts from a fresh inventory query.
			diversID.Clear();
			releaseDiverList();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.ALL;
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
			ScrollViewController scrollController = scroll.GetComponent<ScrollViewController>();
			scrollController.firstSetNum = 20;
			// diverListCount must be 0 before CreateListStart, because the callback reads diversID
			// at that counter.
			diverListCount = 0;
			scrollController.CreateListStart(container, diversID.Count, callbackCreateDiverList, listPos);
			GameObject infoNone = diverList.transform.FindChild("title/info_none").gameObject;
			infoNone.SetActive((diversID.Count <= 0) ? true : false);
			// Positions from an earlier visit would point at the wrong divers in the new list.
			selloutlist.Clear();
			MenuUtil.LabelText(diverList.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType), false);
			diversView = diverList;
			// A one-shot request to open directly in sell mode; the flag is cleared so the next
			// visit opens normally.
			if (Menu.Instance.bDiversViewSellMode)
			{
				bSelloutMode = true;
				SetSelloutInfo();
				MenuUtil.SetInteger(diversView, null, "switch", (!bSelloutMode) ? 0 : 1);
				Menu.Instance.bDiversViewSellMode = false;
			}
			GameObject scrollSide = GameObject.Find("menu_sub_root/scroll_side");
			if (scrollSide != null)
			{
				DiverProfileScroller profileScroller = scrollSide.GetComponent<DiverProfileScroller>();
				List<int> diverData = diversID;
				profileScroller.CreateList(diverData, null);
			}
			SubSeq++;
		}
	}

	/// <summary>
	/// Totals coins and exchange points for the selected skill items and refreshes the sell panel.
	/// If any selected skill is missing from the dictionary, the method returns before the labels
	/// are written.
	/// </summary>
	private void SetSelloutItemInfo()
	{
		sell_money = 0;
		sell_point = 0;
		Dictionary<int, OverDiveSkillData> overDiveSkillDictionary = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			int skill_id = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[selloutlist[i]].skill_id;
			if (!overDiveSkillDictionary.ContainsKey(skill_id))
			{
				return;
			}
			sell_money += overDiveSkillDictionary[skill_id].sell_get_coin;
			sell_point += overDiveSkillDictionary[skill_id].sell_exchange_point;
		}
		string countText = $"{selloutlist.Count}/{SELLMAX}";
		MenuUtil.LabelText(diversView, "sell/sell_info/select/exp_value", countText);
		MenuUtil.LabelText(diversView, "sell/sell_info/money/money_value", sell_money.ToString());
		MenuUtil.LabelText(diversView, "sell/sell_info/expoint/pt_value", sell_point.ToString());
		// With nothing selected, the covers over OK and Reset are shown; otherwise they are
		// hidden.
		if (selloutlist.Count > 0)
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", false);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", false);
		}
		else
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", true);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", true);
		}
	}

	/// <summary>
	/// Diver version of the totals: each selected slot is mapped through diversID to a diver index
	/// and priced by ServerClientDB. Example: two divers worth 100 and 250 show 350 coins and a
	/// count of 2/50.
	/// </summary>
	private void SetSelloutInfo()
	{
		sell_money = 0;
		sell_point = 0;
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			sell_money += SingletonMonoBehaviour<ServerClientDB>.Instance.GetPriceDiver(diversID[selloutlist[i]]);
			sell_point += SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverPoint(diversID[selloutlist[i]]);
		}
		string countText = $"{selloutlist.Count}/{SELLMAX}";
		MenuUtil.LabelText(diversView, "sell/sell_info/select/exp_value", countText);
		MenuUtil.LabelText(diversView, "sell/sell_info/money/money_value", sell_money.ToString());
		MenuUtil.LabelText(diversView, "sell/sell_info/expoint/pt_value", sell_point.ToString());
		if (selloutlist.Count > 0)
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", false);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", false);
		}
		else
		{
			MenuUtil.Active(diversView, "sell/sell_info/btn_ok/btn_ok_cover", true);
			MenuUtil.Active(diversView, "sell/sell_info/btn_reset/btn_ok_cover", true);
		}
	}

	private void UpdateDiversView()
	{
		// SubSeq 1 is the idle view; from there all input arrives through button callbacks.
		switch (SubSeq)
		{
		case 0:
			InitDiversView();
			break;
		case 1:
			break;
		}
	}

	/// <summary>
	/// Called straight from ChangeScreen after the sort popup opens. It saves the selected divers
	/// by diver index, because their positions in diversID can change, and sortCallBack maps them
	/// back.
	/// </summary>
	private void InitSort()
	{
		if (isScreen("sort"))
		{
			GameObject sortPopup = base.gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
			MenuDiverSort diverSort = sortPopup.GetComponent<MenuDiverSort>();
			if (diverSort != null)
			{
				diverSort.callBackSortBack = sortCallBack;
				diverSort.callBackParam = 0;
				diverSort.callBackList = diversID;
			}
			selloutlist_back.Clear();
			int count = selloutlist.Count;
			for (int i = 0; i < count; i++)
			{
				selloutlist_back.Add(diversID[selloutlist[i]]);
			}
			ButtonsObject buttons = sortPopup.GetComponent<ButtonsObject>();
			if (buttons != null)
			{
				buttons.enableBack(1);
			}
		}
	}

	/// <summary>
	/// Nothing runs per frame in state 0; the sort popup reports through sortCallBack.
	/// </summary>
	private void UpdateSort()
	{
	}

	/// <summary>
	/// First confirmation popup: yes sends 1 and no sends 2 to selectCallback, and the totals
	/// already computed are shown. It also re-arms the coin sound counter.
	/// </summary>
	private void InitSelloutPopup()
	{
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		GameObject popup = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
		ButtonObject button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 1;
			button.callBack = selectCallback;
		}
		button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 2;
			button.callBack = selectCallback;
		}
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"));
		GameObject subExchange = NGUITools.AddChild(popup.transform.Find("pos").gameObject, prefabSubExchange);
		subExchange.SendMessage("setText", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info"));
		subExchange.SendMessage("setCoin", sell_money);
		subExchange.SendMessage("setPoint", sell_point);
		SubSeq++;
		se_coin = false;
		se_count = 0;
	}

	/// <summary>
	/// Second confirmation, shown only when a selected diver has rarity + 1 of at least 3, so a raw
	/// rarity of 2 or more. Returns false without opening anything when none qualifies, and the
	/// caller then goes straight to the request step.
	/// </summary>
	private bool InitSelloutRareCheckPopup()
	{
		bool hasRare = false;
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diversID[selloutlist[i]]);
			// Selected divers have passed IsSell, which requires their ID to be in DiverSets.
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
			if (diverData.rarity + 1 >= 3)
			{
				hasRare = true;
				break;
			}
		}
		if (!hasRare)
		{
			return false;
		}
		Menu.MenuSubRoot.OpenPopup(5, null, false);
		GameObject popup = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
		ButtonObject button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 3;
			button.callBack = selectCallback;
		}
		button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 4;
			button.callBack = selectCallback;
		}
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell"));
		GameObject subExchange = NGUITools.AddChild(popup.transform.Find("pos").gameObject, prefabSubExchange);
		subExchange.SendMessage("setText", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "dv_sell_info_lv"));
		subExchange.SendMessage("setCoin", sell_money);
		subExchange.SendMessage("setPoint", sell_point);
		return true;
	}

	/// <summary>
	/// On the diver tab the selection becomes inventory IDs; on the skill tab it becomes each
	/// skill's own id. The other list is sent empty.
	/// </summary>
	private void InitServerClientUpdate()
	{
		List<int> inventoryIds = new List<int>();
		if (!isTabCSItem)
		{
			int count = selloutlist.Count;
			for (int i = 0; i < count; i++)
			{
				int inventoryId = SaveData.DiverIndexToInventoryID(diversID[selloutlist[i]]);
				inventoryIds.Add(inventoryId);
			}
		}
		List<int> customSkillIds = new List<int>();
		if (isTabCSItem)
		{
			int count = selloutlist.Count;
			for (int j = 0; j < count; j++)
			{
				SCAPI_DiverList._USER_CUSTOM_SKILL customSkill = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[selloutlist[j]];
				customSkillIds.Add(customSkill.id);
			}
		}
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_SELL, inventoryIds, customSkillIds);
	}

	/// <summary>
	/// Polls once per frame while the request is busy. On error the coin sound stops and the footer
	/// comes back before the jump to step 7.
	/// </summary>
	private void WaitServerClientUpdate()
	{
		if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
			{
				se_coin = false;
				Menu.Instance.DisableFooter(false);
				SubSeq = 7;
			}
			else
			{
				SubSeq++;
			}
		}
	}

	/// <summary>
	/// Sell flow by SubSeq: 0 opens the popup, 1 waits for an answer, 2 decides, 3 waits on the
	/// rarity popup, 4 sends the request, 5 waits for the server, 6 removes sold entries and
	/// rebuilds, and 7 returns to the idle view.
	/// </summary>
	private void UpdateSelloutPopup()
	{
		switch (SubSeq)
		{
		case 0:
			InitSelloutPopup();
			break;
		case 1:
			if (bTouch)
			{
				Menu.MenuSubRoot.ClosePopup();
				// After the 20-frame wait, Update comes back to Seq 1 with SubSeq already
				// advanced.
				SetWait(Seq, 20);
				SubSeq++;
			}
			break;
		case 2:
			if (bOk)
			{
				// The skill tab has no rarity check. When the rare popup is not needed, bOk from
				// the first popup is still true, so step 4 goes ahead.
				if (isTabCSItem)
				{
					SubSeq = 4;
				}
				else if (InitSelloutRareCheckPopup())
				{
					SubSeq++;
				}
				else
				{
					SubSeq = 4;
				}
			}
			else
			{
				// No keeps the selection and returns to the idle view.
				Seq = 100;
				SubSeq = 1;
			}
			break;
		case 3:
			if (bTouch)
			{
				Menu.MenuSubRoot.ClosePopup();
				SetWait(Seq, 20);
				SubSeq++;
			}
			break;
		case 4:
			// Here bOk is the answer to the rare popup when one was shown.
			if (bOk)
			{
				InitServerClientUpdate();
				se_coin = true;
				// The footer stays disabled until the result is handled in step 5 or 6.
				Menu.Instance.DisableFooter(true);
				SubSeq++;
			}
			else
			{
				Seq = 100;
				SubSeq = 1;
			}
			break;
		case 5:
			// Moves to step 6 when the request succeeds. If it failed, nothing is removed locally
			// and the sequence goes straight to step 7.
			WaitServerClientUpdate();
			break;
		case 6:
			// Skill tab: positions are sorted and removed from the highest down, so each RemoveAt
			// leaves the positions still to remove unchanged. Example: selection [5, 2, 8] is
			// removed as 8, 5, 2.
			if (isTabCSItem)
			{
				GameObject diverList = base.gameObject.transform.Find("../diverlist(Clone)").gameObject;
				GameObject scroll = diverList.transform.Find("scroll_offset/scroll").gameObject;
				GameObject container = scroll.transform.Find("container").gameObject;
				List<SCAPI_DiverList._USER_CUSTOM_SKILL> customSkillList = SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST;
				selloutlist_back.Clear();
				int count = selloutlist.Count;
				for (int i = 0; i < count; i++)
				{
					selloutlist_back.Add(selloutlist[i]);
				}
				selloutlist_back.Sort();
				for (int j = selloutlist_back.Count - 1; j >= 0; j--)
				{
					int index = selloutlist_back[j];
					// The icon's badge is cleared before the entry leaves selloutlist; the icons
					// are destroyed just after.
					releaseSelloutList(index);
					customSkillList.RemoveAt(index);
				}
				selloutlist_back.Clear();
				selloutlist.Clear();
				releaseDiverList();
				ScrollViewController scrollController = scroll.GetComponent<ScrollViewController>();
				scrollController.firstSetNum = 20;
				diverListCount = 0;
				scrollController.CreateListStart(container, SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.Count, callbackCreateCSItemList, listPos);
				SetSelectNumAll();
				SetSelloutItemInfo();
			}
			else
			{
				// Diver tab: the selection is turned into diver indexes, sorted, and deleted from
				// the save data starting with the highest index.
				GameObject diverList = base.gameObject.transform.Find("../diverlist(Clone)").gameObject;
				GameObject scroll = diverList.transform.Find("scroll_offset/scroll").gameObject;
				GameObject container = scroll.transform.Find("container").gameObject;
				selloutlist_back.Clear();
				int count = selloutlist.Count;
				for (int i = 0; i < count; i++)
				{
					selloutlist_back.Add(diversID[selloutlist[i]]);
				}
				selloutlist_back.Sort();
				for (int j = selloutlist_back.Count - 1; j >= 0; j--)
				{
					int diverIndex = selloutlist_back[j];
					SaveData.DeleteDiverIndex(diverIndex);
				}
				selloutlist_back.Clear();
				selloutlist.Clear();
				// diversID is emptied, and the list is rebuilt from whatever it holds after
				// MenuDiverSort.SortDivers with the current sort type.
				diversID.Clear();
				releaseDiverList();
				MenuDiverSort.SortDivers((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType, diversID, false);
				ScrollViewController scrollController = scroll.GetComponent<ScrollViewController>();
				scrollController.firstSetNum = 20;
				diverListCount = 0;
				scrollController.CreateListStart(container, diversID.Count, callbackCreateDiverList, listPos);
				SetSelectNumAll();
				SetSelloutInfo();
			}
			scrollView.ResetPosition();
			// Save data is written once, after all deletions.
			SaveData.Save();
			Menu.Instance.DisableFooter(false);
			SubSeq++;
			break;
		case 7:
			Seq = 100;
			SubSeq = 1;
			break;
		}
		// A press is therefore seen only by the step that is current on the next frame.
		bTouch = false;
		// WaitCount is normally 0 while this state runs, because the wait state resets it, so the
		// sound plays on consecutive frames. se_count goes from 0 to 4, giving five plays before
		// se_coin turns off.
		if (se_coin && WaitCount % 8 == 0)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("get_coin");
			if (se_count++ > 3)
			{
				se_coin = false;
			}
		}
	}

	/// <summary>
	/// Skill tab handler; param is the bare position. In sell mode any skill can be toggled, with
	/// no party or lock checks; otherwise a profile window for the skill is created.
	/// </summary>
	private void selectCSItem(int idx, int param)
	{
		if (bSelloutMode)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
			if (!checkSelloutList(param))
			{
				registSelloutList(param);
			}
			else
			{
				releaseSelloutList(param);
			}
			SetSelloutItemInfo();
		}
		else
		{
			GameObject windowObject = NGUITools.AddChild(base.gameObject, prefabPopupCsItem);
			CsSkillProfileWindow profileWindow = windowObject.GetComponent<CsSkillProfileWindow>();
			profileWindow.setItem(SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST[param].skill_id);
		}
	}

	/// <summary>
	/// Central button handler. Input is ignored while the menu is moving or during a wait.
	/// Parameters 1 to 4 count only in the sell popup state, and 100 and above only in the idle
	/// view with no popup open.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		if (!Menu.MenuSubRoot.IsMoveMenu())
		{
			if (Seq != -1)
			{
				if (param >= 1 && param < 100)
				{
					if (Seq != 1)
					{
						return;
					}
					// 1 and 3 are the yes buttons of the two popups, and 2 and 4 the no buttons;
					// they only set flags for UpdateSelloutPopup.
					if (param == 1)
					{
						bOk = true;
						bTouch = true;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
					else if (param == 2)
					{
						bOk = false;
						bTouch = true;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
					else if (param == 3)
					{
						bOk = true;
						bTouch = true;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
					else if (param == 4)
					{
						bOk = false;
						bTouch = true;
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
				}
				else if (param >= 100)
				{
					if (Menu.MenuSubRoot.IsPopupActive())
					{
						return;
					}
					if (Seq != 100)
					{
						return;
					}
					if (param == 100)
					{
						ChangeScreen("back_to_party");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
					}
					else if (param == 101)
					{
						ChangeScreen("sort");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
					else if (param == 102)
					{
						// Only enters sell mode; nothing in this handler leaves it.
						if (!bSelloutMode)
						{
							bSelloutMode = true;
							SetSelloutInfo();
							MenuUtil.SetInteger(diversView, null, "switch", (!bSelloutMode) ? 0 : 1);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						}
					}
					else if (param == 103)
					{
						// OK starts the sell flow only when something is selected, which matches
						// the cover shown over the button when the list is empty.
						if (bSelloutMode && selloutlist.Count > 0)
						{
							ChangeScreen("sellout_popup");
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						}
					}
					else if (param == 104)
					{
						if (bSelloutMode && selloutlist.Count > 0)
						{
							resetSelloutList();
							SetSelloutInfo();
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
						}
					}
					else if (param >= 105 && !Menu.MenuSubRoot.IsPopupActive())
					{
						// Cell position in diversID. In sell mode a press on a party member, the
						// leader or an unsellable diver is ignored; outside sell mode the press
						// opens the profile.
						int slot = param - 105;
						if (bSelloutMode)
						{
							if (!MenuUtil.CheckPartyAll(diversID[slot]) && !MenuUtil.IsLeaderDiver(diversID[slot]) && IsSell(diversID[slot]))
							{
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
								if (!checkSelloutList(slot))
								{
									registSelloutList(slot);
								}
								else
								{
									releaseSelloutList(slot);
								}
								SetSelloutInfo();
							}
						}
						else
						{
							Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[slot], 30, true, callBackProfile);
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Tap handler for diver cells: opens the profile even in sell mode, under the same menu, popup
	/// and Seq 100 conditions.
	/// </summary>
	private void selectCallbackTap(int idx, int param)
	{
		if (!Menu.MenuSubRoot.IsMoveMenu() && !Menu.MenuSubRoot.IsPopupActive() && param >= 105 && Seq == 100)
		{
			int slot = param - 105;
			Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[slot], 30, true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}

	/// <summary>
	/// Runs when the profile closes, since the lock state may have changed there. Locked divers
	/// leave the selection without renumbering, and SetSelectNumAll renumbers once at the end.
	/// </summary>
	private void callBackProfile(int idx, int param)
	{
		bool released = false;
		foreach (GameObject iconObject in divers)
		{
			MenuFaceIcon icon = iconObject.GetComponent<MenuFaceIcon>();
			int diverFindIndex = icon.DiverFindIndex;
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverFindIndex);
			if (diverInfoIndex.bLock)
			{
				if (releaseSelloutListDiversID(diverFindIndex, false))
				{
					released = true;
				}
				icon.SetActiveNotUse(true);
				icon.SetActiveLock(true);
			}
			else
			{
				// The grey state is recomputed here; SetSelectNumAll after the loop greys the
				// icons still selected again, so it has to come after this loop.
				icon.SetActiveNotUse(isSetBlack(diverFindIndex));
				icon.SetActiveLock(false);
			}
		}
		if (released)
		{
			SetSelloutInfo();
		}
		SetSelectNumAll();
		SaveData.Save();
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// lists is non-null for a diver sort and null when the skill tab is chosen. Changing tab
	/// leaves sell mode and drops the selection. After a diver sort, each saved diver index is
	/// looked up in diversID again. Example: saved [42, 7] with diversID [7, 13, 42] gives
	/// selloutlist [2, 0], keeping the pick order.
	/// </summary>
	private void sortCallBack(int idx, int param, List<int> lists)
	{
		if (lists != null)
		{
			if (isTabCSItem)
			{
				isTabCSItem = false;
				selloutlist_back.Clear();
				if (bSelloutMode)
				{
					bSelloutMode = false;
					MenuUtil.SetInteger(diversView, null, "switch", 0);
				}
			}
			if (idx > 1 && param == 0)
			{
				GameObject diverList = base.gameObject.transform.Find("../diverlist(Clone)").gameObject;
				GameObject scroll = diverList.transform.Find("scroll_offset/scroll").gameObject;
				GameObject container = scroll.transform.Find("container").gameObject;
				selloutlist.Clear();
				int count = selloutlist_back.Count;
				int diverCount = diversID.Count;
				for (int i = 0; i < count; i++)
				{
					for (int j = 0; j < diverCount; j++)
					{
						if (diversID[j] == selloutlist_back[i])
						{
							selloutlist.Add(j);
							break;
						}
					}
				}
				releaseDiverList();
				ScrollViewController scrollController = scroll.GetComponent<ScrollViewController>();
				scrollController.firstSetNum = 20;
				diverListCount = 0;
				scrollController.CreateListStart(container, diversID.Count, callbackCreateDiverList, listPos);
				SetSelectNumAll();
				Seq = 100;
				MenuUtil.LabelText(diverList.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", MenuDiverSort.SortName(SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType), false);
				scrollView.ResetPosition();
				GameObject infoNone = diverList.transform.FindChild("title/info_none").gameObject;
				infoNone.SetActive((diversID.Count <= 0) ? true : false);
			}
		}
		else
		{
			// Switching to the skill tab clears the diver badges while the diver icons still
			// exist, and SetSelloutInfo then shows zero totals.
			if (!isTabCSItem)
			{
				isTabCSItem = true;
				resetSelloutList();
				SetSelloutInfo();
				if (bSelloutMode)
				{
					bSelloutMode = false;
					MenuUtil.SetInteger(diversView, null, "switch", 0);
				}
			}
			// The skill list is rebuilt only for idx 3 with param 0.
			if (idx == 3 && param == 0)
			{
				GameObject diverList = base.gameObject.transform.Find("../diverlist(Clone)").gameObject;
				GameObject scroll = diverList.transform.Find("scroll_offset/scroll").gameObject;
				GameObject container = scroll.transform.Find("container").gameObject;
				releaseDiverList();
				ScrollViewController scrollController = scroll.GetComponent<ScrollViewController>();
				scrollController.firstSetNum = 20;
				diverListCount = 0;
				scrollController.CreateListStart(container, SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.Count, callbackCreateCSItemList, listPos);
				Seq = 100;
				MenuUtil.LabelText(diverList.transform.Find("btn_sort").gameObject, "sort_mat/sort_item", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_sort_cskill"), false);
				scrollView.ResetPosition();
				GameObject infoNone = diverList.transform.FindChild("title/info_none").gameObject;
				infoNone.SetActive((SCAPI_DiverList.Data.USER_CUSTOM_SKILL_LIST.Count <= 0) ? true : false);
			}
		}
		// Every outcome closes the popup and returns to the idle view.
		Menu.MenuSubRoot.ClosePopup();
		Seq = 100;
		SubSeq = 1;
	}

	/// <summary>
	/// Pauses Update for Count + 1 frames, then resumes at nextSeq.
	/// </summary>
	private void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = -1;
	}

	/// <summary>
	/// Ignored during a wait. back_to_party sets Seq 99999, which Update has no case for. sort
	/// opens popup 1 and sets it up at once without changing Seq. sellout_popup starts the sell
	/// flow at SubSeq 0.
	/// </summary>
	private void ChangeScreen(string tag)
	{
		if (Seq != -1)
		{
			if (tag == "veiw")
			{
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DIVERSVIEW_VIEW);
				SubSeq = 0;
				Seq = 100;
			}
			else if (tag == "back_to_party")
			{
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT);
				SubSeq = 0;
				Seq = 99999;
			}
			else if (tag == "sort")
			{
				Menu.MenuSubRoot.OpenPopup(1, null, false);
				InitSort();
			}
			else if (tag == "sellout_popup")
			{
				SubSeq = 0;
				Seq = 1;
			}
		}
	}

	/// <summary>
	/// view maps to menu task 31 and back_to_party to task 1; sort and sellout_popup always count
	/// as present, and any other tag checks task 0.
	/// </summary>
	private bool isScreen(string tag)
	{
		int tabID = 0;
		if (tag == "view")
		{
			tabID = 31;
		}
		else if (tag == "back_to_party")
		{
			tabID = 1;
		}
		else
		{
			if (tag == "sort")
			{
				return true;
			}
			if (tag == "sellout_popup")
			{
				return true;
			}
		}
		return Menu.MenuSubRoot.IsMenuTask(tabID);
	}

	/// <summary>
	/// Linear search over at most SELLMAX entries.
	/// </summary>
	private bool checkSelloutList(int index)
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			if (index == selloutlist[i])
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Adds a selection up to SELLMAX (50); further picks are ignored. The new badge shows the new
	/// count, which is its place in the list.
	/// </summary>
	private void registSelloutList(int index)
	{
		if (selloutlist.Count < SELLMAX)
		{
			selloutlist.Add(index);
			MenuFaceIcon icon = divers[index].GetComponent<MenuFaceIcon>();
			icon.SetActiveSelectBadge(true);
			icon.SetSelectBadgeLabel($"{selloutlist.Count}");
			icon.SetActiveNotUse(true);
		}
	}

	/// <summary>
	/// Removes one entry and, unless b_bage_reset is false, renumbers the rest. Example: [3, 9, 4]
	/// labelled 1, 2, 3 loses 9 and becomes [3, 4], with slot 4 relabelled 2.
	/// </summary>
	private void releaseSelloutList(int index, bool b_bage_reset = true)
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			if (index == selloutlist[i])
			{
				MenuFaceIcon icon = divers[index].GetComponent<MenuFaceIcon>();
				icon.SetActiveSelectBadge(false);
				icon.SetActiveNotUse(false);
				selloutlist.RemoveAt(i);
				if (b_bage_reset)
				{
					SetSelectNumAll();
				}
				break;
			}
		}
	}

	/// <summary>
	/// Works like releaseSelloutList but matches on diver index through diversID, and returns
	/// whether an entry was removed.
	/// </summary>
	private bool releaseSelloutListDiversID(int diver_id, bool b_bage_reset = true)
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			if (diver_id == diversID[selloutlist[i]])
			{
				MenuFaceIcon icon = divers[selloutlist[i]].GetComponent<MenuFaceIcon>();
				icon.SetActiveSelectBadge(false);
				icon.SetActiveNotUse(false);
				selloutlist.RemoveAt(i);
				if (b_bage_reset)
				{
					SetSelectNumAll();
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Clears the badge and grey mark of every selected icon, then the list; divers must still hold
	/// the icons that the slots point to.
	/// </summary>
	private void resetSelloutList()
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			int index = selloutlist[i];
			MenuFaceIcon icon = divers[index].GetComponent<MenuFaceIcon>();
			icon.SetActiveSelectBadge(false);
			icon.SetActiveNotUse(false);
		}
		selloutlist.Clear();
	}

	/// <summary>
	/// Rewrites badges from the list order. It never clears a badge, so callers clear removed
	/// entries themselves. Slots beyond the icons created so far are skipped.
	/// </summary>
	private void SetSelectNumAll()
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			int slot = selloutlist[i];
			if (slot < divers.Count)
			{
				MenuFaceIcon icon = divers[slot].GetComponent<MenuFaceIcon>();
				icon.SetActiveSelectBadge(true);
				icon.SetSelectBadgeLabel($"{i + 1}");
				icon.SetActiveNotUse(true);
			}
		}
	}

	/// <summary>
	/// Per-icon version for cells created after selections exist; index is the cell's position in
	/// diversID.
	/// </summary>
	private void SetSelectNum(GameObject iconObject, int index)
	{
		int count = selloutlist.Count;
		for (int i = 0; i < count; i++)
		{
			int slot = selloutlist[i];
			if (slot == index)
			{
				MenuFaceIcon icon = iconObject.GetComponent<MenuFaceIcon>();
				icon.SetActiveSelectBadge(true);
				icon.SetSelectBadgeLabel($"{i + 1}");
				icon.SetActiveNotUse(true);
			}
		}
	}

	/// <summary>
	/// Grey when the diver is in any party, is not sellable, or is the leader; these are the divers
	/// that sell mode refuses.
	/// </summary>
	public bool isSetBlack(int diveridx)
	{
		if (MenuUtil.CheckPartyAll(diveridx))
		{
			return true;
		}
		if (!IsSell(diveridx))
		{
			return true;
		}
		if (MenuUtil.IsLeaderDiver(diveridx))
		{
			return true;
		}
		return false;
	}
}
