/*
 * Runs the diver evolution menu as a per-frame state machine. Update dispatches on Seq to a screen
 * handler, and each handler runs its Init step once its sub menu is active and SubSeq is 0; button
 * callbacks then move Seq and SubSeq between base selection, the evolution check, the detail
 * profiles, the evolution event and the error popup. SetWait holds the machine at Seq -1 for a
 * number of frames before it resumes a saved sequence, and ChangeScreen and selectCallback ignore
 * input during that pause. The check screen fills five material slots from owned, unlocked divers
 * that are not in a party. On confirmation it sends the evolve request, and the server response
 * feeds the event animation, the skill popup and the final profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class MenuEvolveRoot : MonoBehaviour
{
	/// <summary>
	/// Values match the ErrorID codes passed to callErrorPopup: 1 is the network error, 2 the party
	/// cost popup and 3 the locked-diver popup. InitErrorPopup switches on the raw int.
	/// </summary>
	public enum ERROR_ID
	{
		NONE,
		NETWORK_ERROR,
		EVOLVE_PARTY_COST_OVER,
		EVOLVE_LOCK_ITEM
	}

	/// <summary>
	/// Steps of the evolution event, advanced one at a time by UpdateEvolveEvent. The Wait steps
	/// poll counters or callbacks, and ChangeScreen("event") restores Init.
	/// </summary>
	private enum EvolveEvent_SubSeq
	{
		Init,
		Start,
		Result,
		ResultWait,
		ResultODSkill,
		ResultODSkillWait,
		Result2,
		Result2Wait,
		GetDiverInfo,
		End
	}

	/// <summary>
	/// Values of Seq dispatched by Update. The button parameters in selectCallback use the same
	/// thousands, so each range acts only while its own screen is current. WAITE is the SetWait
	/// pause and ERROR is the popup.
	/// </summary>
	public enum EVOLVE_SEQ
	{
		ERROR = -10,
		WAITE = -1,
		BASE_SELECT = 0,
		BASE_CHECK = 1000,
		MATERIAL_ST = 1004,
		DETAIL = 2000,
		EVENT = 3000,
		RESULT = 4000,
		SORT = 5000,
		END = 99999
	}

	[Serializable]
	public class MaterialInfo
	{
		/// <summary>
		/// Position of the chosen owned diver within diversID, not a save index. It is -1 when no
		/// eligible copy was found for this slot.
		/// </summary>
		public int diverIndex = -1;

		/// <summary>
		/// Master diver ID that this slot requires. 0 marks an empty card slot, which
		/// setMaterialIcon leaves without an icon.
		/// </summary>
		public int diverID = -1;

		public MaterialInfo()
		{
		}

		~MaterialInfo()
		{
		}

		public void Set(int index, int id)
		{
			this.diverIndex = index;
			this.diverID = id;
		}
	}

	/// <summary>
	/// Current EVOLVE_SEQ value, stored as an int.
	/// </summary>
	private int Seq;

	/// <summary>
	/// Seq to return to when the SetWait countdown ends.
	/// </summary>
	private int BackSeq;

	/// <summary>
	/// Step within the current screen. 0 means its Init has not run yet, and most Init methods
	/// increment it when they finish.
	/// </summary>
	private int SubSeq;

	private MenuEvolveRoot.EvolveEvent_SubSeq evolveEventSubSeq;

	public int WaitCount;

	/// <summary>
	/// Master ID of the diver the base becomes. InitEvolveBaseCheck sets it, and the event and
	/// result screens use it, skipping their diver display when it is 0 or less.
	/// </summary>
	public int evolveDiverID;

	public int evolveCost;

	/// <summary>
	/// Frame countdown for ResultWait (150) and Result2Wait (200). Tap callbacks set it to 0 to
	/// skip ahead.
	/// </summary>
	public int evolve_count;

	/// <summary>
	/// Snapshot of the base diver's overlap count and its three promote values, taken before the
	/// request. The promote path uses it to build the result profile.
	/// </summary>
	public int prevBaseDiverOverlap;

	public int prevBaseDiverParam1;

	public int prevBaseDiverParam2;

	public int prevBaseDiverParam3;

	/// <summary>
	/// Face icon objects created for the base select grid. releaseDiverList destroys them.
	/// </summary>
	public List<GameObject> divers = new List<GameObject>();

	/// <summary>
	/// Diver indices as accepted by SaveData.GetDiverInfoIndex, in display order. baseIndex,
	/// MaterialInfo.diverIndex and the grid button parameters are positions in this list, so
	/// replacing its contents invalidates them.
	/// </summary>
	public List<int> diversID = new List<int>();

	/// <summary>
	/// One entry per card slot, in slot order. There are five after InitEvolveBaseCheck.
	/// </summary>
	public List<MenuEvolveRoot.MaterialInfo> materials = new List<MenuEvolveRoot.MaterialInfo>();

	/// <summary>
	/// Master IDs of the materials actually sent, used to fill the event animation.
	/// </summary>
	public List<int> materials_event = new List<int>();

	/// <summary>
	/// Master ID of the base diver. The event steps read it directly instead of going through
	/// diversID.
	/// </summary>
	public int baseDiverID = -1;

	/// <summary>
	/// Position of the base diver in diversID, or -1 when no base is chosen.
	/// </summary>
	public int baseIndex = -1;

	/// <summary>
	/// Inventory ID of the base. It is used in the request and mapped back by GetSkillLevel, so the
	/// result does not depend on a list position.
	/// </summary>
	private int baseInventory;

	[HideInInspector]
	[SerializeField]
	public static int BaseDiverIndex = -1;

	[HideInInspector]
	[SerializeField]
	public static int BaseDiverIndexPrevMenu = 0;

	private GameObject faceIcon;

	private GameObject faceIconS;

	private GameObject evolveEventObj;

	private GameObject diverProfile;

	/// <summary>
	/// Chooses whether the detail view shows the current diver (true) or a preview of the evolved
	/// one.
	/// </summary>
	private bool bBeforeProfile;

	/// <summary>
	/// Code of the popup to show; InitErrorPopup reads it.
	/// </summary>
	private int ErrorID;

	[SerializeField]
	private GameObject _preFabFaceIcon;

	/// <summary>
	/// Actions run after the popup closes, chosen by ErrorSelect: 0 for the no or OK button, 1 for
	/// yes.
	/// </summary>
	private Action actionButton0;

	private Action actionButton1;

	private int ErrorSelect;

	/// <summary>
	/// Card list for the parameter-promote path. The first four entries get the base's own diver
	/// ID, and the fifth is never written after Awake, so it stays 0.
	/// </summary>
	private int[] evolve_gem_card;

	/// <summary>
	/// Layout of the base select grid used by listPos: 5 columns spaced 120 apart, rows stepping
	/// 150 downward, starting at (-256, -80).
	/// </summary>
	private int grid_x = 5;

	private float grid_dx = 120f;

	private float grid_dy = -150f;

	private float grid_sx = -256f;

	private float grid_sy = -80f;

	private float scrollNowPosY;

	/// <summary>
	/// selectCallback sets this for event taps, and it is cleared at the end of each Update.
	/// Result2Wait therefore only sees taps that arrived since the previous Update.
	/// </summary>
	private bool isTouch;

	/// <summary>
	/// Assigned from the diver select screen in InitEvolveBaseSelect. setDiver and sortCallBack use
	/// them, so they must be set before the grid is built.
	/// </summary>
	private UIScrollView scrollView;

	private UIWidget widget;

	/// <summary>
	/// Over-dive skills released by the last normal evolution, read from the server response in
	/// UpdateEvolveBaseCheck. ResultWait and ResultODSkill act on them.
	/// </summary>
	private List<int> releaseOverDiveSkillId = new List<int>();

	private bool isCustomSkillRelease;

	private void Awake()
	{
		this.Seq = 0;
		this.SubSeq = 0;
		this.WaitCount = 0;
		this.baseIndex = -1;
		this.evolveDiverID = 0;
		this.evolveCost = 0;
		// Five entries, all 0 until InitEvolveBaseCheck writes the first four.
		this.evolve_gem_card = new int[5];
	}

	private void Start()
	{
		// Icon prefabs: the full list icon for the grid, and the simple one for the event
		// animation.
		this.faceIcon = (Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject);
		this.faceIconS = (Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
		this.baseIndex = -1;
		// A preselected diver is looked up in the default diver list, which is the same list
		// selectCallback uses for the check screen. If it is not found, the menu falls back to
		// base selection.
		if (MenuEvolveRoot.BaseDiverIndex != -1)
		{
			this.diversID.Clear();
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList(ref this.diversID);
			for (int i = 0; i < this.diversID.Count; i++)
			{
				if (this.diversID[i] == MenuEvolveRoot.BaseDiverIndex)
				{
					this.baseIndex = i;
					break;
				}
			}
		}
		if (this.baseIndex != -1)
		{
			this.ChangeScreen("base_check");
		}
		else
		{
			this.ChangeScreen("base_select");
		}
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
	}

	private void Update()
	{
		switch (this.Seq)
		{
		case -10:
			this.UpdateErrorPopup();
			break;
		case -1:
			// The count is decremented before the test, so a wait of N returns after N+1 updates.
			// For example, SetWait(x, 30) resumes x on the 31st Update, and a count of 0 resumes
			// on the next one.
			if (--this.WaitCount < 0)
			{
				this.Seq = this.BackSeq;
				this.WaitCount = 0;
			}
			break;
		case 0:
			this.UpdateEvolveBaseSelect();
			break;
		case 1000:
			this.UpdateEvolveBaseCheck();
			break;
		case 2000:
			this.UpdateEvolveDetail();
			break;
		case 3000:
			this.UpdateEvolveEvent();
			break;
		case 4000:
			this.UpdateEvolveResult();
			break;
		case 5000:
			this.UpdateEvolveSort();
			break;
		}
		this.isTouch = false;
	}

	private void InitErrorPopup()
	{
		// Builds the popup for ErrorID: codes 2 and 3 get the two-button popup, and any other code
		// gets the one-button network error. The popup is found by its clone name beside this
		// object, so OpenPopup must create it first.
		GameObject popup = null;
		this.ErrorSelect = 0;
		this.actionButton0 = null;
		this.actionButton1 = null;
		switch (this.ErrorID)
		{
		case 2:
		case 3:
			Menu.MenuSubRoot.OpenPopup(5, null, false);
			popup = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
			break;
		default:
			Menu.MenuSubRoot.OpenPopup(4, null, false);
			popup = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
			break;
		}
		switch (this.ErrorID)
		{
		case 2:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ev_party_cost_over_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ev_party_cost_over_text"), false);
			// No returns to the check screen's idle step without sending.
			this.actionButton0 = delegate
			{
				this.Seq = 1000;
				this.SubSeq = 1;
			};
			// Yes accepts the party cost change but still rechecks locks. A locked diver chains
			// into the locked-diver popup; otherwise the request is sent at step 2.
			this.actionButton1 = delegate
			{
				if (!this.isUnLockCheckOk())
				{
					this.callErrorPopup(3);
					return;
				}
				this.Seq = 1000;
				this.SubSeq = 2;
			};
			break;
		case 3:
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ev_lock_item_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ev_lock_item_text"), false);
			// Here yes sends the request at step 2 without rechecking.
			this.actionButton0 = delegate
			{
				this.Seq = 1000;
				this.SubSeq = 1;
			};
			this.actionButton1 = delegate
			{
				this.Seq = 1000;
				this.SubSeq = 2;
			};
			break;
		default:
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_title"), false);
			string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "pr_error_net_txt"), new object[0]);
			MenuUtil.LabelText(popup, "pos/txt", message, false);
			// Both routes out of the network error return to the idle check step.
			this.actionButton0 = delegate
			{
				this.Seq = 1000;
				this.SubSeq = 1;
			};
			this.actionButton1 = delegate
			{
				this.Seq = 1000;
				this.SubSeq = 1;
			};
			break;
		}
		}
		switch (this.ErrorID)
		{
		case 2:
		{
			ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (button != null)
			{
				// selectCallback turns -10 and -9 into ErrorSelect 0 and 1.
				button.callBackParam = -10;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = -9;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			break;
		}
		case 3:
		{
			ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = -10;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = -9;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			break;
		}
		default:
		{
			ButtonObject okButton = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (okButton != null)
			{
				okButton.callBackParam = -10;
				okButton.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			break;
		}
		}
		// Step 1 waits for a button press; selectCallback moves it to step 2.
		this.SubSeq++;
	}

	private void UpdateErrorPopup()
	{
		switch (this.SubSeq)
		{
		case 0:
			// Locks the menu while the popup is open. Step 2 unlocks it and runs the chosen
			// action.
			Menu.Instance.IsLock = true;
			this.InitErrorPopup();
			break;
		case 2:
			Menu.Instance.IsLock = false;
			switch (this.ErrorSelect)
			{
			case 0:
				if (this.actionButton0 != null)
				{
					this.actionButton0();
				}
				break;
			case 1:
				if (this.actionButton1 != null)
				{
					this.actionButton1();
				}
				break;
			}
			break;
		}
	}

	private void callErrorPopup(int error_id)
	{
		// Restarts the popup at step 0 from any screen. The chosen action later sets Seq back.
		this.ErrorID = error_id;
		this.Seq = -10;
		this.SubSeq = 0;
	}

	/// <summary>
	/// Grid slot for list position index, 5 per row. For example, index 7 gives column 2, row 1: x =
	/// 2*120-256 = -16 and y = 1*-150-80 = -230.
	/// </summary>
	private Vector3 listPos(int index)
	{
		int column = index % this.grid_x;
		int row = index / this.grid_x;
		return new Vector3((float)column * this.grid_dx + this.grid_sx, (float)row * this.grid_dy + this.grid_sy, 0f);
	}

	private GameObject callbackCreateDiverListBaseSelect(GameObject parent, int index)
	{
		// Returns null for an empty list. Otherwise it builds the icon with button parameter index
		// + 2, leaving 0 and 1 for the back and sort buttons.
		if (0 >= this.diversID.Count)
		{
			return null;
		}
		GameObject result = this.setDiver(parent, this.listPos(index), this.diversID[index], index, 2);
		return result;
	}

	private void releaseDiverList()
	{
		for (int i = 0; i < this.divers.Count; i++)
		{
			UnityEngine.Object.Destroy(this.divers[i]);
		}
		this.divers.Clear();
	}

	private GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex)
	{
		// Skips divers whose master ID is not in the loaded diver data; the caller then gets null.
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		if (!SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(diverInfoIndex.DiverID))
		{
			return null;
		}
		GameObject icon = NGUITools.AddChild(listView, this.faceIcon);
		MenuFaceIcon menuFaceIcon = icon.GetComponent<MenuFaceIcon>();
		ButtonObject button = icon.GetComponent<ButtonObject>();
		if (button != null)
		{
			// The parameter is position + offset, so position 7 gives 9. selectCallback and
			// selectCallbackTap subtract 2 again.
			button.callBackParam = offsetIndex + index;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			button.callBackTap = new ButtonObject.callbackButton(this.selectCallbackTap);
		}
		menuFaceIcon.Position(pos);
		menuFaceIcon.SetFaceIconUserID(diverIndex);
		menuFaceIcon.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		// The in-use mark covers membership in any party and the leader slot.
		bool inUse = MenuUtil.CheckPartyAll(diverIndex) || MenuUtil.IsLeaderDiver(diverIndex);
		menuFaceIcon.SetActiveUse(inUse);
		menuFaceIcon.SetActiveNew(SaveData.CheckNewDiverIndex(diverIndex));
		// The icon is dimmed only when the diver can evolve neither normally nor by gem.
		bool unusable = false;
		if (!this.isEvolve(diverIndex))
		{
			unusable = true;
		}
		if (this.isGemEvolve(diverIndex))
		{
			unusable = false;
		}
		if (unusable)
		{
			menuFaceIcon.SetActiveNotUse(true);
		}
		else
		{
			menuFaceIcon.SetActiveNotUse(false);
		}
		menuFaceIcon.SetActiveLock(diverInfoIndex.bLock);
		// Stored so checkDiverLockAll can refresh the lock mark later.
		menuFaceIcon.DiverFindIndex = diverIndex;
		this.divers.Add(icon);
		// Grows the content to the bottom of this icon's row. Index 7 sits at y -230, so the
		// height becomes 230 + 150 = 380, and the scroll bars are then refreshed.
		int iconY = (int)Mathf.Abs(pos.y);
		int rowHeight = (int)Mathf.Abs(this.grid_dy);
		this.widget.SetDimensions(600, iconY + rowHeight);
		this.scrollView.UpdateScrollbars(true);
		return icon;
	}

	private void InitEvolveBaseSelect()
	{
		// Returns while sub menu 13 is not yet active, leaving SubSeq at 0 so the next Update
		// retries.
		if (!this.isScreen("base_select"))
		{
			return;
		}
		GameObject selectScreen = base.gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect diverSelect = selectScreen.GetComponent<MenuDiverSelect>();
		GameObject scrollViewObject = diverSelect.getScrollViewObject();
		GameObject scrollGridObject = diverSelect.getScrollGridObject();
		this.widget = diverSelect.getWidget();
		this.scrollView = diverSelect.getScrollView();
		// Button parameters 1 and 0 are the sort and back codes that selectCallback handles.
		diverSelect.setPageTitle(MenuDiverType.Evolve);
		diverSelect.setSortButton(new ButtonObject.callbackButton(this.selectCallback), 1);
		diverSelect.setBackButton(new ButtonObject.callbackButton(this.selectCallback), 0);
		this.baseIndex = -1;
		this.diversID.Clear();
		this.releaseDiverList();
		// The evolve sort category is set before fetching, so diversID holds the filtered, sorted
		// list shown in the grid.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.EVOLVE;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(ref this.diversID);
		ScrollViewController scrollController = scrollViewObject.GetComponent<ScrollViewController>();
		// The controller creates the first 20 icons and calls back for later positions through
		// listPos.
		scrollController.firstSetNum = 20;
		scrollController.CreateListStart(scrollGridObject, this.diversID.Count, new ScrollViewController.callbackCreateObject(this.callbackCreateDiverListBaseSelect), new Func<int, Vector3>(this.listPos));
		// The side scroller is filled only when it is present.
		GameObject scrollSide = GameObject.Find("menu_sub_root/scroll_side");
		if (scrollSide != null)
		{
			DiverProfileScroller profileScroller = scrollSide.GetComponent<DiverProfileScroller>();
			profileScroller.CreateList(this.diversID, null);
		}
		// Materials are cleared because positions from the old list no longer apply.
		this.materials.Clear();
		diverSelect.setSortTitle();
		diverSelect.showSortNoneMessage((0 < this.diversID.Count) ? false : true);
		this.SubSeq++;
	}

	private void UpdateEvolveBaseSelect()
	{
		if (this.SubSeq == 0)
		{
			this.InitEvolveBaseSelect();
		}
	}

	private void InitEvolveBaseCheck()
	{
		// Retries on later frames until sub menu 14 is active.
		if (!this.isScreen("base_check"))
		{
			return;
		}
		GameObject checkScreen = base.gameObject.transform.Find("../evolve_check(Clone)").gameObject;
		ButtonObject button = checkScreen.transform.Find("btn_back").GetComponent<ButtonObject>();
		if (button != null)
		{
			// Codes 1000 to 1003 are the back, OK, after-detail and before-detail buttons.
			button.callBackParam = 1000;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			button.enableBack();
		}
		button = checkScreen.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 1001;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		button = checkScreen.transform.Find("btn_detail").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 1002;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		button = checkScreen.transform.Find("btn_detail_before").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 1003;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		// Without a base, only the buttons are wired and SubSeq stays 0, so this runs again next
		// frame.
		if (this.baseIndex == -1)
		{
			return;
		}
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(this.diversID[this.baseIndex]);
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
		this.baseDiverID = diverInfoIndex.DiverID;
		int i;
		// A promote flag of 1 selects the parameter-promote evolution, which takes its target,
		// cost and cards from the param_promote fields. Other divers use evolve_id, evolve_cost
		// and evolve_card.
		if (diverData.param_promote_evolve_flag == 1)
		{
			this.evolveDiverID = diverData.param_promote_evolve_id;
			this.evolveCost = diverData.param_promote_evolve_cost;
			// Four material slots require copies of the base's own diver; the fifth stays 0.
			for (int j = 0; j < 4; j++)
			{
				this.evolve_gem_card[j] = diverInfoIndex.DiverID;
			}
			// Cleared before the five calls, because setEvolveMaterial appends and consults the
			// entries already chosen.
			this.materials.Clear();
			for (int k = 0; k < 5; k++)
			{
				this.setEvolveMaterial(k, this.evolve_gem_card[k]);
			}
			// Image names are zero-padded to four digits, so image_id 12 loads chB_0012.png.
			MenuUtil.TextureASync(checkScreen, "diver_images/before/diver_tex", "chB_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
			this.setEvolveStatus(checkScreen, diverInfoIndex.DiverID, false);
			if (diverData.param_promote_evolve_id > 0)
			{
				DiversData.DiverData evolvedData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.param_promote_evolve_id];
				MenuUtil.TextureASync(checkScreen, "diver_images/after/diver_tex", "chB_" + string.Format("{0:D4}", evolvedData.image_id), null, ".png");
				MenuUtil.TextureASync(checkScreen, "diver_images/after/after_mask/diver_tex_mask", "chB_" + string.Format("{0:D4}", evolvedData.image_id), null, ".png");
				// The mask over the evolved image is shown when SaveData.CheckNewDiverID reports
				// the target as new.
				MenuUtil.Active(checkScreen, "diver_images/after/after_mask", (!SaveData.CheckNewDiverID(diverData.param_promote_evolve_id)) ? false : true);
				this.setEvolveStatus(checkScreen, diverData.param_promote_evolve_id, true);
			}
			this.baseInventory = SaveData.DiverIndexToInventoryID(this.diversID[this.baseIndex]);
			for (i = 0; i < 5; i++)
			{
				if (i < this.materials.Count)
				{
					this.setMaterialIcon(checkScreen, i, this.materials[i], true);
				}
				else
				{
					this.setMaterialIcon(checkScreen, i, null, false);
				}
			}
			for (i = 0; i < 5; i++)
			{
				// Slots are named from 1, so slot index 0 is faceicon_connect_1 and gets parameter
				// 1004. Both tap kinds go to selectCallbackTap.
				string slotPath = string.Format("material_select/faceicon_tree/faceicon_connect_{0}", i + 1);
				Transform slot = checkScreen.transform.Find(slotPath);
				if (slot)
				{
					button = checkScreen.transform.Find(slotPath).GetComponent<ButtonObject>();
					if (button != null)
					{
						button.callBackParam = 1004 + i;
						button.callBack = new ButtonObject.callbackButton(this.selectCallbackTap);
						button.callBackTap = new ButtonObject.callbackButton(this.selectCallbackTap);
					}
				}
			}
			MenuUtil.LabelText(checkScreen, "money/money_value", SaveData.Data.Money.ToString(), false);
			MenuUtil.LabelText(checkScreen, "btn_ok/gousei_price", this.evolveCost.ToString(), false);
			bool materialsMissing = false;
			// The promote path checks the gem card list and skips the level check that
			// isEvolveCheckOk requires.
			if (!this.isEvolveGemCheckOk(this.diversID[this.baseIndex]))
			{
				materialsMissing = true;
			}
			// A gray overlay on the OK button shows when a material or money is lacking.
			// selectCallback runs its own checks when the button is pressed.
			if (materialsMissing || !this.isMoney())
			{
				MenuUtil.Active(checkScreen, "btn_ok/btn_ok_mat_gray", true);
				if (materialsMissing)
				{
					MenuUtil.Active(checkScreen, "material_select/info_txt", true);
					MenuUtil.LabelText(checkScreen, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "er_title"), false);
				}
				MenuUtil.Active(checkScreen, "material_select/info_txt", (!this.isMoney()) ? false : true);
			}
			else
			{
				MenuUtil.Active(checkScreen, "btn_ok/btn_ok_mat_gray", false);
				MenuUtil.Active(checkScreen, "material_select/info_txt", false);
				MenuUtil.Active(checkScreen, "material_select/use_diver", false);
			}
		}
		else
		{
			this.evolveDiverID = diverData.evolve_id;
			this.evolveCost = diverData.evolve_cost;
			this.materials.Clear();
			// evolve_card supplies the five required master IDs, with 0 for unused slots.
			for (int l = 0; l < 5; l++)
			{
				this.setEvolveMaterial(l, diverData.evolve_card[l]);
			}
			MenuUtil.TextureASync(checkScreen, "diver_images/before/diver_tex", "chB_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
			this.setEvolveStatus(checkScreen, diverInfoIndex.DiverID, false);
			if (diverData.evolve_id > 0)
			{
				DiversData.DiverData evolvedData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.evolve_id];
				MenuUtil.TextureASync(checkScreen, "diver_images/after/diver_tex", "chB_" + string.Format("{0:D4}", evolvedData.image_id), null, ".png");
				MenuUtil.TextureASync(checkScreen, "diver_images/after/after_mask/diver_tex_mask", "chB_" + string.Format("{0:D4}", evolvedData.image_id), null, ".png");
				MenuUtil.Active(checkScreen, "diver_images/after/after_mask", (!SaveData.CheckNewDiverID(diverData.evolve_id)) ? false : true);
				this.setEvolveStatus(checkScreen, diverData.evolve_id, true);
			}
			this.baseInventory = SaveData.DiverIndexToInventoryID(this.diversID[this.baseIndex]);
			for (i = 0; i < 5; i++)
			{
				if (i < this.materials.Count)
				{
					this.setMaterialIcon(checkScreen, i, this.materials[i], true);
				}
				else
				{
					this.setMaterialIcon(checkScreen, i, null, false);
				}
			}
			for (i = 0; i < 5; i++)
			{
				string slotPath = string.Format("material_select/faceicon_tree/faceicon_connect_{0}", i + 1);
				button = checkScreen.transform.Find(slotPath).GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 1004 + i;
					button.callBack = new ButtonObject.callbackButton(this.selectCallbackTap);
					button.callBackTap = new ButtonObject.callbackButton(this.selectCallbackTap);
				}
			}
			MenuUtil.LabelText(checkScreen, "money/money_value", SaveData.Data.Money.ToString(), false);
			MenuUtil.LabelText(checkScreen, "btn_ok/gousei_price", this.evolveCost.ToString(), false);
			bool materialsMissing = false;
			bool materialInUse = false;
			if (!this.isEvolveCheckOk(this.diversID[this.baseIndex]))
			{
				materialsMissing = true;
			}
			if (materialsMissing || materialInUse || !this.isMoney())
			{
				MenuUtil.Active(checkScreen, "btn_ok/btn_ok_mat_gray", true);
				if (materialsMissing)
				{
					MenuUtil.Active(checkScreen, "material_select/info_txt", true);
					MenuUtil.LabelText(checkScreen, "material_select/info_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "er_title"), false);
				}
				MenuUtil.Active(checkScreen, "material_select/use_diver", (!materialInUse) ? false : true);
				MenuUtil.Active(checkScreen, "material_select/info_txt", (!this.isMoney()) ? false : true);
			}
			else
			{
				MenuUtil.Active(checkScreen, "btn_ok/btn_ok_mat_gray", false);
				MenuUtil.Active(checkScreen, "material_select/info_txt", false);
				MenuUtil.Active(checkScreen, "material_select/use_diver", false);
			}
		}
		this.SubSeq++;
	}

	private void setEvolveStatus(GameObject screen, int diverID, bool bAfter)
	{
		// Draws an eight-pip row. For the current diver the first evolve_num pips show, and for
		// the evolved one the last evolve_num pips. In both cases the pip at position
		// evolve_num_status within the shown run is lit, and a count of 0 hides the row.
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
		string rowPath;
		if (!bAfter)
		{
			rowPath = string.Format("diver_images/evolve_lv_before", new object[0]);
		}
		else
		{
			rowPath = string.Format("diver_images/evolve_lv_after", new object[0]);
		}
		if (diverData.evolve_num == 0)
		{
			MenuUtil.Active(screen, rowPath, false);
		}
		else
		{
			MenuUtil.Active(screen, rowPath, true);
			if (!bAfter)
			{
				for (int i = 1; i < 9; i++)
				{
					string pipPath = rowPath + string.Format("/lv_{0:D2}", i);
					if (i <= diverData.evolve_num)
					{
						MenuUtil.Active(screen, pipPath, true);
						if (i == diverData.evolve_num_status)
						{
							MenuUtil.Active(screen, pipPath + "/on", true);
							MenuUtil.Active(screen, pipPath + "/off", false);
						}
						else
						{
							MenuUtil.Active(screen, pipPath + "/on", false);
							MenuUtil.Active(screen, pipPath + "/off", true);
						}
					}
					else
					{
						MenuUtil.Active(screen, pipPath, false);
					}
				}
			}
			else
			{
				for (int j = 1; j < 9; j++)
				{
					string pipPath = rowPath + string.Format("/lv_{0:D2}", j);
					// The row is right aligned: with evolve_num 3, pips 6 to 8 show and status 2
					// lights pip 7, since 7 - (8 - 3) = 2.
					if (j > 8 - diverData.evolve_num)
					{
						MenuUtil.Active(screen, pipPath, true);
						if (j - (8 - diverData.evolve_num) == diverData.evolve_num_status)
						{
							MenuUtil.Active(screen, pipPath + "/on", true);
							MenuUtil.Active(screen, pipPath + "/off", false);
						}
						else
						{
							MenuUtil.Active(screen, pipPath + "/on", false);
							MenuUtil.Active(screen, pipPath + "/off", true);
						}
					}
					else
					{
						MenuUtil.Active(screen, pipPath, false);
					}
				}
			}
		}
	}

	private void setMaterialIcon(GameObject screen, int index, MenuEvolveRoot.MaterialInfo minfo, bool active)
	{
		// Adds a new face icon under the slot for a nonzero required ID, and dims slots without an
		// owned copy (diverIndex -1). Earlier icons under the slot are not removed here.
		string path = string.Format("material_select/faceicon_tree/faceicon_connect_{0}", index + 1);
		if (minfo == null || minfo.diverID == 0)
		{
			active = false;
		}
		else if (minfo != null && active)
		{
			GameObject icon = NGUITools.AddChild(screen.transform.FindChild(path).gameObject, this._preFabFaceIcon);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[minfo.diverID];
			MenuFaceIcon menuFaceIcon = icon.GetComponent<MenuFaceIcon>();
			if (menuFaceIcon)
			{
				menuFaceIcon.SetFaceIconDiverID(minfo.diverID);
				menuFaceIcon.DisableSubject();
				if (minfo.diverIndex == -1)
				{
					menuFaceIcon.SetActiveNotUse(true);
				}
			}
		}
	}

	private void initServerClientEvolve()
	{
		// Builds and sends the request only while connected. Offline, it still locks the buttons
		// and advances, and waitServerClientEvolve then advances without a server check.
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			this.materials_event.Clear();
			this.baseInventory = SaveData.DiverIndexToInventoryID(this.diversID[this.baseIndex]);
			List<int> materialInventoryIDs = new List<int>();
			for (int i = 0; i < this.materials.Count; i++)
			{
				// Slots without an owned copy are left out of both the request and the event list.
				if (this.materials[i].diverIndex != -1)
				{
					int inventoryID = SaveData.DiverIndexToInventoryID(this.diversID[this.materials[i].diverIndex]);
					materialInventoryIDs.Add(inventoryID);
					SaveData.DiverInfo materialDiverInfo = SaveData.GetDiverInfoIndex(this.diversID[this.materials[i].diverIndex]);
					this.materials_event.Add(materialDiverInfo.DiverID);
				}
			}
			SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(this.diversID[this.baseIndex]);
			// Read before the request, because the promote-path result profile needs the values
			// from before the change.
			this.prevBaseDiverOverlap = baseDiverInfo.overlap_count;
			this.prevBaseDiverParam1 = baseDiverInfo.diver_life_promote;
			this.prevBaseDiverParam2 = baseDiverInfo.diver_attack_promote;
			this.prevBaseDiverParam3 = baseDiverInfo.diver_heal_promote;
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[baseDiverInfo.DiverID];
			// The request type follows the same promote flag as the check screen.
			if (diverData.param_promote_evolve_flag != 1)
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_EVOLVE, this.baseInventory, materialInventoryIDs);
			}
			else
			{
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_EVOLVE_PARAMETER, this.baseInventory, materialInventoryIDs);
			}
		}
		// The button wait lock stays on until the response is handled or an error popup opens.
		Menu.Instance.WaitButtonLock(true, -1);
		this.SubSeq++;
	}

	/// <summary>
	/// Advances when the server is idle without an error, or at once when offline. An error opens
	/// the network error popup instead.
	/// </summary>
	private void waitServerClientEvolve()
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
		{
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					Menu.Instance.WaitButtonLock(false, -1);
					this.callErrorPopup(1);
				}
				else
				{
					this.SubSeq++;
				}
			}
		}
		else
		{
			this.SubSeq++;
		}
	}

	private void UpdateEvolveBaseCheck()
	{
		int subSeq = this.SubSeq;
		// Step 0 builds the screen, 1 idles for input, 2 sends, 3 waits for the server, and 4
		// reads the response and starts the event.
		switch (subSeq)
		{
		case 0:
			this.InitEvolveBaseCheck();
			break;
		case 1:
			break;
		case 2:
			this.initServerClientEvolve();
			break;
		case 3:
			this.waitServerClientEvolve();
			break;
		case 4:
		{
			// Reset first, so the promote path, which does not read SCAPI_DiverEvolve.Data here,
			// reaches the event with an empty list and no custom release.
			this.releaseOverDiveSkillId = new List<int>();
			this.isCustomSkillRelease = false;
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.baseDiverID];
			if (diverData.param_promote_evolve_flag != 1)
			{
				this.releaseOverDiveSkillId = SCAPI_DiverEvolve.Data.RELEASE_OD_SKILL_ID;
				this.isCustomSkillRelease = SCAPI_DiverEvolve.Data.IS_CUSTOM_SKILL_RELEASE;
			}
			Menu.Instance.WaitButtonLock(false, -1);
			this.ChangeScreen("event");
			break;
		}
		}
	}

	private void InitEvolveDetail()
	{
		// Shows a profile window over the check screen. The window is a child of menu_sub_root,
		// not of this object.
		GameObject parent = GameObject.Find("menu_sub_root");
		GameObject profilePrefab = Resources.Load("diver_profile_window") as GameObject;
		GameObject profileObj = NGUITools.AddChild(parent, profilePrefab);
		MenuUtil.SetLayer(profileObj, profilePrefab);
		this.diverProfile = profileObj;
		MenuUtil.SetBool(this.diverProfile, null, "switch", true);
		DiverProfileWindow profileWindow = this.diverProfile.GetComponent<DiverProfileWindow>();
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(this.diversID[this.baseIndex]);
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
		DiverProfile profile;
		// The before view shows the saved diver as it is.
		if (this.bBeforeProfile)
		{
			profile = profileWindow.makeDiverProfileWithDiverInfoData(diverInfoIndex, diverData);
		}
		else
		{
			DiversData.DiverData evolvedData;
			// The preview target is chosen in order: a grow_param diver with a promote target
			// previews that target; otherwise evolve_id if it is positive; otherwise an empty
			// DiverData.
			if (diverData.category == "grow_param" && diverData.param_promote_evolve_id > 0)
			{
				evolvedData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.param_promote_evolve_id];
			}
			else if (diverData.evolve_id > 0)
			{
				evolvedData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverData.evolve_id];
			}
			else
			{
				evolvedData = new DiversData.DiverData();
			}
			// The preview state is level 1, carrying over the base's promote values and overlap
			// count, with skills taken from the target data.
			SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
			diverInfo.Level = 1;
			diverInfo.SkillLevel = 1;
			diverInfo.diver_life_promote = diverInfoIndex.diver_life_promote;
			diverInfo.diver_attack_promote = diverInfoIndex.diver_attack_promote;
			diverInfo.diver_heal_promote = diverInfoIndex.diver_heal_promote;
			diverInfo.overlap_count = diverInfoIndex.overlap_count;
			diverInfo.custom_od_skill_release_count = evolvedData.custom_od_skill_release_count;
			diverInfo.overDiveSkill = evolvedData.overdiveSkill;
			diverInfo.customOverDiveSkill = evolvedData.customOverdiveSkill;
			// Skill level carries over only when both share the same positive skill ID, such as 5
			// and 5; otherwise it stays 1.
			if (0 < evolvedData.skill_id && diverData.skill_id == evolvedData.skill_id)
			{
				diverInfo.SkillLevel = diverInfoIndex.SkillLevel;
				profileWindow.showSkillInherit();
			}
			profile = profileWindow.makeDiverProfileWithDiverInfoData(diverInfo, evolvedData);
			if (SaveData.CheckNewDiverID(diverData.evolve_id))
			{
				profileWindow.showDiverMask();
			}
		}
		profileWindow.initWithDiverProfile(profile);
		profileWindow.hideLock();
		profileWindow.hideDiverComment();
		profileWindow.hideSound();
		profileWindow.callBack = new DiverProfileWindow.callbackProfile(this.callBackDetail);
		if (!this.bBeforeProfile && SaveData.CheckNewDiverID(diverData.evolve_id))
		{
			profileWindow.SetAfterEvolveProfile();
		}
		// After 31 frames the machine returns to 2000 at SubSeq 1, where callBackDetail accepts
		// the close.
		this.SetWait(this.Seq, 30);
		this.SubSeq++;
	}

	private void callBackDetail(int idx, int param)
	{
		// Acts only at step 1. During the SetWait pause Seq is -1, so repeated closes are ignored.
		if (this.Seq == 2000 && this.SubSeq == 1)
		{
			if (this.bBeforeProfile)
			{
				SaveData.Save();
			}
			UnityEngine.Object.Destroy(this.diverProfile);
			this.SubSeq++;
			this.SetWait(this.Seq, 30);
		}
	}

	private void UpdateEvolveDetail()
	{
		int subSeq = this.SubSeq;
		if (subSeq != 0)
		{
			if (subSeq == 2)
			{
				if (this.diverProfile != null)
				{
					UnityEngine.Object.Destroy(this.diverProfile);
					this.diverProfile = null;
				}
				// Returns to the check screen's idle step without rebuilding it, so the materials
				// and labels stay as they were.
				this.Seq = 1000;
				this.SubSeq = 1;
			}
		}
		else
		{
			this.InitEvolveDetail();
		}
	}

	private void InitEvolveEvent()
	{
		// Retries until sub menu 16 is active, then waits 7 frames before the Start step.
		if (!this.isScreen("event"))
		{
			return;
		}
		this.SetWait(this.Seq, 6);
		this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Start;
	}

	private void InitEvolveEventStart()
	{
		if (!this.isScreen("event"))
		{
			return;
		}
		// Hides the footer for the animation; the End step shows it again.
		Menu.Instance.ActiveFooter(false);
		GameObject eventScreen = base.gameObject.transform.Find("../evolve_event(Clone)").gameObject;
		this.evolveEventObj = NGUITools.AddChild(eventScreen, Resources.Load("event/prd_evolution") as GameObject);
		if (this.evolveEventObj != null)
		{
			// On 5:8 screens the background is stretched to the full frame size.
			if (RootViewController.aspect5x8)
			{
				MenuUtil.WidgetSize(this.evolveEventObj, "prd_evolution/success_bg/bg_image", RootViewController.fw, RootViewController.fh);
			}
			// The animator gets the material count, and each sent material gets one simple icon in
			// slots mat_01, mat_02 and so on.
			MenuUtil.SetInteger(this.evolveEventObj, "prd_evolution", "mat_count", this.materials_event.Count);
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.baseDiverID];
			MenuUtil.TextureASync(this.evolveEventObj, "prd_evolution/success_main/mat_main", "chB_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
			for (int i = 0; i < this.materials_event.Count; i++)
			{
				DiversData.DiverData materialData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.materials_event[i]];
				GameObject matSlot = this.evolveEventObj.transform.Find("prd_evolution/success_mat/mat_" + string.Format("{0:D2}", i + 1)).gameObject;
				GameObject matIcon = NGUITools.AddChild(matSlot, this.faceIconS);
				if (matIcon != null)
				{
					MenuUtil.TextureASync(matIcon, "faceicon", "chF_" + string.Format("{0:D4}", materialData.image_id), null, ".png");
					MenuUtil.SpriteName(matIcon, "icon_mat", "party_faceicon_frame_" + ElementUtil.Suffix((ELEMENT)materialData.attribution));
					MenuUtil.SpriteName(matIcon, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)materialData.attribution));
					MenuUtil.SpriteName(matIcon, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)materialData.attribution));
					MenuUtil.SpriteName(matIcon, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(materialData.rarity));
					// -1 marks a material with no sub element.
					if (materialData.attribution_sub != -1)
					{
						MenuUtil.Active(matIcon, "atb_icon_sub", true);
						MenuUtil.SpriteName(matIcon, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)materialData.attribution_sub));
					}
					// grow_param materials get a different frame, a hidden element icon and a gray
					// backdrop, with adjusted depths.
					if (materialData.category == "grow_param")
					{
						MenuUtil.Active(matIcon, "atb_icon", false);
						MenuUtil.SpriteName(matIcon, "rare_frame", "atb_frame_x");
						Transform frame = matIcon.transform.Find("rare_frame");
						frame.GetComponent<UIWidget>().depth = 12;
						MenuUtil.SpriteName(matIcon, "atb_frame", "party_whitemat");
						frame = matIcon.transform.Find("atb_frame");
						frame.GetComponent<UIWidget>().depth = 10;
						frame.gameObject.GetComponent<UISprite>().color = Color.gray;
					}
				}
			}
			MenuUtil.SetBool(this.evolveEventObj, "prd_evolution", "play", true);
		}
		// The animation gets 201 frames before the result step.
		this.SetWait(this.Seq, 200);
		this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Result;
	}

	private void InitEvolveEventResult()
	{
		// With no target, the result diver is skipped, but the wait and countdown still run.
		if (this.evolveDiverID > 0)
		{
			GameObject eventScreen = base.gameObject.transform.Find("../evolve_event(Clone)").gameObject;
			UnityEngine.Object.Destroy(this.evolveEventObj);
			this.evolveEventObj = null;
			this.evolveEventObj = NGUITools.AddChild(eventScreen, Resources.Load("result/result_get_diver") as GameObject);
			Transform balloon = this.evolveEventObj.transform.Find("quest_result/baloon");
			if (null != balloon)
			{
				balloon.gameObject.SetActive(false);
			}
			// Tapping the result object sends 3000, which zeroes evolve_count.
			ButtonObject button = this.evolveEventObj.GetComponent<ButtonObject>();
			if (button != null)
			{
				button.callBackParam = 3000;
				button.callBack = new ButtonObject.callbackButton(this.selectCallback);
			}
			if (RootViewController.aspect5x8)
			{
				MenuUtil.WidgetSize(this.evolveEventObj, "black_top", RootViewController.fw, 640);
				MenuUtil.WidgetSize(this.evolveEventObj, "black_bottom", RootViewController.fw, 640);
				MenuUtil.WidgetSize(this.evolveEventObj, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
				MenuUtil.WidgetSize(this.evolveEventObj, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
			}
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.evolveDiverID];
			MenuUtil.TextureASync(this.evolveEventObj, "pos/diver", "chB_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
			MenuUtil.DiverOffset(this.evolveEventObj, "pos", diverData, "diverget");
			// The animator's rarity value is one above the data value.
			MenuUtil.SetInteger(this.evolveEventObj, null, "rarity", diverData.rarity + 1);
			MenuUtil.SetBool(this.evolveEventObj, null, "evolution", true);
			MenuUtil.SetTrigger(this.evolveEventObj, null, "start");
		}
		this.SetWait(this.Seq, 60);
		// ResultWait counts this down once per frame after the 61-frame wait.
		this.evolve_count = 150;
		this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.ResultWait;
	}

	private void InitEvolveResult2()
	{
		// Replaces the result animation with a profile window for the new diver; closing it sends
		// 3001.
		if (this.evolveEventObj != null)
		{
			UnityEngine.Object.Destroy(this.evolveEventObj);
			this.evolveEventObj = null;
		}
		if (this.evolveDiverID > 0)
		{
			GameObject profilePrefab = Resources.Load("diver_profile_window") as GameObject;
			this.evolveEventObj = NGUITools.AddChild(base.gameObject, profilePrefab);
			MenuUtil.SetLayer(this.evolveEventObj, profilePrefab);
			DiverProfileWindow profileWindow = this.evolveEventObj.GetComponent<DiverProfileWindow>();
			profileWindow.callBack = new DiverProfileWindow.callbackProfile(this.selectCallback);
			profileWindow.callBackParam = 3001;
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.baseDiverID];
			SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
			// Normal evolution builds the shown diver from the server's NEW_DIVER data. The
			// promote path reads no response data here and rebuilds the diver from evolveDiverID
			// at level 1, using the values saved before the request.
			if (diverData.param_promote_evolve_flag != 1)
			{
				SCAPI_DiverEvolve.DiverEvolve data = SCAPI_DiverEvolve.Data;
				diverInfo.DiverID = data.NEW_DIVER.diver_id;
				diverInfo.Level = data.NEW_DIVER.diver_level;
				diverInfo.Exp = data.NEW_DIVER.diver_exp;
				diverInfo.SkillLevel = data.NEW_DIVER.diver_skill_level;
				diverInfo.Flag = 0;
				diverInfo.hp = data.NEW_DIVER.diver_base_life;
				diverInfo.atk = data.NEW_DIVER.diver_base_attack;
				diverInfo.heal = data.NEW_DIVER.diver_base_heal;
				diverInfo.diver_life_promote = data.NEW_DIVER.diver_life_promote;
				diverInfo.diver_attack_promote = data.NEW_DIVER.diver_attack_promote;
				diverInfo.diver_heal_promote = data.NEW_DIVER.diver_heal_promote;
				diverInfo.diver_param_promote_count = 0;
				diverInfo.diver_param_promote_reset_count = 0;
				diverInfo.param_promote_limit_count = 0;
				diverInfo.overlap_count = data.NEW_DIVER.diver_overlap_reinforce_count;
				diverInfo.diver_max_level = data.NEW_DIVER.diver_max_level;
				diverInfo.diver_max_level_over = data.NEW_DIVER.diver_max_level_over;
				diverInfo.diver_max_level_over_limit = data.NEW_DIVER.diver_max_level_over_limit;
				diverInfo.custom_od_skill_release_count = data.NEW_DIVER.custom_od_skill_release_count;
				diverInfo.overDiveSkill = data.NEW_DIVER.overdiveSkill;
				diverInfo.customOverDiveSkill = data.NEW_DIVER.customOverdiveSkill;
			}
			else
			{
				diverInfo.DiverID = this.evolveDiverID;
				diverInfo.Level = 1;
				diverInfo.diver_life_promote = this.prevBaseDiverParam1;
				diverInfo.diver_attack_promote = this.prevBaseDiverParam2;
				diverInfo.diver_heal_promote = this.prevBaseDiverParam3;
				diverInfo.overlap_count = this.prevBaseDiverOverlap;
				diverInfo.SkillLevel = this.GetSkillLevel();
			}
			DiversData.DiverData evolvedData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.evolveDiverID];
			DiverProfile profile = profileWindow.makeDiverProfileWithDiverInfoData(diverInfo, evolvedData);
			profileWindow.initWithDiverProfile(profile);
			profileWindow.hideLock();
			// Records the target in the obtained-diver list, then saves.
			SaveData.UpdateGetDiverList(this.evolveDiverID);
			SaveData.Save();
		}
		this.SetWait(this.Seq, 20);
		// Result2Wait needs this countdown at 0 or below plus a tap; the 3001 close sets both at
		// once.
		this.evolve_count = 200;
		this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Result2Wait;
	}

	private int GetSkillLevel()
	{
		int result = 1;
		// Maps the base's inventory ID back to a diver index, since positions may have changed.
		// The result is 1 unless that index is above 0 and its info exists.
		int diverIndex = SaveData.DiverInventoryIDToIndex(this.baseInventory);
		if (diverIndex > 0)
		{
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
			if (diverInfoIndex != null)
			{
				result = diverInfoIndex.SkillLevel;
			}
		}
		return result;
	}

	private void UpdateEvolveEvent()
	{
		switch (this.evolveEventSubSeq)
		{
		case MenuEvolveRoot.EvolveEvent_SubSeq.Init:
			this.InitEvolveEvent();
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.Start:
			this.InitEvolveEventStart();
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.Result:
			this.InitEvolveEventResult();
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.ResultWait:
			this.evolve_count--;
			// At count 120, 30 frames into the countdown, the skill-get trigger fires when skills
			// were released. A tap that zeroes the count skips this frame.
			if (this.evolve_count == 120 && this.releaseOverDiveSkillId.Count > 0)
			{
				MenuUtil.SetTrigger(this.evolveEventObj, null, "odskill_get");
			}
			// A tap sets the count to 0, so the decrement gives -1 and the step ends on the next
			// Update.
			if (this.evolve_count <= 0)
			{
				this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.ResultODSkill;
				MenuUtil.SetTrigger(this.evolveEventObj, null, "end");
			}
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.ResultODSkill:
			// If the popup cannot be opened, the step stays and retries next frame. The popup's
			// close callback moves on to Result2.
			if (this.releaseOverDiveSkillId.Count > 0 || this.isCustomSkillRelease)
			{
				GetOverDiveSkillPopup getOverDiveSkillPopup = Menu.MenuSubRoot.OpenGetOverDiveSkillPopup(null);
				if (getOverDiveSkillPopup != null)
				{
					getOverDiveSkillPopup.Initialize(this.releaseOverDiveSkillId, this.isCustomSkillRelease, delegate
					{
						Menu.MenuSubRoot.ClosePopup();
						this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Result2;
					});
					// Cleared once handed to the popup.
					this.releaseOverDiveSkillId = new List<int>();
					this.isCustomSkillRelease = false;
					this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.ResultODSkillWait;
				}
			}
			else
			{
				this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Result2;
			}
			break;
		// Waits for the popup's close callback.
		case MenuEvolveRoot.EvolveEvent_SubSeq.ResultODSkillWait:
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.Result2:
			this.InitEvolveResult2();
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.Result2Wait:
			this.evolve_count--;
			if (this.evolve_count <= 0 && this.isTouch)
			{
				UnityEngine.Object.Destroy(this.evolveEventObj);
				this.SetWait(this.Seq, 20);
				this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.GetDiverInfo;
			}
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.GetDiverInfo:
			// Refreshes the diver and party lists from the server before returning to base select,
			// which rebuilds diversID.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST, 0);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
			this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.End;
			break;
		case MenuEvolveRoot.EvolveEvent_SubSeq.End:
			// Returns only once the server is idle.
			if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				Menu.Instance.ActiveFooter(true);
				this.ChangeScreen("base_select");
			}
			break;
		}
	}

	private void InitEvolveResult()
	{
		// Fills the result screen for sub menu 17 with the new diver's name, skill names and level
		// 1 base stats.
		if (!this.isScreen("result"))
		{
			return;
		}
		if (this.evolveEventObj != null)
		{
			UnityEngine.Object.Destroy(this.evolveEventObj);
			this.evolveEventObj = null;
		}
		GameObject resultScreen = base.gameObject.transform.Find("../evolve_result(Clone)").gameObject;
		ButtonObject button = resultScreen.transform.Find("btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 4000;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		// With no target, only the OK button is wired and SubSeq stays 0, so this runs again next
		// frame.
		if (this.evolveDiverID <= 0)
		{
			return;
		}
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[this.evolveDiverID];
		MenuUtil.TextureASync(resultScreen, "get_diver/diver_img", "chB_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
		MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/diver_name", diverData.name, false);
		// A skill ID of 0 or less shows the no-skill text.
		if (diverData.skill_id > 0)
		{
			SkillsData.SkillData skillData = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[diverData.skill_id];
			MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/skill_name", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_skill"), skillData.name), false);
		}
		else
		{
			MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/skill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"), false);
		}
		if (diverData.skill_id_auto > 0)
		{
			SkillsData.LeaderSkillData leaderSkillData = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets[diverData.skill_id_auto];
			MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/leadskill_name", leaderSkillData.info_text, false);
		}
		else
		{
			MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/leadskill_name", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"), false);
		}
		MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/level", string.Format("Lv.{0}", 1), false);
		MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/hp_value", diverData.base_life.ToString(), false);
		MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/atk_value", diverData.base_attack.ToString(), false);
		MenuUtil.LabelText(resultScreen, "get_diver_info/after_param/rec_value", diverData.base_heal.ToString(), false);
		this.scrollNowPosY = 0f;
		this.SubSeq++;
	}

	private void UpdateEvolveResult()
	{
		if (this.SubSeq == 0)
		{
			this.InitEvolveResult();
		}
	}

	private void InitEvolveSort()
	{
		if (!this.isScreen("sort"))
		{
			return;
		}
		GameObject sortPopup = base.gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort diverSort = sortPopup.GetComponent<MenuDiverSort>();
		if (diverSort != null)
		{
			diverSort.callBackSortBack = new MenuDiverSort.callbackSort(this.sortCallBack);
			diverSort.callBackParam = 0;
			// The popup gets the diversID list object itself, so sorting can change the same list
			// that the grid and selectCallback use.
			diverSort.callBackList = this.diversID;
		}
		ButtonsObject buttons = sortPopup.GetComponent<ButtonsObject>();
		if (buttons != null)
		{
			buttons.enableBack(1);
		}
	}

	private void UpdateEvolveSort()
	{
	}

	private void SetWait(int nextSeq, int Count)
	{
		// Holds Update at -1 for Count+1 frames, then resumes nextSeq with SubSeq unchanged.
		// ChangeScreen and selectCallback ignore input in the meantime.
		this.WaitCount = Count;
		this.BackSeq = nextSeq;
		this.Seq = -1;
	}

	private void sortCallBack(int idx, int param, List<int> lists)
	{
		// A null list means the sort was dismissed. Otherwise the grid is rebuilt from diversID
		// and scrolled back to the top.
		if (lists != null)
		{
			GameObject selectScreen = base.gameObject.transform.Find("../diver_select(Clone)").gameObject;
			MenuDiverSelect diverSelect = selectScreen.GetComponent<MenuDiverSelect>();
			GameObject scrollViewObject = diverSelect.getScrollViewObject();
			GameObject scrollGridObject = diverSelect.getScrollGridObject();
			diverSelect.setSortTitle();
			this.releaseDiverList();
			ScrollViewController scrollController = scrollViewObject.GetComponent<ScrollViewController>();
			scrollController.firstSetNum = 20;
			scrollController.CreateListStart(scrollGridObject, this.diversID.Count, new ScrollViewController.callbackCreateObject(this.callbackCreateDiverListBaseSelect), new Func<int, Vector3>(this.listPos));
			this.scrollView.ResetPosition();
			diverSelect.showSortNoneMessage((0 < this.diversID.Count) ? false : true);
		}
		// Returns to base select at step 1, skipping InitEvolveBaseSelect so the new order is
		// kept.
		this.Seq = 0;
		this.SubSeq = 1;
		Menu.MenuSubRoot.ClosePopup();
	}

	private void selectCallback(int idx, int param)
	{
		// Input is ignored while the menu is switching.
		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		if (Menu.MenuSubRoot.IsPopupActive())
		{
			// With a popup open, only the error popup's -10 and -9 buttons act, and only at step
			// 1. -10 gives ErrorSelect 0 and -9 gives 1; the popup then closes and step 2 runs
			// after a 21-frame wait.
			if (param >= -10 && param < -1 && this.Seq == -10 && this.SubSeq == 1)
			{
				this.ErrorSelect = param - -10;
				Menu.MenuSubRoot.ClosePopup();
				this.SetWait(this.Seq, 20);
				this.SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2, false, null);
			}
		}
		else if (this.Seq != -1)
		{
			// Each parameter range acts only while Seq holds the matching screen value.
			if (param >= 0 && param < 1000)
			{
				if (this.Seq != 0)
				{
					return;
				}
				// 0 is back: with a preselected diver it returns to the menu that opened this one,
				// otherwise to party select.
				if (param == 0)
				{
					if (MenuEvolveRoot.BaseDiverIndex != -1)
					{
						MenuEvolveRoot.BaseDiverIndex = -1;
						Menu.MenuSubRoot.ChangeMenu(MenuEvolveRoot.BaseDiverIndexPrevMenu, false, 20, null);
					}
					else
					{
						this.ChangeScreen("back_to_party");
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1, false, null);
				}
				else if (param == 1)
				{
					this.ChangeScreen("sort");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
				else
				{
					// Grid icons carry position + 2 in the sorted list, so 9 means position 7. The
					// diver is remembered by inventory ID, the default list is loaded, and the
					// same diver is found there again, because the check screen and materials use
					// default-list positions.
					int listIndex = param - 2;
					SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(this.diversID[listIndex]);
					int inventoryDID = diverInfoIndex.InventoryDID;
					List<int> visibleList = new List<int>();
					this.copyDiversID(this.diversID, ref visibleList);
					SingletonMonoBehaviour<MenuDiverInventory>.Instance.setDefaultDiverList(ref this.diversID);
					listIndex = this.getIndexFromInventoryID(inventoryDID);
					if (this.isEvolve(this.diversID[listIndex]) || this.isGemEvolve(this.diversID[listIndex]))
					{
						MenuEvolveRoot.BaseDiverIndex = -1;
						this.baseIndex = listIndex;
						this.ChangeScreen("base_check");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2, false, null);
					}
					else
					{
						// A diver that cannot evolve has the sorted list restored, so the grid and
						// diversID agree again.
						this.copyDiversID(visibleList, ref this.diversID);
					}
				}
			}
			else if (param >= 1000 && param < 2000)
			{
				if (this.Seq != 1000)
				{
					return;
				}
				if (param == 1000)
				{
					if (MenuEvolveRoot.BaseDiverIndex != -1)
					{
						MenuEvolveRoot.BaseDiverIndex = -1;
						Menu.MenuSubRoot.ChangeMenu(MenuEvolveRoot.BaseDiverIndexPrevMenu, false, 20, null);
					}
					else
					{
						this.ChangeScreen("base_select");
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1, false, null);
				}
				else if (param == 1001)
				{
					// OK acts only at the idle step. If all four checks pass, it moves to step 2.
					// With materials and money present, a party cost problem shows popup 2, and
					// otherwise a lock problem shows popup 3. A lack of materials or money does
					// nothing.
					if (this.SubSeq == 1)
					{
						bool partyCostOk = this.isEvolvePartyCost(this.diversID[this.baseIndex]);
						bool materialsOk = this.isEvolveCheckOk(this.diversID[this.baseIndex]);
						bool moneyOk = this.isMoney();
						bool unlockOk = this.isUnLockCheckOk();
						if (materialsOk && moneyOk && partyCostOk && unlockOk)
						{
							SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
							this.SubSeq++;
						}
						else if (materialsOk && moneyOk && !partyCostOk)
						{
							this.callErrorPopup(2);
						}
						else if (materialsOk && moneyOk && !unlockOk)
						{
							this.callErrorPopup(3);
						}
					}
				}
				else if (param == 1002)
				{
					// 1002 previews the evolved diver and 1003 the current one.
					this.ChangeScreen("detail");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
				else if (param == 1003)
				{
					this.ChangeScreen("detail_before");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
			}
			else if (param >= 2000 && param < 3000)
			{
				if (this.Seq != 2000)
				{
					return;
				}
				if (param == 2000)
				{
					this.ChangeScreen("base_check");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
			}
			else if (param >= 3000 && param < 4000)
			{
				if (this.Seq != 3000)
				{
					return;
				}
				// Any event tap marks a touch for Result2Wait; 3000 and 3001 also zero the
				// countdown.
				this.isTouch = true;
				if (param == 3000)
				{
					this.evolve_count = 0;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
				else if (param == 3001)
				{
					this.evolve_count = 0;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			}
			else if (param >= 4000 && param < 5000)
			{
				if (this.Seq != 4000)
				{
					return;
				}
				if (param == 4000)
				{
					this.ChangeScreen("base_select");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
				}
			}
			else if (param >= 5000 && this.Seq == 5000)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0, false, null);
			}
		}
	}

	private void selectCallbackTap(int idx, int param)
	{
		// On long taps, grid icons open the diver's profile with callBackProfile. Material slots
		// 1004 to 1008 open the assigned owned diver, or the master diver profile when there is
		// none.
		if (param >= 2 && param < 1000)
		{
			if (this.Seq != 0)
			{
				return;
			}
			int callbackDiverIndexFromCreateList = param - 2;
			if (Menu.MenuSubRoot.OpenProfileUserIndex(this.diversID[callbackDiverIndexFromCreateList], true, true, new DiverProfileWindow.callbackProfile(this.callBackProfile)))
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		else if (param >= 1004 && param < 2000)
		{
			if (this.Seq != 1000)
			{
				return;
			}
			int slot = param - 1004;
			// Taps on slots beyond the list, or with an empty required ID, are ignored.
			if (slot < this.materials.Count && this.materials[slot].diverID != 0)
			{
				bool isDuplicateCheck = false;
				if (this.materials[slot].diverIndex != -1)
				{
					if (Menu.MenuSubRoot.OpenProfileUserIndex(this.diversID[this.materials[slot].diverIndex], false, false, new DiverProfileWindow.callbackProfile(this.callBackProfile)))
					{
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
					}
				}
				else if (Menu.MenuSubRoot.OpenProfileDiverID(this.materials[slot].diverID, isDuplicateCheck, null, false))
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}
		}
	}

	private void callBackProfile(int idx, int param)
	{
		// Lock state may have changed in the profile, so base select refreshes the lock marks
		// (which also saves) and the check screen saves.
		switch (this.Seq)
		{
		case 0:
			this.checkDiverLockAll();
			break;
		case 1000:
			SaveData.Save();
			break;
		}
		Menu.MenuSubRoot.ClosePopup();
	}

	private void checkDiverLockAll()
	{
		// Reads each icon's stored diver index to show its current lock.
		foreach (GameObject icon in this.divers)
		{
			MenuFaceIcon menuFaceIcon = icon.GetComponent<MenuFaceIcon>();
			int diverFindIndex = menuFaceIcon.DiverFindIndex;
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverFindIndex);
			menuFaceIcon.SetActiveLock(diverInfoIndex.bLock);
		}
		SaveData.Save();
	}

	private void ChangeScreen(string tag)
	{
		// Dropped during a SetWait pause, so a screen change cannot race the pending resume.
		if (this.Seq == -1)
		{
			return;
		}
		if (tag == "base_select")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_BASE_SELECT, false, 20, null);
			this.SubSeq = 0;
			this.Seq = 0;
		}
		else if (tag == "base_check")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_CHECK, false, 20, null);
			this.SubSeq = 0;
			this.Seq = 1000;
		}
		else if (tag == "detail")
		{
			// Both detail tags keep the check screen's sub menu and overlay the profile window on
			// it.
			this.bBeforeProfile = false;
			this.SubSeq = 0;
			this.Seq = 2000;
		}
		else if (tag == "detail_before")
		{
			this.bBeforeProfile = true;
			this.SubSeq = 0;
			this.Seq = 2000;
		}
		else if (tag == "event")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_EVENT, false, 20, null);
			this.SubSeq = 0;
			// The event steps restart from Init.
			this.evolveEventSubSeq = MenuEvolveRoot.EvolveEvent_SubSeq.Init;
			this.Seq = 3000;
		}
		else if (tag == "result")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.EVOLVE_RESULT, false, 20, null);
			this.SubSeq = 0;
			this.Seq = 4000;
		}
		else if (tag == "back_to_party")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT, false, 20, null);
			this.SubSeq = 0;
			this.Seq = 99999;
		}
		else if (tag == "sort")
		{
			// Sort opens a popup over base select and leaves Seq unchanged.
			Menu.MenuSubRoot.OpenPopup(1, null, false);
			this.InitEvolveSort();
		}
	}

	private bool isScreen(string tag)
	{
		// Maps tags to sub menu IDs: 13 base select, 14 check, 15 detail, 16 event, 17 result and
		// 1 party select. Sort always passes, and any other tag asks about ID 0.
		int menu_id = 0;
		if (tag == "base_select")
		{
			menu_id = 13;
		}
		else if (tag == "base_check")
		{
			menu_id = 14;
		}
		else if (tag == "detail")
		{
			menu_id = 15;
		}
		else if (tag == "event")
		{
			menu_id = 16;
		}
		else if (tag == "result")
		{
			menu_id = 17;
		}
		else if (tag == "back_to_party")
		{
			menu_id = 1;
		}
		else if (tag == "sort")
		{
			return true;
		}
		return Menu.MenuSubRoot.IsMenuTask(menu_id);
	}

	public void Reset()
	{
	}

	private bool isEvolve(int diverIndex)
	{
		// setDiver and selectCallback allow a diver when either this or isGemEvolve returns true.
		return MenuUtil.IsEvolve(diverIndex);
	}

	private bool isGemEvolve(int diverIndex)
	{
		return MenuUtil.IsGemEvolve(diverIndex);
	}

	private void setEvolveMaterial(int index, int diverID)
	{
		// Appends one entry, so list order follows call order. The entry takes the first candidate
		// in getMaterialDiverIDList order that regist_material does not reject, or diverIndex -1
		// when none remains. For example, unlocked copies at Lv 5, Lv 1 skill 3 and Lv 1 skill 2
		// are tried as Lv1/skill2, Lv1/skill3, Lv5, so a second slot for the same ID takes the
		// next copy.
		MenuEvolveRoot.MaterialInfo materialInfo = new MenuEvolveRoot.MaterialInfo();
		List<int> materialDiverIDList = this.getMaterialDiverIDList(diverID);
		for (int i = 0; i < materialDiverIDList.Count; i++)
		{
			if (!this.regist_material(materialDiverIDList[i]))
			{
				materialInfo.Set(materialDiverIDList[i], diverID);
				this.materials.Add(materialInfo);
				return;
			}
		}
		materialInfo.Set(-1, diverID);
		this.materials.Add(materialInfo);
	}

	private bool isEvolveCheckOk(int diverIndex)
	{
		// True only when SaveData.IsDiverLevelMaxEvolve passes, all five entries exist, and every
		// slot with a nonzero evolve_card has an owned copy.
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
		if (!SaveData.IsDiverLevelMaxEvolve(diverIndex))
		{
			return false;
		}
		if (this.materials.Count < 5)
		{
			return false;
		}
		for (int i = 0; i < 5; i++)
		{
			int cardID = diverData.evolve_card[i];
			if (cardID != 0)
			{
				if (this.materials[i].diverIndex == -1)
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool isEvolveGemCheckOk(int diverIndex)
	{
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
		// Runs the same slot test against evolve_gem_card, without the level requirement. With the
		// fifth card at 0, only the first four slots must be filled.
		if (this.materials.Count < 5)
		{
			return false;
		}
		for (int i = 0; i < 5; i++)
		{
			int cardID = this.evolve_gem_card[i];
			if (cardID != 0)
			{
				if (this.materials[i].diverIndex == -1)
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool isEvolvePartyCost(int diverIndex)
	{
		SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(diverIndex);
		DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfoIndex.DiverID];
		// A base outside the current party always passes. Otherwise CheckPartyJoinDiverID decides
		// whether evolve_id may take its party slot.
		int partyIndex = SaveData.Data.partyIndex;
		int partySlot = MenuUtil.CheckPartyNomber(partyIndex, diverIndex);
		return partySlot == -1 || MenuUtil.CheckPartyJoinDiverID(partyIndex, partySlot, diverData.evolve_id);
	}

	private bool isMoney()
	{
		// The exact cost passes: with 1200 money and a cost of 1200 the remainder is 0. With 1000
		// money it is -200, which fails.
		int moneyLeft = SaveData.Data.Money - this.evolveCost;
		return moneyLeft >= 0;
	}

	private bool isUnLockCheckOk()
	{
		// Locks can change through the profile popups after materials were chosen, so the base and
		// every assigned material are checked again before sending.
		SaveData.DiverInfo baseDiverInfo = SaveData.GetDiverInfoIndex(this.diversID[this.baseIndex]);
		if (baseDiverInfo.bLock)
		{
			return false;
		}
		for (int i = 0; i < this.materials.Count; i++)
		{
			if (this.materials[i].diverIndex != -1)
			{
				SaveData.DiverInfo materialDiverInfo = SaveData.GetDiverInfoIndex(this.diversID[this.materials[i].diverIndex]);
				if (materialDiverInfo.bLock)
				{
					return false;
				}
			}
		}
		return true;
	}

	private bool regist_material(int diverIndex)
	{
		// Returns true when the position cannot be used: it holds the same diver index as the
		// base, the diver is in any party or is the leader, or an earlier slot already took it.
		if (this.diversID[this.baseIndex] == this.diversID[diverIndex])
		{
			return true;
		}
		if (MenuUtil.CheckPartyAll(this.diversID[diverIndex]) || MenuUtil.IsLeaderDiver(this.diversID[diverIndex]))
		{
			return true;
		}
		for (int i = 0; i < this.materials.Count; i++)
		{
			if (diverIndex == this.materials[i].diverIndex)
			{
				return true;
			}
		}
		return false;
	}

	private int compareMaterialDiverID(int a, int b)
	{
		// Sorts ascending by level, then by skill level, so the least trained copies are used
		// first.
		SaveData.DiverInfo infoA = SaveData.GetDiverInfoIndex(this.diversID[a]);
		SaveData.DiverInfo infoB = SaveData.GetDiverInfoIndex(this.diversID[b]);
		if (infoA.Level - infoB.Level == 0)
		{
			return infoA.SkillLevel - infoB.SkillLevel;
		}
		return infoA.Level - infoB.Level;
	}

	private List<int> getMaterialDiverIDList(int diverID)
	{
		List<int> positions = new List<int>();
		// Collects the positions of unlocked divers whose master ID matches. An empty list means
		// the slot gets -1.
		for (int i = 0; i < this.diversID.Count; i++)
		{
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(this.diversID[i]);
			if (diverID == diverInfoIndex.DiverID && !diverInfoIndex.bLock)
			{
				positions.Add(i);
			}
		}
		if (positions.Count > 0)
		{
			positions.Sort(new Comparison<int>(this.compareMaterialDiverID));
		}
		return positions;
	}

	private void copyDiversID(List<int> from, ref List<int> to)
	{
		// Copies the contents into the existing target list, so the list object that other code
		// holds stays the same.
		to.Clear();
		for (int i = 0; i < from.Count; i++)
		{
			to.Add(from[i]);
		}
	}

	private int getIndexFromInventoryID(int inventoryid)
	{
		// An ID of 0 returns -1 without searching. Otherwise it returns the first position whose
		// inventory ID matches, or -1.
		if (inventoryid == 0)
		{
			return -1;
		}
		for (int i = 0; i < this.diversID.Count; i++)
		{
			SaveData.DiverInfo diverInfoIndex = SaveData.GetDiverInfoIndex(this.diversID[i]);
			if (diverInfoIndex.InventoryDID == inventoryid)
			{
				return i;
			}
		}
		return -1;
	}
}
