/*
 * Shows a scrolling grid of face icons for divers from the save data's get_diver_list that are
 * marked for the event gallery, driven by a per-frame sequence held in Seq and SubSeq. In SELECT,
 * SubSeq 0 builds the list from save data and the master diver table, starts the scroll list and
 * parks in WAIT; WAIT then returns to SELECT, where SubSeq 1 polls until the list is built. If
 * nothing was built, the ERROR sequence shows a one-button popup whose OK leads back to the menu.
 * Buttons report through selectCallback with a parameter: 0 for back, 10 plus the list index for
 * an icon, and the ERROR value for the popup OK.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using EvtaFen;

public class MenuEventGalleryView : MonoBehaviour {
/*----------------------------------------------------------------------------*/
// Define
/*----------------------------------------------------------------------------*/
	// Seq
    public enum G_SEQ {
		/// <summary>
		/// Values from ERROR up to WAIT-1 double as error-popup button parameters; selectCallback
		/// turns param minus ERROR into ErrorSelect.
		/// </summary>
		ERROR	= -10,

        WAIT = -1,

        SELECT = 0,
		DIVER_ST = 10,

		/// <summary>
		/// Update has no case for END or DIVER_ST, so once ChangeScreen sets END, this view stops
		/// running sequences.
		/// </summary>
		END = 99999
    }

	public enum ERROR_ID {
		NONE = 0,
		NO_DIVER,
	}
/*----------------------------------------------------------------------------*/
// Variable
/*----------------------------------------------------------------------------*/
	// SEQ管理変数
	private int Seq;
	/// <summary>
	/// Sequence to resume when the WAIT counter runs out; set by SetWait.
	/// </summary>
	private int BackSeq;
	/// <summary>
	/// Step inside the current sequence: for SELECT, 0 builds the list and 1 polls; for ERROR, 0
	/// builds the popup, 1 awaits OK and 2 applies the choice.
	/// </summary>
	private int SubSeq;
	private int WaitCount;

	// アイコン
	private GameObject faceIcon = null;

	// 図鑑NO別リストプレハブ差格納
	private List<GameObject> divers = new List<GameObject>();

	// 表示位置
	int grid_x = 5;
	/// <summary>
	/// Grid layout in list-local units: grid_x icons per row, grid_dx and grid_dy as column and row
	/// spacing (rows go downward), grid_sx and grid_sy as the first icon's position; see listPos.
	/// </summary>
	float grid_dx = 120f;
	float grid_dy = -150f;
	float grid_sx = -256f;
	float grid_sy = -80f;

	// 図鑑リスト内容
	public class GalleryInfo
	{
		public int diverID = -1;	// ダイバーID
		public int orderNO = -1;	// イベント図鑑NO
	}

	// ソート用
	private List<GalleryInfo> gallery_lists = new List<GalleryInfo>();

	// 図鑑リスト用
	private List<int> get_diver_list = new List<int>();
	/// <summary>
	/// Count of icons created so far, which is also the index of the next icon
	/// callbackCreateGalleryList builds; tested against zero to detect an empty gallery.
	/// </summary>
	private int galleryCount = 0;

	// エラーポップアップ
	private int ErrorID = 0;
	private int ErrorSelect = 0;
	
	// エラーポップ関連
	private System.Action actionButton0 = null;
	/// <summary>
	/// Popup actions chosen in InitErrorPopup and run by UpdateErrorPopup for ErrorSelect 0 and 1;
	/// reset to null on each popup build.
	/// </summary>
	private System.Action actionButton1 = null;
	
/*----------------------------------------------------------------------------*/
// Scroll
/*----------------------------------------------------------------------------*/
	[SerializeField] private UIScrollView scrollView;
	[SerializeField] private GameObject   container;
	[SerializeField] private UIWidget     widget;
	private ScrollViewController		  scrollViewController;
/*----------------------------------------------------------------------------*/
// Initial
/*----------------------------------------------------------------------------*/
	void Awake()
	{
		// Init Seq
        Seq = 0;
		SubSeq = 0;
		WaitCount = 0;

		galleryCount = 0;
	}
	
	void Start()
	{
		// アイコン読み込み
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		
		// イベント読み込み
		Seq = 0;
	}
	
	void Update()
	{
        switch (Seq) {
		case (int)G_SEQ.ERROR:
			UpdateErrorPopup();
			break;
        case (int)G_SEQ.WAIT:
            // Pre-decrement means a count of 30 leaves WAIT after 31 frames, when the counter
            // reaches -1.
            if ((WaitCount -= 1) < 0) {
                Seq = BackSeq;
                WaitCount = 0;
            }
            break;
        case (int)G_SEQ.SELECT:
            UpdateEventGallerySelect();
            break;
        }
	}

	// エラー処理
	private void callErrorPopup( int error_id )
	{
		// Only records the error and switches sequence; the popup is built on the next Update
		// through UpdateErrorPopup at SubSeq 0.
		ErrorID = error_id;
		Seq = (int)G_SEQ.ERROR;
		SubSeq = 0;
		ErrorSelect = 0;
	}

	// エラーポップアップ
	private void InitErrorPopup()
	{
		GameObject obj = null;
		string text;
		ButtonObject btn;

		// The three switches on ErrorID find the popup, fill its text and action, then wire its OK
		// button; each handles only NO_DIVER.
		switch( ErrorID ) {
		case (int)ERROR_ID.NO_DIVER:
			Menu.MenuSubRoot.OpenPopup(4, null, false);
			// Looks up the popup instance by its clone name under the same parent as this view.
			obj = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;
			break;
		}
		
		actionButton0 = null;
		actionButton1 = null;
		
		switch( ErrorID ) {
		case (int)ERROR_ID.NO_DIVER:
			MenuUtil.LabelText( obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mo_egv_no_diver_title"), false );
			text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mo_egv_no_diver_txt") );
			MenuUtil.LabelText( obj, "pos/txt", text, false );
			actionButton0 = delegate() {
				ChangeScreen("back_to_menu");
			};
			break;
		}
		
		switch( ErrorID ) {
		case (int)ERROR_ID.NO_DIVER:
			btn = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
			if (btn != null) {
				// Passing ERROR as the parameter routes the tap into selectCallback's error
				// branch, giving ErrorSelect 0 and so actionButton0.
				btn.callBackParam = (int)G_SEQ.ERROR;
				btn.callBack = selectCallback;
				btn.enableBack();
			}
			break;
		}
		
		// Moves to SubSeq 1, where UpdateErrorPopup idles until selectCallback advances it to 2.
		++SubSeq;
	}

	// エラーポップアップ更新
	void UpdateErrorPopup()
	{
		switch(SubSeq) {
		// Menu input stays locked from popup creation until the choice is applied in case 2.
		case 0: Menu.Instance.IsLock = true; InitErrorPopup(); break;
		case 1: break;
		case 2:
			Menu.Instance.IsLock = false;
			switch(ErrorSelect) {
			case 0: if (actionButton0 != null) { actionButton0();} break;
			case 1: if (actionButton1 != null) { actionButton1();} break;
			}
			break;
		}
	}
	
	// 図鑑リスト初期化
	private void InitEventGallerySelect()
	{
		// variable表示
		GameObject	 back	  = this.gameObject;
		GameObject scrollView = back.transform.Find( "scroll_offset/scroll" ).gameObject;
		ButtonObject btn			= back.transform.Find( "btn_back" ).GetComponent<ButtonObject>();

		if (btn != null) {
			// Parameter 0 marks the back button; icons use 10 and up, so the two never collide in
			// selectCallback.
			btn.callBackParam = 0;
			btn.callBack = selectCallback;
			btn.callBackTap = selectCallbackTap;
			btn.enableBack();
		}
		MenuUtil.LabelText( this.gameObject, "title/title_bg/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_event_gallary"), false );
		
		// ivmapのダイバー
		this.get_diver_list.Clear();
		// get_diver_list has to be empty before this call, because setGalleryList uses it to skip
		// divers already taken.
		this.setGalleryList();

		// diver_listをソート
		this.get_diver_list.Sort((int a, int b) => this.compareDiverID(a, b));

		ScrollViewController sv = scrollView.GetComponent<ScrollViewController>();
		sv.firstSetNum = 20;	// 最初に数を作っておく
		
		int createNum = gallery_lists.Count;
		galleryCount = 0;
		if (createNum>0) {
			// Creation goes through callbackCreateGalleryList once per item, with listPos
			// supplying positions; with no entries nothing is requested and galleryCount stays 0.
			sv.CreateListStart(container, createNum, callbackCreateGalleryList, listPos);
		}
		scrollViewController = sv;
		
		// ダイバリスト（横）
		GameObject obj = GameObject.Find("menu_sub_root/scroll_side");
		if (obj != null) {
			DiverProfileScroller ctr = obj.GetComponent<DiverProfileScroller>();
			ctr.CreateList( this.get_diver_list, null );
		}

		// 待機
		this.SetWait((int)this.Seq, 30);
		++this.SubSeq;
	}
	
	// 位置計算
	private Vector3 listPos(int num)
	{
		// Example: num 7 with 5 per row gives column 2, row 1, so (2*120-256, 1*-150-80) = (-16,
		// -230).
		int x = num%grid_x;
		int u = num/grid_x;
		return new Vector3((float)x*grid_dx+grid_sx, (float)u*grid_dy+grid_sy, 0.0f);
	}

	// リスト作成
	private void setGalleryList()
	{
		this.gallery_lists.Clear();
		
		int sizeL = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.Count;
		// Refreshes and sorts the save's get_diver_list before it is scanned below.
		SaveData.UpdateGetDiverList();
		SaveData.SortGetDiverList();
		
		// Runs once per master-table entry, and each pass adds at most one diver: the first save
		// entry with gallary_type 1, a positive gallary_order_no and not yet added. Example: save
		// list [5, 8] with both qualifying adds 5 on pass 0 and 8 on pass 1; later passes find
		// nothing and add nothing.
		for (int i = 0; i < sizeL; ++i) {
			int diverID = -1;
			int orderNO = -1;
			
			for (int index = 0; index < SaveData.Data.get_diver_list.Count; ++index) {
				int sd_diverID = SaveData.Data.get_diver_list[index];
				
				// Save entries missing from the master table are skipped.
				if (SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey(sd_diverID)) {
					DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[sd_diverID];
					
					// 選択中のガシャダイバー種別に応じて
					if( data.gallary_type == 1 
							&& 0<data.gallary_order_no
							&& !get_diver_list.Contains(sd_diverID) ) {

						orderNO = data.gallary_order_no;
						diverID = sd_diverID;
						break;
					}
				}
			}
			
			// orderNO stays -1 when the scan found no candidate, so that pass adds nothing.
			if( 0<orderNO ) {
				GalleryInfo gi = new GalleryInfo();
				gi.orderNO = orderNO;
				gi.diverID = diverID;

				gallery_lists.Add( gi );
				get_diver_list.Add( diverID );
			}
		}
	}

	// スクロール用リストコールバック
	GameObject callbackCreateGalleryList(GameObject parent, int index)
	{
		// The index argument is not used; items come from galleryCount, so entries are consumed in
		// call order and galleryCount ends as the number built.
		GameObject obj = setDiver(parent, listPos(galleryCount), get_diver_list[galleryCount], galleryCount, gallery_lists[galleryCount].orderNO, 10);
		divers.Add(obj);
		galleryCount ++;
		return obj;
	}

	// ダイバー一覧解除
	private void releaseDiverList()
	{
		for( int i=0; i<this.divers.Count; ++i ) {
			UnityEngine.Object.Destroy( this.divers[i] );
		}
		this.divers.Clear();
		
		this.get_diver_list.Clear();
	}

	// ダイバー表示
	private GameObject setDiver( GameObject listView, Vector3 pos, int diverID, int index, int orderNo, int offsetIndex )
	{
		GameObject work = NGUITools.AddChild(listView, faceIcon);
		
		MenuFaceIcon faceIconCont = work.GetComponent<MenuFaceIcon>();
		ButtonObject btn          = work.GetComponent<ButtonObject>();
		if (btn != null) {
			// 10 + index lets selectCallback tell icons (param >= 10) from the back button (0) and
			// recover the list index by subtracting 10.
			btn.callBackParam = offsetIndex + index;
			btn.callBack = selectCallback;
			btn.callBackTap = selectCallbackTap;
		}
		
		faceIconCont.Position(pos);
		faceIconCont.SetFaceIconDiverID(diverID);
		faceIconCont.SetActiveUse(false);
		faceIconCont.SetActiveNotUse(false);
		faceIconCont.DisableSubject();
		
		// Grows the content widget to reach the latest icon's row plus half a row spacing; for
		// pos.y -230 that is 230 + 75 = 305 high, then the scrollbars are refreshed.
		int h = Mathf.Abs((int)pos.y);
		int o = Mathf.Abs((int)this.grid_dy)/2;
		this.widget.SetDimensions(600, h+o);
		this.scrollView.UpdateScrollbars(true);
		
		return work;
	}

	// 図鑑リスト表示
	private void UpdateEventGallerySelect()
	{
		switch (SubSeq) {
		case 0: InitEventGallerySelect(); break;
		case 1:
			// The NO_DIVER popup is raised only once the controller reports creation complete;
			// until then the scrollbars are refreshed each frame.
			if ((scrollViewController != null) && (scrollViewController.IsMakeListComplete())) {
				if (galleryCount == 0) {
					callErrorPopup( (int)ERROR_ID.NO_DIVER );
				}
			}
			else {
				this.scrollView.UpdateScrollbars(true);
			}
			break;
		}
	}
	
/*----------------------------------------------------------------------------*/
// Event
/*----------------------------------------------------------------------------*/
	void selectCallback(int idx, int param)
	{
		// Taps during WAIT are ignored, including the frames right after the list build or the
		// popup close.
		if (Seq == (int)G_SEQ.WAIT) return;
		
		// Range -10 to -2 is the popup; ErrorSelect = param + 10, so the OK button's -10 gives 0.
		// Accepted only while the popup awaits input (SubSeq 1).
		if ((param >= (int)G_SEQ.ERROR) && (param < (int)G_SEQ.WAIT)) {
			if (SubSeq == 1) {
				ErrorSelect = param - (int)G_SEQ.ERROR;
				Menu.MenuSubRoot.ClosePopup();
				// After 20 frames of WAIT the ERROR sequence resumes at SubSeq 2, which runs the
				// chosen action.
				SetWait(this.Seq, 20);
				SubSeq ++;
				
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
			}
		}
		else if( (param >= 0) && (param < 99999) ) {
			switch( SubSeq) {
			case 1:
				if (param == 0) {
					// 戻る
					ChangeScreen("back_to_menu");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
				else if ((param >= 10) && (param < 99999)) {
					int index = param - 10;
					// index comes from the icon's callBackParam and addresses the sorted
					// get_diver_list.
					if (get_diver_list[index] != -1) {
						// Profile表示
						Menu.MenuSubRoot.OpenProfileDiverID( get_diver_list[index], true, null, false );
					}
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
				break;
			}
		}
	}
	
	void selectCallbackTap(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())	return;
		if (Seq == (int)G_SEQ.WAIT) return;
	}
	
/*----------------------------------------------------------------------------*/
// etc
/*----------------------------------------------------------------------------*/
    void SetWait(int nextSeq, int Count)
    {
		// Update's WAIT case counts this down and then restores nextSeq.
		this.WaitCount = Count;
		this.BackSeq = nextSeq;
        this.Seq = (int)G_SEQ.WAIT;
    }

    void ChangeScreen(string tag)
    {
        // Ignored during WAIT; leaving for the menu sets END, so Update stops running sequences
        // here.
        if (Seq == (int)G_SEQ.WAIT) return;

        switch (tag) {
		case "back_to_menu":
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
			Seq = (int)G_SEQ.END;
			SubSeq = 0;
			break;
		}
    }

	/*------------------------------------------------------------*/
	//  比較
	/*------------------------------------------------------------*/
	private int compareDiverID(int a, int b) {
		return a-b;
	}
}
