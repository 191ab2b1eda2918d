/*
 * Runs the gacha menu as a state machine that advances once per frame: Update switches on Seq
 * (wait, error, load, server check, selection, popup, draw request, draw playback), and SubSeq
 * walks the stages inside each of those states. Awake builds the header and three tab windows. The
 * load and check states fetch the gacha list and sort it into the tabs, and button callbacks store
 * the chosen button in curBInfo and open a confirmation popup. Confirming sends the draw request,
 * collects the returned divers in getDiverList, plays them back one at a time or as a grid, then
 * reloads from state 0. Callbacks only set flags such as bTouch and bSkip, which Update later
 * consumes; SetWait parks Seq at -1 for a frame count, and ChangeScreen resets SubSeq before
 * choosing the next Seq.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GachaRoot : MonoBehaviour
{
	/// <summary>
	/// Header instance created by initViews only when none is assigned; it receives SendMessage
	/// calls for gem values and tab highlighting, and its tab strip reports to callBackChangeTab.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public GameObject objHeader;

	/// <summary>
	/// The rare, normal and ticket windows are three instances of the same window prefab; each one
	/// gets its own filtered list from setGachaList.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public GameObject tabRare;

	[SerializeField]
	[HideInInspector]
	public GameObject tabNormal;

	[SerializeField]
	[HideInInspector]
	public GameObject tabTicket;

	/// <summary>
	/// Window currently on screen; showView, hideView, SetWindowScroll and onGachaButton all act on
	/// this one.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public GameObject curTab;

	/// <summary>
	/// True while a tab-switch coroutine runs; callBackChangeTab ignores taps until the coroutine
	/// clears it.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	public bool bTabMoving;

	/// <summary>
	/// Top-level state read by Update, with values as in GACHA_SEQ: -2 error popup, -1 timed wait,
	/// 0 load view, 1 server check, 2 select, 20000 popup, 30000 draw request, 30001 playback.
	/// 99999 matches no case, so Update then only runs the expiry check.
	/// </summary>
	private int Seq;

	/// <summary>
	/// State that Update restores once WaitCount drops below zero.
	/// </summary>
	private int BackSeq;

	/// <summary>
	/// Decremented once per frame while Seq is -1 and compared with &lt; 0, so SetWait(x, 20) lasts
	/// 21 frames before Seq returns to x.
	/// </summary>
	private int WaitCount;

	/// <summary>
	/// Stage inside the current Seq. ChangeScreen and callErrorPopup reset it to 0; SetWait leaves
	/// it as is, so the same stage resumes after the wait.
	/// </summary>
	private int SubSeq;

	/// <summary>
	/// Id of the diver whose result is on screen; the profile stage reads it again.
	/// </summary>
	private int getDiverID;

	private int getDiverOverDive;

	/// <summary>
	/// Index into getDiverList of the result being shown. InitGachaStandbyAction resets it to 0,
	/// and nextResultDiver advances it and caps it at Count.
	/// </summary>
	private int getIndex;

	/// <summary>
	/// Set by the tap callbacks and consumed by the waiting stages of UpdateGachaInEvent, which
	/// clear it after acting.
	/// </summary>
	private bool bTouch;

	/// <summary>
	/// Set only by the skip button, always together with bTouch.
	/// </summary>
	private bool bSkip;

	/// <summary>
	/// Latches true after the first skip in a playback; from then on nextResultDiver jumps over
	/// divers that are not new.
	/// </summary>
	private bool bSkipBefore;

	/// <summary>
	/// Profile window prefab loaded in Awake; diverDetail is its live instance, which is created on
	/// demand and destroyed by selectCallbackDetail.
	/// </summary>
	private GameObject detailRc;

	private GameObject diverDetail;

	/// <summary>
	/// Which popup (POPUP_ID values 1 to 5) InitGachaPopup builds and setNextScenePopup acts on.
	/// </summary>
	private int popupIndex;

	/// <summary>
	/// Button chosen in the popup, stored as param - 20000, so the first button wired with 20000
	/// gives 0.
	/// </summary>
	private int popupSelect;

	/// <summary>
	/// Item 1002 looked up in setGachaInfo; null is read as zero tickets everywhere it is used.
	/// </summary>
	private SaveData.ItemInfo gachaTicketinfo;

	/// <summary>
	/// True until the tutorial gacha has been played; Awake takes the inverse of
	/// SaveData.Data.bTutorialGacha.
	/// </summary>
	private bool bTutorial;

	/// <summary>
	/// Set by checkGachaListUpdate when a listed gacha has ended; selection and the draw request
	/// then show popup 5 instead of continuing.
	/// </summary>
	private bool bGachaListUpdate;

	/// <summary>
	/// Server time of the last completed expiry scan. It starts at 0, so the first check scans at
	/// once.
	/// </summary>
	private long gacha_check_time;

	private int ErrorID;

	/// <summary>
	/// Seq and SubSeq restored after the error popup's OK; ErrorPopupNextSeq defaults to -2, the
	/// error state itself.
	/// </summary>
	private int ErrorPopupNextSubSeq;

	/// <summary>
	/// Run-once flag shared by the server-check and select states; UpdateSCCheck clears it when
	/// leaving, and ChangeScreen("loadview") clears it too.
	/// </summary>
	private bool bInitialize;

	/// <summary>
	/// Button the player last pressed. Awake gives it defaults, onGachaButton replaces it, and the
	/// popups, the draw request and playback read it.
	/// </summary>
	public GachaRoot.ButtonInfo curBInfo;

	private GachaHeader _gachaHeader;

	private static readonly string prefab_header = "gacha_header";

	private static readonly string prefab_window = "gacha_window";

	/// <summary>
	/// Assigned 4001 in the static constructor; setGachaInfo, selectCallback and the draw request
	/// compare master_id against it.
	/// </summary>
	private static readonly int TUTORIAL_GACHA_ID;

	private int getDiverLevel = 1;

	/// <summary>
	/// Subset of getDiverList that SaveData reported as new at the moment the draw result arrived;
	/// CheckNewDiver matches against it.
	/// </summary>
	private List<GachaRoot.getDiverInfo> newDiverList = new List<GachaRoot.getDiverInfo>();

	private List<GachaRoot.getDiverInfo> getDiverList = new List<GachaRoot.getDiverInfo>();

	private List<GachaRoot.GachaInfo> gachaList = new List<GachaRoot.GachaInfo>();

	/// <summary>
	/// Objects spawned during playback. releaseObjects destroys them together, and objects[0] is
	/// read as the current animated object.
	/// </summary>
	private List<GameObject> objects = new List<GameObject>();

	private List<GachaRoot.ButtonInfo> buttons = new List<GachaRoot.ButtonInfo>();

	/// <summary>
	/// Indexed by param - 10000 in selectCallback; an entry equal to "error" opens no popup.
	/// </summary>
	private List<string> banners = new List<string>();

	/// <summary>
	/// Per-tab lists that makeGachaList rebuilds from gachaList each time the select state
	/// initialises.
	/// </summary>
	private List<GachaRoot.GachaInfo> listGachaRare = new List<GachaRoot.GachaInfo>();

	private List<GachaRoot.GachaInfo> listGachaNormal = new List<GachaRoot.GachaInfo>();

	private List<GachaRoot.GachaInfo> listGachaTicket = new List<GachaRoot.GachaInfo>();

	/// <summary>
	/// Minimum server-time gap between expiry scans in checkGachaListUpdate.
	/// </summary>
	private long request_check_time = 20000L;

	private int ErrorPopupNextSeq = -2;

	static GachaRoot()
	{
		TUTORIAL_GACHA_ID = 4001;
	}

	public GachaRoot()
	{
	}

	/// <summary>
	/// Opens the popup chosen by popupIndex, finds its clone next to this object, wires its buttons
	/// to selectCallback with params starting at 20000, fills in the texts, then moves SubSeq to 1
	/// so UpdateGachaPopup waits for a button. The Find calls rely on OpenPopup having already
	/// created the "(Clone)" object.
	/// </summary>
	private void InitGachaPopup()
	{
		switch (this.popupIndex)
		{
			case 1:
			{
				Menu.MenuSubRoot.OpenPopup(2, null, false);
				GameObject popup = base.gameObject.transform.Find("../normal_check_popup(Clone)").gameObject;
				ButtonObject button = null;
				button = popup.transform.Find("check_popup/btn_ok").gameObject.GetComponent<ButtonObject>();
				if (button != null)
				{
					// selectCallback turns 20000 into popupSelect 0 and 20001 into 1; for this
					// popup, 0 starts the draw and 1 returns to selection.
					button.callBackParam = 20000;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
				}
				button = popup.transform.Find("check_popup/btn_no").gameObject.GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20001;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					button.enableBack();
				}
				GachaRoot.ButtonInfo buttonInfo = this.curBInfo;
				// Values follow GACHA_TYPE: 1 normal, 2 rare, 4 event rare, 5 beginner, 6 ticket.
				// Type 3 matches no case and keeps only the prefab texts.
				switch (buttonInfo.gacha_type)
				{
					case 1:
					{
						int count = buttonInfo.gacha_count;
						int cost = buttonInfo.costMax;
						int gachaPoint = SaveData.Data.GachaPoint;
						// A single draw uses the one-shot text; a multi draw passes count as the
						// first format argument, e.g. count 10, cost 3000, balance 5000 fills
						// {0}=10, {1}=3000, {2}=5000.
						if (count <= 1)
						{
							MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_title"), false);
							string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_txt"), cost, gachaPoint);
							MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						}
						else
						{
							MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_title"), count), false);
							string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_normal_multi_txt"), count, cost, gachaPoint);
							MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						}
						break;
					}
					case 2:
					{
						int count = buttonInfo.gacha_count;
						int cost = buttonInfo.costMax;
						int balance = SaveData.GetDCNum();
						if (count <= 1)
						{
							// usePointType 3 is POINT_TYPE.TICKET, so the balance shown switches
							// from the DC count to the ticket count.
							if (buttonInfo.usePointType == 3)
							{
								balance = (this.gachaTicketinfo == null ? 0 : this.gachaTicketinfo.ItemNum);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"), false);
								string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_txt"), cost, balance);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
							}
							else
							{
								MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_title"), false);
								string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_drop_txt"), cost, balance);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
							}
						}
						else
						{
							MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_11_title"), count), false);
							string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_rare_11_drop_txt"), count, cost, balance);
							MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						}
						break;
					}
					case 4:
					{
						int count = buttonInfo.gacha_count;
						int cost = buttonInfo.costMax;
						int balance = SaveData.GetDCNum();
						if (count <= 1)
						{
							if (buttonInfo.usePointType == 3)
							{
								balance = (this.gachaTicketinfo == null ? 0 : this.gachaTicketinfo.ItemNum);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"), false);
								string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_txt"), cost, balance);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
							}
							else
							{
								MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_title"), false);
								string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_drop_txt"), cost, balance);
								MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
							}
						}
						else
						{
							MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_11_title"), count), false);
							string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_event_11_drop_txt"), count, cost, balance);
							MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						}
						break;
					}
					case 5:
					{
						MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_beginner_title"), false);
						// non_free_gem_flag 1 shows the BuyPoint balance with the plain text; any
						// other value shows the DC balance with the drop text.
						string message = (buttonInfo.non_free_gem_flag != 1 ? string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_beginner_drop_txt"), buttonInfo.costMax, SaveData.GetDCNum()) : string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_beginner_txt"), buttonInfo.costMax, SaveData.Data.BuyPoint));
						MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						break;
					}
					case 6:
					{
						int count = buttonInfo.gacha_count;
						int cost = buttonInfo.costMax;
						int point = buttonInfo.point;
						string ticketName = buttonInfo.ticket_name;
						// Text is set only for a single draw paid with tickets; other combinations
						// keep the prefab's default labels.
						if (count <= 1 && buttonInfo.usePointType == 3)
						{
							MenuUtil.LabelText(popup, "check_popup/gacha_info/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_title"), false);
							string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_ticket_txt"), ticketName, cost, point);
							MenuUtil.LabelText(popup, "check_popup/gacha_info/txt", message, false);
						}
						break;
					}
				}
				break;
			}
			case 2:
			{
				// Three-button popup: close 20000, extend 20001, power-up 20002, sell 20003, which
				// setNextScenePopup maps to selection, shop, power-up and diver view.
				Menu.MenuSubRoot.OpenPopup(6, null, false);
				GameObject popup = base.gameObject.transform.Find("../common_popup_3btn(Clone)").gameObject;
				ButtonObject button = popup.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20000;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					button.enableBack();
				}
				button = popup.transform.Find("pos/btn_01").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20001;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					MenuUtil.LabelText(popup, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_extend_btn"), false);
				}
				button = popup.transform.Find("pos/btn_02").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20002;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					MenuUtil.LabelText(popup, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_intension_btn"), false);
				}
				button = popup.transform.Find("pos/btn_03").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20003;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					MenuUtil.LabelText(popup, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_sell_btn"), false);
				}
				MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_title"), false);
				// When GetCardOverNum is 0 or less, the message has no count; otherwise the count
				// fills {0}.
				if (SaveData.GetCardOverNum() <= 0)
				{
					string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_1"), new object[0]);
					MenuUtil.LabelText(popup, "pos/txt", message, false);
					break;
				}
				else
				{
					string message = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_diver_count_over_txt_2"), SaveData.GetCardOverNum());
					MenuUtil.LabelText(popup, "pos/txt", message, false);
					break;
				}
			}
			case 3:
			{
				// Single OK button; setNextScenePopup returns to selection whatever was chosen.
				Menu.MenuSubRoot.OpenPopup(4, null, false);
				GameObject popup = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20000;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
				}
				MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_title"), false);
				MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_dp_txt"), false);
				break;
			}
			case 4:
			{
				// Here the first param, 20000, belongs to "no" and returns to selection; "yes"
				// (20001) leads to the shop.
				Menu.MenuSubRoot.OpenPopup(5, null, false);
				GameObject popup = base.gameObject.transform.Find("../common_popup_2btn(Clone)").gameObject;
				ButtonObject button = popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20000;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					button.enableBack();
				}
				button = popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20001;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
					MenuUtil.LabelText(popup, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_go_to_shop_btn"), false);
				}
				MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_title"), false);
				MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_short_drop_txt"), false);
				break;
			}
			case 5:
			{
				// List-update notice; its OK leads setNextScenePopup to send the player home.
				Menu.MenuSubRoot.OpenPopup(4, null, false);
				GameObject popup = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
				ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
				if (button != null)
				{
					button.callBackParam = 20000;
					button.callBack = new ButtonObject.callbackButton(this.selectCallback);
				}
				MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_title"), false);
				MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_update_list_txt"), false);
				break;
			}
		}
		// Stage 1 does nothing until selectCallback closes the popup, waits 20 frames and moves to
		// stage 2.
		this.SubSeq = this.SubSeq + 1;
	}

	/// <summary>
	/// Runs at popup stage 2 and turns popupIndex and popupSelect into the next state.
	/// </summary>
	private void setNextScenePopup()
	{
		switch (this.popupIndex)
		{
			case 1:
			{
				if (this.popupSelect != 0)
				{
					if (this.popupSelect == 1)
					{
						// Back to selection. UpdateGachaSelect does not read SubSeq, and
						// bInitialize is still true from the earlier select, so the tab lists are
						// not rebuilt.
						this.Seq = 2;
						this.SubSeq = 1;
						break;
					}
				}
				else
				{
					this.ChangeScreen("standby_action");
					break;
				}
				break;
			}
			case 2:
			{
				if (this.popupSelect == 0)
				{
					this.Seq = 2;
					this.SubSeq = 1;
					break;
				}
				else if (this.popupSelect == 1)
				{
					this.ChangeScreen("go_to_shop");
					break;
				}
				else if (this.popupSelect == 2)
				{
					this.ChangeScreen("go_to_powerup");
					break;
				}
				else if (this.popupSelect == 3)
				{
					this.ChangeScreen("go_to_diverview");
					break;
				}
				else
				{
					break;
				}
			}
			case 3:
			{
				this.Seq = 2;
				this.SubSeq = 1;
				break;
			}
			case 4:
			{
				if (this.popupSelect != 0)
				{
					this.ChangeScreen("go_to_shop");
					break;
				}
				else
				{
					this.Seq = 2;
					this.SubSeq = 1;
					break;
				}
			}
			case 5:
			{
				// Releases any button lock before leaving for the home menu.
				Menu.Instance.WaitButtonLock(false, -1);
				this.ChangeScreen("back_to_home");
				break;
			}
		}
	}

	/// <summary>
	/// Stage 0 builds the popup, stage 1 waits for selectCallback, stage 2 applies the choice.
	/// </summary>
	private void UpdateGachaPopup()
	{
		int subSeq = this.SubSeq;
		if (subSeq == 0)
		{
			this.InitGachaPopup();
			return;
		}
		else if (subSeq != 1)
		{
			if (subSeq != 2)
			{
				return;
			}
			else
			{
				this.setNextScenePopup();
				return;
			}
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// If the list has expired, shows popup 5 rather than sending a request. Otherwise it locks
	/// input, clears the previous results and sends the draw request for curBInfo.
	/// </summary>
	private void InitGachaStandbyAction()
	{
		if (this.bGachaListUpdate)
		{
			this.setGachaPopup(5);
			return;
		}
		else
		{
			Menu.Instance.WaitButtonLock(true, -1);
			GachaRoot.ButtonInfo buttonInfo = this.curBInfo;
			this.getDiverList.Clear();
			this.newDiverList.Clear();
			int gachaId = buttonInfo.master_id;
			int count = buttonInfo.gacha_count;
			// In the tutorial the tutorial gacha is always requested as a single draw, even if the
			// button carries a larger count.
			if (this.bTutorial && gachaId == GachaRoot.TUTORIAL_GACHA_ID && count > 1)
			{
				count = 1;
			}
			SCAPI_Gacha.playGachaId = gachaId;
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA, gachaId, count);
			// Playback starts from the first result.
			this.getDiverID = 0;
			this.getIndex = 0;
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(false);
			// Stage 1 polls the server for the reply.
			this.SubSeq = this.SubSeq + 1;
			return;
		}
	}

	/// <summary>
	/// Stage 0 sends the request. Stage 1 handles the reply: it stores divers, goes to the error
	/// popup, or shows the list-update popup. Stage 2 waits for image downloads, and stage 3
	/// switches to playback.
	/// </summary>
	private void UpdateGachaStandbyAction()
	{
		int subSeq = this.SubSeq;
		if (subSeq == 0)
		{
			this.InitGachaStandbyAction();
			return;
		}
		else if (subSeq == 1)
		{
			// When ConnectActive is false, the reply is not read and the code goes straight to
			// stage 3.
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive)
			{
				if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
				{
					return;
				}
				else if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					Menu.Instance.WaitButtonLock(false, -1);
					// After OK, UpdateErrorPopup sees a target Seq of 2 and calls
					// ChangeScreen("loadview"), which reloads the whole menu.
					this.callErrorPopup(1, 2, 1);
				}
				else
				{
					int result = SCAPI_Gacha.Data.RESULT;
					if (result == 1)
					{
						// Each received diver is added to the save data and recorded with the
						// level, skill and overlap values the server sent.
						foreach (SCAPI_Gacha._GET_DIVER_INFOS received in SCAPI_Gacha.Data.GET_DIVER_INFOS)
						{
							SaveData.AddDiver(received.diver_id);
							GachaRoot.getDiverInfo gotDiver = new GachaRoot.getDiverInfo()
							{
								diver_id = received.diver_id,
								diver_level = received.diver_level,
								diver_skill_level = received.diver_skill_level,
								diver_overlap_reinforce_count = received.diver_overlap_reinforce_count
							};
							if (!string.IsNullOrEmpty(received.img_chb))
							{
								// "chB_ined.png" is 12 characters long, so removing the last 12
								// leaves the base path. The file name is then rebuilt from
								// image_id padded to four digits, e.g. id 42 gives "chB_0042.png".
								if (received.img_chb.IndexOf("chB_ined.png") != -1)
								{
									received.img_chb = received.img_chb.Remove(received.img_chb.Length - 12);
								}
								int image_id = RootController.Instance.diverData.DiverSets[received.diver_id].image_id;
								string imageUrl = string.Concat(received.img_chb, string.Format("chB_{0:D4}.png", image_id));
								// Starts the download and keeps the cache name, so setResultDiver
								// loads this texture instead of the bundled resource.
								SingletonMonoBehaviour<WebFileManager>.Instance.Texture(null, null, imageUrl, WebFileManager.TYPE.DIVER);
								gotDiver.diverImageName = SingletonMonoBehaviour<WebFileManager>.Instance.UrlToName(imageUrl);
							}
							this.getDiverList.Add(gotDiver);
						}
						// The filter runs after the AddDiver calls, so it reflects whatever
						// CheckNewDiverID reports at this point.
						this.newDiverList = (
							from diver in this.getDiverList
							where SaveData.CheckNewDiverID(diver.diver_id)
							select diver).ToList<GachaRoot.getDiverInfo>();
						// Bumps the cached play count, so a later makeGachaList sees one fewer
						// remaining play without fetching the list again.
						GachaRoot.GachaInfo gachaInfo = this.gachaList.FirstOrDefault<GachaRoot.GachaInfo>((GachaRoot.GachaInfo gacha) => gacha.data.id == this.curBInfo.master_id);
						if (gachaInfo != null)
						{
							SCAPI_GachaList._GACHA_DATA gachaData = gachaInfo.data;
							gachaData.gachaPlayCountOnce = gachaData.gachaPlayCountOnce + 1;
						}
						this.SubSeq = 2;
					}
					else if (result == -4103 || result == -4101)
					{
						Menu.Instance.WaitButtonLock(false, -1);
						this.setGachaPopup(5);
					}
					else
					{
						Menu.Instance.WaitButtonLock(false, -1);
						this.callErrorPopup(1, 2, 1);
					}
				}
			}
			else
			{
				this.SubSeq = 3;
				Menu.Instance.WaitButtonLock(false, -1);
			}
			// Saves and hides the connect indicator for every outcome of this stage except a busy
			// server, which returned earlier.
			SaveData.Save();
			SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectHide();
			return;
		}
		else if (subSeq != 2)
		{
			if (subSeq == 3)
			{
				this.ChangeScreen("in_event");
				return;
			}
			else
			{
				return;
			}
		}
		else if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			if (SingletonMonoBehaviour<WebFileManager>.Instance.IsDownloading)
			{
				return;
			}
			this.SubSeq = 3;
			return;
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// Returns without advancing SubSeq until menu task 21 is active, so stage 0 calls it again
	/// each frame until the playback screen has loaded. It then plays the intro animation and sends
	/// the refresh requests.
	/// </summary>
	private void InitGachaInEvent()
	{
		if (!this.isScreen("in_event"))
		{
			return;
		}
		Menu.Instance.WaitButtonLock(false, -1);
		GameObject inRoot = base.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		UISprite bgWhite = inRoot.transform.FindChild("bg_white").GetComponent<UISprite>();
		// The white backdrop is sized to the UI root's manual resolution so it covers the whole
		// screen.
		bgWhite.width = Menu.Instance.MyPanel.root.manualWidth;
		bgWhite.height = Menu.Instance.MyPanel.root.manualHeight;
		bgWhite.gameObject.SetActive(true);
		this.getDiverID = 0;
		this.releaseObjects();
		// The intro's own button acts as a skip and reports to cbOnButtonSkip with 30001.
		GameObject intro = NGUITools.AddChild(inRoot, Resources.Load("event/prd_gacha_01") as GameObject);
		ButtonObject button = intro.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 30001;
			button.callBack = new ButtonObject.callbackButton(this.cbOnButtonSkip);
		}
		int maxRarity = 0;
		int maxEvolvedRarity = 0;
		int attribute = 0;
		for (int i = 0; i < this.getDiverList.Count; i++)
		{
			if (RootController.Instance.diverData.DiverSets.ContainsKey(this.getDiverList[i].diver_id))
			{
				DiversData.DiverData diver = RootController.Instance.diverData.DiverSets[this.getDiverList[i].diver_id];
				// maxRarity tracks the highest base rarity; maxEvolvedRarity tracks the highest rarity adjusted by
				// evolve_num - evolve_num_status, and its attribute drives the intro colour.
				if (maxRarity < diver.rarity)
				{
					maxRarity = diver.rarity;
				}
				// Example: rarity 3, evolve_num 2, evolve_num_status 1 gives 4.
				int evolvedRarity = diver.rarity + diver.evolve_num - diver.evolve_num_status;
				if (maxEvolvedRarity < evolvedRarity)
				{
					maxEvolvedRarity = evolvedRarity;
					attribute = diver.attribution;
				}
			}
		}
		// The attribute of the diver with the highest adjusted rarity drives both animator colour
		// parameters; it stays 0 when no id is found in DiverSets.
		MenuUtil.SetInteger(intro, null, "atr", attribute);
		MenuUtil.SetInteger(intro, null, "atr_r", attribute);
		// Animator flags are derived from the two maxima: pre_sheep and pre_18 use the adjusted
		// rarity, and Moon uses the base rarity.
		bool preSheep = this.getEventPreSheep(maxEvolvedRarity);
		MenuUtil.SetBool(intro, null, "pre_sheep", preSheep);
		int eventMoon = this.getEventMoon(maxRarity);
		MenuUtil.SetInteger(intro, null, "Moon", eventMoon);
		int eventPre = this.getEventPre18(maxEvolvedRarity);
		MenuUtil.SetInteger(intro, null, "pre_18", eventPre);
		MenuUtil.SetTrigger(intro, null, "1ren_start");
		this.objects.Add(intro);
		// Stage 1 now waits for the intro to end or be tapped.
		this.SubSeq = this.SubSeq + 1;
		GachaRoot.ButtonInfo buttonInfo = this.curBInfo;
		switch (buttonInfo.gacha_type)
		{
			// Types 1 and 3 refresh player info. Types 2, 4 and 5 also send analytics and refresh
			// either the bank info or the item list. Type 6 gets only the shared requests below.
			case 1:
			case 3:
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 6);
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PLAYER_INFO);
				break;
			}
			case 2:
			case 4:
			case 5:
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 7);
				if (SCAPI_Analystycs.enable)
				{
					MetapsAnalyticsScript.TrackEvent("GachaPlay", ((GachaRoot.GACHA_TYPE)buttonInfo.gacha_type).ToString(), this.getDiverList.Count);
					AppsFlyerScript.TrackEvent("GachaPlay", ((GachaRoot.GACHA_TYPE)buttonInfo.gacha_type).ToString(), this.getDiverList.Count);
				}
				// The tutorial gacha, and any draw that is not a single ticket draw, refresh the
				// bank info; a single ticket draw refreshes the item list, which holds the ticket
				// count.
				if (buttonInfo.master_id == GachaRoot.TUTORIAL_GACHA_ID)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
				}
				else if (buttonInfo.usePointType != 3 || buttonInfo.gacha_count != 1)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
				}
				else
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
				}
				if (this.bTutorial)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
				}
				if (buttonInfo.master_id == GachaRoot.TUTORIAL_GACHA_ID)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
				}
				else if (buttonInfo.usePointType != 3 || buttonInfo.gacha_count != 1)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GALLEREX_BANK_INFO);
				}
				else
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_ITEM_LIST);
				}
				if (this.bTutorial)
				{
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN);
					SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_PROFILE);
				}
				break;
			}
		}
		// Diver and party lists are refreshed for every type. The connect popup stays disabled
		// during the animation, and stage 10 enables it again.
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.DIVER_LIST);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PARTY_LIST);
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(false);
		// The first tutorial draw ends tutorial mode and records it. Otherwise a single draw, or
		// one of 10 or more, sets the matching first-play flag; counts from 2 to 9 set neither.
		if (this.bTutorial)
		{
			this.bTutorial = false;
			SaveData.Data.bTutorialGacha = true;
			AppsFlyerScript.TrackEvent("Tutorial", "FirstGacha");
			PartyTrackScript.TrackEvent(PartyTrackScript.EventID_TutorialGacha);
		}
		else if (buttonInfo.gacha_count == 1)
		{
			SCAPI_GachaList.SetFirstPlayOnce();
		}
		else if (10 <= buttonInfo.gacha_count)
		{
			SCAPI_GachaList.SetFirstPlayMultiple();
		}
	}

	/// <summary>
	/// True for an adjusted rarity of 5 or more.
	/// </summary>
	private bool getEventPreSheep(int MaxRarity)
	{
		bool preSheep = false;
		if (MaxRarity >= 5)
		{
			preSheep = true;
		}
		return preSheep;
	}

	/// <summary>
	/// Maps base rarity 0–1 to 0, 2 to 1, 3 to 2, 4–5 to 3; any other value, including negatives,
	/// gives 0.
	/// </summary>
	private int getEventMoon(int Rarity)
	{
		int moon;
		switch (Rarity)
		{
			case 0:
			case 1:
			{
				moon = 0;
				break;
			}
			case 2:
			{
				moon = 1;
				break;
			}
			case 3:
			{
				moon = 2;
				break;
			}
			case 4:
			case 5:
			{
				moon = 3;
				break;
			}
			default:
			{
				moon = 0;
				break;
			}
		}
		return moon;
	}

	/// <summary>
	/// Maps rarity 0–2 to 0, 3 to 1, 4–5 to 2; anything else gives 0.
	/// </summary>
	private int getEventPre18(int Rarity)
	{
		int pre18;
		switch (Rarity)
		{
			case 0:
			case 1:
			case 2:
			{
				pre18 = 0;
				break;
			}
			case 3:
			{
				pre18 = 1;
				break;
			}
			case 4:
			case 5:
			{
				pre18 = 2;
				break;
			}
			default:
			{
				pre18 = 0;
				break;
			}
		}
		return pre18;
	}

	/// <summary>
	/// Replaces the on-screen objects with the result for getDiverList[getIndex], then waits 60
	/// frames and resumes the same Seq. Requires getIndex &lt; Count, and the diver id must exist
	/// in DiverSets because it is indexed directly.
	/// </summary>
	private void setResultDiver()
	{
		GameObject inRoot = base.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		this.releaseObjects();
		GameObject result = null;
		result = NGUITools.AddChild(inRoot, Resources.Load("result/result_get_diver") as GameObject);
		Transform balloon = result.transform.Find("quest_result/baloon");
		if (null != balloon)
		{
			balloon.gameObject.SetActive(false);
		}
		ButtonObject button = result.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 30001;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		// The skip button appears only when more than one diver was drawn.
		Transform skip = result.transform.Find("btn_skip");
		if (skip != null)
		{
			if (this.getDiverList.Count <= 1)
			{
				skip.gameObject.SetActive(false);
			}
			else
			{
				skip.gameObject.SetActive(true);
				ButtonObject skipButton = skip.GetComponent<ButtonObject>();
				if (skipButton != null)
				{
					skipButton.callBackParam = 30001;
					skipButton.callBack = new ButtonObject.callbackButton(this.cbOnButtonSkip);
				}
			}
		}
		// Screens flagged aspect5x8 get the bars and dummy backgrounds stretched to the full frame
		// size.
		if (RootViewController.aspect5x8)
		{
			MenuUtil.WidgetSize(result, "black_top", RootViewController.fw, 640);
			MenuUtil.WidgetSize(result, "black_bottom", RootViewController.fw, 640);
			MenuUtil.WidgetSize(result, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(result, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
		}
		this.getDiverID = this.getDiverList[this.getIndex].diver_id;
		this.getDiverLevel = this.getDiverList[this.getIndex].diver_level;
		this.getDiverOverDive = this.getDiverList[this.getIndex].diver_overlap_reinforce_count;
		DiversData.DiverData diverData = RootController.Instance.diverData.DiverSets[this.getDiverID];
		// Without a downloaded image name, the bundled "chB_" texture for image_id is loaded;
		// otherwise the texture comes from the web cache.
		if (string.IsNullOrEmpty(this.getDiverList[this.getIndex].diverImageName))
		{
			MenuUtil.TextureASync(result, "pos/diver", string.Concat("chB_", string.Format("{0:D4}", diverData.image_id)), null, ".png");
		}
		else
		{
			Texture2D texture = SingletonMonoBehaviour<WebFileManager>.Instance.LoadTexture(this.getDiverList[this.getIndex].diverImageName, WebFileManager.TYPE.DIVER);
			MenuUtil.Texture(result, "pos/diver", texture);
		}
		MenuUtil.DiverOffset(result, "pos", diverData, "diverget");
		// The level label is shown only for level 2 and above.
		if (this.getDiverList[this.getIndex].diver_level >= 2)
		{
			MenuUtil.LabelText(result, "pos/level/level_scale/level_value", string.Concat("Lv.", this.getDiverList[this.getIndex].diver_level), false);
			MenuUtil.Active(result, "pos/level", true);
		}
		MenuUtil.SetInteger(result, null, "rarity", diverData.rarity + 1);
		MenuUtil.SetBool(result, null, "evolution", false);
		MenuUtil.SetBool(result, null, "multiple", false);
		MenuUtil.SetTrigger(result, null, "start");
		bool isNew = SaveData.CheckNewDiverID(this.getDiverID);
		MenuUtil.SetBool(result, null, "new", isNew);
		// The animator and sound use rarity + 1: below 3 plays the normal sound, exactly 3 the
		// rare sound, and above 3 the superrare sound.
		int rarity = diverData.rarity + 1;
		if (rarity < 3)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal");
		}
		else if (rarity == 3)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare");
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare");
		}
		this.objects.Add(result);
		this.SetWait(this.Seq, 60);
	}

	/// <summary>
	/// Builds the summary screen for a multi draw as a grid of face icons, five per row, then sets
	/// the speaker comment and the animator, and waits 60 frames.
	/// </summary>
	private void setResultDiverList()
	{
		GameObject inRoot = base.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject;
		this.releaseObjects();
		GameObject result = null;
		result = NGUITools.AddChild(inRoot, Resources.Load("result/result_get_diver") as GameObject);
		Transform balloon = result.transform.Find("quest_result/baloon");
		if (null != balloon)
		{
			balloon.gameObject.SetActive(false);
		}
		ButtonObject button = result.GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = 30001;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		Transform skip = result.transform.Find("btn_skip");
		if (skip != null)
		{
			skip.gameObject.SetActive(false);
		}
		if (RootViewController.aspect5x8)
		{
			MenuUtil.WidgetSize(result, "black_top", RootViewController.fw, 640);
			MenuUtil.WidgetSize(result, "black_bottom", RootViewController.fw, 640);
			MenuUtil.WidgetSize(result, "get_diver_dummy", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(result, "get_diver_dummy_tex", RootViewController.fw, RootViewController.fh);
		}
		Transform icons = result.transform.Find("icons");
		float rarityMean = 0f;
		int diverId = 0;
		int overlapCount = 0;
		int row = 0;
		int column = 0;
		int count = 0;
		float x = 0f;
		float y = 0f;
		GameObject iconPrefab = Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject;
		for (int i = 0; i < this.getDiverList.Count; i++)
		{
			GameObject icon = NGUITools.AddChild(icons.gameObject, iconPrefab);
			MenuUtil.SetLayer(icon, icons.gameObject.layer);
			// The icon's collider is removed so the icons take no touches.
			UnityEngine.Object.Destroy(icon.GetComponent<BoxCollider>());
			diverId = this.getDiverList[i].diver_id;
			overlapCount = this.getDiverList[i].diver_overlap_reinforce_count;
			DiversData.DiverData diverData = RootController.Instance.diverData.DiverSets[diverId];
			MenuUtil.TextureASync(icon, "faceicon", string.Concat("chF_", string.Format("{0:D4}", diverData.image_id)), null, ".png");
			MenuUtil.SpriteName(icon, "icon_mat", string.Concat("party_faceicon_frame_", ElementUtil.Suffix((ELEMENT)diverData.attribution)));
			MenuUtil.SpriteName(icon, "atb_icon", string.Concat("atb_icon_48_", ElementUtil.Suffix((ELEMENT)diverData.attribution)));
			MenuUtil.SpriteName(icon, "atb_frame", string.Concat("atb_frame_", ElementUtil.Suffix((ELEMENT)diverData.attribution)));
			MenuUtil.SpriteName(icon, "rare_frame", string.Concat("party_faceicon_frame_", MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity)));
			if (overlapCount > 0)
			{
				MenuUtil.LabelText(icon, "overlap_count", string.Format("+{0}", overlapCount.ToString()), false);
			}
			if (diverData.attribution_sub != -1)
			{
				MenuUtil.Active(icon, "atb_icon_sub", true);
				MenuUtil.SpriteName(icon, "atb_icon_sub", string.Concat("atb_icon_48_", ElementUtil.Suffix((ELEMENT)diverData.attribution_sub)));
			}
			// Sum of rarity + 1 over all divers, divided by the count after the loop.
			rarityMean = rarityMean + (float)(diverData.rarity + 1);
			if (!this.CheckNewDiver(this.getDiverList[i]))
			{
				MenuUtil.Active(icon, "new_icon", false);
			}
			else
			{
				MenuUtil.Active(icon, "new_icon", true);
				// A new diver shows the badge and is recorded in the seen list in the same pass.
				SaveData.UpdateGetDiverList(diverId);
			}
			// count is the number of icons in this row, and x centres the row at 128 px pitch.
			// With 11 divers, rows 0 and 1 hold 5 (x = -256 … 256) and row 2 holds 11 % 5 = 1 (x =
			// 0); rows step down 150 px.
			row = i / 5;
			column = i % 5;
			count = (row >= this.getDiverList.Count / 5 ? this.getDiverList.Count % 5 : 5);
			x = (float)(-(count - 1) * 64);
			x = x + (float)(128 * column);
			y = (float)(-row * 150);
			icon.transform.localPosition = new Vector3(x, y, 0f);
		}
		// Reached only with more than one diver, so the divisor is never 0. Example: ten divers
		// with rarity+1 summing to 33 give 3.3, so the animator gets (int) 3 and the sound check
		// picks rare because 3.3 < 4.
		rarityMean = rarityMean / (float)this.getDiverList.Count;
		MenuUtil.LabelText(result, "multiple_gacha_result/baloon/label", MenuUtil.ReplaceTagToBR(SCAPI_Gacha.Data.MESSAGE), false);
		MenuUtil.SetBool(result, null, "get_multiple", false);
		MenuUtil.SetBool(result, null, "evolution", false);
		MenuUtil.SetBool(result, null, "multiple", true);
		MenuUtil.SetTrigger(result, null, "start");
		MenuUtil.SetInteger(result, null, "rarity", (int)rarityMean);
		// Speaker 0 uses a fixed sprite and 1 uses the image of the goddess currently set; other
		// values leave the commenter unchanged.
		switch (SCAPI_Gacha.Data.MESSAGE_SPEAKER)
		{
			case 0:
			{
				MenuUtil.SpriteName(result, "multiple_gacha_result/commenter", "evB_0005");
				break;
			}
			case 1:
			{
				GoddessesData.GoddessData goddess = RootController.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
				string imageName = string.Format("evB_{0:D4}", goddess.image_id);
				MenuUtil.TextureASync(result, "multiple_gacha_result/commenter", imageName, "megami", ".png");
				break;
			}
		}
		if ((double)rarityMean < 3)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_normal");
		}
		else if ((double)rarityMean < 4)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_rare");
		}
		else
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("gacha_result_superrare");
		}
		this.objects.Add(result);
		// The icon container goes into objects as well, so releaseObjects destroys it along with
		// the result.
		this.objects.Add(icons.gameObject);
		this.SetWait(this.Seq, 60);
	}

	/// <summary>
	/// Returns true once every result has been shown, leaving getIndex equal to Count. Normally it
	/// advances by one. After a skip it keeps advancing until it reaches a new diver, e.g. with
	/// getIndex 0 and only index 2 new, it steps to 1, then 2, stops there and returns false.
	/// </summary>
	private bool nextResultDiver()
	{
		if (this.bSkipBefore)
		{
			for (int i = 0; i < this.getDiverList.Count; i++)
			{
				this.getIndex = this.getIndex + 1;
				if (this.getIndex >= this.getDiverList.Count)
				{
					this.getIndex = this.getDiverList.Count;
					return true;
				}
				if (this.CheckNewDiver(this.getDiverList[this.getIndex]))
				{
					break;
				}
			}
		}
		else
		{
			this.getIndex = this.getIndex + 1;
			if (this.getIndex >= this.getDiverList.Count)
			{
				this.getIndex = this.getDiverList.Count;
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// A result counts as new only if an entry in newDiverList has the same id, level and overlap
	/// count.
	/// </summary>
	private bool CheckNewDiver(GachaRoot.getDiverInfo DiverInfo)
	{
		bool found = false;
		foreach (GachaRoot.getDiverInfo newDiver in this.newDiverList)
		{
			if (newDiver.diver_id != DiverInfo.diver_id || newDiver.diver_level != DiverInfo.diver_level || newDiver.diver_overlap_reinforce_count != DiverInfo.diver_overlap_reinforce_count)
			{
				continue;
			}
			found = true;
			break;
		}
		return found;
	}

	private void releaseResultDiver()
	{
		MenuUtil.Active(base.gameObject.transform.Find("../gacha_in_root(Clone)").gameObject, "bg_white", false);
		this.releaseObjects();
	}

	/// <summary>
	/// Stages follow EVENT_SEQ: 0 init, 1 intro, 2 show, 3 await tap, 4 new check, 5 profile, 6
	/// await profile close, 7 await list tap, 8 show list, 9 advance, 10 wait for refreshes and
	/// reload.
	/// </summary>
	private void UpdateGachaInEvent()
	{
		switch (this.SubSeq)
		{
			case 0:
			{
				this.InitGachaInEvent();
				// Flags are cleared after init, so taps made before the intro starts are dropped.
				this.bTouch = false;
				this.bSkip = false;
				this.bSkipBefore = false;
				return;
			}
			case 1:
			{
				// The intro ends on a tap, or when the animator reaches the end state; objects[0]
				// is the intro object here.
				if (this.bTouch || this.objects[0].GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).nameHash == Animator.StringToHash("Root.prd_gc_1ren_end"))
				{
					SingletonMonoBehaviour<SoundManager>.Instance.ResetSE();
					this.SubSeq = 2;
					// A skip during the intro of a multi draw whose first result is not new goes
					// straight to stage 9, which moves on to the next new diver.
					if (this.bSkip && this.getDiverList.Count > 1 && !this.CheckNewDiver(this.getDiverList[this.getIndex]))
					{
						this.SubSeq = 9;
					}
					this.bSkipBefore = (this.bSkip ? true : this.bSkipBefore);
					this.bTouch = false;
					this.bSkip = false;
					return;
				}
				else
				{
					return;
				}
			}
			case 2:
			{
				this.setResultDiver();
				this.SubSeq = 3;
				return;
			}
			case 3:
			{
				// A tap plays the result's end animation and waits 20 frames, then goes to the
				// new-diver check, or to stage 9 when the tap was a skip.
				if (this.bTouch)
				{
					SingletonMonoBehaviour<EventManager>.Instance.Touch(0);
					if (this.objects.Count > 0)
					{
						GameObject result = this.objects[0];
						if (result != null)
						{
							MenuUtil.SetTrigger(result, null, "end");
						}
					}
					this.SetWait(this.Seq, 20);
					if (this.bSkip)
					{
						this.SubSeq = 9;
					}
					else
					{
						this.SubSeq = 4;
					}
					this.bSkipBefore = (this.bSkip ? true : this.bSkipBefore);
					this.bTouch = false;
					this.bSkip = false;
					return;
				}
				else
				{
					return;
				}
			}
			case 4:
			{
				// Only divers that match newDiverList get a profile page.
				if (!this.CheckNewDiver(this.getDiverList[this.getIndex]))
				{
					this.SubSeq = 9;
					break;
				}
				else
				{
					this.SubSeq = 5;
					break;
				}
			}
			case 5:
			{
				// The new check is repeated against SaveData by id before the profile window is
				// built.
				bool isNew = SaveData.CheckNewDiverID(this.getDiverID);
				this.releaseObjects();
				if (!isNew)
				{
					this.SubSeq = 9;
					break;
				}
				else
				{
					if (this.diverDetail == null)
					{
						this.diverDetail = NGUITools.AddChild(base.gameObject, this.detailRc);
						MenuUtil.SetLayer(this.diverDetail, this.detailRc);
					}
					DiverProfileWindow profileWindow = this.diverDetail.GetComponent<DiverProfileWindow>();
					// Find returns the first result with this id, so when the same id appears
					// twice, the first entry's values are shown.
					GachaRoot.getDiverInfo gotDiver = this.getDiverList.Find((GachaRoot.getDiverInfo diver) => diver.diver_id == this.getDiverID);
					SaveData.DiverInfo diverInfo = new SaveData.DiverInfo();
					DiversData.DiverData diverData = RootController.Instance.diverData.DiverSets[this.getDiverID];
					diverInfo.DiverID = gotDiver.diver_id;
					diverInfo.Level = gotDiver.diver_level;
					SingletonMonoBehaviour<ServerClientDB>.Instance.GetDiverInfo(diverInfo);
					// These fields are set after GetDiverInfo, so the lock, inventory, skill and
					// overlap values shown come from the draw result.
					diverInfo.bLock = false;
					diverInfo.InventoryDID = 0;
					diverInfo.SkillLevel = gotDiver.diver_skill_level;
					diverInfo.overlap_count = gotDiver.diver_overlap_reinforce_count;
					DiverProfile diverProfile = profileWindow.makeDiverProfileWithDiverInfoData(diverInfo, diverData);
					profileWindow.initWithDiverProfile(diverProfile);
					profileWindow.hideLock();
					profileWindow.showNew();
					profileWindow.callBack = new DiverProfileWindow.callbackProfile(this.selectCallbackDetail);
					this.SetWait(this.Seq, 20);
					// Marks the diver as seen after its profile has been shown.
					SaveData.UpdateGetDiverList(this.getDiverID);
					this.SubSeq = 6;
					this.bTouch = false;
					break;
				}
			}
			// selectCallbackDetail sets bTouch and destroys the profile window; the next frame
			// moves on.
			case 6:
			{
				if (this.bTouch)
				{
					this.SubSeq = 9;
					this.bTouch = false;
					return;
				}
				else
				{
					return;
				}
			}
			case 7:
			{
				// A tap on the summary grid waits 30 frames and then finishes.
				if (this.bTouch)
				{
					this.SubSeq = 10;
					this.SetWait(this.Seq, 30);
					this.bTouch = false;
					return;
				}
				else
				{
					return;
				}
			}
			case 8:
			{
				this.setResultDiverList();
				this.SubSeq = 7;
				return;
			}
			// Shows the next result if one remains; when all are shown, a multi draw goes to the
			// summary grid and a single draw goes straight to the finish.
			case 9:
			{
				if (!this.nextResultDiver())
				{
					this.SubSeq = 2;
					break;
				}
				else if (this.getDiverList.Count > 1)
				{
					this.SubSeq = 8;
					break;
				}
				else
				{
					this.SubSeq = 10;
					break;
				}
			}
			// Waits for the refresh requests sent in InitGachaInEvent. While the client reports an
			// error it stays here; otherwise it re-enables the connect popup, clears the screen
			// and reloads from state 0.
			case 10:
			{
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
				{
					if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
					{
						return;
					}
					SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
					this.releaseResultDiver();
					this.ChangeScreen("loadview");
					return;
				}
				else
				{
					return;
				}
			}
			default:
			{
				return;
			}
		}
	}

	/// <summary>
	/// The OK button sends -2, which selectCallback accepts only while SubSeq is 1; only ErrorID 1
	/// sets texts.
	/// </summary>
	private void InitErrorPopup()
	{
		Menu.MenuSubRoot.OpenPopup(4, null, false);
		GameObject popup = base.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
		ButtonObject button = popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if (button != null)
		{
			button.callBackParam = -2;
			button.callBack = new ButtonObject.callbackButton(this.selectCallback);
		}
		switch (this.ErrorID)
		{
			case 1:
			{
				MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_title"), false);
				MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "gr_error_connect_net_txt"), false);
				break;
			}
		}
		this.SubSeq = this.SubSeq + 1;
	}

	/// <summary>
	/// Stage 0 builds the popup, stage 1 waits for OK, stage 2 restores the saved Seq and SubSeq.
	/// </summary>
	private void UpdateErrorPopup()
	{
		int subSeq = this.SubSeq;
		if (subSeq != 0)
		{
			if (subSeq != 1)
			{
				if (subSeq != 2)
				{
					return;
				}
				else
				{
					this.Seq = this.ErrorPopupNextSeq;
					this.SubSeq = this.ErrorPopupNextSubSeq;
					// A return to selection is turned into a full reload, so the gacha list is
					// fetched again.
					if (this.ErrorPopupNextSeq == 2)
					{
						this.ChangeScreen("loadview");
						return;
					}
					else
					{
						return;
					}
				}
			}
			else
			{
				return;
			}
		}
		else
		{
			this.InitErrorPopup();
			return;
		}
	}

	/// <summary>
	/// At most once per request_check_time of server time, scans for a gacha whose end time has
	/// passed. Example: check time 0 and ServerTime 20001 trigger a scan. On a hit it sets the flag
	/// and returns without updating the check time; otherwise it records the scan time.
	/// </summary>
	private void checkGachaListUpdate()
	{
		if (SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - this.gacha_check_time > this.request_check_time)
		{
			foreach (GachaRoot.GachaInfo gacha in this.gachaList)
			{
				if (!SingletonMonoBehaviour<ServerClient>.Instance.IsTimeOver(gacha.data.gacha_end_at))
				{
					continue;
				}
				this.bGachaListUpdate = true;
				return;
			}
			this.gacha_check_time = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime;
		}
	}

	/// <summary>
	/// curBInfo gets defaults before any button is pressed, and initViews must run before Seq 0
	/// because showView uses objHeader and curTab.
	/// </summary>
	private void Awake()
	{
		this.curBInfo = new GachaRoot.ButtonInfo();
		this.detailRc = Resources.Load("diver_profile_window") as GameObject;
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(2, 30);
		this.gachaTicketinfo = null;
		this.bTutorial = (SaveData.Data.bTutorialGacha ? false : true);
		this.bTabMoving = false;
		this.initViews();
		this.Seq = 0;
	}

	private void Update()
	{
		switch (this.Seq)
		{
			case -2:
			{
				this.UpdateErrorPopup();
				break;
			}
			case -1:
			{
				this.WaitCount = this.WaitCount - 1;
				if (this.WaitCount < 0)
				{
					this.Seq = this.BackSeq;
					this.WaitCount = 0;
				}
				break;
			}
			case 0:
			{
				this.showView(1);
				break;
			}
			case 1:
			{
				this.UpdateSCCheck();
				break;
			}
			case 2:
			{
				this.UpdateGachaSelect();
				break;
			}
			// Large Seq values are matched in a nested switch; 99999 and unknown values do
			// nothing.
			default:
			{
				switch (this.Seq)
				{
					case 20000:
					{
						this.UpdateGachaPopup();
						break;
					}
					case 30000:
					{
						this.UpdateGachaStandbyAction();
						break;
					}
					case 30001:
					{
						this.UpdateGachaInEvent();
						break;
					}
				}
				break;
			}
		}
		// The expiry check runs in every state except the server check; it stops during the
		// tutorial and once an expiry has been flagged.
		if (this.Seq != 1 && !this.bTutorial && !this.bGachaListUpdate)
		{
			this.checkGachaListUpdate();
		}
	}

	/// <summary>
	/// The header is created only once, but each call adds three new tab windows; the rare tab is
	/// shown first.
	/// </summary>
	private void initViews()
	{
		this.bInitialize = false;
		if (null == this.objHeader)
		{
			this.objHeader = NGUITools.AddChild(base.gameObject, Resources.Load(GachaRoot.prefab_header) as GameObject);
			this._gachaHeader = this.objHeader.GetComponent<GachaHeader>();
			ButtonsObject tabs = this.objHeader.transform.Find("tabs").GetComponent<ButtonsObject>();
			tabs.callBackParam = 0;
			tabs.callBack = new ButtonsObject.callbackButton(this.callBackChangeTab);
		}
		this.tabRare = NGUITools.AddChild(base.gameObject, Resources.Load(GachaRoot.prefab_window) as GameObject);
		this.tabNormal = NGUITools.AddChild(base.gameObject, Resources.Load(GachaRoot.prefab_window) as GameObject);
		this.tabTicket = NGUITools.AddChild(base.gameObject, Resources.Load(GachaRoot.prefab_window) as GameObject);
		this.curTab = this.tabRare;
	}

	/// <summary>
	/// When gachaWebID is empty, the current tab's list is made transparent and its start animation
	/// is triggered. SetWait(seq, 0) then holds for one frame before Update enters seq.
	/// </summary>
	private void showView(int seq)
	{
		this.objHeader.SendMessage("updateGemValues");
		MenuUtil.SetTrigger(this.objHeader, null, "start");
		if (string.IsNullOrEmpty(SingletonMonoBehaviour<GlobalParamObject>.Instance.gachaWebID))
		{
			this.curTab.transform.FindChild("pos/scroll_offset/scroll").GetComponent<UIPanel>().alpha = 0f;
			MenuUtil.SetTrigger(this.curTab, null, "start");
		}
		this.SetWait(seq, 0);
		this.SetWindowScroll(true);
	}

	public void hideView()
	{
		MenuUtil.SetTrigger(this.objHeader, null, "end");
		MenuUtil.SetTrigger(this.curTab, null, "end");
		this.SetWindowScroll(false);
	}

	/// <summary>
	/// Turns the current tab's scrolling and arrows on or off together.
	/// </summary>
	private void SetWindowScroll(bool isEnavbled)
	{
		GachaWindow window = this.curTab.GetComponent<GachaWindow>();
		UIScrollView scrollView = window.GetUIScrollView();
		scrollView.enabled = isEnavbled;
		window.SetActiveArrows(isEnavbled);
	}

	/// <summary>
	/// Locks the menu and clears gachaList before requesting it, since setGachaInfo only appends.
	/// </summary>
	private void InitSCCheck()
	{
		this.bGachaListUpdate = false;
		Menu.Instance.IsLock = true;
		this.gachaList.Clear();
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.GACHA_LIST);
		this.bInitialize = true;
	}

	/// <summary>
	/// Waits while the client is busy, while patch files are updating, or while it reports an
	/// error. Entries are stored only for a connected reply with RESULT 1; on any other reply the
	/// select screen still opens, with empty lists.
	/// </summary>
	private void UpdateSCCheck()
	{
		if (!this.bInitialize)
		{
			this.InitSCCheck();
			return;
		}
		else if (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			return;
		}
		else if (SingletonMonoBehaviour<ServerClient>.Instance.CheckUpdatePatchFiles("gacha"))
		{
			return;
		}
		else if (SingletonMonoBehaviour<ServerClient>.Instance.IsError())
		{
			return;
		}
		else
		{
			if (SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && SCAPI_GachaList.Data.RESULT == 1)
			{
				this.setGachaInfo();
			}
			Menu.Instance.IsLock = false;
			this.ChangeScreen("select");
			this.bInitialize = false;
			return;
		}
	}

	/// <summary>
	/// Copies valid entries (non-null, id &gt; 0) from the server list into gachaList and refreshes
	/// the ticket item.
	/// </summary>
	private void setGachaInfo()
	{
		if (SCAPI_GachaList.Data.GACHA_LIST != null)
		{
			this.gachaTicketinfo = SaveData.FindItem(1002);
			foreach (SCAPI_GachaList._GACHA_DATA gachaData in SCAPI_GachaList.Data.GACHA_LIST)
			{
				if (gachaData == null || gachaData.id <= 0)
				{
					continue;
				}
				GachaRoot.GachaInfo gachaInfo = new GachaRoot.GachaInfo()
				{
					data = gachaData
				};
				switch (gachaData.gacha_type)
				{
					case 1:
					{
						this.gachaList.Add(gachaInfo);
						break;
					}
					case 2:
					case 5:
					{
						// Types 2 and 5 are kept only when tutorial mode and "is the tutorial
						// gacha" agree. In the tutorial only id 4001 passes; outside it every id
						// but 4001 passes.
						bool isTutorialGacha = gachaInfo.data.id == GachaRoot.TUTORIAL_GACHA_ID;
						if (!this.bTutorial != !isTutorialGacha)
						{
							break;
						}
						this.gachaList.Add(gachaInfo);
						break;
					}
					default:
					{
						// Types other than 1, 2 and 5 are hidden during the tutorial.
						if (!this.bTutorial)
						{
							this.gachaList.Add(gachaInfo);
						}
						break;
					}
				}
			}
			return;
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// Builds the tab lists, starts feeding them to the windows, and marks selection as initialised
	/// so this runs once.
	/// </summary>
	private void InitGachaSelect()
	{
		this.makeGachaList();
		base.StartCoroutine(this.setGachaList());
		this.bInitialize = true;
	}

	/// <summary>
	/// Type 1 goes to the normal tab and type 6 to the ticket tab. Every other type goes to the
	/// rare tab, unless a play limit is set and used up.
	/// </summary>
	private void makeGachaList()
	{
		this.debug_print();
		this.listGachaRare.Clear();
		this.listGachaNormal.Clear();
		this.listGachaTicket.Clear();
		foreach (GachaRoot.GachaInfo gacha in this.gachaList)
		{
			if (gacha.data.gacha_type == 1)
			{
				this.listGachaNormal.Add(gacha);
			}
			else if (gacha.data.gacha_type != 6)
			{
				if (gacha.data.gacha_play_limit_count != 0)
				{
					// Example: limit 10, 3 single plays, gacha_play_count_multiple 10 and
					// gachaPlayCountMultiple 0 leave 7, so the gacha is listed. With one multi
					// play and no single plays, 10 - 0 - 10 gives 0, so it is dropped. A limit of
					// 0 means no limit.
					int remaining = gacha.data.gacha_play_limit_count - gacha.data.gachaPlayCountOnce - gacha.data.gacha_play_count_multiple * gacha.data.gachaPlayCountMultiple;
					if (remaining <= 0)
					{
						continue;
					}
					this.listGachaRare.Add(gacha);
				}
				else
				{
					this.listGachaRare.Add(gacha);
				}
			}
			else
			{
				this.listGachaTicket.Add(gacha);
			}
		}
	}

	/// <summary>
	/// Hands each window its list with 0.1 s gaps between them.
	/// </summary>
	private IEnumerator setGachaList()
	{
		this.tabRare.SendMessage("setGachaInfo", this.listGachaRare);
		yield return new WaitForSeconds(0.1f);
		this.tabNormal.SendMessage("setGachaInfo", this.listGachaNormal);
		yield return new WaitForSeconds(0.1f);
		this.tabTicket.SendMessage("setGachaInfo", this.listGachaTicket);
		yield return null;
	}

	private void UpdateGachaSelect()
	{
		if (!this.bInitialize)
		{
			this.InitGachaSelect();
		}
		else if (this.bGachaListUpdate)
		{
			this.setGachaPopup(5);
		}
	}

	/// <summary>
	/// Routes button params by range: -2 is the error OK; 4–9999 are gacha buttons (onGachaButton
	/// adds 4); 10000–19999 are banners; 20000–29999 are popup buttons; 30001 is a result tap;
	/// 30002–99998 go to the shop. Nothing happens while the sub-menu is changing.
	/// </summary>
	public void selectCallback(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		if (param == -2)
		{
			if (this.SubSeq == 1)
			{
				Menu.MenuSubRoot.ClosePopup();
				this.SubSeq = this.SubSeq + 1;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
		}
		else if (param >= 2 && param < 20000)
		{
			// Gacha and banner buttons count only in the select state.
			if (this.Seq != 2)
			{
				return;
			}
			if (param >= 4 && param < 10000)
			{
				GachaRoot.ButtonInfo buttonInfo = this.curBInfo;
				// In the tutorial, only the single-draw tutorial gacha responds, and it starts the
				// draw straight away with no confirmation popup.
				if (this.bTutorial)
				{
					if (buttonInfo.master_id == GachaRoot.TUTORIAL_GACHA_ID && buttonInfo.gacha_count == 1)
					{
						SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
						this.ChangeScreen("standby_action");
						this.hideView();
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
					}
				}
				else if (buttonInfo.bAccess)
				{
					this.setGachaPopup(1);
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
				}
				else if (buttonInfo.usePointType != 3)
				{
					if (buttonInfo.point < buttonInfo.costMax)
					{
						switch (buttonInfo.gacha_type)
						{
							case 2:
							case 4:
							case 5:
							case 6:
							{
								this.setGachaPopup(4);
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
								break;
							}
						}
					}
				}
			}
			else if (param >= 10000 && param < 20000)
			{
				int bannerIndex = param - 10000;
				string banner = this.banners[bannerIndex];
				if (banner != "error")
				{
					Menu.MenuSubRoot.OpenPopup(13, banner, true);
				}
			}
		}
		else if (param < 20000 || param >= 30000)
		{
			if (param >= 30000 && param < 30001)
			{
				return;
			}
			if (param >= 30001 && param < 30002)
			{
				// The sound plays only for the first tap, so repeated taps before the flag is
				// consumed stay silent.
				if (!this.bTouch)
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				this.bTouch = true;
			}
			else if (param >= 30002 && param < 99999)
			{
				this.ChangeScreen("go_to_shop");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
		}
		else if (this.SubSeq == 1)
		{
			// Except in popup 4, param 20000 hides the tab view and plays the OK sound. Popup 4
			// wires "no" to 20000, so its sounds are reversed.
			this.popupSelect = param - 20000;
			int popup = this.popupIndex;
			if (popup != 4)
			{
				if (param == 20000)
				{
					this.hideView();
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				else
				{
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
			}
			else if (param == 20000)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			else
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
			Menu.MenuSubRoot.ClosePopup();
			// The 20-frame wait resumes the popup Seq, and the incremented SubSeq 2 then runs
			// setNextScenePopup.
			this.SetWait(this.Seq, 20);
			this.SubSeq = this.SubSeq + 1;
		}
	}

	/// <summary>
	/// Closes the profile window and flags the tap that stage 6 waits for.
	/// </summary>
	public void selectCallbackDetail(int idx, int param)
	{
		this.bTouch = true;
		if (this.diverDetail != null)
		{
			UnityEngine.Object.Destroy(this.diverDetail);
			this.diverDetail = null;
		}
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
	}

	/// <summary>
	/// A skip also counts as a tap, so the stages waiting for bTouch move on and read bSkip.
	/// </summary>
	public void cbOnButtonSkip(int idx, int param)
	{
		if (!this.bTouch)
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
		this.bTouch = true;
		this.bSkip = true;
	}

	/// <summary>
	/// Resets SubSeq, then maps the tag to the next Seq and, where needed, switches the sub-menu.
	/// While a timed wait is running (Seq -1), only SubSeq is reset and the tag is ignored. An
	/// unknown tag changes nothing else.
	/// </summary>
	private void ChangeScreen(string tag)
	{
		this.SubSeq = 0;
		if (this.Seq == -1)
		{
			return;
		}
		if (tag == "loadview")
		{
			this.bInitialize = false;
			this.Seq = 0;
			return;
		}
		else if (tag == "select")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GACHA_SELECT, false, 20, null);
			Menu.Instance.ActiveFooter(true);
			Menu.MenuSubRoot.ActiveFillBG(false);
			this.Seq = 2;
			return;
		}
		else if (tag == "popup")
		{
			this.Seq = 20000;
			return;
		}
		else if (tag == "standby_action")
		{
			this.Seq = 30000;
			return;
		}
		else if (tag == "in_event")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GACHA_IN_ROOT, false, 20, null);
			Menu.Instance.ActiveFooter(false);
			Menu.MenuSubRoot.ActiveFillBG(true);
			this.Seq = 30001;
			return;
		}
		else if (tag == "go_to_shop")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT, false, 20, null);
			Menu.Instance.bShopDCMode = true;
			this.SubSeq = 0;
			this.Seq = 99999;
			return;
		}
		else if (tag == "go_to_powerup")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT, false, 20, null);
			this.Seq = 99999;
			return;
		}
		else if (tag == "go_to_diverview")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DIVERSVIEW_VIEW, false, 20, null);
			Menu.Instance.bDiversViewSellMode = true;
			this.Seq = 99999;
			return;
		}
		else if (tag == "back_to_home")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false, 20, null);
			this.SubSeq = 0;
			this.Seq = 99999;
			return;
		}
		else
		{
			return;
		}
	}

	/// <summary>
	/// Maps a tag to its menu task id and asks whether that task is active. "popup" is always true,
	/// and any unlisted tag checks id 0.
	/// </summary>
	private bool isScreen(string tag)
	{
		int menuId = 0;
		if (tag == "select")
		{
			menuId = 19;
		}
		else if (tag == "popup")
		{
			return true;
		}
		else if (tag == "standby_action")
		{
			menuId = 20;
		}
		else if (tag == "in_event")
		{
			menuId = 21;
		}
		else if (tag == "result_event")
		{
			menuId = 22;
		}
		return Menu.MenuSubRoot.IsMenuTask(menuId);
	}

	/// <summary>
	/// Destroys every tracked object and empties the list; Unity carries out Destroy at the end of
	/// the frame.
	/// </summary>
	private void releaseObjects()
	{
		for (int i = 0; i < this.objects.Count; i++)
		{
			UnityEngine.Object.Destroy(this.objects[i]);
		}
		this.objects.Clear();
	}

	/// <summary>
	/// Returns the first gacha with this id, or null.
	/// </summary>
	private GachaRoot.GachaInfo GetGachaInfoID(int id)
	{
		foreach (GachaRoot.GachaInfo gacha in this.gachaList)
		{
			if (gacha.data.id != id)
			{
				continue;
			}
			return gacha;
		}
		return null;
	}

	private void setGachaPopup(int popupID)
	{
		this.popupIndex = popupID;
		this.ChangeScreen("popup");
	}

	/// <summary>
	/// Stores the message id and where to return after OK, then enters the error state at stage 0.
	/// </summary>
	private void callErrorPopup(int error_id, int next_seq, int next_subseq)
	{
		this.ErrorID = error_id;
		this.ErrorPopupNextSeq = next_seq;
		this.ErrorPopupNextSubSeq = next_subseq;
		this.Seq = -2;
		this.SubSeq = 0;
	}

	/// <summary>
	/// Example: SetWait(30001, 60) runs Seq -1 for 61 frames, then Update restores 30001 with
	/// SubSeq unchanged.
	/// </summary>
	private void SetWait(int nextSeq, int Count)
	{
		this.WaitCount = Count;
		this.BackSeq = nextSeq;
		this.Seq = -1;
	}

	private void debug_print()
	{
		foreach (GachaRoot.GachaInfo gacha in this.gachaList)
		{
			SCAPI_GachaList._GACHA_DATA data = gacha.data;
		}
	}

	/// <summary>
	/// idx 1 selects rare, 2 normal, 3 ticket. Taps on the current tab, taps during a switch, and
	/// other indexes are ignored.
	/// </summary>
	public void callBackChangeTab(int idx, int param)
	{
		if (this.bTabMoving)
		{
			return;
		}
		else if (idx == 1)
		{
			if (this.curTab == this.tabRare)
			{
				return;
			}
			this.bTabMoving = true;
			base.StartCoroutine(this.showPremiumWindow());
			return;
		}
		else if (idx != 2)
		{
			if (idx != 3)
			{
				return;
			}
			else
			{
				if (this.curTab == this.tabTicket)
				{
					return;
				}
				this.bTabMoving = true;
				base.StartCoroutine(this.showTicketWindow());
				return;
			}
		}
		else if (this.curTab == this.tabNormal)
		{
			return;
		}
		else
		{
			this.bTabMoving = true;
			base.StartCoroutine(this.showNormalWindow());
			return;
		}
	}

	/// <summary>
	/// Hides the old window, waits 0.3 s before showing the new one, then waits 0.5 s more before
	/// accepting tab taps again.
	/// </summary>
	private IEnumerator showPremiumWindow()
	{
		this.objHeader.SendMessage("onTabPremium");
		this.curTab.SendMessage("hideWindow");
		yield return new WaitForSeconds(0.3f);
		this.tabRare.SendMessage("showWindow");
		this.curTab = this.tabRare;
		yield return new WaitForSeconds(0.5f);
		this.bTabMoving = false;
		yield return null;
	}

	private IEnumerator showNormalWindow()
	{
		this.objHeader.SendMessage("onTabNormal");
		this.curTab.SendMessage("hideWindow");
		yield return new WaitForSeconds(0.3f);
		this.tabNormal.SendMessage("showWindow");
		this.curTab = this.tabNormal;
		yield return new WaitForSeconds(0.5f);
		this.bTabMoving = false;
		yield return null;
	}

	private IEnumerator showTicketWindow()
	{
		this.objHeader.SendMessage("onTabTicket");
		this.curTab.SendMessage("hideWindow");
		// Opening the ticket tab hides its badge.
		this.setTicketTabBadge(false);
		yield return new WaitForSeconds(0.3f);
		this.tabTicket.SendMessage("showWindow");
		this.curTab = this.tabTicket;
		yield return new WaitForSeconds(0.5f);
		this.bTabMoving = false;
		yield return null;
	}

	/// <summary>
	/// Ignores taps while the list is being dragged. A null info keeps the previous curBInfo, and
	/// adding 4 moves param into the gacha-button range of selectCallback.
	/// </summary>
	public void onGachaButton(GachaRoot.ButtonInfo info, int param)
	{
		UIScrollView scrollView = this.curTab.GetComponent<GachaWindow>().GetUIScrollView();
		if (scrollView.isDragging)
		{
			return;
		}
		if (info != null)
		{
			this.curBInfo = info;
		}
		this.selectCallback(0, param + 4);
	}

	public bool isTutorial()
	{
		return this.bTutorial;
	}

	public int getTutorialID()
	{
		return GachaRoot.TUTORIAL_GACHA_ID;
	}

	public int getGachaTicketNum()
	{
		return (this.gachaTicketinfo == null ? 0 : this.gachaTicketinfo.ItemNum);
	}

	/// <summary>
	/// Any go other than the current tab flips between rare and normal; the ticket tab is never
	/// chosen here.
	/// </summary>
	public void changeTab(GameObject go)
	{
		if (this.curTab == go)
		{
			return;
		}
		this.curTab = (this.curTab == this.tabRare ? this.tabNormal : this.tabRare);
		this._gachaHeader.changeTab((this.curTab == this.tabRare ? Tabs.Premium : Tabs.Normal));
	}

	public void setTicketTabBadge(bool flag)
	{
		MenuUtil.Active(this.objHeader, "tabs/pos/tab_ticket/badge_root", flag);
	}

	/// <summary>
	/// NETWORK_ERROR is 1, the only ErrorID that InitErrorPopup fills.
	/// </summary>
	private enum ERROR_ID
	{
		NONE,
		NETWORK_ERROR
	}

	/// <summary>
	/// Order matches the SubSeq stage numbers 0–10 in UpdateGachaInEvent.
	/// </summary>
	public enum EVENT_SEQ
	{
		EVENT_START,
		EVENT_WAITE,
		GET_DIVER_SET,
		GET_DIVER_WAITE,
		GET_DIVER_NEW_DIVER_PROFILE,
		GET_DIVER_PROFILE_SET,
		GET_DIVER_PROFILE_WAITE,
		GET_DIVER_LIST_WAIT,
		GET_DIVER_LIST_RESULT,
		GET_DIVER_END,
		GET_DIVER_END_SYNC
	}

	/// <summary>
	/// Values of Seq; BUTTON_ST, BANNER_ST and GOTO_SHOP are the starts of selectCallback's param
	/// ranges.
	/// </summary>
	public enum GACHA_SEQ
	{
		ERROR = -2,
		WAIT = -1,
		LOADVIEW = 0,
		SC_CHECK = 1,
		SELECT = 2,
		BUTTON_ST = 4,
		BANNER_ST = 10000,
		POPUP = 20000,
		STANDBY_ACTION = 30000,
		IN_EVENT = 30001,
		GOTO_SHOP = 30002,
		END = 99999
	}

	/// <summary>
	/// Numeric values match gacha_type; ToString of these names is used for analytics and prefab
	/// names.
	/// </summary>
	public enum GACHA_TYPE
	{
		NONE,
		NORMAL,
		RARE,
		EVENT_NORMAL,
		EVENT_RARE,
		BEGINNER,
		TICKET
	}

	/// <summary>
	/// usePointType 3 (TICKET) selects the ticket balance and the ticket request paths.
	/// </summary>
	public enum POINT_TYPE
	{
		NONE,
		DP,
		DC,
		TICKET
	}

	/// <summary>
	/// Values of popupIndex handled by InitGachaPopup and setNextScenePopup.
	/// </summary>
	private enum POPUP_ID
	{
		NONE,
		NORMAL_CHECK,
		CARD_OVER,
		NO_GC_POINT,
		NO_DC_POINT,
		UPDATE_GACHA_LIST
	}

	public enum Tabs
	{
		Premium,
		Normal,
		Ticket
	}

	/// <summary>
	/// State of the pressed gacha button; the popups, selectCallback and the draw request read its
	/// point type, balance, cost, count, access flag, master id, type, ticket name and gem flag.
	/// </summary>
	public class ButtonInfo
	{
		public GameObject bobj;

		public int guid;

		public int usePointType;

		public int point;

		public int costMax;

		public int gacha_count;

		public bool bAccess;

		public int master_id;

		public int gacha_type;

		public string ticket_name = string.Empty;

		public int non_free_gem_flag;

		public ButtonInfo()
		{
		}
	}

	/// <summary>
	/// One diver returned by a draw, filled in UpdateGachaStandbyAction; diverImageName stays null
	/// unless a web image URL came with it.
	/// </summary>
	public class getDiverInfo
	{
		public int diver_id;

		public int diver_level;

		public int diver_skill_level;

		public int diver_overlap_reinforce_count;

		public string diverImageName;

		public int diver_life_promote;

		public int diver_attack_promote;

		public int diver_heal_promote;

		public getDiverInfo()
		{
		}
	}

	/// <summary>
	/// Wraps one server gacha entry; its play counts are updated locally after a successful draw.
	/// </summary>
	public class GachaInfo
	{
		public SCAPI_GachaList._GACHA_DATA data;

		public GachaInfo()
		{
		}

		/// <summary>
		/// Example: gacha_type 2 gives "menu_gacha_rare".
		/// </summary>
		public string GetPrefabName()
		{
			return string.Format("menu_gacha_{0}", ((GachaRoot.GACHA_TYPE)this.data.gacha_type).ToString().ToLower());
		}
	}
}
