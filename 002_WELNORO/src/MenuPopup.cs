/*
 * Manages one popup at a time through a counted open and close sequence. CreatePopup instantiates
 * a prefab chosen by popID under a parent and sets Seq to 1. The owner must keep calling Update,
 * which counts Wait down from 20 to finish opening (Seq 2). After ClosePopup moves Seq to 3, the
 * same countdown ends in destroying the object and returning to Seq 0. bPopMove is true while
 * either countdown runs, and bPopActive from creation until destruction. Web view popups also send
 * extra headers and route their own close event into ClosePopup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

//-----------------------------------------
// ポップアップウィンドウクラス
//-----------------------------------------
public class MenuPopup
{
	//
	public GameObject   Object;
	//
	private int         Seq;
	/// <summary>
	/// Countdown shared by the open and close phases, each of which starts it at 20.
	/// </summary>
	private int         Wait;
	//
	public bool         bPopMove;
	public bool         bPopActive;
	
	/// <summary>
	/// Set only for popIDs 12 and 13, and cleared by ClosePopup.
	/// </summary>
	WebViewController webview;

	//------------------------------
	public MenuPopup()
	{
		this.Object		= null;
		
		this.Seq        = 0;
		this.Wait       = 0;
		this.bPopMove   = false;
		this.bPopActive = false;
	}

	//------------------------------
	~MenuPopup()
	{
	}
	
	/// --------------------------------------------------
	// フリック更新
	///---------------------------------------------------
	public bool Update()
	{
		// Seq 0 is idle, 1 is opening, 2 is open and waiting for ClosePopup, and 3 is closing.
		switch(this.Seq)
		{
		case 0:
			this.bPopMove = false;
			break;
			
		case 1:
			// Decrements before testing, so starting from 20, the 20th call brings Wait to 0 and
			// advances to Seq 2.
			if(--this.Wait <= 0){
				this.bPopMove = false;
				this.Wait = 0;
				
				this.Seq++;
			}
			break;
		case 2:
			this.bPopMove = false;	// 動作終了
			break;
			
		case 3:
			// Uses the same 20-call countdown for closing. Only when it ends is the object
			// destroyed and bPopActive cleared.
			if(--this.Wait <= 0){
				this.bPopMove = false;
				this.Wait = 0;
				
				this.Seq = 0;
				this.bPopActive = false;
				if(this.Object!=null)
				{
					UnityEngine.Object.Destroy(this.Object);
					this.Object = null;
				}
			}
			break;
		}
		
		// Stays true until the close countdown finishes, so the caller can keep updating while
		// this returns true.
		return this.bPopActive;
	}

	/// --------------------------------------------------
	// 共通ポップアップ作成
	/// --------------------------------------------------
	public bool CreatePopup(GameObject parent, int popID, bool bScrollSide = true, string param=null)
	{
		bool   res = false;
		
		// Each known popID loads its own Resources prefab. When AddChild returns an object, the
		// case starts the open sequence with the same four assignments. An unknown popID leaves
		// every field untouched and returns false.
		switch(popID){
		case 2:	// チェック確認
			GameObject objC = Resources.Load( "normal_check_popup" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objC);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objC.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
			
		case 1:	// 並び替えスタイル
			GameObject objD = Resources.Load( "popup_diver_sort" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objD);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objD.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
			
		case 3:	// ダイバープロフィール
			GameObject objW = Resources.Load( "diver_profile_window" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objW);
			// Only this case passes the prefab and the new instance to a DiverProfileScroller on
			// the parent, and only when bScrollSide is true.
			if (bScrollSide)
			{
				DiverProfileScroller diverWin = parent.GetComponent<DiverProfileScroller>();
				if(diverWin!=null)
					diverWin.SetChildObject(objW, this.Object);
			}
			if(this.Object != null){
				// This case sets the layer from the prefab object itself and, unlike the other
				// cases, never sets the switch flag on open.
				MenuUtil.SetLayer( this.Object, objW );
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;

		case 14:	// ログインボーナス獲得一覧
			GameObject objG = Resources.Load( "menu/menu_login_bonus/login_greadup" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objG);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objG.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
			
		case 15:	// ログインボーナスシーズン変更
			GameObject objS = Resources.Load( "menu/menu_login_bonus/login_season_change" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objS);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objS.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		case 16:	// ミッション詳細
			GameObject objMOD = Resources.Load( "mission_detail") as GameObject;
			this.Object = NGUITools.AddChild(parent, objMOD);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objMOD.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;


		case 4:	// 1ボタンポップアップ
			GameObject objP1 = Resources.Load( "menu/menu_common/common_popup_1btn" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP1);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP1.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		case 5:	// ２ボタンポップアップ
			GameObject objP2 = Resources.Load( "menu/menu_common/common_popup_2btn" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP2);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP2.layer );

				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		
		case 6:	// ３ボタンポップアップ
			GameObject objP3 = Resources.Load( "menu/menu_common/common_popup_3btn" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP3);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP3.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		
		case 7:	// プレイヤー情報
			GameObject objPLAYER7 = Resources.Load( "player_info_root" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objPLAYER7);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objPLAYER7.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
			
		case 8:	// フレンド並び替え
			GameObject objW8 = Resources.Load( "friend_sort_popup" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objW8);

			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objW8.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;

		case 9:	// 1ボタンポップアップ小
			GameObject objP1S = Resources.Load( "menu/menu_common/common_popup_1btn_small" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP1S);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP1S.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;

		case 10:	// 2ボタンポップアップ小
			GameObject objP2S = Resources.Load( "menu/menu_common/common_popup_2btn_small" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP2S);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP2S.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;

		case 11:	// 1ボタンポップアップ（可変・改行あり）
			GameObject objP1V = Resources.Load( "menu/menu_common/common_popup_1btn_variable" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP1V);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP1V.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;

		case 17:	// パズルスコア詳細
			GameObject objP17S = Resources.Load( "menu/menu_common/puzzle_score_detail_popup" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP17S);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP17S.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		case 18:	// オーバーダイブスキル獲得
			var objP18 = Resources.Load( "menu/menu_common/get_over_dive_skill_popup" ) as GameObject;
			this.Object = NGUITools.AddChild(parent, objP18);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objP18.layer );
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		case 12: // WEBVIEWポップアップ
		case 13: // WEBVIEWポップアップuniWebView用
			var objWebview = Resources.Load( "menu/menu_common/webview" ) as GameObject;
			this.Object  = NGUITools.AddChild(parent, objWebview);
			// The invite code and session ID go with param to URLReplace.ForceChange, which
			// produces the URL loaded below.
			var headers = new Dictionary<string,string>()
			{
				{ "inviteCode", SaveData.Data.INVITE_CODE },
				{ "sessionId", SingletonMonoBehaviour<ServerClient>.Instance.SESSION_ID}
			};

			var url = URLReplace.ForceChange(param, headers);
			if(this.Object != null){
				MenuUtil.SetLayer( this.Object, objWebview.layer );
				webview = this.Object.GetComponentInChildren<WebViewController>();
				if (webview != null)
				{
					// popID 13 differs from 12 only in this flag.
					webview.useUniWebview = popID == 13;
					// Clearing first leaves only the three headers added here. The user ID header
					// carries the invite code.
					webview.ClearHeader();
					webview.AddHeader("X-APP-VERSION", ServerClient.AppVersion.ToString());
					webview.AddHeader("X-USER-ID", SaveData.Data.INVITE_CODE);
					webview.AddHeader("X-OS-VERSION", SystemInfo.operatingSystem);
					webview.LoadUrl(url);
					// An existing callback is kept, and MenuHomeRoot.webViewCallback is assigned
					// only when none is set.
					if (webview.callback == null)
					{
						webview.callback = new WebViewController.callBackWebView(MenuHomeRoot.webViewCallback);

					}
					// Closing from inside the web view runs the same ClosePopup sequence.
					webview.OnClose += this.ClosePopup;
				}
				
				MenuUtil.SetBool(this.Object, null, "switch", true);
				
				this.bPopActive = true;
				this.Wait = 20;
				this.bPopMove = true;
				this.Seq = 1;
				res = true;
			}
			break;
		default:
			break;
		}
		
		return res;
	}
	
	// 共通ウィンドウを消す
	public bool ClosePopup()
	{
		// A close is accepted only while a popup exists and no countdown is running, which means
		// Seq 2.
		if(this.bPopActive == false) return false;
		if(this.bPopMove != false) return false;	// 動作中は失敗
		
		// res is false on every path, so the return value doesn't show whether a close began.
		// IsMove turning true shows that.
		bool res = false;

		if(this.Object != null){
			DiverProfileWindow win = this.Object.GetComponent<DiverProfileWindow>();
			// A diver profile window gets Destroy at once instead of waiting for the close
			// countdown, and the remaining steps still run on this.Object.
			if(win != null){
				UnityEngine.Object.Destroy(this.Object);
			}
		
			MenuUtil.SetBool(this.Object, null, "switch", false);
			
			this.Wait = 20;
			this.bPopMove = true;
			res = false;
			// Moves from 2 to 3 so Update runs the closing countdown.
			this.Seq++;
		}
		
		// Hides the web view at once and drops the reference, independent of the close countdown.
		if (webview != null)
		{
			webview.SetVisibility(false);
			webview = null;
		}
		
		// Closes any DiverProfileScroller under menu_sub_root/scroll_side, whatever kind of popup
		// this was.
		GameObject bs = GameObject.Find("menu_sub_root/scroll_side");
		if(bs != null)
		{
			DiverProfileScroller dW = bs.GetComponent<DiverProfileScroller>();
			if(dW != null){
				dW.Close();
			}
		}
		
		return res;
	}
	
	// 
	public bool IsActive()
	{
		return this.bPopActive;
	}
	
	// 
	public bool IsMove()
	{
		return this.bPopMove;
	}
}
