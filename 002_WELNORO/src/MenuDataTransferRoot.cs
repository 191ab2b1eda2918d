/*
 * Runs the data-transfer password screen as a per-frame state machine in Seq and SubSeq; each
 * phase's Init runs at SubSeq 0, and SubSeq 1 is the idle step that button callbacks require. The
 * OK button stays hidden until the input field reports a decision, and pressing it with a
 * non-empty entry moves to SEND, which hands the text to ServerClient and polls for the reply. On
 * success a popup shows the transfer code, the password and the expiry. Its yes button starts a
 * 20-frame wait, after which the popup is destroyed and input resumes. Failures go through the
 * shared one-button popup, which returns to SELECT step 1.
 */
using UnityEngine;

public class MenuDataTransferRoot : MonoBehaviour {
	
	/// <summary>
	/// SELECT is 0 by position after WAITE, so next_seq 0 passed to callErrorPopup means SELECT;
	/// END has no Update case.
	/// </summary>
	public enum SEQ
	{
		ERROR = -2,
		WAITE = -1,
		SELECT,
		SEND = 10,
		END = 99999
	}
	
	private int Seq;
	private int BackSeq = 0;
	private int SubSeq = 0;
	
	private int WaitCount = 0;
	
	/// <summary>
	/// The password input, kept so InitSend and selectCallback can read its text.
	/// </summary>
	private InputObject		inputObj;
	/// <summary>
	/// Success popup instance, created in InitPopup and destroyed at SEND step 4.
	/// </summary>
	private GameObject		popupObj;
	
	private enum ERROR_ID
	{
		NONE = 0,
		NETWORK_ERROR = 1,
		CODE_ERROR = 2,
		CODE_ERROR_TERM = 3,
		CODE_EMPTY = 4
	};
	private int ErrorID = 0;
	private int ErrorPopupNextSeq = (int)SEQ.ERROR;
	private int ErrorPopupNextSubSeq = 0;
	
	
	// Use this for initialization
	void Awake()
	{
		Seq = 0;
		SubSeq = 0;
		WaitCount = 0;
	}
	
	void Start()
	{
		Seq = 0;
	}

	// Update is called once per frame
	void Update () {
		
		switch ((SEQ)Seq) {
			// 指定時間ウエイト
			case SEQ.WAITE:{
				// Decrements before testing, so SetWait with 20 holds for 21 frames.
				if(--WaitCount < 0){Seq = BackSeq; WaitCount = 0;}
				
			}break;
			
			case SEQ.ERROR:{
				UpdateErrorPopup();
			}break;
			
			// コード入力/選択 
			case SEQ.SELECT:{
				UpdateDataTransferSelect();
			}break;

			// 送信 
			case SEQ.SEND:{
				UpdateSend();
			}break;

		}
	}
	
	//==========================================================================
	
	private	void	InitDataTransferSelect()
	{
		GameObject root = this.gameObject;
		
		// リターン 
		ButtonObject b = root.transform.Find("btn_back").GetComponent<ButtonObject>();
    	if(b != null)
		{
			// Params are 0 for back, 1 for OK, 2 for the input field and 10 for the success
			// popup's yes; selectCallback branches on these values.
			b.callBackParam = 0;
			b.callBack = this.selectCallback;
			b.enableBack();
		}
		
		// 発行 
		b = root.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
    	if(b != null)
		{
			b.callBackParam = 1;
			b.callBack = this.selectCallback;
		}
		// OK starts hidden and is shown by callbackInput.
		MenuUtil.Active(root,"pos/btn_ok",false);
		
		// 入力欄 
		GameObject input = root.transform.Find("pos/input/input_txt").gameObject;
    	InputObject in_text = input.GetComponent<InputObject>();
		in_text.MaxText = 10;
		in_text.keyboardType = TouchScreenKeyboardType.ASCIICapable;
		in_text.InputString = string.Empty;
		in_text.callBack = this.callbackInput;
		in_text.callBackParam = 2;
		UILabel label = input.GetComponent<UILabel>();
    	if( label != null )
		{
			label.text = in_text.InputString;
		}
		inputObj = in_text;

		SubSeq++;
	}
	
	void callbackInput( string str, int param ){
		// Shows OK on any decided input, even an empty one; the empty check is left to
		// selectCallback.
		MenuUtil.Active(this.gameObject,"pos/btn_ok",true);
	}
	
	private	void	UpdateDataTransferSelect()
	{
		switch(SubSeq){
      case 0:{
				InitDataTransferSelect();
      }break;
		}
	}
	
	
	private void InitSend()
	{
		// The typed text goes to the client through TRANSFER_PASSWORD rather than as a request
		// argument, and InitPopup reads the same property back for display.
		SingletonMonoBehaviour<ServerClient>.Instance.TRANSFER_PASSWORD = inputObj.InputString;
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.USER_TRANSFER_PASSWORD);
		SubSeq++;
	}
	
	private void InitPopup()
	{
		GameObject root = this.gameObject;
		
		GameObject prefab = Resources.Load( "menu/menu_option/option_transfer_popup" ) as GameObject;
		GameObject obj = NGUITools.AddChild(root,prefab);
		
		MenuUtil.SetLayer(obj,prefab.layer);

		ButtonObject b = obj.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
    	if(b != null)
		{
			b.callBackParam = 10;
			b.callBack = this.selectCallback;
		}
		
		MenuUtil.LabelText(obj,"pos/code/input_txt",ServerClient.Instance.TRANSFER_CODE, false);
		MenuUtil.LabelText(obj,"pos/password/input_txt",ServerClient.Instance.TRANSFER_PASSWORD, false);
		MenuUtil.LabelText(obj,"pos/validity/input_txt",ServerClient.Instance.GetTimeString(SCAPI_TransferCode.Data.TRANSFER_EXPIRE), false);
		
		// 'switch' is set true on open and false in selectCallback, just before the wait that
		// leads to destruction.
		MenuUtil.SetBool(obj, null, "switch", true);
		
		popupObj = obj;
		
		SubSeq++;
	}
	
	private void UpdateSend()
	{
		switch(SubSeq){
      case 0:{
				InitSend();
      }break;
			
			case 1:{
				if(!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy()) {
					if(SingletonMonoBehaviour<ServerClient>.Instance.IsError()) {
						// A transport error shows the network error message and returns to input.
						callErrorPopup(ERROR_ID.NETWORK_ERROR, 0, 1);
						
					} else {
						// Result 1 advances to the popup at step 2. The listed codes map to the
						// illegal-code or term message, and any other result shows the network
						// message; all of these return to SELECT step 1.
						switch(SCAPI_TransferCode.Data.RESULT) {
							// 成功 
							case 1:{
								SubSeq++;
							}break;
							
							case -9002:
							case -9001:
							case -9999:
							case -9112:{
								callErrorPopup(ERROR_ID.CODE_ERROR, 0, 1);
							}break;
		
							case -1312:{
								callErrorPopup(ERROR_ID.CODE_ERROR_TERM, 0, 1);
							}break;

							// エラー
							default:{
								callErrorPopup(ERROR_ID.NETWORK_ERROR, 0, 1);
							}break;
						}
					}
				}
      }break;
			
			// ポップアップ 
			case 2:{
				InitPopup();
			}break;
			
			// Idle until the popup's yes press. selectCallback then starts a wait and sets step 4,
			// so step 4 runs only after SEND resumes.
			case 3:break;
			
			case 4:{
				if(popupObj != null) {
					GameObject.Destroy(popupObj);
					popupObj = null;
				}
				
				// Back to SELECT at step 1 without rerunning InitDataTransferSelect, so the input
				// keeps its text and OK stays shown.
				Seq = (int)SEQ.SELECT;
				SubSeq = 1;
			}break;
			
		}
	}
	
	//==========================================================================
	// エラーポップアップ
	
	private void InitErrorPopup()
	{
		// Opens popup kind 4 and looks it up by its clone name under this object's parent, so it
		// must exist there once OpenPopup returns.
		Menu.MenuSubRoot.OpenPopup(4,null,false);
        UnityEngine.GameObject obj = this.gameObject.transform.Find("../common_popup_1btn(Clone)").gameObject;

        ButtonObject b = obj.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
    	if(b != null)
		{
			b.callBackParam = (int)SEQ.ERROR;
			b.callBack = this.selectCallback;
		}
	
		switch(ErrorID){
			case (int)ERROR_ID.CODE_EMPTY:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code"), false);
				}break;

			case (int)ERROR_ID.CODE_ERROR_TERM:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code_term"), false);
				}break;

			case (int)ERROR_ID.CODE_ERROR:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_code_illegal"), false);
				}break;

			case (int)ERROR_ID.NETWORK_ERROR:
			default:{
						MenuUtil.LabelText(obj, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error"), false);
            MenuUtil.LabelText(obj, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu","dt_error_net"), false);
				}break;
		}
		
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
		ErrorID = (int)error_id;
				
		ErrorPopupNextSeq = next_seq;
		ErrorPopupNextSubSeq = next_subseq;
		
		Seq = (int)SEQ.ERROR;
		SubSeq	= 0;
	}
	
	//==========================================================================
	private void selectCallback( int idx, int param ){
		if(Seq == (int)SEQ.WAITE) return;
			
		if(param == (int)SEQ.ERROR){ // エラー 
      // Only step 1 dismisses; SubSeq 2 makes UpdateErrorPopup apply the saved next state on the
      // next frame.
      if(SubSeq == 1){
				
				Menu.MenuSubRoot.ClosePopup();
				SubSeq++;

				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		}
		
		// Params 0 to 9 act only at step 1. In SEND, step 1 is while the reply is pending, so back
		// can still leave the screen then.
		if(param >= 0 && param < 10) {
			// 戻る 選択アクション 
			if(SubSeq == 1) {
				if(param == 0) {

					ChangeScreen("back_to_menu");
				
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

				} else
				if(param == 1 && Seq == (int)SEQ.SELECT) { // 決定ボタン 
					
					// コードチェック 
					if(!string.IsNullOrEmpty(inputObj.InputString)) {
						ChangeScreen("send");
					} else {
						// An empty entry never reaches the server and returns to SELECT step 1
						// after the popup.
						callErrorPopup(ERROR_ID.CODE_EMPTY, (int)SEQ.SELECT, 1);
					}
				
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
								 
				} else
				if(param == 2) { // コード入力欄 
					// 直接は入れさせない 
				}
			}
		} else
		if(param >= 10 && param < 99999){
			// Yes counts only while the popup idles at step 3. SubSeq becomes 4 with Seq already
			// WAITE, so SEND resumes straight at the destroy step.
			if(SubSeq == 3) {
				MenuUtil.SetBool(popupObj, null, "switch", false);
				
				SetWait((int)SEQ.SEND, 20);

				SubSeq++;
			}
		}
	}
	
	private	void	SetWait(int nextSeq,int Count)
	{
		// Resumes nextSeq after Count + 1 frames, keeping SubSeq as the caller left it.
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)SEQ.WAITE;
	}

	
	void ChangeScreen(string tag) {
		// Ignored during a wait, so the pending resume is not overridden.
		if(Seq == (int)SEQ.WAITE) return;
				
		if(tag == "back_to_menu"){
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SELECT, false, 20);

			Seq = (int)SEQ.END;
        	SubSeq	= 0;
		} else
		if(tag == "send") {
			Seq = (int)SEQ.SEND;
			SubSeq	= 0;
		} 
	}
}
