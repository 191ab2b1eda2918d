/*
 * Runs the team formation menu as a per-frame state machine. Update dispatches on Seq, and each
 * screen then dispatches on SubSeq, where 0 means the screen is built once its sub menu is up and
 * later values handle ongoing input. The check screen lays five party pages 700 units apart in one
 * scroll panel. PartyIndex, the panel position, its clip offset and the saved party index are kept
 * in step whether pages are dragged, eased by the settle logic, moved by the arrows or centered by
 * NGUI. Buttons report integer parameters, and selectCallback picks the action by range: -1
 * removes, 0 to 99 are check-screen buttons and party slots, 101 to 9999 are diver-list buttons
 * and cells, and 10000 and above are profile results. Picking a slot opens the diver list, picking
 * a diver opens its profile, and confirming writes the party or element leader through SaveData
 * before ChangeScreen returns to the check or leader screen.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// フォーメーションシーン用ルート
/// </summary>
public class MenuFormationRoot : MonoBehaviour 
{
	/// <summary>
	/// Resource path of the face frame prefab that SetDiverInfo instantiates into every party slot.
	/// </summary>
	private static readonly string prefab_diver = "menu/menu_diver/diver_info"; // ダイバー顔アイコン
	
	// シーンシーケンス
	public enum FORMATION_SEQ
	{
		/// <summary>
		/// Seq stores these values as plain ints. Update only acts on REMOVE, CHECK, SORT,
		/// DIVER_SELECT and DIVER_PROFILE, so the other values leave it idle apart from the scroll
		/// enable toggle. WAITE shares -1 with REMOVE, so both names match the same case.
		/// </summary>
		REMOVE = -1,
		WAITE  = -1,
		CHECK  = 0,
		GODDESS_SELECT = 1,
		FORMATION_LEADER_SELECT = 3,
		/// <summary>
		/// Base of the check-screen slot button parameters: party p, slot s gets 6 + p*5 + s. Party
		/// 2, slot 3 is therefore 19, and selectCallback recovers (19-6)/5 = 2 and (19-6)%5 = 3.
		/// </summary>
		PARTY_DIVER_INDEX = 6,
		SORT   = 100,
		/// <summary>
		/// Also the diver-list back button parameter (101). The sort button is 102 and diver cells
		/// start at 103, so a cell's position in diversID is its parameter minus 103.
		/// </summary>
		DIVER_SELECT = 101,
		/// <summary>
		/// Parameters at or above this value are profile window results, and idx then tells back
		/// (1) from confirm.
		/// </summary>
		DIVER_PROFILE = 10000,
		END = 999999,
	}

	// スクロール移動状態
	private enum ScrollMoveState
	{
		none = 0,
		move = 1,
	}
	
	/// <summary>
	/// Seq selects the screen handled in Update. SubSeq is the step within that screen, and 0 means
	/// the screen still has to be built.
	/// </summary>
	private int Seq = 0;
	private int SubSeq = 0;
	
	/// <summary>
	/// Only counted down while Seq is REMOVE, and never goes below 0.
	/// </summary>
	public int WaitCount = 0;         // ウェイト制御用
	
	/// <summary>
	/// currentIndex is the slot in the party being edited; slot 0 gets setLeader in SetDiverInfo.
	/// selectDiver is the position in diversID of the diver whose profile is open.
	/// </summary>
	private int currentIndex = 0;
	private int selectDiver = 0;
	
	/// <summary>
	/// createParty sets this for the page it is building so SetDiverInfo can add each slot's skill
	/// to that page. It only refers to the right page during that call.
	/// </summary>
	private MenuPartyListCommon tmpMenuPartyListCommon = null;
	
	private GameObject faceIcon = null;
	
	/// <summary>
	/// Set in Awake and cleared in OnDestroy.
	/// </summary>
	public static MenuFormationRoot instance = null;
    private FORMATION_SEQ backSeqForDiverSelect;
	
	// グリッドスクロール用変数
	private int grid_x  = 5;     //１Ｘ横の数
	/// <summary>
	/// The diver grid has five columns 120 apart and rows 150 downward, starting at (-256, -80);
	/// listPos turns a cell number into this layout.
	/// </summary>
	private float grid_dx = 120; //横の間隔
	private float grid_dy = -150;//縦の間隔
	private float grid_sx = -256;//開始間隔
	private float grid_sy = -80;//縦開始位置
	
	/// <summary>
	/// Loaded in Start and instantiated once per profile window opened.
	/// </summary>
	private GameObject diverDetailRc = null;//ダイバーの情報ウィンドウ
	
	/// <summary>
	/// diversID holds the inventory indices of the listed divers in display order, filled by
	/// MenuDiverInventory.updateDiverInventory. divers holds the face icons created for the current
	/// list and is emptied by releaseDiverList.
	/// </summary>
	private List<int> diversID = new List<int>();
	private List<GameObject> divers = new List<GameObject>();
	//=====ここまで
	
	private GameObject PartyScroll = null;
	/// <summary>
	/// Party pages in creation order, so a page's list index is its party number.
	/// </summary>
	public List<GameObject> partys = new List<GameObject>();	//０．ダイバー画像はこちらに乗っける
	private int PartyIndex = 0;
	/// <summary>
	/// Width of one party page. Page i sits at x = 700*i, and showing page i puts the scroll object
	/// at x = -700*i.
	/// </summary>
	private float partyScrollOffset = 700f;
	/// <summary>
	/// The panel's clip offset as found before InitFormationCheck first moves it. Later per-page
	/// shifts are added to this base.
	/// </summary>
	private Vector2 partyPanelClipOffset = new Vector2(0, 0);
	/// <summary>
	/// While true, SubSeq 1 of the check screen eases the pages onto a page. A touch press clears
	/// it and a release sets it again.
	/// </summary>
	private bool bAutoFocus = false;
	/// <summary>
	/// Next diversID position handed to setDiver. It is reset before every list build because cell
	/// numbers run one ahead of diver positions when the remove cell is shown.
	/// </summary>
	private int diverListCount = 0;
	/// <summary>
	/// State of the eased page move: the page it started on, the remaining offset from that page's
	/// rest position (ScrollPosX_S), the target offset (ScrollPosX_E) and the direction sign.
	/// </summary>
	private int ScrollIndex = 0;
	private float ScrollPosX_S = 0;
	private float ScrollPosX_E = 0;
	private float ScrollDir = 0;
	/// <summary>
	/// 1 or -1 makes the settle logic turn the page that way whatever the drag distance; 0 lets the
	/// scroll position decide.
	/// </summary>
	private int ScrollDirForce = 0;
	private UIScrollView scrollView = null;
	private UIWidget widget = null;
	/// <summary>
	/// True while the diver list fills a party slot. False while it picks an element leader, which
	/// is entered through GoToDiverList.
	/// </summary>
	private bool m_isTeamSelect = true;
	/// <summary>
	/// Element chosen through GoToDiverList, passed to SaveData.UpdateElementLeader.
	/// </summary>
	private int m_elementIndex = -1;
	List<GameObject> scrollBarList = new List<GameObject>();
	
	/// <summary>
	/// Mathf
	/// </summary>
	Vector3 listPos(int num)
	{
		// Example for cell 7: column 7%5 = 2 and row 1 give x = 2*120-256 = -16 and y = -150-80 =
		// -230. The same method is handed to ScrollViewController as the position callback.
		int numX = num % grid_x;
		int numY = (int)(num / grid_x);

		return new Vector3(numX * grid_dx + grid_sx ,numY * grid_dy + grid_sy, 0);
	}
	
	/// <summary>
	/// is Awake
	/// </summary>
	void Awake ()
	{
		// Awake resets the sequence, the page and the lists so that a new instance starts at the
		// check screen's build step.
		instance = this;
		
		Seq = 0;
		WaitCount = 0;
		SubSeq = 0;
		
		PartyIndex = 0;
		
		divers.Clear();
		diversID.Clear();
		partys.Clear();
		
		m_isTeamSelect = true;
	}

	/// <summary>
	/// is Destroy
	/// </summary>
	void OnDestroy()
	{
		instance = null;
	}
	
	/// <summary>
	/// is Start
	/// </summary>
	void Start ()
	{
		// These prefabs are loaded once here and reused for every list cell and profile window.
		faceIcon = Resources.Load("menu/menu_common/faceicon_for_list_v2") as GameObject;		//ダイバーフェイスアイコンのためにロード
		diverDetailRc = Resources.Load("diver_profile_window") as GameObject;				//ダイバーの情報ウィンドウ
		
		// While the EventManager is active the first party page is forced; otherwise the saved
		// page is restored.
		if (SingletonMonoBehaviour<EventManager>.Instance.IsActive())
		{	
			PartyIndex = 0;
		} else {
			PartyIndex = SaveData.Data.partyIndex;
		}

		// BGMFixed
		SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(1, 30);
		// 初回選択ユーザーカテゴリ指定
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		
		GameObject par = null;
		// The goddess button is prepared here only if the check screen already exists.
		// InitFormationCheck repeats this and also wires the button.
		if (gameObject.transform.Find("../formation_party_check(Clone)"))
		{
			par = gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
			Transform btnnode = par.transform.Find("btn_goddess");
			Transform picnode = btnnode.Find("goddess_img");
			Transform buttonnode = btnnode.Find("button_img");
			// The button is also hidden while SaveData.Data.bTutorialEnd is false.
			if (SaveData.Data.setGoddess == 0 || SaveData.Data.bTutorialEnd == false)
			{
				// 女神を設定してない時は非表示
				picnode.gameObject.SetActive(false);
				buttonnode.gameObject.SetActive(false);
			}
			else
			{
				// The texture name pads the goddess number to two digits, so goddess 3 loads
				// "chF_8003_mcb". The button sprite suffix comes from the goddess element.
				MenuUtil.TextureASync(btnnode.gameObject, "goddess_img", "chF_80" + SaveData.Data.setGoddess.ToString("D2") + "_mcb", "megami", ".png");
				UISprite sprite = buttonnode.GetComponent<UISprite>();
				sprite.spriteName = "megami_button_" + ElementUtil.Suffix(GameFieldObject.GetNowSetGoddessElement());
			}
		}
	}
	
	void Update()
	{
		// Checked every frame: dragging the party pages is off while the EventManager is active
		// and on otherwise.
		if (PartyScroll != null)
		{
			if (SingletonMonoBehaviour<EventManager>.Instance.IsActive())
			{
				var panel = PartyScroll.GetComponent<UIScrollView>();
				panel.enabled = false;
			}
			else
			{
				var panel = PartyScroll.GetComponent<UIScrollView>();
				panel.enabled = true;
			}
		}
		
		// シーンシーケンス
		switch (Seq)
		{
		case (int)FORMATION_SEQ.REMOVE:	// after WaitCount
			// Decrements, then clamps at 0 so the counter cannot go negative.
			if ((WaitCount -= 1) < 0) WaitCount = 0;
			break;
		case (int)FORMATION_SEQ.CHECK:	// プレイヤーのパーティ状況チェック	
			UpdateFormationCheck();
			break;
		case (int)FORMATION_SEQ.DIVER_SELECT:	// ダイバーの一覧
			UpdateFormationDiverSelect();
			break;
		case (int)FORMATION_SEQ.SORT:
			UpdateFormationSort();
			break;
		case (int)FORMATION_SEQ.DIVER_PROFILE:	// ダイバーのプロフィール
			UpdateFormationDiverProfile();
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// コールバックの受け取り
	/// </summary>
	/// <param name='touch'>
	/// Touch.
	/// </param>
	/// <param name='param'>
	/// Parameters.
	/// </param>
	void callbackTouch(bool touch, Vector3 dir, int param)
	{
		// On the check screen a press stops the settle logic. A release turns it back on and
		// returns to SubSeq 1, so the next frame decides which page to land on. Every call shows
		// all five pages so that neighbours are visible while moving.
		if(Seq == (int)FORMATION_SEQ.CHECK)
		{
			if(touch)
			{
				bAutoFocus = false;
			}
			else
			{
				bAutoFocus = true;
				SubSeq = 1;
			}
		}
		showIndex(-1);
		ScrollDirForce = 0;
	}

	/// <summary>
	/// スクロール中などの独自ページ表示
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	void setPageToScrollPosition(int index)
	{
		// The label shows index+1, so party 0 reads "1". The dots follow PartyIndex rather than
		// the argument, and every caller passes PartyIndex.
		GameObject today = gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		
		// ページ番号から表示するドットを変更する
		page_switch();
		
		int pageNum = index + 1;
		MenuUtil.LabelText(today, "main_frame/pages/party_num/party_num_value", pageNum.ToString(), false);
	}

	/// <summary>
	/// ページドット
	/// </summary>
	void page_switch()
	{
		// Exactly one dot is active: the one matching PartyIndex.
		for (int i = 0; i < scrollBarList.Count; i++) {
				scrollBarList[i].gameObject.SetActive(i == PartyIndex);
		}
	}
	
	/// <summary>
	/// 表示アクティブ変更
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	/// <param name='show'>
	/// Show.
	/// </param>
	void showIndex(int index, bool show)
	{
		// SetActive is called only when the state actually changes.
		if(show)
		{
			if(partys[index].activeSelf == false)
			{
				partys[index].SetActive(true);
			}
		}
		else
		{
			if(partys[index].activeSelf == true)
			{
				partys[index].SetActive(false);
			}
		}
	}

	/// <summary>
	/// 表示アクティブ変更
	/// </summary>
	/// <param name='index'>
	/// Index.
	/// </param>
	void showIndex(int index)
	{
		// Walks five pages, so partys must hold at least five entries. An index of -1 shows them
		// all; any other value shows only that page.
		for(int i=0;i<5;i++)
		{
			if(index < 0)
			{
				showIndex(i, true);
			}
			else
			{
				showIndex(i, i == index);
			}
		}
	}
	
	/// <summary>
	/// カレントスクロール位置をページに反映させるためにセットする
	/// </summary>
	void UpdateFormationCheck()
	{
		// SubSeq 0 retries InitFormationCheck until the screen is up. SubSeq 1 watches the scroll
		// position, 2 eases toward the next page or back, and 3 eases toward the previous page or
		// back.
		switch(SubSeq)
		{
		case 0:
			InitFormationCheck();
			break;
		case 1:
			if(bAutoFocus)
			{
				Vector3 currentScrollPos = PartyScroll.transform.localPosition;
				
				//現在のインデックス
				int index = PartyIndex;
				// length is how many pages the panel sits past the current page, and offsetPos is
				// the same in units, negative toward the next page. At x = -1500 with PartyIndex
				// 2, length = 1500/700-2 ≈ 0.14 and offsetPos = -1500+1400 = -100.
				float length = Mathf.Abs(currentScrollPos.x)/partyScrollOffset - (float)index;
				float offsetPos = currentScrollPos.x + (PartyIndex * partyScrollOffset);
				
				// Resting on the page (within 0.001 of a page) with no forced direction shows only
				// that page.
				if(Mathf.Abs(length) < 0.001f && ScrollDirForce == 0)
				{
					showIndex(PartyIndex);
				}
				
				if(ScrollDirForce != 0)
				{
					showIndex(-1);
				}
				
				if((currentScrollPos.x + (PartyIndex * partyScrollOffset) < 0) || ScrollDirForce == 1)
				{
					if(PartyIndex == 4)
					{
						//５つ目のチームは未実装
					}
					else if(length < 0.1 && ScrollDirForce == 0)
					{
						// Less than a tenth of a page toward the next page slides back with target
						// offset 0. For example, x = -1430 on page 2 gives offset -30 and length ≈
						// 0.04, so the panel returns to -1400.
						ScrollIndex = PartyIndex;
						
						ScrollPosX_S = offsetPos;
						ScrollPosX_E = 0;
						ScrollDir = -1;
						SubSeq = 2;
					}
					else
					{
						// Otherwise the page turns. The -100 example aims at offset -700, and
						// PartyIndex becomes 3 and is saved before the animation runs.
						ScrollIndex = PartyIndex;
						ScrollPosX_S = offsetPos;
						ScrollPosX_E = -partyScrollOffset;
						ScrollDir = 1;
						SubSeq = 2;
						
						//次のページ
						PartyIndex += 1;
						setPageToScrollPosition(PartyIndex);
						
						// 現在位置
						SaveData.Data.partyIndex = PartyIndex;
					}
				}
				else if(((currentScrollPos.x + (PartyIndex * partyScrollOffset)) > 0) || ScrollDirForce == -1)
				{
					//前のページ
					if(PartyIndex == 0)
					{
					}
					else if(length > -0.1 && ScrollDirForce == 0)
					{
						// Mirror case for a drag toward the previous page. x = -1370 on page 2
						// gives length ≈ -0.04 > -0.1 and offset +30, so it slides back to -1400;
						// a larger drag turns to page 1 with target +700.
						ScrollIndex = PartyIndex;
						ScrollPosX_S = offsetPos;
						ScrollPosX_E = 0;
						ScrollDir = -1;
						SubSeq = 3;
					}
					else
					{
						ScrollIndex = PartyIndex;
						ScrollPosX_S = offsetPos;
						ScrollPosX_E = partyScrollOffset;
						ScrollDir = 1;
						SubSeq = 3;
						
						PartyIndex -= 1;
						setPageToScrollPosition(PartyIndex);
						// 現在位置
						SaveData.Data.partyIndex = PartyIndex;
					}
				}
			}
			break;
		case 2:
			ScrollDirForce = 0;
			if(bAutoFocus)
			{
				// Each frame the remaining offset moves one eighth of the way to its target. With
				// S = -100, E = -700 and ScrollIndex 2: val = -75, the panel goes to -1575 and S
				// becomes -175. The next step is ≈ -65.6, and so on, until the panel is within 1
				// of -2100, snaps there and returns to SubSeq 1.
				Vector3 position = new Vector3(-partyScrollOffset*(ScrollIndex), 0, 0);
				
				if(ScrollDir < 0)
				{
					// Slide-back case. With S = -30, val = 3.75 and the panel moves to -1426.25,
					// then keeps closing in until it is at or past -1401 and snaps to -1400.
					float val = (ScrollPosX_E - ScrollPosX_S) / 8;
					position.x = ScrollPosX_S + val + position.x;
					if(position.x >= (-partyScrollOffset*ScrollIndex) - 1)
					{
						position.x = (-partyScrollOffset*ScrollIndex);
						SubSeq = 1;
					}
					ScrollPosX_S += val;
				}
				else
				{
					float val = (ScrollPosX_E - ScrollPosX_S) / 8;
					position.x = ScrollPosX_S + val + position.x;
					if(position.x <= (-partyScrollOffset*(ScrollIndex+1)) + 1)
					{
						position.x = (-partyScrollOffset*(ScrollIndex+1));
						SubSeq = 1;
					}
					ScrollPosX_S += val;
				}
				
				// The clip offset moves opposite to the panel so the visible window follows the
				// pages; x = -1575 adds 1575 to the stored base.
				PartyScroll.transform.localPosition = position;
				UIPanel panel = PartyScroll.GetComponent<UIPanel>();
				panel.clipOffset = new Vector2(partyPanelClipOffset.x + -position.x,0f);
			}
			break;
		case 3:
			ScrollDirForce = 0;
			if(bAutoFocus)
			{
				// Mirrors case 2 for the previous page. The turn target is the rest position of
				// ScrollIndex-1, and the slide-back target is that of ScrollIndex.
				Vector3 position = new Vector3(-partyScrollOffset*(ScrollIndex), 0, 0);
				
				if(ScrollDir < 0)
				{
					float val = (ScrollPosX_E - ScrollPosX_S) / 8;
					position.x = ScrollPosX_S + val + position.x;
					if(position.x <= (-partyScrollOffset*ScrollIndex) + 1)
					{
						position.x = (-partyScrollOffset*ScrollIndex);
						SubSeq = 1;
					}
					ScrollPosX_S += val;
				}
				else
				{
					float val = (ScrollPosX_E - ScrollPosX_S) / 8;
					position.x = ScrollPosX_S + val + position.x;
					if(position.x >= (-partyScrollOffset*(ScrollIndex-1)) - 1)
					{
						position.x = (-partyScrollOffset*(ScrollIndex-1));
						SubSeq = 1;
					}
					ScrollPosX_S += val;
				}
				
				PartyScroll.transform.localPosition = position;
				UIPanel panel = PartyScroll.GetComponent<UIPanel>();
				panel.clipOffset = new Vector2(partyPanelClipOffset.x + -position.x,0f);
			}
			break;
		}
	}

	/// <summary>
	/// ページをめくるチェック
	/// </summary>
	void InitFormationCheck()
	{
		// Returns until the sub menu reports this screen. SubSeq stays 0, so Update retries on the
		// next frame.
		if (isScreen("formation_check") == false) return;
		
		GameObject today = gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		// PartyScroll is first set here. The settle logic, the arrows, EndStart and
		// ScrollPanelPosReset all use it.
		PartyScroll = today.transform.Find("page_scrollview_offset/page_scrollview").gameObject;
		
		//戻るボタンの本登録
		ButtonObject bo = today.transform.Find("btn_back").GetComponent<ButtonObject>();
		if(bo != null)
		{
			// Parameter 0 leads selectCallback to the back branch, which returns to party
			// selection.
			bo.callBackParam = 0;       // ジャンプする画面
			bo.callBack = selectCallback; // ボタンを押すとselectCallbackがコールされる
			bo.enableBack();				// 戻るボタンの有効化
		}
		
		//リーダーボタンの本登録
		bo = today.transform.Find("btn_leader_diver").GetComponent<ButtonObject>();
		if(bo != null)
		{
			bo.callBackParam = 3; // ダイバーリーダー画面表示
			// The leader button uses its own delegate and ignores its parameter. It records
			// prevTab 8, which BackToRoot compares against 1.
			bo.callBack = delegate(int idx, int param) {
				// ダイバーリーダーをクリック時に、ダイバーリーダー画面へ行く
				ChangeScreen("leader_select");
				Menu.MenuSubRoot.prevTab = 8;
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			};
		}
		
		//女神ボタンの本登録
		Transform btnnode = today.transform.Find("btn_goddess");
		Transform picnode = btnnode.Find("goddess_img");
		Transform buttonnode = btnnode.Find("button_img");
		if (SaveData.Data.setGoddess == 0 || SaveData.Data.bTutorialEnd == false)
		{
			// 女神を設定してない時は非表示
			picnode.gameObject.SetActive(false);
			buttonnode.gameObject.SetActive(false);
		}
		else
		{
			// 女神ボタンの選択
			bo = btnnode.GetComponent<ButtonObject>();
			if(bo != null)
			{
				// Parameter 1 leads selectCallback to open the goddess menu.
				bo.callBackParam = 1; // 女神ボタンの選択
				bo.callBack = selectCallback;
			}
			MenuUtil.TextureASync(btnnode.gameObject, "goddess_img", "chF_80" + SaveData.Data.setGoddess.ToString("D2") + "_mcb", "megami", ".png");
			UISprite sprite = buttonnode.GetComponent<UISprite>();
			sprite.spriteName = "megami_button_" + ElementUtil.Suffix(GameFieldObject.GetNowSetGoddessElement());
		}
		
		// パーティページ作成
		GameObject cloneObj1 = PartyScroll.transform.FindChild("ListPanel").gameObject;
		// Pages are rebuilt each time the check screen is built. partys is cleared first so that
		// page indices match party numbers.
		partys.Clear();
		for(int i = 0; i < 5; i++)
		{
			// Page i goes to x = 700*i and its slot buttons start at 6+5i, so page 1 uses 11 to
			// 14.
			createParty(cloneObj1, new Vector3(0 + (partyScrollOffset * i), 0f, 0f), i, (int)FORMATION_SEQ.PARTY_DIVER_INDEX + i * 5);
		}
		    
		// ページドットの作成
		var page_dots = today.transform.FindChild("main_frame/pages/ScrollBarPanel").gameObject;
		scrollBarList.Clear();
		for (int i = 0; i < partys.Count;i++) {
		    // Dot objects are looked up as page_01, page_02 and so on, one per page.
		    string suffix = "page_0" + (i + 1);
		    GameObject page_dot = page_dots.transform.FindChild(suffix).gameObject;
		    scrollBarList.Add(page_dot);
		}
		
		UIWrapContent wrap = cloneObj1.GetComponent<UIWrapContent>();
		// NGUI wrap and centering are set up after the pages exist. A finished centering calls
		// onScrollFinished, and each centered child calls PageCheck.
		wrap.SortBasedOnScrollMovement();
		UICenterOnChild centerOnChild = cloneObj1.GetComponent<UICenterOnChild>();
		centerOnChild.onFinished = onScrollFinished;
		centerOnChild.onCenter += PageCheck;
		
		int index = PartyIndex;
		Vector3 scrollLocalPos = PartyScroll.transform.localPosition;
		// Restores the chosen page. PartyIndex 3 gives x = -2100, and the clip offset becomes base
		// + 2100. The base is read before it is overwritten, so later shifts add to the original
		// value.
		scrollLocalPos.x = -partyScrollOffset * index;
		PartyScroll.transform.localPosition = scrollLocalPos;
		UIPanel panel = PartyScroll.GetComponent<UIPanel>();
		
		partyPanelClipOffset = panel.clipOffset;
		panel.clipOffset = new Vector2(partyPanelClipOffset.x + (-scrollLocalPos.x), 0f);
		
		setPageToScrollPosition(PartyIndex);
		showIndex(PartyIndex);
		
		// SubSeq 1 starts the settle logic. The arrow buttons are wired after it.
		SubSeq++;

        // 左右矢印
		GameObject vs_todays = gameObject.transform.Find("../formation_party_check(Clone)").gameObject;
		bo = vs_todays.transform.Find("main_frame/pages/page_arrow/arrow_left").GetComponent<ButtonObject>();
		if(bo != null)
		{
			bo.callBackParam = -1; // 左へ
			bo.callBack = arrowTouch; // ボタンを押すとarrowTouchがコールされる
		}
		bo = vs_todays.transform.Find("main_frame/pages/page_arrow/arrow_right").GetComponent<ButtonObject>();
		if(bo != null)
		{
			bo.callBackParam = 1; // 右へ
			bo.callBack = arrowTouch; // ボタンを押すとarrowTouchがコールされる
		}
	}
	// 左右矢印タッチ
	void arrowTouch(int idx, int param)
	{
		// Arrow presses are ignored during a menu transition, while a popup is open, outside the
		// settled check screen, and while an earlier arrow move is still running.
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}
		if (Seq != (int)FORMATION_SEQ.CHECK) return;
		if (SubSeq != 1) return;

		if (scrollMoveState == ScrollMoveState.move)
		{
			return;
		}
		bool right = param == 1 ? true : false;
		StartCoroutine(MoveScroll(right));
	}

	IEnumerator MoveScroll(bool right)
	{
		// This flag blocks further arrow presses until the loop below exits.
		scrollMoveState = ScrollMoveState.move;
		UIPanel partyScrollPanel = PartyScroll.GetComponent<UIPanel>();
		UIScrollView partyScrollView = PartyScroll.GetComponent<UIScrollView>();
		SpringPanel spingPanel = PartyScroll.GetComponent<SpringPanel>();

		Vector3 targetPos = partyScrollPanel.transform.localPosition;
		Vector3 curPos = Vector3.zero;
		Vector2 offset = Vector2.zero;
		int tempPartyIndex = PartyIndex;

		// The panel moves 50 units a frame, so one page takes 14 frames. Going right moves the
		// content left, so the step is negative and the target is 700 lower.
		float addValue = 50f;
		if (right)
		{
			tempPartyIndex++;
			addValue *= -1f;
			targetPos.x -= partyScrollOffset;
		}
		else
		{
			tempPartyIndex--;
			targetPos.x += partyScrollOffset;
		}
			
		while (true)
		{
			// Stops early if the user drags or the spring panel is running. PartyIndex is then
			// left unchanged.
			if (partyScrollView.isDragging || (spingPanel != null && spingPanel.enabled))
			{
				break;
			}
			curPos = partyScrollPanel.transform.localPosition;
			offset = partyScrollPanel.clipOffset;
			curPos.x += addValue;
			offset.x -= addValue;
			partyScrollPanel.transform.localPosition = curPos;
			partyScrollPanel.clipOffset = offset;

			// Once past the target, the index wraps: left from page 0 gives partys.Count-1, and
			// right from the last page gives 0. It is then saved, and ScrollPanelPosReset snaps
			// the panel to that page.
			if ((right && curPos.x < targetPos.x) || (!right && curPos.x > targetPos.x))
			{
				if (tempPartyIndex < 0)
				{
					tempPartyIndex = partys.Count - 1;
				}

				else if (tempPartyIndex >= partys.Count)
				{
					tempPartyIndex = 0;
				}

				PartyIndex = tempPartyIndex;
				SaveData.Data.partyIndex = PartyIndex;
				ScrollPanelPosReset();
				break;
			}

			yield return null;
		}
		scrollMoveState = ScrollMoveState.none;
	}

	/// <summary>
	/// Only MoveScroll sets this to move, and it resets it on every exit from its loop.
	/// </summary>
	private ScrollMoveState scrollMoveState = ScrollMoveState.none;

	/// <summary>
	/// Places the panel at -700*PartyIndex with clip offset x = 700*PartyIndex, keeping the y
	/// offset. It moves every page back to x = 700*i, undoing any repositioning, then refreshes the
	/// page label and dots.
	/// </summary>
	private void ScrollPanelPosReset()
	{
		UIPanel partyScrollPanel = PartyScroll.GetComponent<UIPanel>();
		Vector3 scrollLocalPos = partyScrollPanel.transform.localPosition;
		Vector2 offset = partyScrollPanel.clipOffset;
		scrollLocalPos = new Vector3(PartyIndex * -partyScrollOffset, 0, 0);
		offset = new Vector2(-scrollLocalPos.x, offset.y);
		partyScrollPanel.transform.localPosition = scrollLocalPos;
		partyScrollPanel.clipOffset = offset;

		for (int i = 0;i < partys.Count;i++)
		{
			Vector3 localPos = partys[i].transform.localPosition;
			localPos.x = i * partyScrollOffset;
			partys[i].transform.localPosition = localPos;
		}

		setPageToScrollPosition(PartyIndex);
	}
	
	/// <summary>
	/// スクロールページ変更のお仕事
	/// </summary>
	/// <param name="go">選択中のオブジェクト</param>
	void PageCheck(GameObject go)
	{
		// Maps the centered object to its page. An object that is not a page leaves PartyIndex
		// unchanged. Nothing is saved here; onScrollFinished does that.
		int pageIndex = -1;
		UIScrollView scrollView = PartyScroll.GetComponent<UIScrollView>();
		for (int i = 0; i < partys.Count; i++)
		{
			if(partys[i] == go)
			{
				pageIndex = i;
				break;
			}
		}
		
		if(pageIndex != -1)
		{
			PartyIndex = pageIndex;
			setPageToScrollPosition(PartyIndex);
		}
	}
	
	/// <summary>
	/// スクロールバーの振り子を再セットして終わるお仕事
	/// </summary>
	void onScrollFinished()
	{
		if(PartyScroll == null)
		{
			return;
		}
		// Falls back to page 0 when nothing is centered or the centered object is not a page.
		int newIndex = 0;
		UIScrollView panel = PartyScroll.GetComponent<UIScrollView>();

		if (panel.centerOnChild != null && panel.centerOnChild.centeredObject != null)
		{
			for (int i = 0; i < partys.Count; i++)
			{
				if(panel.centerOnChild.centeredObject == partys[i])
				{
					newIndex = i;
					break;
				}
			}
		}
		
		PartyIndex = newIndex;
		SaveData.Data.partyIndex = PartyIndex;
		ScrollPanelPosReset();
		
		showIndex(PartyIndex);
	}
	
	/// <summary>
	/// 読み込んだパーティオブジェクトの生成
	/// </summary>
	/// <param name="parent">親</param>
	/// <param name="pos">生成するポジション</param>
	/// <param name="index">リストのインデックス</param>
	/// <param name="startIndex">パーティのセットIndex</param>
	void createParty(GameObject parent, Vector3 pos, int index, int startIndex)
	{
		// The page prefab is loaded per call and instantiated under the list panel.
		GameObject party_info = Resources.Load("formation_party_list") as GameObject;
		GameObject item = NGUITools.AddChild(parent, party_info);
		if(item != null)
		{
			item.transform.localPosition = pos;
			
			tmpMenuPartyListCommon = item.GetComponent<MenuPartyListCommon>();
			// The skill list is cleared before the four SetDiverInfo calls add to it.
			tmpMenuPartyListCommon.ClearOverDiveSkillList();
			
			// ダイバーの表示
			for (int i = 0; i < 4; i++)
			{
				// Slot objects are named diver_01 to diver_04. Each receives the diver index
				// SaveData holds for that party slot, where 0 means empty.
				GameObject diver = item.transform.Find("divers/diver_" + string.Format("{0:D2}", (i+1))).gameObject;
				GameObject faceDiver = SetDiverInfo(diver, i, SaveData.GetPartySetsIndex(index, i));
				ButtonObject faceButton = faceDiver.GetComponent<ButtonObject>();
				if(faceButton != null)
				{
		            // The slot button parameter is the page's base plus the slot, and
		            // selectCallback decodes it back.
		            faceButton.callBackParam = startIndex + i; // 初回ボタン
		            faceButton.callBack = selectCallback;
					faceButton.callBackTap = selectCallbackTap;
				}
			}
			
			// タッチ情報を叩くコールバック設定
			TouchInfoObject[] toimg = item.GetComponentsInChildren<TouchInfoObject>();
			foreach(TouchInfoObject toi in toimg)
			{
				// Touch targets on the page are tagged with the party number.
				toi.callBackParam = index;
			}
		
			// パーティの合計値を求める
			int HP = 0;
			// Only filled slots (index > 0) count toward HP, heal and cost. The cost is shown
			// against SaveData.Data.partyCost.
			int HEAL = 0;
			int COST = 0;
			for (int i = 0; i < 4; i++)
			{
				int dif_index = SaveData.GetPartySetsIndex(index, i);
				if (dif_index > 0)
				{
					SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(dif_index);
					DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.DiverID];
					COST += data.cost;
					HEAL += info.heal;
					HP += info.hp;
				}
			}
			
		    MenuUtil.LabelText(item, "diver_total/01.t_hp/t_hp_value", HP.ToString(), false);
		    MenuUtil.LabelText(item, "diver_total/02.t_recover/t_recover_value", HEAL.ToString(), false);
			MenuValueDisp.Init(item, "diver_total/03.t_cost", "t_cost_value", "t_cost_value_max", COST, SaveData.Data.partyCost);	
						
			// パーティリーダーがいたら、スキル情報を載せる
			if (SaveData.GetPartySetsIndex(index, 0) > 0)
			{
				// Skill text is set only when the leader slot is filled. A leader with skill id 0
				// gets an empty name and the no-skill message.
				SaveData.DiverInfo leaderinfo = SaveData.GetDiverInfoIndex(SaveData.GetPartySetsIndex(index, 0));
				DiversData.DiverData data = RootController.Instance.diverData.DiverSets[leaderinfo.DiverID];
				if(data.skill_id_auto > 0)
				{
					SkillsData.LeaderSkillData skilldata = RootController.Instance.skillData.LeaderSkillSets[data.skill_id_auto];
					MenuUtil.LabelText(item, "skill_info/skill_base_learder/skill_info", skilldata.info_text);
					MenuUtil.LabelText(item, "skill_info/skill_base_learder/skill_name", skilldata.name);
				} else {
					MenuUtil.LabelText(item, "skill_info/skill_base_learder/skill_name", string.Empty);
					MenuUtil.LabelText(item, "skill_info/skill_base_learder/skill_info", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "cmn_not_skill"));
				}
			}
			
			// Pages are added only after they are filled, so the caller's loop order 0 to 4 fixes
			// each page's index.
			partys.Add(item);
			
		}
	}
	
	/// <summary>
	/// ダイバーの情報を渡す
	/// </summary>
	/// <param name="diver">もとのオブジェクト</param>
	/// <param name="index">パーティ内の位置</param>
	/// <param name="id">表示するダイバーのindex</param>
	GameObject SetDiverInfo(GameObject diver, int index, int id)
	{
		//ダイバー情報のオブジェクトをロード
		GameObject diver_info = Resources.Load(prefab_diver) as GameObject;
		//オブジェクトを追加
		GameObject item = NGUITools.AddChild(diver, diver_info);
		
		//ダイバー情報を取得
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(id);
		
		//フレームにダイバー情報を渡す
		MenuDiverInfo info_cs = item.GetComponent<MenuDiverInfo>();
		// SetDiverInfo builds one slot: it fills the frame from SaveData, adds the slot's skill to
		// the page being built, and returns the frame so the caller can wire its button.
		info_cs.initWithDiverInfo(info);
		
		//カスタムスキルの合計値を求める
		tmpMenuPartyListCommon.AddOverDiveSkill(info, index);
		
		//リーダー判定
		item.SendMessage(index == 0 ? "setLeader" : "setInvisible");
		// Slot 0 gets setLeader and the others setInvisible. An empty id gets showStates(true),
		// and the leader also receives MasterCnt when it is positive.
		if (id == 0)
		{
			item.SendMessage("showStates", true);
		}
		
		// パーティのリーダーに称号のメッセージを渡す
		if (index == 0 && 0 < SaveData.Data.MasterCnt)
		{
			item.SendMessage("setFrameMaster", SaveData.Data.MasterCnt);
		}
		return item;
	}
	
	/// <summary>
	///ダイバー選択
	/// </summary>
	void UpdateFormationDiverSelect()
	{
		// SubSeq 0 builds the list once the sub menu is up. SubSeq 1 does nothing here, because
		// the list's buttons call back into selectCallback.
		switch(SubSeq)
		{
		case 0:
			InitFormationDiverSelect();
			break;
		case 1:
			//ここはスクロールとボタンの監視のみ
			break;
		default:
			break;
		}	
	}
	
	/// <summary>
	/// ダイバー選択画面
	/// </summary>
	void InitFormationDiverSelect()
	{
		// Returns until the diver select sub menu is active; Update retries every frame.
		if (isScreen("diver_select") == false) return;
		
		GameObject today = gameObject.transform.Find("../diver_select(Clone)").gameObject;
		MenuDiverSelect diverSelect = today.GetComponent<MenuDiverSelect>();
		
		GameObject listView = diverSelect.getScrollViewObject();
		GameObject listGrid = diverSelect.getScrollGridObject();
		
		widget = diverSelect.getWidget();
		scrollView = diverSelect.getScrollView();
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortCategory = SORT_CATEGORY.DIVER;
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverCategoryFilter();
        // The rarity filter is restored only in leader mode.
        if (!m_isTeamSelect) {
		    SingletonMonoBehaviour<MenuDiverInventory>.Instance.restoreDiverRarityFilter();
		}
		// Refills diversID with the filtered divers in display order.
		SingletonMonoBehaviour<MenuDiverInventory>.Instance.updateDiverInventory(diversID);
		
		ScrollViewController svc = listView.GetComponent<ScrollViewController>();
		// Number of cells created at the start of the list.
		svc.firstSetNum = 20;	//初期値20
		diverListCount = 0;
		// Old icons are destroyed and the counter reset before every rebuild.
		releaseDiverList();	//オブジェクト削除
		
		if (m_isTeamSelect)
		{
			diverSelect.setPageTitle( MenuDiverType.Team );
			diverSelect.setCostValues(PartyIndex);
			
	        // ここにソートボタンコールバックの登録
	        diverSelect.setSortButton(selectCallback, 102);
			
			// Editing a filled non-leader slot adds one cell at the front for the remove item, so
			// 30 divers give 31 cells. The leader slot or an empty slot gets exactly
			// diversID.Count cells.
			if ( currentIndex != 0 && SaveData.GetPartySetsIndex(PartyIndex, currentIndex) > 0)
			{
				svc.CreateListStart(listGrid, diversID.Count + 1, callbackCreateDiverList, listPos);
			}
			else
			{
				svc.CreateListStart(listGrid, diversID.Count, callbackCreateDiverList, listPos);
			}
		}
		else
		{
			// Leader mode sets the element filter to "1" and hides sort. It always adds the remove
			// cell, but builds no list at all when diversID is empty.
			SingletonMonoBehaviour<MenuDiverInventory>.Instance.ElementSortFilter = 1.ToString();
			diverSelect.setPageTitle( MenuDiverType.Leader );
			// デフォルト時はSortボタンを押せない状態
			diverSelect.hideSortButton();

            if(0 < diversID.Count) {
			    svc.CreateListStart(listGrid, diversID.Count + 1, callbackCreateDiverList, listPos);
			}
		}
		
		//戻るボタンの本登録
		diverSelect.setSortTitle();
		// The back button uses parameter 101.
		diverSelect.setBackButton(selectCallback, (int)FORMATION_SEQ.DIVER_SELECT);
		
		diverSelect.setProfileScroll(diversID);
        // The none message is shown only when diversID is empty.
        diverSelect.showSortNoneMessage(0 < diversID.Count ? false : true);

		SubSeq++;
	}
	
	/// <summary>
	/// ダイバーリストコールバック
	/// </summary>
	GameObject callbackCreateDiverList (GameObject parent, int index)
	{
		GameObject item = null;
		// Uses the same condition as the cell count. Without a remove cell, every cell is a diver.
		// With one, cell 0 is the remove item, whose parameter -1 clears the slot or element
		// leader.
		if (m_isTeamSelect == true &&
			(currentIndex == 0 || SaveData.GetPartySetsIndex(PartyIndex, currentIndex) == 0))
		{
			// マスターは何もしない
		}
		else if (index == 0)
		{
			// 未選択用アイテムを配置
			item = NGUITools.AddChild(parent, faceIcon);
			MenuFaceIcon cs = item.GetComponent<MenuFaceIcon>();
			ButtonObject button = item.GetComponent<ButtonObject>();
			if(button != null)
			{
				button.callBackParam = -1;
				button.callBack = selectCallback;
				button.callBackTap = selectCallbackTap;
			}
			cs.Position(listPos(0));
			cs.SetFaceIconUserID(0);
			cs.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
			cs.SetActiveUse(false);
			cs.SetActiveNew(false);
			return item;
		}

        // Other cells take the next diver by counter, not by cell number. With the remove cell
        // shown, cell 1 gets diversID[0] and button parameter 103. The counter advances even when
        // setDiver returns null, keeping cells and divers aligned.
        if(diversID.Count > 0) {

			// 所有ダイバー
			item = setDiver(parent, listPos(index), diversID[diverListCount], diverListCount, 103, PartyIndex);
			diverListCount++;
			return item;
		}
		return null;
	}
	
	void releaseDiverList()
	{
		// Destroys every icon in divers and then empties the list.
		for (int i = 0; i < divers.Count; i++)
		{
			Destroy(divers[i]);
		}
		divers.Clear();
	}
	
	bool checkNew(int id)
	{
		return SaveData.CheckNewDiverIndex(id);
	}
	
	/// <summary>
	/// ダイバーの生成
	/// </summary>
	GameObject setDiver(GameObject listView, Vector3 pos, int diverIndex, int index, int offsetIndex, int partyIndex)
	{
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diverIndex);
		// Inventory entries whose DiverID is not in diverData get no icon.
		if (!RootController.Instance.diverData.DiverSets.ContainsKey(info.DiverID))
		{
			return null;
		}

		GameObject item = NGUITools.AddChild(listView, faceIcon);
		MenuFaceIcon cs = item.GetComponent<MenuFaceIcon>();
		
		ButtonObject button = item.GetComponent<ButtonObject>();
		if(button != null)
		{
			// The parameter is 103 plus the diver's position in diversID.
			button.callBackParam = offsetIndex + index;
			button.callBack = selectCallback;
			button.callBackTap = selectCallbackTap;
		}
		cs.Position(pos);
		cs.SetFaceIconUserID(diverIndex);
		cs.ChangeSubDispSortID((int)SingletonMonoBehaviour<MenuDiverInventory>.Instance.SortType);
		// The "use" mark appears only in team mode, for divers already in the party being edited.
		cs.SetActiveUse(m_isTeamSelect ? MenuUtil.CheckParty(partyIndex, diverIndex) : false);
		cs.SetActiveNew(checkNew(diverIndex));

		// 状態の設定
		bool activeNotUse = false;
		// Greyed out when outside the category. In team mode a diver is also greyed when already
		// in the party or when MenuUtil.CheckPartyJoin refuses it.
		bool IsCategoryDiver = MenuUtil.IsCategoryDiverIndex(diverIndex);

		// カテゴリ選択判定
		if(IsCategoryDiver == false){
			activeNotUse = true;
		}

		if(m_isTeamSelect)
		{	//チーム版
			// 選択済みチェック（selectされている状態）
			if(MenuUtil.CheckParty(partyIndex, diverIndex))
			{
				activeNotUse = true;
			}

			// 参戦済みチェック(省かれる状態)
			if(MenuUtil.CheckPartyJoin(partyIndex, currentIndex, diverIndex) == false)
			{
                // 選択済みならここに来ないし、カテゴリ判定もパスしてしまっているので、
                // Costオーバーを優先で表示する
			    if(MenuUtil.CheckParty(partyIndex, diverIndex) == false && IsCategoryDiver == true)
			    {
			        cs.SetActiveCostOver(true);
			    }
				activeNotUse = true;
			}
			
		}

		// フィルター非表示
		if(activeNotUse == true)
		{
        	cs.SetActiveNotUse(true);
    	}
		else
		{
        	cs.SetActiveNotUse(false);
    	}
		
		// ロック表示状態変更
		cs.SetActiveLock(info.bLock);

		cs.DiverFindIndex = diverIndex;
		
		//ダイバーリストに登録
		divers.Add(item);
		
		// リストサイズの調整
		int value = Mathf.Abs((int)pos.y);
		// Grows the list widget to cover the newest cell. For pos.y = -230 the height is 230 + 10
		// + 150/2 = 315, and the width stays 600.
		int offset =10+Mathf.Abs((int)grid_dy)/2;
		widget.SetDimensions(600,value+offset);
		scrollView.UpdateScrollbars(true);
		
		return item;
	}
	
	/// <summary>
	/// ダイバープロフィール画面の殻
	/// </summary>
	void UpdateFormationDiverProfile()
	{
		// SubSeq 0 opens the profile window; later steps wait for its callbacks.
		switch(SubSeq)
		{
		case 0:
			InitFormationDiverProfile();
			break;
		case 1:
			//ダイバーの情報を表示する
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// ダイバーの詳細表示
	/// </summary>
	void InitFormationDiverProfile()
	{
		//---------------------ダイバー詳細ウィンドウを呼び出す---------------------
		GameObject window = GameObject.Find("menu_sub_root/scroll_side");
		// The window goes under scroll_side. The scroller gets the full diversID list and the
		// chosen diver so paging stays in the list, and its results go to selectCallbackProfile
		// with parameter 10000.
		GameObject item = NGUITools.AddChild(window, diverDetailRc);
		MenuUtil.SetLayer(item, diverDetailRc);
		DiverProfileWindow pw = item.GetComponent<DiverProfileWindow>();
		
		SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(diversID[selectDiver]);
		DiversData.DiverData data = RootController.Instance.diverData.DiverSets[info.DiverID];
		
		DiverProfile dp = pw.makeDiverProfileWithDiverInfoData(info, data);
		pw.callBack = selectCallbackProfile;
		pw.callBackParam = (int)FORMATION_SEQ.DIVER_PROFILE;
		
		if(window != null)
		{
			DiverProfileScroller dps = window.GetComponent<DiverProfileScroller>();
			dps.CreateList(diversID);
			dps.SetChildObject(diverDetailRc, item);
			dps.SetCallback(selectCallbackProfile,(int)FORMATION_SEQ.DIVER_PROFILE);
			dps.SetDiverInfoSelect(diversID[selectDiver], PartyIndex, currentIndex);
		}
		
		pw.selectCallback(0,1);
		// Leaves SubSeq at 0. A back result from the profile reaches DIVER_SELECT with SubSeq 0,
		// so the list is rebuilt.
		SubSeq = 0;
	}
	
	/// <summary>
	/// ダイバープロフィール間ののページめくりコールバック
	/// </summary>
	void selectCallbackProfile(int idx, int param)
	{
		//---------------------ダイバー詳細ウィンドウを呼び出す---------------------
		GameObject window = GameObject.Find("menu_sub_root/scroll_side");
		if(window != null)
		{
			DiverProfileScroller dps = window.GetComponent<DiverProfileScroller>();		
			// Paging inside the profile changes which diver is current, so selectDiver is read
			// back before the scroller is destroyed.
			selectDiver = dps.GetCurrentListIndex();
			dps.DestroyObject();
		}
		// Both paths go to the profile-result branch of selectCallback: idx 1 means back and idx 2
		// means confirm.
		if (param == (int)FORMATION_SEQ.DIVER_PROFILE)
		{	// 詳細情報を開いてからのちょうせつ
			selectCallback(1, (int)FORMATION_SEQ.DIVER_PROFILE);
		} else {
			selectCallback(2, (int)FORMATION_SEQ.DIVER_PROFILE);
		}
	}

	/// <summary>
	///	ソート画面処理
	/// </summary>
	void InitFormationSort()
	{
		// The sort window receives the same diversID list instance that this class indexes by
		// button parameter, and reports back through sortCallBack.
		if( isScreen("sort") == false ) return;
		
		GameObject today = gameObject.transform.Find("../popup_diver_sort(Clone)").gameObject;
		MenuDiverSort sortWindow = today.GetComponent<MenuDiverSort>();
		
		if(sortWindow != null)
		{
			sortWindow.callBackSortBack = sortCallBack;
			sortWindow.callBackList = diversID;
		}
	}
	
	/// <summary>
	///	ソート画面処理
	/// </summary>
	void UpdateFormationSort()
	{
	}
	
	/// <summary>
	/// ダイバーソートからのバックコールバック
	/// </summary>
	void sortCallBack(int idx, int param, List<int> lists)
	{
		// A null list only closes the popup. Otherwise the list is rebuilt with the same
		// remove-cell rule, for example 30 divers on a filled non-leader slot give 31 cells.
		if(lists != null)
		{
			GameObject today = gameObject.transform.Find("../diver_select(Clone)").gameObject;
			MenuDiverSelect diverSelect = today.GetComponent<MenuDiverSelect>();
			
			GameObject listView = diverSelect.getScrollViewObject();
			GameObject listGrid = diverSelect.getScrollGridObject();
			
			ScrollViewController svc = listView.GetComponent<ScrollViewController>();
			releaseDiverList();
			diverListCount = 0;
			
			int lengt = diversID.Count;
			int flag;
			if ( currentIndex != 0 && SaveData.GetPartySetsIndex(PartyIndex, currentIndex) > 0)
			{
				flag = 1;
			}
			else
			{
				flag = 0;
			}
			
			int blockNum = lengt + flag;
			svc.CreateListStart(listGrid, blockNum, callbackCreateDiverList, listPos);
			
			diverSelect.setProfileScroll(diversID);
			diverSelect.setSortTitle();
            diverSelect.showSortNoneMessage(0 < diversID.Count ? false : true);
			scrollView.ResetPosition();
		}
		
		Menu.MenuSubRoot.ClosePopup();
		
		// Returns with SubSeq 1, so InitFormationDiverSelect does not run again and the list stays
		// as rebuilt here.
		Seq = (int)FORMATION_SEQ.DIVER_SELECT;
		SubSeq = 1;
	}
	
	/// <summary>
	/// コールバックの受け取り
	/// </summary>
	/// <param name='idx'>
	/// Index.
	/// </param>
	/// <param name='param'>
	/// Parameters.
	/// </param>
	void selectCallback(int idx, int param)
	{
		// Ignored during a menu transition, while a popup is open, and while Seq is REMOVE.
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}

		if (Seq == (int)FORMATION_SEQ.REMOVE)
		{ // 遷移中は何もしない
			return;
		}

		// The EventManager is told of every touch that gets past the guards, before the parameter
		// is dispatched.
		SingletonMonoBehaviour<EventManager>.Instance.Touch(idx);
		// 部隊を選択中
		if (param == -1)
		{	// パーティからはずすのコールバック
			// リーダー
			if (m_isTeamSelect)
			{
				// Team mode empties the slot. Leader mode sets the element leader to -1.
				SaveData.SetPartySetsIndex(PartyIndex, currentIndex, 0);
				SaveData.Data.partyIndex = PartyIndex;
				ChangeScreen("formation_check");
			}
			// リーダーから
			else
			{
				SaveData.UpdateElementLeader(m_elementIndex, -1);
				ChangeScreen("leader_select");
			}
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		}
		// パーティーフォーメーション部隊選択中 param : 0 - 99
		else if (param >= 0 && param < 100)
		{
			//	左上の戻るボタンを押したタイミングで
			if (Seq == (int)FORMATION_SEQ.CHECK)
			{
				// 部隊選択の戻る
				if (param == 0) 
				{
					// On the check screen, 0 is back, 1 is the goddess button and 2 or more are
					// slot buttons.
					ChangeScreen("back_to_party_select");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
				}
				
				//リーダー選択ボタンを押した判定	(誰押したかIndexチェック)
				else if(param == 1)
				{
					//リーダー選択
					Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.GODDESS_ROOT, false, 20, null);
					Menu.Instance.m_SceneTransition = Menu.SceneTransition.TeamFormation;
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				}
				// 誰かを選んだタイミングで
				else if(param >= 2)
				{
					//ページとインデックスを探す
					PartyIndex = (param - 6) / 5;
					// Decodes the slot button; parameter 19 gives party 2, slot 3.
					currentIndex = (param - 6) % 5;

					backSeqForDiverSelect = FORMATION_SEQ.CHECK;

					ChangeScreen("diver_select");
					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
				}
			}
		}
		// ダイバー一覧画面共通ボタン
		else if (param >= 101 && param < 10000)
		{	// ダイバー一覧（ページを返す共通ボタン）
			// 点検対象外シーケンス=なら
			if (Seq != (int)FORMATION_SEQ.DIVER_SELECT) return;
			
			// Back returns to the check screen in team mode. In leader mode it restores team mode
			// first and then returns to the leader screen.
			if (param == (int)FORMATION_SEQ.DIVER_SELECT) 
			{	// ページを返すボタンだったら
				if(m_isTeamSelect)
				{
					ChangeScreen("formation_check");
				}
				else
				{
					m_isTeamSelect = true;
					ChangeScreen("leader_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
			}
			else if(param == 102)
			{	//ソートボタンだったら
				ChangeScreen("sort");
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 0);
			}
			else
			{	//アイテムが押されたときは、プロフィールを出す
				// Cell parameter minus 103 gives the diver's position, so 105 selects diversID[2].
				int tmpindex = param - (int)FORMATION_SEQ.DIVER_SELECT - 2;
				
				// Divers outside the category open nothing.
				bool holdFlag = MenuUtil.IsCategoryDiverIndex(diversID[tmpindex]);
				if (holdFlag == true)
				{
					if (m_isTeamSelect)
					{	// チーム変更からの遷移の場合	
						// A diver not yet in the party opens its profile only if
						// MenuUtil.CheckPartyJoin allows it. A diver already in another slot opens
						// it when a swap makes sense: either that slot is not the leader slot, or
						// the target slot is filled.
						if (MenuUtil.CheckParty(PartyIndex, diversID[tmpindex]) == false)
					    {
					    	if(MenuUtil.CheckPartyJoin(PartyIndex, currentIndex, diversID[tmpindex]))
					        {
								selectDiver = tmpindex;
								ChangeScreen("diver_profile");	
								SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
							}
						}
	                    else
	                    {
	                        //既にそのチームに参加しているけど、リーダーではないなら
	                        int party = MenuUtil.CheckPartyNomber(PartyIndex, diversID[tmpindex]);
							int id = SaveData.GetPartySetsIndex(PartyIndex, currentIndex);
	                        if(party != currentIndex)
	                        {
								// 差し替えの場合
								if (party != 0 || id > 0)
								{
									selectDiver = tmpindex;
									ChangeScreen("diver_profile");
									SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
								}
							}
						}
					}
					else
					{	// ダイバーリーダーチェンジ
						selectDiver = tmpindex;
						// ダイバープロフィールを<開く
						ChangeScreen("diver_profile");
						SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
					}
				}				
			}
		}
		else if (param >= 10000)
		{
			// Lock icons are refreshed and the save is written before either result is handled.
			// Back returns to the list with SubSeq still 0, so the list is rebuilt.
			checkDiverLockAll();
			if (idx == 1) {
				// もどるボタンだった時
				Seq = (int)FORMATION_SEQ.DIVER_SELECT;
			}
			else
			{
				// ターゲットをパーティにセットして、パーティーフォーメーションにもどる
				if (m_isTeamSelect)
				{	// 部隊に加えるボタン
					// A diver not in the party goes into the slot. Otherwise the two slots swap:
					// with A in slot 1, choosing A for slot 3 puts A in 3 and slot 3's previous
					// occupant, or 0, in 1.
					int party = MenuUtil.CheckPartyNomber(PartyIndex, diversID[selectDiver]);
					if (party == -1)
					{	// 新規指定
						SaveData.SetPartySetsIndex(PartyIndex,  currentIndex, diversID[selectDiver]);
						SaveData.Data.partyIndex = PartyIndex;
	
						ChangeScreen("formation_check");
					}
					else
					{	// しわけ(入れ替え)
						int id = SaveData.GetPartySetsIndex(PartyIndex, currentIndex);
						SaveData.SetPartySetsIndex(PartyIndex,  currentIndex, diversID[selectDiver]);
						SaveData.SetPartySetsIndex(PartyIndex, party, id);
						SaveData.Data.partyIndex = PartyIndex;
						
						ChangeScreen("formation_check");
					}
				}
				else
				{	// 惑星知性強化用
					SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex(diversID[selectDiver]);
					// The element leader is set to the chosen diver's InventoryDID.
					SaveData.UpdateElementLeader(m_elementIndex, diverInfo.InventoryDID);
					ChangeScreen("leader_select");
				}
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
			}
		}
	}

	/// <summary>
	/// ページTAP
	/// </summary>
	void selectCallbackTap(int idx, int param)
	{
		if (Menu.MenuSubRoot.IsMoveMenu() || Menu.MenuSubRoot.IsPopupActive())
		{
			return;
		}

		// On the check screen, tapping a filled slot opens its profile, with paging over that
		// party's members. In the list, tapping a cell from 103 up opens it over all of diversID.
		// The remove cell and the back and sort buttons do nothing here.
		if (param >= 2 && param < 100)
		{
			if (Seq != (int)FORMATION_SEQ.CHECK) return;

			int pIndex = (param - 6) / 5;
			int sIndex = (param - 6) % 5;
			
			// 表示対象が存在するか
			if(SaveData.GetPartySetsIndex(pIndex, sIndex) > 0)
			{
				GameObject profile = GameObject.Find("menu_sub_root/scroll_side");
				DiverProfileScroller dps = profile.GetComponent<DiverProfileScroller>();
				dps.CreateList(SaveData.GetPartySetsList(pIndex));
				Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(SaveData.GetPartySetsIndex(pIndex, sIndex), 8, true, callBackProfile);
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			}
		} else if (param >= 103 && param < 10000)
		{	// ダイバー一覧画面・ダイバープロフィール
			if (Seq != (int)FORMATION_SEQ.DIVER_SELECT) return;
		
			GameObject profile = GameObject.Find("menu_sub_root/scroll_side");
			DiverProfileScroller dps = profile.GetComponent<DiverProfileScroller>();		
			dps.CreateList(diversID);
			
			int tmpindex = param - (int)FORMATION_SEQ.DIVER_SELECT - 2;
			// Passes 8 in team mode and 10 in leader mode.
			Menu.MenuSubRoot.OpenProfileUserIndex_AddPowerup(diversID[tmpindex], m_isTeamSelect ? 8 : 10, true, callBackProfile);
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		}
	}
	
	/// <summary>
	/// プロフィールのタップからのコールバック
	/// </summary>
	void callBackProfile(int idx, int param)
	{
		// After a profile popup opened from the list, lock icons are refreshed and the save
		// written. The popup is closed in every case.
		switch (Seq)
		{
		case (int)FORMATION_SEQ.DIVER_SELECT:
			checkDiverLockAll();
			break;
		}
		Menu.MenuSubRoot.ClosePopup();
	}
	
	/// <summary>
	/// 部隊用のダイバーロック情報を更新して、コールバックの停止
	/// </summary>
	void checkDiverLockAll()
	{
		// Re-reads each icon's lock flag through its DiverFindIndex, then saves SaveData even when
		// nothing changed.
		foreach(GameObject face in divers)
		{
			MenuFaceIcon cs = face.GetComponent<MenuFaceIcon>();
			int index = cs.DiverFindIndex;
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
			cs.SetActiveLock(info.bLock);
		}
		SaveData.Save();
	}
	
	/// <summary>
	/// 指定以外のバーティを非アクティブにする
	/// </summary>
	void ActivePartyOutHide(int partyIndex)
	{
		// Hides every page except the given one through MenuUtil.Active.
		for (int i = 0; i < partys.Count; i++)
		{
			if (i != partyIndex)
				MenuUtil.Active(partys[i], null, false);
		}
	}

	/// <summary>
	/// 開始前に内容を再配置する
	/// </summary>
	public void EndStart()
	{
		//指定以外を非表示
		ActivePartyOutHide(PartyIndex);

		// Puts the panel and clip offset on the current page, as InitFormationCheck does, so
		// PartyScroll must already be set.
		Vector3 scrollLocalPos = new Vector3(-partyScrollOffset * PartyIndex, 0f, 0f);
		PartyScroll.transform.localPosition = scrollLocalPos;
		UIPanel panel = PartyScroll.GetComponent<UIPanel>();
		panel.clipOffset = new Vector2(partyPanelClipOffset.x + -scrollLocalPos.x, 0f);

		ScrollDirForce = 0;
	}
	
	/// <summary>
	/// 画面切り替え
	/// </summary>
	/// <param name="tag"></param>
	void ChangeScreen(string tag)
	{
		// Ignored while Seq is REMOVE. Tags that switch sub menus reset SubSeq to 0 so the target
		// screen's init step runs. diver_profile changes only Seq, and sort opens a popup while
		// leaving Seq unchanged. An unknown tag does nothing.
		if(Seq == (int)FORMATION_SEQ.REMOVE)
		{ // 遷移中は何もしない
			return;
		}
		
		// 何かボタンを押した
		if(tag == "back_to_party_select")
		{	// パーティ選択へ帰る (FOEマルチ / ワールドマルチ)
			// END has no case in Update, so the component idles after leaving.
			ActivePartyOutHide(PartyIndex);
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.PARTY_SELECT, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.END;
			SaveData.Data.partyIndex = PartyIndex;
		}
		else if(tag == "diver_select")
		{	// ダイバー選択一覧へ
			ActivePartyOutHide(PartyIndex);
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.FORMATION_DIVER_SELECT, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_SELECT;
		}
		else if(tag == "formation_check")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.FORMATION_CHECK, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.CHECK;
		}
		else if(tag == "diver_profile")
		{
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.DIVER_PROFILE;
		}
		else if(tag == "sort")
		{
			Menu.MenuSubRoot.OpenPopup(1, null);
			InitFormationSort();
		}
		else if(tag == "leader_select")
		{
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.FORMATION_LEADER_SELECT, false, 20, null);
			SubSeq = 0;
			Seq = (int)FORMATION_SEQ.FORMATION_LEADER_SELECT;
		}
	}
	
	/// <summary>
	/// ボタン判定に使う画面判定
	/// </summary>
	bool isScreen(string tag)
	{
		// sort is always accepted. Tags without a case ask about screen id 0.
		int screenID = 0;
		if(tag == "back_to_party_select")
		{	// パーティ選択へ帰る (FOEマルチ / ワールドマルチ)
			screenID = (int)SUB_MENU.PARTY_SELECT;
		}
		else if(tag == "diver_select")
		{
			screenID = (int)SUB_MENU.FORMATION_DIVER_SELECT;
		}
		else if(tag == "formation_check")
		{
			screenID = (int)SUB_MENU.FORMATION_CHECK;
		}
		else if(tag == "sort")
		{
			return true;
		}
		
		return Menu.MenuSubRoot.IsMenuTask(screenID);
	}

	/// <summary>
	/// ルートに戻る
	/// </summary>
	public void BackToRoot()
	{
		// Returns to party selection only when prevTab is 1, otherwise to the check screen, and
		// resets to team mode afterwards.
		if(Menu.MenuSubRoot.prevTab == 1)
		{
			ChangeScreen("back_to_party_select");
		}
		else
		{
			ChangeScreen("formation_check");
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Result", 1);
		m_isTeamSelect = true;
	}
	
	/// <summary>
	/// ダイバーセレクトへ
	/// </summary>
	public void GoToDiverList(int element)
	{
		// The list itself is built by InitFormationDiverSelect on a later Update, so clearing
		// m_isTeamSelect after ChangeScreen still builds it in leader mode.
		m_elementIndex = element;
		backSeqForDiverSelect = FORMATION_SEQ.FORMATION_LEADER_SELECT;
		ChangeScreen("diver_select");
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("Menu", 2);
		m_isTeamSelect = false;
	}
}
