/*
 * Runs the post-login bonus screen as a per-frame state machine: Update dispatches on Seq, and
 * each state's handler steps through SubSeq. A typical step builds a popup, idles until its button
 * callback advances SubSeq, plays a closing animation through a timed wait, then routes onward
 * with ChangeScreen. The bonus check requests the bonus and present lists, compares server login
 * counts with saved counts to decide which popups are due, and saves the new counts. Screens run
 * stamp sheet, daily popup, cumulative popup, ranking results and master titles, then the home
 * menu, skipping any step with nothing to show.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoginBonusRoot : MonoBehaviour {

	//	リソースロードSEQ
	public enum LB_SEQ {
		ERROR = -2,
		WAITE = -1,
		INFORMATION,
		BONUS_CHECK,
		BONUS_STAMP,
		LB_POPUP,
		TOTAL_LB_POPUP,
		RANKING_RESULT_POPUP,
		MASTER_GET_POPUP,
		CB_POPUP,
		END = 99999,
	}

	//	エラーID
	public enum ERROR_ID {
		NONE = 0,
	}

	/// <summary>
	/// Number of stamp slots on the sheet, named item_01 to item_18. It caps how many day entries
	/// are drawn and wraps the highlighted slot index.
	/// </summary>
	public const int loginBonusFrameMax = 18;

	/// <summary>
	/// Seq picks the screen and SubSeq the step within it. Handlers advance SubSeq themselves or
	/// through selectCallback, and ChangeScreen resets SubSeq to 0 for the new screen.
	/// </summary>
	private LB_SEQ Seq = LB_SEQ.BONUS_CHECK;
	private int SubSeq = 0;
	/// <summary>
	/// Frames left in a WAITE pause; BackSeq is the state restored when the pause ends.
	/// </summary>
	private int WaitCount = 0;
	private LB_SEQ BackSeq = LB_SEQ.BONUS_CHECK;
	/// <summary>
	/// Seconds left on the stamp animation timer. UpdateBonusStamp counts it down, and nothing
	/// shown here resets it.
	/// </summary>
	private float nextTime = 2.0f;
	//--------------------
	//	変数宣言
	//--------------------
	private GameObject	baseObject;
	/// <summary>
	/// The popup currently on screen. Each popup's final step destroys it and clears this field.
	/// </summary>
	private GameObject	popupObject;
	private GameObject	webObj;
	/// <summary>
	/// Set by InitBonusCheck when today's consecutive or cumulative login count lands exactly on a
	/// reward day not yet shown.
	/// </summary>
	private bool		bLB = false;
	private bool		bTotalLB = false;
	/// <summary>
	/// Number of bonus-list entries whose day has been reached. The last reached entry, at index
	/// minus one, is the one shown in the popups.
	/// </summary>
	private int			getLoginBonusIndex = 0;
	private int			getLoginTotalBonusIndex = 0;
	private bool		bStampSE = false;

	void Awake()
	{
		// Seq 0 is INFORMATION, but Start sets BONUS_CHECK before the first Update runs.
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
	}

	void Start ()
	{
		// On 5x8 aspect screens, the dark band and the three background layers are stretched to
		// the full view size.
		if( RootViewController.aspect5x8 )
		{
			// 背景リサイズ.
			MenuUtil.WidgetSize(GameObject.Find("dark_base_bottom"), null, RootViewController.fw, 327);
			GameObject mObj = GameObject.Find("login_sub_root");
			MenuUtil.WidgetSize(mObj, "menu_bg/bg_img", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(mObj, "menu_bg/bg_black", RootViewController.fw, RootViewController.fh);
			MenuUtil.WidgetSize(mObj, "menu_bg/bg_mat",   RootViewController.fw, RootViewController.fh);
		}

		Seq = LB_SEQ.BONUS_CHECK;
		GameObject menu_bg = GameObject.Find("menu_bg").gameObject;
		if(menu_bg != null)
		{
			MenuUtil.SetTrigger(menu_bg, null, "start");
		}
		bStampSE = false;

		//	声
		if( SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle" )
		{
			int goddessId = SaveData.Data.setGoddess;
			if( 0 < goddessId && SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets.ContainsKey(goddessId) )
			{
				GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[goddessId];
				
				SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice(0, "voice_home", goddessData.voice_home);
			}
		}
	}

	// Update is called once per frame
	void Update ()
	{
		// 通信待ち中の場合は、レスポンス待ち.
		switch (Seq) {
		//-------------------
		case LB_SEQ.WAITE:
			// Counts down once per frame and restores BackSeq when the count drops below zero. A
			// wait of 30 therefore lasts 31 frames: 29, 28, …, 0, then -1 ends it.
			if ((WaitCount -= 1) < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;
		//-------------------
		case LB_SEQ.INFORMATION:
			// ChangeScreen sets Seq to END on this tag, so the scene change is requested only
			// once.
			ChangeScreen("go_to_home");		// HOMEへ
			break;
		case LB_SEQ.BONUS_CHECK:
			UpdateBonusCheck();
			break;
		case LB_SEQ.BONUS_STAMP:
			UpdateBonusStamp();
			break;
		case LB_SEQ.LB_POPUP:
			UpdateLBPopup();
			break;
		case LB_SEQ.TOTAL_LB_POPUP:
			UpdateTotalLBPopup();
			break;
		case LB_SEQ.RANKING_RESULT_POPUP:
			UpdateRankingResultPopup();
			break;
		case LB_SEQ.MASTER_GET_POPUP:
			UpdateMasterGetPopup();
			break;
		}
	}

	//--------------------
	//	ログインチェック初期化
	//--------------------
	private void InitBonusCheck()
	{
		// cons is the consecutive login count and accu the cumulative count.
		int				loginCount = SCAPI_Login.Data.LOGIN_COUNT.cons;
		int 			loginTotalCount = SCAPI_Login.Data.LOGIN_COUNT.accu;
		ServerClientDB.LoginBonusInfo info = null;
		// Walks the day list in order and stops at the first entry whose day exceeds the count, so
		// the list is expected to be sorted by day. Example: days 1, 2, 3, 5 with loginCount 3
		// gives index 3. bLB is set only if the saved count was not already 3.
		for(int i=0; i<SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			if(info.loginday <= loginCount)
			{
				getLoginBonusIndex++;
				if(info.loginday == loginCount)
				{
					// The daily check uses "differs from saved" while the cumulative check below
					// uses "greater than saved". A consecutive streak can reset to a lower value
					// and still earn its reward.
					if(loginCount != SaveData.Data.LoginBonusCount)
					{
						bLB = true;
					}
				}
			}
			else
			{
				break;
			}
		}
		// Saving the counts here means a later visit with the same counts sets neither flag, so
		// the same reward is not shown twice.
		SaveData.Data.LoginBonusCount = loginCount;

		for(int i=0; i<SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists.Count; i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[i];
			if(info.loginday <= loginTotalCount)
			{
				getLoginTotalBonusIndex++;
				if(info.loginday == loginTotalCount)
				{
					if(loginTotalCount > SaveData.Data.LoginBonusTotalCount)
					{
						bTotalLB = true;
					}
				}
			}
			else
			{
				break;
			}
		}
		SaveData.Data.LoginBonusTotalCount = loginTotalCount;
		SaveData.Data.bUpdateLoginCount = false;
		SaveData.Save();

		// Moves UpdateBonusCheck from its polling step to the routing step.
		SubSeq++;
	}

	private void UpdateBonusCheck()
	{
		switch(SubSeq)
		{
		case 0:
			// Both requests are queued in one frame, and step 1 polls until the client is no
			// longer busy.
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.LOGIN_BONUS_LIST);
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);
			SubSeq++;
			break;
		case 1:
			if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
			{
				// On a request error, the flags stay false and step 2 skips the bonus screens. If
				// the responses arrive without RESULT 1, the step keeps re-checking every frame.
				if(SingletonMonoBehaviour<ServerClient>.Instance.IsError())
				{
					SubSeq++;
				}else if(SCAPI_Login.Data != null && 
						 SCAPI_LoginBonusList.Data != null && 
						 SCAPI_Login.Data.RESULT == 1 &&
						 SCAPI_LoginBonusList.Data.RESULT == 1 ){
					InitBonusCheck();
				}
			}
			break;
		case 2:
			// Either flag opens the stamp sheet first. Without one, ranking results show if there
			// are any entries, otherwise the flow goes straight to home.
			if(bLB || bTotalLB)
			{
				ChangeScreen("bonus_stemp");
			}
			else
			{
				if( 0 < SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count )
				{
					ChangeScreen("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
			}
			break;
		}
		
	}

	//--------------------
	//	ログインチェックスタンプ初期化
	//--------------------
	private string GetIconSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		// The four helpers resolve the item's icon, frame, background and tint through SaveData,
		// all keyed on item_icon.
		return(SaveData.GetIconSpriteName(info.item_icon));
	}
	private string GetIconFrameSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		return(SaveData.GetIconFrameSpriteName(info.item_icon));
	}
	private string GetIconBGSpriteName(ServerClientDB.LoginBonusInfo info)
	{
		return(SaveData.GetIconBGSpriteName(info.item_icon));
	}
	private Color GetIconSpriteColor(ServerClientDB.LoginBonusInfo info)
	{
		return(SaveData.GetIconSpriteColor(info.item_icon));
	}

	private void InitBonusStamp()
	{
		
		GameObject parent = gameObject;
		// Builds the stamp sheet. Its root button uses param 2, so a tap during the timer jumps
		// straight to routing.
		GameObject objPrefab = Resources.Load("menu/menu_login_bonus/login_bonus_root") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, objPrefab);
		ButtonObject btnObj = obj.GetComponent<ButtonObject>();
		if(btnObj != null)
		{
			btnObj.callBackParam = 2;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}

		ServerClientDB.LoginBonusInfo info = null;
		// Fills at most loginBonusFrameMax slots, each from the matching day entry. Cards get a
		// character face icon, "custom" items get a custom icon, and other categories get a sprite
		// icon when one is found.
		for(int i = 0;i < loginBonusFrameMax && i<SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists.Count;i++)
		{
			info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[i];
			
			GameObject item = obj.transform.Find(string.Format("items/item_{0:D2}", i + 1)).gameObject;
			if(item != null)
			{
				if(info.category == "card")
				{
					MenuUtil.Active(item, "item_img", false);
					MenuUtil.Active(item, "faceicon_pos", true);
					
					// Looked up by indexer, so the card's item_id must exist in DiverSets.
					DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
					
					GameObject fpos = item.transform.Find("faceicon_pos").gameObject;
					GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
					if(faceObj != null)
					{
						MenuUtil.TextureASync(faceObj, "faceicon", "chF_" + string.Format("{0:D4}",diverData.image_id), null, ".png");
						MenuUtil.SpriteName(faceObj, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
						MenuUtil.SpriteName(faceObj, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
						MenuUtil.SpriteName(faceObj, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));

						// The second element icon is shown only when the diver has a valid sub
						// attribute.
						if(diverData.attribution_sub != MenuFaceIcon.ATTRIBUTE_SUB_INVALID_VALUE)
						{
							MenuUtil.Active(faceObj, "atb_icon_sub", true);
							MenuUtil.SpriteName(faceObj, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution_sub));
						}
					}
				}
				else if(info.category == "custom")
				{
					MenuUtil.Active(item, "item_img", false);
					MenuUtil.Active(item, "faceicon_pos", true);
					
					GameObject fpos = item.transform.Find("faceicon_pos").gameObject;
					GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
					if(faceObj != null)
					{
						FaceIconSimpleObject iconObj = faceObj.GetComponent<FaceIconSimpleObject>();
						iconObj.MakeCSItem(info.item_id);
					}
				}
				else
				{
					MenuUtil.Active(item, "faceicon_pos", false);
					
					if(GetIconSpriteName(info) != null)
					{
						MenuUtil.Active(item, "item_img", true);
						MenuUtil.SetItemIcon(item, "item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 15, 128);
					}
				}
			}
		}
		//	アニメーション
		baseObject = obj;
		MenuUtil.SetBool(baseObject, null, "switch", true);
		// Picks which slot the animation stamps. Index 5 gives weekNum 4 and item_num 5, and index
		// 19 gives weekNum 18, which wraps to 18 % 18 + 1 = 1. An index of 0 or 1 gives 0.
		int weekNum = getLoginBonusIndex - 1 < 0 ? 0 : getLoginBonusIndex - 1;
		MenuUtil.SetInteger(baseObject, null, "item_num", weekNum > 0 ? (weekNum % loginBonusFrameMax) + 1 : 0);

		// SetWait captures BONUS_STAMP as the return state, and SubSeq is already 1 when the wait
		// ends, so the timer step runs next.
		SetWait(Seq, 30);
		SubSeq++;
	}

	private void UpdateBonusStamp()
	{
		switch(SubSeq)
		{
		case 0:
			InitBonusStamp();
			break;
		case 1:
			// nextTime starts at 2.0, below the 2.2 threshold, so the stamp sound plays on the
			// first frame of this step. The step then advances after about two seconds.
			nextTime -= Time.deltaTime;
			// SE
			if(!bStampSE && nextTime <= 2.2f)
			{
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_login");
				bStampSE = true;
			}
			if(nextTime <= 0.0f)
			{
				SubSeq++;
			}
			break;
		case 2:
			// The daily popup comes before the cumulative one, and the daily popup's own final
			// step goes on to the cumulative popup when bTotalLB is set.
			if(bLB)
			{
				ChangeScreen("login_bonus_popup");
			}
			else if(bTotalLB)
			{
				ChangeScreen("career_login_bonus_popup");
			}
			else
			{
				if( 0 < SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count )
				{
					ChangeScreen("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
			}
			break;
		}
	}

	private void InitLBPopup()
	{
		GameObject parent = gameObject;
		GameObject objPrefab = Resources.Load("menu/menu_login_bonus/login_popup") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, objPrefab);
		// The particle child is placed one layer above the popup so it draws on top.
		MenuUtil.SetLayer(obj, objPrefab.layer);
		MenuUtil.SetLayer(obj.transform.Find("pos/ptcl").gameObject, objPrefab.layer + 1);

		// Fills the popup with setLBInfo before the open animation starts.
		setLBInfo(obj);

		// OK button param 3 moves step 1 to step 2 in selectCallback, which plays the OK sound.
		ButtonObject btnObj = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(btnObj != null)
		{
			btnObj.callBackParam = 3;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}

		//	アニメーション
		popupObject = obj;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setLBInfo(GameObject parent)
	{
		// Shows the last reached daily entry. When bLB is set this is the entry whose day equals
		// today's count, so the index is at least 1.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusDayLists[getLoginBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);

		if(info.category == "card")
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
			
			GameObject fpos = parent.transform.Find("pos/faceicon_pos").gameObject;
			GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
			if(faceObj != null)
			{
				MenuUtil.TextureASync(faceObj, "faceicon", "chF_" + string.Format("{0:D4}",diverData.image_id), null, ".png");
				MenuUtil.SpriteName(faceObj, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(faceObj, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(faceObj, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));

				if(diverData.attribution_sub != MenuFaceIcon.ATTRIBUTE_SUB_INVALID_VALUE)
				{
					MenuUtil.Active(faceObj, "atb_icon_sub", true);
					MenuUtil.SpriteName(faceObj, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution_sub));
				}
			}
		}
		else if(info.category == "custom")
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			
			GameObject fpos = parent.transform.Find("pos/faceicon_pos").gameObject;
			GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
			if(faceObj != null)
			{
				FaceIconSimpleObject iconObj = faceObj.GetComponent<FaceIconSimpleObject>();
				iconObj.MakeCSItem(info.item_id);
			}
		}
		else
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			
			if(GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				// Same icon setup as the stamp slots but at popup size (100, 138 instead of 15,
				// 128).
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 100, 138);
			}
		}
	}
	
	private void UpdateLBPopup()
	{
		switch(SubSeq)
		{
		// Steps: 0 builds the popup, 1 idles until the OK button, 2 starts the close animation and
		// waits 21 frames, 3 destroys the popup and routes.
		case 0:
			InitLBPopup();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			// SubSeq is bumped after SetWait, so the wait returns straight into step 3.
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			if(bTotalLB)
			{
				ChangeScreen("career_login_bonus_popup");
			}
			else
			{
				if( 0 < SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count )
				{
					ChangeScreen("ranking_result");
				}
				else
				{
					ChangeScreen("information");
				}
			}
			break;
		}
	}

	private void InitTotalLBPopup()
	{
		GameObject parent = gameObject;
		GameObject objPrefab = Resources.Load("menu/menu_login_bonus/total_login_popup") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, objPrefab);
		MenuUtil.SetLayer(obj, objPrefab.layer);

		setTotalLBInfo(obj);

		ButtonObject btnObj = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(btnObj != null)
		{
			btnObj.callBackParam = 3;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}

		//	アニメーション
		popupObject = obj;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setTotalLBInfo(GameObject parent)
	{
		// Shows the last reached cumulative entry, which also carries the headline message text.
		ServerClientDB.LoginBonusInfo info = SingletonMonoBehaviour<ServerClientDB>.Instance.LoginBonusTotalDayLists[getLoginTotalBonusIndex - 1];
		MenuUtil.LabelText(parent, "pos/total_txt", info.message, false);
		MenuUtil.LabelText(parent, "pos/item_txt", info.subject, false);

		if(info.category == "card")
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.item_id];
			
			GameObject fpos = parent.transform.Find("pos/faceicon_pos").gameObject;
			GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
			if(faceObj != null)
			{
				MenuUtil.TextureASync(faceObj, "faceicon", "chF_" + string.Format("{0:D4}",diverData.image_id), null, ".png");
				MenuUtil.SpriteName(faceObj, "atb_icon", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(faceObj, "atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
				MenuUtil.SpriteName(faceObj, "rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix(diverData.rarity));

				if(diverData.attribution_sub != MenuFaceIcon.ATTRIBUTE_SUB_INVALID_VALUE)
				{
					MenuUtil.Active(faceObj, "atb_icon_sub", true);
					MenuUtil.SpriteName(faceObj, "atb_icon_sub", "atb_icon_48_" + ElementUtil.Suffix((ELEMENT)diverData.attribution_sub));
				}
			}
		}
		else if(info.category == "custom")
		{
			MenuUtil.Active(parent, "pos/item_img", false);
			MenuUtil.Active(parent, "pos/faceicon_pos", true);
			
			GameObject fpos = parent.transform.Find("pos/faceicon_pos").gameObject;
			GameObject faceObj = NGUITools.AddChild(fpos, Resources.Load("menu/menu_common/faceicon_for_list_simple") as GameObject);
			if(faceObj != null)
			{
				FaceIconSimpleObject iconObj = faceObj.GetComponent<FaceIconSimpleObject>();
				iconObj.MakeCSItem(info.item_id);
			}
		}
		else
		{
			MenuUtil.Active(parent, "pos/faceicon_pos", false);
			
			if(GetIconSpriteName(info) != null)
			{
				MenuUtil.Active(parent, "pos/item_img", true);
				MenuUtil.SetItemIcon(parent, "pos/item_img", GetIconSpriteName(info), GetIconFrameSpriteName(info), GetIconBGSpriteName(info), GetIconSpriteColor(info), 100, 138);
			}
		}
	}
	
	/// <summary>
	/// Same step layout as UpdateLBPopup. Afterwards only the ranking check remains before home.
	/// </summary>
	private void UpdateTotalLBPopup()
	{
		switch(SubSeq)
		{
		case 0:
			InitTotalLBPopup();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			if( 0 < SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Count )
			{
				ChangeScreen("ranking_result");
			}
			else
			{
				ChangeScreen("information");
			}
			break;
		}
	}


	private void InitRankingResultPopup()
	{
		GameObject parent = gameObject;
		GameObject objPrefab = Resources.Load("menu/menu_login_bonus/login_ranking") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, objPrefab);
		MenuUtil.SetLayer(obj, objPrefab.layer);

		setRankingInfo(obj);

		// Both the OK button at the end of the scroll list and the close button use param 5, so
		// either one closes the popup.
		ButtonObject btnObj = obj.transform.Find("pos/scroll_offset/scroll/table/btn_ok").GetComponent<ButtonObject>();
		if(btnObj != null)
		{
			btnObj.callBackParam = 5;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}
		ButtonObject btnObj2 = obj.transform.Find("pos/btn_close").GetComponent<ButtonObject>();
		if(btnObj2 != null)
		{
			btnObj2.callBackParam = 5;
			btnObj2.callBack = selectCallback;
			btnObj2.enableBack();
		}

		//	アニメーション
		popupObject = obj;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setRankingInfo(GameObject parent)
	{
		GameObject table = parent.transform.Find("pos/scroll_offset/scroll/table").gameObject;

		// Adds one row per ranking entry: stage title, optional banner, period as M/d local dates,
		// rank, group rank, and high score with thousands separators.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA participateData in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
		{
			GameObject obj = NGUITools.AddChild(table, Resources.Load("menu/menu_login_bonus/login_ranking_item") as GameObject);

			//ミッションタイトルを設定
			obj.transform.FindChild("stage_name_txt").GetComponent<UILabel>().text = string.Format(
				SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_stage_name")
				, participateData.ranking_number
				, participateData.stage_name
				);

			//バナー画像がある場合はバナーを設定
			if ( participateData.banner_url != null )
			{
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner_base", participateData.banner_url, WebFileManager.TYPE.BANNER);
			}

			//期間を設定
			obj.transform.FindChild("term_txt").GetComponent<UILabel>().text = string.Format(
				SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_term")
				, SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(participateData.ranking_start_at).ToString("M/d")
				, SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(participateData.ranking_end_at).ToString("M/d")
				);

			//順位を設定
			obj.transform.FindChild("ranking_txt").GetComponent<UILabel>().text = string.Format(
				SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_ranking")
				, participateData.ranking
				);

			// An entry with group_id 0 has no group ranking, so the group rank text and its
			// heading are hidden.
			if( participateData.group_id != 0 )
			{
				//順位を設定
				obj.transform.FindChild("group_ranking_txt").GetComponent<UILabel>().text = string.Format(
					SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "login_ranking_popup_ranking")
					, participateData.group_ranking
					);
			}
			else
			{
				obj.transform.FindChild("group_ranking_txt").gameObject.SetActive(false);
				obj.transform.FindChild("group_ranking_head_txt").gameObject.SetActive(false);
			}

			//スコアを設定
			obj.transform.FindChild("score_value_txt").GetComponent<UILabel>().text = string.Format(
				"{0:#,0}"
				, participateData.high_score
				);

			UISprite rankingImage = obj.transform.FindChild("ranking_crown").GetComponent<UISprite>();
			// Ranks 1 to 3 get gold, silver and copper crowns, and any other rank hides the crown.
			// The group crown is decided the same way and is also hidden when group_id is 0.
			switch(participateData.ranking){
			case 1:
				rankingImage.spriteName = "ranking_crown_gold";
				break;
			case 2:
				rankingImage.spriteName = "ranking_crown_silver";
				break;
			case 3:
				rankingImage.spriteName = "ranking_crown_copper";
				break;
			default:
				obj.transform.FindChild("ranking_crown").gameObject.SetActive(false);
				break;
			}

			UISprite group_rankingImage = obj.transform.FindChild("group_ranking_crown").GetComponent<UISprite>();
			switch(participateData.group_ranking){
			case 1:
				group_rankingImage.spriteName = "ranking_crown_gold";
				break;
			case 2:
				group_rankingImage.spriteName = "ranking_crown_silver";
				break;
			case 3:
				group_rankingImage.spriteName = "ranking_crown_copper";
				break;
			default:
				obj.transform.FindChild("group_ranking_crown").gameObject.SetActive(false);
				break;
			}
			if(participateData.group_id == 0)
			{
				obj.transform.FindChild("group_ranking_crown").gameObject.SetActive(false);
			}

			GameObject tableRewards = obj.transform.Find("table").gameObject;

			generateRankingResultRewardTable(tableRewards.transform.Find("reward/table").gameObject, participateData.prizeData);
			
			if(participateData.group_id != 0)
			{
				generateRankingResultRewardTable(tableRewards.transform.Find("group_reward/table").gameObject, participateData.prizeDataGroup);
			}
			else
			{
				tableRewards.transform.Find("group_reward").gameObject.SetActive(false);
			}

			// The reward sub-table is repositioned after its child tables are filled so their
			// sizes are known.
			tableRewards.GetComponent<UITable>().Reposition();

		}

		// The OK button is moved to the last sibling so UITable lays it out after all the added
		// rows.
		table.transform.Find("btn_ok").SetAsLastSibling();

		table.GetComponent<UITable>().Reposition();

		return;
	}

	private void UpdateRankingResultPopup()
	{
		switch(SubSeq)
		{
		case 0:
			InitRankingResultPopup();
			break;
		case 1:
			break;
		case 2:
			MenuUtil.SetBool(popupObject, null, "switch", false);
			SetWait(Seq, 20);
			SubSeq++;
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			string next = "information";

			// The master-title popup follows only if some entry carries a master_title_id above
			// zero; otherwise the flow ends at home.
			foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA participateData in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
			{
				if( 0 < participateData.master_title_id )
				{
					next = "master_get";
					break;
				}
			}
			ChangeScreen(next);
			break;
		}
	}



	private void InitMasterGetPopup()
	{
		GameObject parent = gameObject;
		GameObject objPrefab = Resources.Load("menu/menu_login_bonus/login_master_get") as GameObject;
		GameObject obj = NGUITools.AddChild(parent, objPrefab);
		obj.layer = objPrefab.layer;

		setMasterInfo(obj);
		
		// The button component sits on the popup root, so tapping anywhere on it sends param 6.
		ButtonObject btnObj = obj.transform.GetComponent<ButtonObject>();
		if(btnObj != null)
		{
			btnObj.callBackParam = 6;
			btnObj.callBack = selectCallback;
			btnObj.enableBack();
		}

		//	アニメーション
		popupObject = obj;
		MenuUtil.SetBool(popupObject, null, "switch", true);
		SubSeq++;
	}

	private void setMasterInfo(GameObject parent)
	{
		// Shows only the first entry with a master title and then removes it, so each call
		// consumes one title. The break straight after Remove keeps the foreach from moving on
		// over the changed list, which would throw.
		foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA participateData in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
		{
			if( 0 < participateData.master_title_id )
			{
				parent.transform.Find("info_txt").GetComponent<UILabel>().text = string.Format(EvtaFen.ClientTranslate.UI_Text_TW.login_bonus_ranking_result_master_title_name, participateData.master_title_name);
				GameObject goldBadge = parent.transform.FindChild("base/gold_badge/18").gameObject;
				GameObject goldBadgeShadow = parent.transform.FindChild("base/gold_badge_shadow/18").gameObject;
				GameObject sheepBadge = parent.transform.FindChild("base/gold_badge/sheep").gameObject;
				GameObject sheepBadgeShadow = parent.transform.FindChild("base/gold_badge_shadow/sheep").gameObject;

				// Title id 1 uses the gold badge. Other ids use the sheep badge, with its element
				// sprite picked for ids 2 to 6; other ids leave the sprite unchanged.
				if(participateData.master_title_id == 1)
				{
					goldBadge.SetActive(true);
					goldBadgeShadow.SetActive(true);
					sheepBadge.SetActive(false);
					sheepBadgeShadow.SetActive(false);
				}
				else
				{
					goldBadge.SetActive(false);
					goldBadgeShadow.SetActive(false);
					sheepBadge.SetActive(true);
					sheepBadgeShadow.SetActive(true);
					UISprite sheepIcon = parent.transform.FindChild("base/gold_badge/sheep/element").GetComponent<UISprite>();
					switch(participateData.master_title_id)
					{
					case 5:
						sheepIcon.spriteName = "trophy_sheep_light";
						break;
					case 2:
						sheepIcon.spriteName = "trophy_sheep_fire";
						break;
					case 3:
						sheepIcon.spriteName = "trophy_sheep_water";
						break;
					case 4:
						sheepIcon.spriteName = "trophy_sheep_tree";
						break;
					case 6:
						sheepIcon.spriteName = "trophy_sheep_dark";
						break;
					}
				}
				SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA.Remove(participateData);
				break;
			}

		}

		return;
	}

	private void UpdateMasterGetPopup()
	{
		switch(SubSeq)
		{
		case 0:
			InitMasterGetPopup();
			break;
		case 1:
			break;
		case 2:

			// 未表示のマスター称号が残っている場合
			bool masterAward = false;
			// Titles shown so far were removed by setMasterInfo, so any match here is one still to
			// show.
			foreach (SCAPI_Login._RANKING_STAGE_PARTICIPATE_LIST_DATA participateData in SCAPI_Login.Data.RANKING_STAGE_PARTICIPATE_LIST_DATA)
			{
				if( 0 < participateData.master_title_id )
				{
					masterAward = true;
					break;
				}
			}

			if( masterAward )
			{
				// Plays the change animation, and step 4 swaps in the next title once the animator
				// reaches its idle state.
				MenuUtil.SetBool(popupObject, null, "change", true);
				SubSeq = 4;
			}
			else
			{
				// With no titles left, the background end animation and the popup close run
				// together, with a 101-frame wait before step 3.
				GameObject menu_bg = GameObject.Find("menu_bg").gameObject;
				MenuUtil.SetTrigger(menu_bg, null, "end");
				
				MenuUtil.SetBool(popupObject, null, "switch", false);
				SetWait(Seq, 100);
				SubSeq++;

			}
			break;
		case 3:
			Destroy(popupObject);
			popupObject = null;
			ChangeScreen("information");
			break;
		case 4:
			// Polls the popup's animator each frame until the change animation has settled, then
			// refills the popup and returns to step 1 to wait for another tap.
			GameObject obj = this.gameObject.transform.Find("login_master_get(Clone)").gameObject;
			AnimatorStateInfo stateInfo = obj.transform.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
			if(stateInfo.nameHash == Animator.StringToHash("Base Layer.login_master_get_change_idle"))
			{
				setMasterInfo(obj);
				MenuUtil.SetBool(popupObject, null, "change", false);
				SubSeq = 1;
			}
			break;
		}
	}

	/// <summary>
	/// Button handler shared by all screens; param identifies which button was pressed. Taps are
	/// ignored during a WAITE pause. Most params only advance from the idle step 1 to 2, so
	/// repeated taps cannot skip steps.
	/// </summary>
	private void selectCallback(int idx, int param)
	{
		if( Seq == LB_SEQ.WAITE )
		{
			return;
		}
		switch(param)
		{
		case -2:
			if(SubSeq == 1)
			{
				SubSeq++;	// 次へ
			}
			break;
		case 0:
			if(SubSeq == 1)
			{
				MenuUtil.SetBool(webObj, null, "switch", false);
				SetWait(Seq, 20);
				SubSeq++;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			}
			break;
		case 1:
			break;
		case 2:	// スタンプ次へ
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		case 3:	// ログインボーナスポップアップ
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			// The OK sound plays even when SubSeq is not 1.
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			break;
		case 4:
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		case 5:	// ランキング結果次へ
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		case 6:
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		case 7:
			if(SubSeq == 1)
			{
				SubSeq++;
			}
			break;
		}
	}

	/// <summary>
	/// Saves the return state and count and enters WAITE. Callers set SubSeq to the step wanted
	/// after the pause, since WAITE restores only Seq.
	/// </summary>
	private void SetWait(LB_SEQ nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = LB_SEQ.WAITE;
	}

	private void ChangeScreen(string tag)
	{
		// Screen changes are ignored during a WAITE pause. An unknown tag leaves the state
		// unchanged.
		if( Seq == LB_SEQ.WAITE )
		{
			return;
		}
		if(tag == "bonus_stemp")
		{
			if( SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle" )
			{
				// Plays the home voice loaded in Start when arriving from the title scene.
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(0, "voice_home");
			}

			Seq = LB_SEQ.BONUS_STAMP;
			SubSeq = 0;
		}
		else if(tag == "bonus_check")
		{
			Seq = LB_SEQ.BONUS_CHECK;
			SubSeq = 0;
		}
		else if(tag == "login_bonus_popup")
		{
			Seq = LB_SEQ.LB_POPUP;
			SubSeq = 0;
		}
		else if(tag == "information")
		{
			Seq = LB_SEQ.INFORMATION;
			SubSeq = 0;
		}
		else if(tag == "career_login_bonus_popup")
		{
			Seq = LB_SEQ.TOTAL_LB_POPUP;
			SubSeq = 0;
		}
		else if(tag == "ranking_result")
		{
			Seq = LB_SEQ.RANKING_RESULT_POPUP;
			SubSeq = 0;
		}
		else if(tag == "master_get")
		{
			Seq = LB_SEQ.MASTER_GET_POPUP;
			SubSeq = 0;
		}
		else if(tag == "go_to_home")
		{
			// When coming from the title scene, the loaded voice is released and the saved scene
			// name is cleared before leaving for the home menu.
			if( SingletonMonoBehaviour<RootViewController>.Instance.GetSaveSceneName() == "MpTitle" )
			{
				SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				SingletonMonoBehaviour<RootViewController>.Instance.SetSaveSceneName(null);
			}
						
			SingletonMonoBehaviour<GlobalParamObject>.Instance.toMenuScreen = (int)SUB_MENU.HOME_ROOT;
			SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpMenu", false);
			// END has no case in Update, so this component stops acting while the scene change
			// proceeds.
			Seq = LB_SEQ.END;
			SubSeq = 0;
		}
	}

	private void generateRankingResultRewardTable(GameObject table, List<SCAPI_Login._prizeData> prizeList)
	{

		// One reward row per prize, each with its label and a SimpleItemForMenu icon filled from
		// the prize data. An empty list still repositions the table.
		foreach (SCAPI_Login._prizeData prizeData in prizeList)
		{
			GameObject templateObj = UnityEngine.Resources.Load<GameObject>("menu/menu_login_bonus/login_ranking_reward_item");

			GameObject obj = NGUITools.AddChild(table, templateObj);

			obj.transform.FindChild("txt").GetComponent<UILabel>().text = prizeData.subject;

			GameObject bg_pos = obj.transform.Find("faceicon_pos").gameObject;
			GameObject prefab = Resources.Load("SimpleItemForMenu") as GameObject;
			GameObject itemObj = NGUITools.AddChild(bg_pos, prefab);
			SimpleItemForMenu itm = itemObj.GetComponent<SimpleItemForMenu>();
			itm.initItemWithRankingRewardInfo(prizeData);
		}

		table.GetComponent<UITable>().Reposition();

		return;
	}

}
