/*
 * Shows a scrollable gallery of face icons built from the diver table. setGalleryList keeps
 * entries with gallery type 0 and a positive order number, stores -1 for ones missing from the
 * saved list, and fills gallery_lists and get_diver_list in the same order. ScrollViewController
 * then creates icons through callbackCreateGalleryList, which places each one on a 5-column grid
 * and stretches the scroll widget. Update runs a Seq/SubSeq machine: initialise once, wait 31
 * frames, then refresh scrollbars every frame while selectCallback handles the back button and
 * icon presses.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuGalleryView : MonoBehaviour {

	

	// ==================================================================
	// const
	// ==================================================================


	public enum G_SEQ : int {
		ERROR = -2,
		WAITE = -1,

		SELECT = 0,
		DIVER_ST = 10,
		
		END = 99999,
		
	}
	/// <summary>
	/// diverID is -1 for an entry missing from the saved list; orderNO is the table's gallery
	/// number shown on the icon.
	/// </summary>
	public class GalleryInfo{
		public int diverID = -1;
		public int orderNO = -1;
	}
	
	
	


	// ==================================================================
	// instance
	// ==================================================================


	// ==================================================================
	// member param
	// ==================================================================

	int Seq = 0;
	int BackSeq = 0;
	int SubSeq = 0;
	int WaitCount = 0;
	
	GameObject faceIcon;
	int galleryCount=0;
	
	
	/// <summary>
	/// Five columns 120 apart, rows 150 lower each, starting at (-256, -80).
	/// </summary>
	int grid_x = (int)5;
	float grid_dx = (float)120;
	float grid_dy = (float)-150;
	float grid_sx = (float)-256;
	float grid_sy = (float)(-80);
	
	
	[SerializeField]
	UIScrollView scrollView;
	//gridObj
	[SerializeField]
	GameObject	container;
	[SerializeField]
	UIWidget	widget;	
	
	List<GameObject> divers = new List<GameObject>();
	/// <summary>
	/// Parallel to gallery_lists by index; selectCallback reads it with the pressed icon's slot,
	/// and the side profile scroller receives it too.
	/// </summary>
	List<int> get_diver_list = new List<int>();
    List<GalleryInfo> gallery_lists = new List<GalleryInfo>();
	
	


	// ==================================================================
	// mono behavior
	// ==================================================================

	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		galleryCount = 0;
	}

	// Use this for initialization
	void Start () {
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;
		Seq = (int)G_SEQ.SELECT;
	}

	// Update is called once per frame
	void Update () {
		switch(Seq) {
		case (int)G_SEQ.WAITE:
			if((--WaitCount) < 0) {
				Seq = BackSeq;
				WaitCount = 0;
			}
			break;

		case (int)G_SEQ.ERROR:
			break;

		case (int)G_SEQ.SELECT:
			UpdateGallerySelect();
			break;
		}
	}

	// ==================================================================
	// private func
	// ==================================================================

	// ==================================================================
	// GallerySelect
	// ==================================================================

	void InitGallerySelect()
	{
		GameObject root = this.gameObject;
		GameObject scroll;
		
		scroll = root.transform.Find("scroll_offset/scroll").gameObject;
		
		ButtonObject btn_back = root.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(btn_back != null) {
			btn_back.callBackParam = 0;
			btn_back.callBack = selectCallback;
			btn_back.callBackTap = selectCallbackTap;
			btn_back.enableBack();
		}
		
		MenuUtil.LabelText(this.gameObject, "title/title_bg/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "ms_title_gallary"));
	
		// Cleared and galleryCount reset before refilling, because icon creation walks
		// gallery_lists by that counter.
		get_diver_list.Clear ();
		ScrollViewController	scrollViewController = scroll.GetComponent<ScrollViewController>();
		scrollViewController.firstSetNum = 20;//素材一回に学習用に設定
		galleryCount = 0;
		setGalleryList();	
		int listNum = gallery_lists.Count;
		if( listNum > 0){
			// No list is created when no entry qualifies.
			scrollViewController.CreateListStart(container, listNum, callbackCreateGalleryList, this.listPos);
		}
		
		// The side scroller gets the same IDs, -1 entries included.
		GameObject menu_sub_root = GameObject.Find ("menu_sub_root/scroll_side");
		if (menu_sub_root != null) {
			DiverProfileScroller diverList = menu_sub_root.GetComponent<DiverProfileScroller> ();
			diverList.CreateList (get_diver_list,null);
		}
		
		SetWait((int)G_SEQ.SELECT, 30);

		++SubSeq;
	}
	void setGalleryList(){
        gallery_lists.Clear();
		// Runs before the saved list is read below.
		SaveData.UpdateGetDiverList();
		foreach (KeyValuePair<int, DiversData.DiverData> pair in SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets)
		{
			int diverID = pair.Key;
			int num = -1;
			var diverData = pair.Value;
			if (diverData == null)	{continue;}
	
			// Slots follow the enumeration order of DiverSets, not the order number; that number
			// is only displayed.
			if(diverData.gallary_type == 0 && diverData.gallary_order_no >0){
				num = diverData.gallary_order_no;
				// List<int>.Find returns 0 when nothing matches, so a diver missing from the saved
				// list is stored as -1 but still takes a slot.
				if(SaveData.Data.get_diver_list.Find(x => x == diverID) == 0){
					diverID = -1;
				}
                if (num > 0)
                {
                    GalleryInfo info = new GalleryInfo();
                    info.orderNO = num;
                    info.diverID = diverID;
                    gallery_lists.Add(info);
                    get_diver_list.Add(diverID);
                }
			}
		}	
			
	}
	// dive List生成
	Vector3 listPos(int num)
	{
		int x, y;
		Vector3 pos = new Vector3();

		// Slot 7: x = 7 % 5 = 2, y = 1, giving (2*120 - 256, 1*-150 - 80) = (-16, -230).
		x = num % grid_x;		// 横
		y = num / grid_x;		// 縦

		pos.Set((x * grid_dx) + grid_sx, (y * grid_dy) + grid_sy, 0.0f);

		return pos;
	}
	
	GameObject callbackCreateGalleryList(GameObject parent, int index){
		
		// The index argument is unused; galleryCount advances on each call, so icons must be
		// created once per entry in list order.
		GameObject obj = setDiver(parent,listPos(galleryCount), gallery_lists[galleryCount].diverID, galleryCount,gallery_lists[galleryCount].orderNO,10);
		divers.Add(obj);
		galleryCount++;
		return obj;
	}
	
	void releaseDiverList()
	{
		for(int i = 0; i < divers.Count; ++i) {
			Object.Destroy(divers[i]);
		}
		divers.Clear();
		get_diver_list.Clear();
	}
	
	//dive f生成
	GameObject setDiver(GameObject listView,  Vector3 pos, int diverID, int index,int orderNo, int offsetIndex)
	{
	
		GameObject addObject = NGUITools.AddChild(listView, faceIcon);
		
		MenuFaceIcon faceScript = addObject.GetComponent<MenuFaceIcon>();
		ButtonObject faceButton = addObject.GetComponent<ButtonObject>();
		
		
		if(faceButton != null) {
			// Icons send 10 + slot index, keeping 0 for the back button; selectCallback subtracts
			// 10.
			faceButton.callBackParam = offsetIndex + index;
			faceButton.callBack = selectCallback;
			faceButton.callBackTap = selectCallbackTap;	
		}
		
		faceScript.Position(pos);
		faceScript.SetFaceIconDiverID(diverID);
		faceScript.SetActiveUse(false);
		faceScript.SetActiveNotUse(false);
		faceScript.SetGalleryNumber(orderNo);
		// Height follows the newest icon's row: slot 7 at y -230 gives 230 + 75 = 305, half a row
		// past it.
		int wwidth = System.Math.Abs((int)pos.y);
		int margin = (System.Math.Abs((int)grid_dy)) / 2;
		widget.SetDimensions(600, wwidth+margin );
		scrollView.UpdateScrollbars(true);
		return addObject;
	}
	
	// update
	void UpdateGallerySelect()
	{
		switch(SubSeq) {
		case 0:
			InitGallerySelect();
			break;

		case 1:
			// Scrollbars are refreshed every idle frame.
			scrollView.UpdateScrollbars(true);
			break;
		}
	}
	void selectCallback(int idx, int param)
	{
		// Ignored during the wait; other presses count only at SubSeq 1.
		if(Seq == (int)G_SEQ.WAITE) return;

		if(param == (int)G_SEQ.ERROR) {
			if(SubSeq == 1) {
				++SubSeq;
			}
		}
		else if(param >= 0 && param < 99999) {
			if(SubSeq == 1) {
				if(param == 0) {
					ChangeScreen("back_to_menu");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				}
				else if(param >= 10 && param < 99999) {
					int sel = param - 10;
					
					//for获得ダイバー
					if(get_diver_list[sel] != -1){
					        // Entries stored as -1 play the sound but open no profile.
					        Menu.MenuSubRoot.OpenProfileDiverID(get_diver_list[sel],true); 
					}
					
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);	// 項目を選択したときの音が無いみたいだったので、ここで良いかと
				}
			}
		}
	}
	
	void selectCallbackTap(int idx, int param)
	{
		if(Menu.MenuSubRoot.IsMoveMenu() == true || Menu.MenuSubRoot.IsPopupActive()) 
		{//メニュー画面遷移中、ポップアップ表示中はタップ処理を行わない
			return;
		}

		if(Seq == (int)G_SEQ.WAITE) {
			return;
		}
	}

	// ==================================================================
	// subroutine
	// ==================================================================

	void SetWait(int nextSeq, int Count)
	{
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)G_SEQ.WAITE;
	}

	void ChangeScreen(string tag)
	{
		if(Seq == (int)G_SEQ.WAITE) return;

		if(tag == "back_to_menu") {
			// END has no case in Update, so per-frame work stops after leaving.
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
			Seq = (int)G_SEQ.END;
			SubSeq = 0;
		} 
	}

	// ==================================================================

}
