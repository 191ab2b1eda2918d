/*
 * Drives the campaign serial-code screen as a per-frame state machine. Seq picks the phase and
 * SubSeq the step within it; each phase's Init method runs at SubSeq 0 and then bumps SubSeq. The
 * screen first requests the event list and turns each returned event into an EventInfo row with
 * its own code input, then idles in SELECT until a row's button is pressed. That press sends the
 * row's typed code with the event's master id. Every outcome, success included, goes through the
 * shared one-button popup, whose dismissal restores the Seq and SubSeq saved by callErrorPopup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuCampaignRoot : MonoBehaviour {

	/// <summary>
	/// Phase values are stored in Seq as plain ints. CAMPAIGN_ST and END have no case in Update, so
	/// reaching END leaves the screen doing nothing each frame.
	/// </summary>
	public enum C_SEQ{
		ERROR_POPUP	= -2,
		WAITE = -1,
		SC_CHECK = 0,
		SELECT,
		CAMPAIGN_ST = 10,
		SEND_CODE	= 10000,
		END	= 99999
	}

	private int Seq;
	/// <summary>
	/// Phase that WAITE returns to once WaitCount runs out; only SetWait sets it.
	/// </summary>
	private int BackSeq = 0;
	/// <summary>
	/// Step within the current phase. Every phase change resets it to 0 so the phase's Init runs on
	/// the next frame, and 1 is the idle step that selectCallback requires before acting on a
	/// button.
	/// </summary>
	private int SubSeq = 0;
	
	/// <summary>
	/// Row layout in the scroll: row n sits at y = grid_sy + n * grid_dy, so rows land at 160,
	/// -160, -480 and so on, all at x = grid_sx.
	/// </summary>
	private float grid_sx = 0f;
	private float grid_sy = 160f;
	private float grid_dy = -320f;
	
	private int WaitCount = 0;
	
	private GameObject campainObj = null;
	/// <summary>
	/// One campaign row: the server fields copied in UpdateSCCheck, plus the row object and its
	/// InputObject, which setEvent fills in so selectCallback can later read the typed code by list
	/// index.
	/// </summary>
	public	class	EventInfo {
		public	int master_id;
		public	int	limit_count;
		public	string title;
		public	double	end_at;
		public	string	banner_url;
		public	GameObject obj = null;
		public	InputObject input = null;
	};
	private List<EventInfo> eventList = new List<EventInfo>();
	
	private int selectEventIndex = 0;
	
	/// <summary>
	/// Picks the popup text in InitErrorPopup; SEND_OK reports success but shares the error popup
	/// path.
	/// </summary>
	private enum ERROR_ID
	{
		NONE = 0,
		NETWORK_ERROR = 1,
		SEND_OK = 2,
		NO_EVENT_CODE = 3,
		CODE_EMPTY = 4,
		NO_EVENT = 5,
		REGISTED_EVENT = 6
	};
	
	private int ErrorID = 0;
	/// <summary>
	/// Seq and SubSeq that UpdateErrorPopup restores after the popup is dismissed, as recorded by
	/// callErrorPopup.
	/// </summary>
	private int ErrorPopupNextSeq = (int)C_SEQ.ERROR_POPUP;
	private int ErrorPopupNextSubSeq = 0;

	// Use this for initialization
	void Awake()
	{
		// The row prefab is loaded once here and instanced once per event by setEvent.
		campainObj = Resources.Load( "menu/menu_option/option_campaign_list" ) as GameObject;
		
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
		
		eventList.Clear();
	}
	
	void Start ()
	{
		Seq = 0;
		
		selectEventIndex = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch ((C_SEQ)Seq)
		{
			// 指定時間ウエイト
			case C_SEQ.WAITE:{
				// WaitCount is decremented before the test, so a count of N holds this phase for N
				// + 1 frames; SetWait with 30 waits 31 frames.
				if(--WaitCount < 0){Seq = BackSeq; WaitCount = 0;}
				
			}break;
			
			case C_SEQ.ERROR_POPUP:{
				UpdateErrorPopup();
			}break;

			// SEREALCODE対応チェック 
			case C_SEQ.SC_CHECK:{
				UpdateSCCheck();
			}break;

			// キャンペーン選択 
			case C_SEQ.SELECT:{
				UpdateCampaignSelect();
			}break;

			// 引換コード送信
			case C_SEQ.SEND_CODE:{
				UpdateSendCode();
			}break;
			
		}
	}
	
	//==========================================================================
	//コード有効性チェック
	
	private void	InitSCCheck()
	{
		GameObject root = this.gameObject;
		
		// リターン 
		ButtonObject b = root.transform.Find("btn_back").GetComponent<ButtonObject>();
    	if(b != null)
		{
			// Param 1 is the back action in selectCallback. It already works while the list
			// request is pending, because SubSeq is 1 from then on.
			b.callBackParam = 1;
			b.callBack = this.selectCallback;
			b.enableBack();
		}

		// Clearing before the request keeps rows from an earlier pass from being appended twice
		// when the list is refilled.
		eventList.Clear();
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_LIST);
		
		SubSeq++;
	}
	
	private void	UpdateSCCheck()
	{
		switch(SubSeq){
      case 0:{
				InitSCCheck();
      }break;
			
			// サーバ待ち 
      case 1:{
				// Polled every frame until the client is idle; the list is read only when the
				// connection is active and RESULT is 1.
				if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
					} else
					if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive && SCAPI_EventList.Data.RESULT == 1) {
						foreach(SCAPI_EventList._SERIAL_CODE_EVENTS data in SCAPI_EventList.Data.SERIAL_CODE_EVENTS)
						{
							EventInfo info = new EventInfo();
							
							info.master_id = data.serial_master_id;
							info.title = data.event_title;
							info.limit_count = data.regist_limit_count;
							info.end_at = data.end_at;
							info.banner_url =  data.banner_url;
							
							eventList.Add(info);
						}
						
						// With no events, the popup's next state is SELECT at step 1.
						// InitCampaignSelect is therefore skipped, and only the back button
						// remains usable.
						if(eventList.Count > 0) {
							ChangeScreen("select");
						} else {
							callErrorPopup(ERROR_ID.NO_EVENT, 1, 1);
						}
					}
				}
      }break;
		}
	}
	
	private	void	InitCampaignSelect()
	{
		GameObject root = this.gameObject;

		GameObject scroll = root.transform.Find("scroll_offset/scroll").gameObject;
		
		int index = 0;
		
		// Rows are numbered in list order, so a row's button param 10 + index maps straight back
		// to eventList[index].
		foreach(EventInfo info in eventList) {
			setEvent(scroll, info, index, 10);
			
			index++;
		}

		GameObject obj = NGUITools.AddChild(scroll,Resources.Load( "menu/menu_option/option_campaign_notice" ) as GameObject);
		// The notice sits half a row below the last event. With two events, index ends at 2 and y
		// = 160 - 640 + 160 = -320, which is 160 below the second row at -160.
		obj.transform.localPosition = new UnityEngine.Vector3(grid_sx,grid_sy + index * grid_dy - grid_dy / 2.0f,0f);
		MenuUtil.LabelText(obj, "title", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_present_notice_title"), false);
		MenuUtil.LabelText(obj, "GameObject/notice_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_present_notice"), false);
		
		// Entering SELECT goes through a 30-frame wait, and the SubSeq++ after it leaves SELECT at
		// step 1. UpdateCampaignSelect then does nothing further, and buttons start answering once
		// the wait ends.
		SetWait((int)C_SEQ.SELECT, 30);
		
		SubSeq++;
	}
	
	private	void	setEvent(GameObject parent,EventInfo info,int index,int offset)
	{
		GameObject obj = NGUITools.AddChild(parent,campainObj);
		
		ButtonObject b = obj.transform.Find("btn_ok").GetComponent<ButtonObject>();
    	if(b != null){
			// The OK button and the input share the param offset + index; with offset 10, the
			// third event gets 12.
			b.callBackParam = offset + index;
			b.callBack = this.selectCallback;
		}

		MenuUtil.LabelText(obj,"title",info.title, false);
		
		MenuUtil.LabelText(obj,"time_limit", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_span"), SingletonMonoBehaviour<ServerClient>.Instance.GetTimeString((long)info.end_at)), false);
		
		MenuUtil.LabelText(obj,"txt_02", string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_present_max"), info.limit_count), false);

		// The banner texture is requested only when the server gave a URL.
		if(info.banner_url != null) {
	    SingletonMonoBehaviour<WebFileManager>.Instance.Texture(obj, "banner", info.banner_url, WebFileManager.TYPE.BANNER);
		}
		
		UnityEngine.Vector3 pos = obj.transform.localPosition;
	  pos.x = grid_sx;
	  pos.y = grid_sy + index*grid_dy;
    obj.transform.localPosition = pos;
		
		// 入力欄 
		GameObject input = obj.transform.Find("input/input_txt").gameObject;
    InputObject in_text = input.GetComponent<InputObject>();
		// Input is limited to 10 characters on an ASCII-capable keyboard and starts empty, so the
		// label is cleared to match.
		in_text.MaxText = 10;
		in_text.keyboardType = TouchScreenKeyboardType.ASCIICapable;
		in_text.InputString = string.Empty;
		in_text.callBack = this.callbackInput;
		in_text.callBackParam = offset + index;
		UILabel label = input.GetComponent<UILabel>();
    	if( label != null )
		{
			label.text = in_text.InputString;
		}

		info.input = in_text;
		info.obj = obj;
	}
	
	private	void	UpdateCampaignSelect()
	{
		switch(SubSeq){
      case 0:  InitCampaignSelect();  break;
		}
	}
	
	//==========================================================================
	// シリアルコード送信 
	
	private void InitSendCode()
	{
		// selectCallback set selectEventIndex from the pressed row, so the code comes from that
		// row's own input.
		EventInfo info = eventList[selectEventIndex];
		// The typed text passes through ServerClient.RequestString and is then URL-escaped before
		// being sent with the event's master id.
		string code = WWW.EscapeURL(ServerClient.RequestString(info.input.InputString));
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_REGIST,info.master_id,code);
		
		// Step 1 polls for the reply in WaitSendCode.
		SubSeq++;
	}
	
	private void WaitSendCode()
	{
		if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
			if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
						callErrorPopup(ERROR_ID.NETWORK_ERROR, 1, 1);
			} else
			if(SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive) {
					// Each popup here returns to SELECT at step 1, so after these outcomes the
					// user is back at the same list, which is not rebuilt.
					switch(SCAPI_EventRegist.Data.RESULT){
						// 引き換え成功 
						case 1:{
						callErrorPopup(ERROR_ID.SEND_OK, 1, 1);
						}break;
						
						// 入力エラー避暑コードが間違ってる 
						case -7001:
						case -9112:{
							callErrorPopup(ERROR_ID.NO_EVENT_CODE, 1, 1);
						}break;
						
						// 入力エラー 申し込みに失敗してるけど表示しないとヤバい 
						// ランキング募集終了 or すでに応募したコード 
						case -7004:
						case -7003:{
							callErrorPopup(ERROR_ID.REGISTED_EVENT, 1, 1);
						}break;
					}			
			}
		}
	}
	
	private void UpdateSendCode()
	{
		switch(SubSeq){
      case 0:  InitSendCode();  break;

			case 1: WaitSendCode(); break;
		}
	}
	
	//==========================================================================
	// エラーポップアップ
	
	private void InitErrorPopup()
	{
		// Popup kind 4 is opened through the menu root, then found by its clone name under this
		// object's parent, so it must exist there once OpenPopup returns.
		Menu.MenuSubRoot.OpenPopup(4,null,false);
        UnityEngine.GameObject obj = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

        ButtonObject b = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
    	if(b != null)
		{
			// The OK button reports ERROR_POPUP as its param, which selectCallback treats as
			// dismissal.
			b.callBackParam = (int)C_SEQ.ERROR_POPUP;
			b.callBack = this.selectCallback;
			b.enableBack();
		}

		switch(ErrorID){
			case (int)ERROR_ID.SEND_OK:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_ok"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_ok_info"), false);
				}break;
			case (int)ERROR_ID.NO_EVENT:{
						MenuUtil.LabelText(obj, "pos/title_txt", string.Empty, false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_not_camp"), false);
				}break;

			case (int)ERROR_ID.NO_EVENT_CODE:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error_code"), false);
				}break;
				
			// An empty code shows the same text as a wrong code.
			case (int)ERROR_ID.CODE_EMPTY:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error_code"), false);
				}break;
				
			case (int)ERROR_ID.REGISTED_EVENT:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error_regist"), false);
				}break;

			// NETWORK_ERROR and any unlisted ErrorID fall back to the network message.
			case (int)ERROR_ID.NETWORK_ERROR:
			default:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","cr_error_net"), false);
				}break;
		}
		
		// Step 1 waits for the OK press; selectCallback closes the popup and moves to step 2,
		// where the saved next state is applied.
		SubSeq++;
	}
	
	private void	UpdateErrorPopup()
	{
		switch(SubSeq){
      case 0:{
				InitErrorPopup();
      }break;
			
			case 1:break;
			
			case 2:{
				Seq = ErrorPopupNextSeq;
				SubSeq = ErrorPopupNextSubSeq;
			}break;
		}
	}
	
	private	void	callErrorPopup(ERROR_ID error_id,int next_seq,int next_subseq)
	{
		// Records which text to show and where to go afterwards, then enters ERROR_POPUP at step 0
		// so InitErrorPopup runs on the next frame; next_seq 1 is SELECT.
		ErrorID = (int)error_id;
				
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		
		Seq = (int)C_SEQ.ERROR_POPUP;
		SubSeq	= 0;
	}
	
	
	//==========================================================================
	
	private bool IsShowKeyboard() {
		// True if any row's input has its on-screen keyboard up; selectCallback ignores every
		// button then.
		foreach(EventInfo info in eventList) {
			InputObject input = info.input;
			if(input != null) {
				if(input.IsShowKeyboard()) {
					return true;
				}
			}
		}

		return false;
	}

	private void selectCallback( int idx, int param ){
		
		if(IsShowKeyboard()) return;

		if(Seq == (int)C_SEQ.WAITE) return;
			
		if(param == (int)C_SEQ.ERROR_POPUP){
      // Only step 1 dismisses. Once SubSeq is 2, a repeated press is ignored until
      // UpdateErrorPopup leaves the popup.
      if(SubSeq == 1){
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
      }
      return;
		}
		
		// Row params run from 10 up to below SEND_CODE; param 1 is the back button.
		if(param >= 1 && param < (int)C_SEQ.SEND_CODE)
		{
			if(SubSeq == 1)
			{
				if(param == 1) { // 菜単へ 
					ChangeScreen("back_to_menu");
					
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				} else if(param >= 10 && Seq == (int)C_SEQ.SELECT) { // コード送信 
					selectEventIndex = param - 10;
					
					EventInfo info = eventList[selectEventIndex];
					// An empty code never reaches the server; it opens the CODE_EMPTY popup, which
					// returns to SELECT step 1.
					if(!string.IsNullOrEmpty(info.input.InputString)) {
						ChangeScreen("send");
					} else {
						callErrorPopup(ERROR_ID.CODE_EMPTY, 1, 1);
					}
					
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
			}	
		}
	}
	
	// 入力欄から決定が押されたとき
	void callbackInput( string str, int param ) {
	}
	
	//==========================================================================
	private	void	SetWait(int nextSeq,int Count) {
		// Parks the screen in WAITE for Count + 1 frames, after which Update restores nextSeq and
		// leaves SubSeq as the caller set it.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)C_SEQ.WAITE;
	}
	
	private	void	ChangeScreen(string tag) {
		// Ignored while waiting, so a transition cannot cut a SetWait short.
		if(Seq == (int)C_SEQ.WAITE) return;
				
		if(tag == "back_to_menu"){
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);
			// END has no Update case, so this screen stays idle after ChangeMenu moves to the menu
			// select.
			Seq = (int)C_SEQ.END;
        	SubSeq	= 0;
		} else
		if(tag == "select"){
			Seq = (int)C_SEQ.SELECT;
			SubSeq	= 0;
		} else
		if(tag == "send") {
			Seq = (int)C_SEQ.SEND_CODE;
			SubSeq	= 0;
		}
	}
}
