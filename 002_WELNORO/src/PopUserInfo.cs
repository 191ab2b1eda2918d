/*
 * Shows another player's profile in a popup: a header with grade, rank, name, crown count and
 * goddess, a party row, an element-leader row, six master-trophy slots with particle effects, a
 * list of season grades, and a friend-request or own-info button. One of three public entry points
 * stores the ids, then a get* coroutine raises the 'switch' flag, sends a ServerClient request,
 * polls IsBusy, and hands off to an init*Window coroutine that reads the matching SCAPI_*.Data
 * result and starts the fill coroutines. Widgets come from pools built in Start and are reused on
 * every open; each is collapsed on one axis and grown back with TweenScale, staggered by
 * iconShowDelay. isShow gates closing: the init*Window coroutines set it once they have started
 * filling, and closePopup collapses everything, clears the flag and 'switch', and runs the close
 * callback. Tapping a diver slot opens a DiverProfileWindow for the list that slot was filled
 * from.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PopUserInfo : MonoBehaviour 
{

	/// <summary>
	/// Instantiated six times under masterListUIGrid by initMasterObject, one per trophy slot.
	/// </summary>
	[SerializeField]
	private GameObject masterPrefab;

	/// <summary>
	/// Instantiated on demand by setGrade, one per grade entry, under gradeListUIGrid.
	/// </summary>
	[SerializeField]
	private GameObject scorePrefab;

	/// <summary>
	/// Shared prefab for all three diver rows; the fill coroutines use its MenuDiverInfo component
	/// without a null check, while its ButtonObject is optional.
	/// </summary>
	[SerializeField]
	private GameObject diverPrefab;

	/// <summary>
	/// Sprite-name suffixes for trophy slots; setTrophy reads entries 1 to 5 to build names such as
	/// 'trophy_sheep_fire' for slot 1, while slot 0 uses its own frame and never reads its entry.
	/// </summary>
	private static readonly string[] master_icon = { "18", "fire", "water", "tree", "light", "dark" };
	/// <summary>
	/// Pool sizes for the three diver rows; the fill coroutines index these pools by list position,
	/// so a list given to setCurParty may hold at most 4 entries and one given to setPastParty or
	/// setElementLeader at most 5.
	/// </summary>
	private static readonly int MAX_DIVER_OBJECT = 4;
	private static readonly int MAX_PARTY_OBJECT = 5;
	private static readonly int MAX_ELEMENT_LEADER_OBJECT = 5;
	/// <summary>
	/// Stagger step in seconds between widget tweens: item i starts after i * 0.05 s, so the fifth
	/// party slot (i = 4) starts 0.2 s after the first.
	/// </summary>
	private static readonly float iconShowDelay = 0.05f;
	/// <summary>
	/// Target of the current lookup; set by every entry point and reused by requestFriend and by
	/// the own-profile check in initUserProfileWindow.
	/// </summary>
	private int userID;
	/// <summary>
	/// masterID and rankNum are only read by the request in getDreamMasterUserProfile.
	/// </summary>
	private int masterID;
	private int rankNum;
	/// <summary>
	/// Loop bound in setTrophy; it must not exceed the six entries held by list_master and
	/// master_title.
	/// </summary>
	private static readonly int MAX_TROPHY = 6;						///トロフィーの数

	///※スクロール関連
	[SerializeField]
	private UIScrollView	scrollview;				///<	スクロールビューハンドル
	[SerializeField]
	private UIGrid	masterListUIGrid;						///<	UIGrid ハンドル
	[SerializeField]
	private UIGrid	gradeListUIGrid;						///<	UIGrid ハンドル
	[SerializeField]
	private UIGrid	diverTableUIGrid;						///<	UIGrid ハンドル
	[SerializeField]
	private UIGrid	partyTableUIGrid;						///<	UIGrid ハンドル
	/// <summary>
	/// The two action buttons are both hidden at the start of every load, and at most one is shown
	/// again by showFriendButton or showUserInfoButton.
	/// </summary>
	[SerializeField]
	private GameObject btnFriend;
	[SerializeField]
	private GameObject btnUserInfo;
	[SerializeField]
	private UIGrid	elementLeaderDiversTableUIGrid;			///<	UIGrid ハンドル

	/// <summary>
	/// Header widgets filled and revealed by setTop, then collapsed and deactivated again in
	/// closePopup.
	/// </summary>
	[SerializeField]
	private UISprite	gradeUISprite;
	[SerializeField]
	private UILabel		userRankUILabel;
	[SerializeField] 
	private UILabel		userNameUILabel;
	[SerializeField]
	private GameObject	userCrownGameObject;
	[SerializeField]
	private UILabel		userCrownValueUILabel;
	[SerializeField]
	private GameObject	goddessGameObject;
	[SerializeField]
	private UIWidget	goddessColorUIWidget;

	public delegate IEnumerator callbackFunc();
	/// <summary>
	/// Sum of all trophy counts for the shown user; reset to 0 at the start of each load, added to
	/// by setTrophy, and read for the leader's master frame and to decide whether effectStart runs.
	/// </summary>
	private int totalMaster = 0;
	/// <summary>
	/// True once an init*Window coroutine has started all fill steps; callBackCloseBtn ignores taps
	/// while it is false, and OpenToClose reports it.
	/// </summary>
	private bool isShow = false;
	public callbackFunc callback = null;
	/// <summary>
	/// Localized titles, one per trophy slot, in the same order as master_icon; filled once in
	/// Start.
	/// </summary>
	private List<string> master_title = new List<string>();
	/// <summary>
	/// Widget pools: entries are created once and reused across opens; nothing here destroys them.
	/// </summary>
	private List<GameObject> list_master = new List<GameObject>();
	private List<GameObject> list_grade = new List<GameObject>();
	private List<GameObject> list_diver = new List<GameObject>();
	private List<GameObject> list_party = new List<GameObject>();
	private List<GameObject> list_elementLeader = new List<GameObject>();
	/// <summary>
	/// Rebuilt on each load; ShowDiverDetail indexes these lists by the tapped slot, so they must
	/// stay aligned with the slots they were drawn into.
	/// </summary>
	private List<SaveData.DiverInfo> _partyList;
	private List<SaveData.DiverInfo> _elementLeaderList;

	[SerializeField]
	private ButtonObject btn_close;

	/// <summary>
	/// Creates empty pools, fills them through initMasterObject and initDiversObject, and loads the
	/// titles; setTrophy later indexes master_title and list_master by slot, so both must hold six
	/// entries from here on. The close button is wired with param 0 and enabled with enableBack,
	/// paired with disableBack in closePopup.
	/// </summary>
	void Start () 
	{
		list_master = new List<GameObject> ();
		list_grade = new List<GameObject>();
		list_diver = new List<GameObject> ();
		list_party = new List<GameObject>();
		master_title = new List<string> ();
		list_elementLeader = new List<GameObject>();
		callback = null;
		initMasterTitle ();
		initMasterObject ();
		initDiversObject ();	
		_partyList = new List<SaveData.DiverInfo>();
		_elementLeaderList = new List<SaveData.DiverInfo>();
		btn_close.callBackParam = 0;
		btn_close.callBack = callBackCloseBtn;
		btn_close.enableBack();
	}

	/// <summary>
	/// Appends six localized titles; their order matches trophy slot indices 0 to 5 used by
	/// setTrophy.
	/// </summary>
	void initMasterTitle()
	{
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_18"));
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_atr0"));
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_atr1"));
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_atr2"));
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_atr3"));
		master_title.Add (SingletonMonoBehaviour<MessageData>.Instance.Get("menu","special_ranking_master_atr4"));

	}

	/// <summary>
	/// Ensures six trophy widgets exist, reusing pooled ones, and collapses each horizontally (x
	/// scale 0) so setTrophy's tween can grow it to full size; Reposition lays out the grid after
	/// children are added.
	/// </summary>
	void initMasterObject()
	{
		for( int i = 0; i < 6;i ++)
		{
			GameObject g;
			if(list_master.Count > i)
			{
				g = list_master[i];
			}
			else
			{
				g = NGUITools.AddChild(masterListUIGrid.gameObject, masterPrefab);
				list_master.Add(g);
			}
			g.transform.localScale = new Vector3(0f, 1f, 1f);
		}
		masterListUIGrid.Reposition ();
	}

	/// <summary>
	/// Same pool-then-collapse pattern for the three diver rows, collapsed vertically (y scale 0):
	/// 4 widgets for the current party, 5 for a past party and 5 for element leaders.
	/// </summary>
	void initDiversObject()
	{

		for(int i=0; i<MAX_DIVER_OBJECT; i++)
		{
			GameObject g;
			if(list_diver.Count > i)
			{
				g = list_diver[i];
			}
			else
			{
				g = NGUITools.AddChild(diverTableUIGrid.gameObject, diverPrefab);
				list_diver.Add(g);
			}
			g.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		diverTableUIGrid.Reposition ();

		for(int i=0; i<MAX_PARTY_OBJECT; i++)
		{
			GameObject g;
			if(list_party.Count > i)
			{
				g = list_party[i];
			}
			else
			{
				g = NGUITools.AddChild(partyTableUIGrid.gameObject, diverPrefab);
				list_party.Add(g);
			}
			g.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		partyTableUIGrid.Reposition();

		for(int i=0; i < MAX_ELEMENT_LEADER_OBJECT; ++i)
		{
			GameObject g;
			if(list_elementLeader.Count > i)
			{
				g = list_elementLeader[i];
			}
			else
			{
				g = NGUITools.AddChild(elementLeaderDiversTableUIGrid.gameObject, diverPrefab);
				list_elementLeader.Add(g);
			}
			g.transform.localScale = new Vector3(1f, 0f, 1f);
		}
		elementLeaderDiversTableUIGrid.Reposition ();

	}

	/// <summary>
	/// Handler given to DiverProfileWindow and the side scroller; it only dismisses the sub-root
	/// popup.
	/// </summary>
	private void callBackProfile(int idx, int param)
	{
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Clears isShow before starting closePopup so a second tap during the close does nothing;
	/// while loading or after closing, isShow is false and the tap is ignored.
	/// </summary>
	private void callBackCloseBtn(int idx, int param)
	{
		if(isShow)
		{
			isShow = false;
			StartCoroutine("closePopup");
		}
	}

	/// <summary>
	/// Opens a two-button confirmation (popup type 5) and finds it by its clone name, so that
	/// object must exist under that exact name right after OpenPopup. Both buttons route to
	/// callBackInviteFriend, told apart by callBackParam: 0 for btn_no, 1 for btn_yes.
	/// </summary>
	private void callBackAddFriend(int idx, int param)
	{
		Menu.MenuSubRoot.OpenPopup( 5, null, false );
		GameObject popup = GameObject.Find("common_popup_2btn(Clone)");
		ButtonObject bo;
		bo = (ButtonObject)popup.transform.Find("pos/btn_no").GetComponent<ButtonObject>();
		if ( bo != null )
		{
			bo.callBackParam = 0;
			bo.callBack = callBackInviteFriend;
			bo.enableBack ();
		}
		bo = (ButtonObject)popup.transform.Find("pos/btn_yes").GetComponent<ButtonObject>();
		if ( bo != null )
		{
			bo.callBackParam = 1;
			bo.callBack = callBackInviteFriend;
		}
		MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
		MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_txt"), false);
	}

	/// <summary>
	/// param 0 cancels with the NG sound; param 1 closes the dialog first, plays the OK sound, then
	/// starts the request. Any other value does nothing.
	/// </summary>
	private void callBackInviteFriend(int idx, int param)
	{
		if (param == 0) 
		{
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG ();
			Menu.MenuSubRoot.ClosePopup ();
		}
		else if (param == 1) 
		{
			Menu.MenuSubRoot.ClosePopup ();
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK ();
			StartCoroutine("requestFriend");
		}
	}

	/// <summary>
	/// Sends FRIEND_REQUEST for userID only when the client is idle, polls every frame until it is
	/// idle, waits one more second, and shows the dialog chosen from
	/// SCAPI_FriendRequest.Data.RESULT.
	/// </summary>
	private IEnumerator requestFriend()
	{
		if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.FRIEND_REQUEST, userID);
		}

		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) 
		{
			/// Loading中
			yield return null;
		}
		
		yield return new WaitForSeconds(1.0f);
		setPopup (SCAPI_FriendRequest.Data.RESULT);
		
		yield return null;
	}

	private void callBackUserInfo(int idx, int param)
	{
		StartCoroutine("openUserInfo");
	}

	/// <summary>
	/// Starts closePopup without waiting for it, then waits 0.4 s, longer than the 0.1 s collapse
	/// tweens, before opening the player info popup.
	/// </summary>
	private IEnumerator openUserInfo()
	{
		StartCoroutine("closePopup");
		yield return new WaitForSeconds(0.4f);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		Menu.Instance.OpenPlayerInfoPopup(); 
		yield return null;
	}


	private void callBackResultPopup(int idx,int param)
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Opens a one-button dialog (popup type 9), wires its OK button to callBackResultPopup, and
	/// picks a title/text message pair by result code. Example: i = -3018 shows
	/// fr_friend_error_max_title with fr_friend_error_max_text; any code not listed, including 0,
	/// gets the default error pair.
	/// </summary>
	private void setPopup(int i)
	{
		Menu.MenuSubRoot.OpenPopup (9, null, false);
		GameObject popup = GameObject.Find ("common_popup_1btn_small(Clone)").gameObject;

		ButtonObject bo;
		bo = (ButtonObject)popup.transform.Find("pos/btn_ok").GetComponent<ButtonObject>();
		if(bo != null)
		{
			bo.callBackParam = 0;
			bo.callBack = callBackResultPopup;
			bo.enableBack();
		}

		if (i == 1)
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_select_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_send_apply_txt"), false);
		}
		else if(i == -3001 || i == -3002)
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_search_invalid_id"), false);
		}
		else if(i == -3005 || i == -3017)
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_regist_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_regist_txt"), false);
		}
		else if(i == -3006 || i == -3018)
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_max_text"), false);
		}
		else
		{
			MenuUtil.LabelText(popup, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default_title"), false);
			MenuUtil.LabelText(popup, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "fr_friend_error_default"), false);
		}
	}

	/// <summary>
	/// Collapses every pooled widget with 0.1 s tweens to y scale 0 and snaps the header shut,
	/// deactivating it so setTop's activation and tweens replay on the next open. StopCoroutine by
	/// name ends effectStart at once, which works because it was started by name; clearing 'switch'
	/// would also end its loop.
	/// </summary>
	private IEnumerator closePopup()
	{
		foreach(GameObject g in list_grade)
		{
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f));
		}
		// Effect children are hidden here so the next setTrophy re-enables only the slots with a
		// positive count.
		for(int i=0; i<6; i++)
		{
			if(list_master.Count > i)
			{
				GameObject g = list_master[i];
				MenuUtil.Active(g, "effect", false);
				TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f));
			}
		}

		StopCoroutine("effectStart");

		foreach(GameObject g in list_diver)
		{
			// Setting delay to 0 drops any stagger delay left from opening, so every slot starts
			// closing immediately.
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f)).delay = 0f;
		}
		foreach(GameObject g in list_party)
		{
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f)).delay = 0f;
		}
		foreach(GameObject g in list_elementLeader)
		{
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 0f, 1f)).delay = 0f;
		}

		// The header is set directly rather than tweened: the grade sprite goes to zero on all
		// axes, the rest collapse vertically.
		gradeUISprite.gameObject.transform.localScale = Vector3.zero;
		userRankUILabel.gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		userNameUILabel.gameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		userCrownGameObject.transform.localScale = new Vector3(1f, 0f, 1f);
		goddessGameObject.transform.localScale = new Vector3(1f, 0f, 1f);

		gradeUISprite.gameObject.SetActive(false);
		userRankUILabel.gameObject.SetActive(false);
		userNameUILabel.gameObject.SetActive(false);
		userCrownGameObject.SetActive(false);
		goddessGameObject.SetActive(false);
		
		MenuUtil.SetBool(gameObject, null, "switch", false);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();

		// Runs once per close, after the collapse tweens have been started.
		if(closeCallback != null) closeCallback();
		
		btn_close.disableBack();
		isShow = false;
		yield return null;
	}

	private List<SaveData.DiverInfo> savedataDiverInfoDiverList = new List<SaveData.DiverInfo>();
	private List<SaveData.DiverInfo> savedataDiverInfoPartyList = new List<SaveData.DiverInfo>();
	private List<SaveData.DiverInfo> savedataDiverInfoElementLeaderList = new List<SaveData.DiverInfo>();
	
	/// <summary>
	/// Copies a server diver record field by field into a new SaveData.DiverInfo, including
	/// experience and the max-level fields.
	/// </summary>
	private SaveData.DiverInfo makeDiverInfo(SCAPI_PartyListSearch.diver_info i)
	{
		SaveData.DiverInfo diverInfo = new SaveData.DiverInfo (){
			DiverID = i.diver_id, Level = i.diver_level, Exp = i.diver_exp,  SkillLevel = i.diver_skill_level,
			hp = i.diver_life, atk = i.diver_attack, heal = i.diver_heal, overlap_count = i.diver_overlap_reinforce_count,
			diver_life_promote = i.diver_life_promote, diver_attack_promote = i.diver_attack_promote, diver_heal_promote = i.diver_heal_promote,
			diver_max_level = i.diver_max_level, diver_max_level_over = i.diver_max_level_over, diver_max_level_over_limit = i.diver_max_level_over_limit
		};
		return diverInfo;
	}

	/// <summary>
	/// Same field mapping as the diver_info overload, taking the element-leader search record type.
	/// </summary>
	[System.ObsoleteAttribute("APIで使用するDiverInfoを統一後、この関数を削除する")]
	private SaveData.DiverInfo makeDiverInfoFromElementLeaderDiverInfo(SCAPI_ElementLeaderSearch.DiverInfo diverInfo)
	{
		return new SaveData.DiverInfo()
		{
			DiverID = diverInfo.diver_id,
			Level = diverInfo.diver_level,
			Exp = diverInfo.diver_exp,
			SkillLevel = diverInfo.diver_skill_level,
			hp = diverInfo.diver_life,
			atk = diverInfo.diver_attack,
			heal = diverInfo.diver_heal,
			overlap_count = diverInfo.diver_overlap_reinforce_count,
			diver_life_promote = diverInfo.diver_life_promote,
			diver_attack_promote = diverInfo.diver_attack_promote,
			diver_heal_promote = diverInfo.diver_heal_promote,
			diver_max_level = diverInfo.diver_max_level,
			diver_max_level_over = diverInfo.diver_max_level_over,
			diver_max_level_over_limit = diverInfo.diver_max_level_over_limit
		};
	}

	/// <summary>
	/// Runs while 'switch' stays true: every 0.2 s it picks one trophy slot at random (the int
	/// overload of Range excludes the upper bound, so 0 to 5 for six slots) and plays that slot's
	/// particle system if its effect object is active and not already playing. Slots with a zero
	/// count keep their effect inactive, so picking one does nothing for that tick.
	/// </summary>
	private IEnumerator effectStart()
	{
		while(MenuUtil.GetBool(this.gameObject, null, "switch"))
		{
			if(0 < list_master.Count)
			{
				int i = UnityEngine.Random.Range(0, list_master.Count);
				
				GameObject g = list_master[i];
				GameObject p = g.transform.FindChild("effect").gameObject;
				if(p.activeSelf)
				{
					ParticleSystem ps = p.GetComponent<ParticleSystem>();
					if(!ps.isPlaying) ps.Play();
				}

			}
			yield return new WaitForSeconds(0.2f);
		}
	}


	/// <summary>
	/// Optional action run by closePopup on every close; SetCloseCallback replaces any earlier one
	/// rather than adding to it.
	/// </summary>
	private System.Action closeCallback;
	public void SetCloseCallback(System.Action Callback)
	{
		closeCallback = Callback;
	}
	
	/// <summary>
	/// Same path as tapping the close button, including its isShow guard.
	/// </summary>
	public void Close()
	{
		callBackCloseBtn(0,0);
	}

	/// <summary>
	/// Entry point for the ordinary profile search. It returns without doing anything while save
	/// data exists and the tutorial is not finished; with no save data loaded it proceeds.
	/// </summary>
	public void initUserProfile(int uid)
	{
		///@note friend-> 3.6 周回型チュートリアル対応
		if(SaveData.Data != null)
		{
			if(SaveData.Data.bTutorialEnd != true)
			{
				return;
			}
		}

		userID = uid;
		StartCoroutine("getUserProfile");
	}

	/// <summary>
	/// Resets the scroll, raises 'switch', resets totalMaster and hides both action buttons; after
	/// 0.1 s it shows the connection popup, sends PROFIE_SEARCH for userID and polls every 0.1 s
	/// until the client is idle. Only then does it run initUserProfileWindow, which reads the
	/// stored response.
	/// </summary>
	private IEnumerator getUserProfile()
	{
		scrollview.ResetPosition ();
		MenuUtil.SetBool(this.gameObject, null, "switch", true);

		totalMaster = 0;

		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow (true);

		SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.PROFIE_SEARCH, userID);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) 
		{ 
			/// Loading
			yield return new WaitForSeconds(0.1f);
		}

		///// 内部的なパーティSet
		yield return StartCoroutine("initUserProfileWindow");
	}

	/// <summary>
	/// Builds the window from SCAPI_ProfileSearch.Data. The party has four divers (diver0 to
	/// diver3) and goes to the current-party row; element leaders diver0 to diver4 fill five slots.
	/// Fill coroutines are started, not awaited, so the rows animate in parallel, each yielding per
	/// item.
	/// </summary>
	private IEnumerator initUserProfileWindow()
	{
		SCAPI_ProfileSearch._USER_DATA userdata = SCAPI_ProfileSearch.Data.USER_DATA;
		///パーティ情報
		SCAPI_ProfileSearch._USER_PARTY_DATA partylist = SCAPI_ProfileSearch.Data.USER_PARTY_DATA;
		// Stored for ShowDiverDetail, which shows this name for a diver with ID 1.
		SaveData.friendPartySetsUserName = userdata.user_name;

		setTop(userdata.grade_level, userdata.rank, userdata.user_name, userdata.total_stars, userdata.goddess_id);
		yield return null;
		_partyList.Clear();
		_partyList.Add(makeDiverInfo(partylist.diver0));
		_partyList.Add(makeDiverInfo(partylist.diver1));
		_partyList.Add(makeDiverInfo(partylist.diver2));
		_partyList.Add(makeDiverInfo(partylist.diver3));
		yield return null;
		StartCoroutine("setCurParty", _partyList);
		yield return null;

		SCAPI_ProfileSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_ProfileSearch.Data.USER_ATTRIBUTE_LEADER;
		_elementLeaderList.Clear();
		_elementLeaderList.Add(makeDiverInfo(elelist.diver0));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver1));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver2));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver3));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver4));
		yield return 0.1f;
		StartCoroutine("setElementLeader", _elementLeaderList);
		yield return null;

		StartCoroutine("setTrophy", userdata.master_title_count);
		yield return null;

		StartCoroutine("setGrade", userdata.gradePointList);
		yield return null;
		// Own profile shows the user-info button; another user's shows the friend button only when
		// the server allows a request, otherwise neither button appears.
		if (userID == SaveData.Data.USER_ID)
		{
			showUserInfoButton();

			ButtonObject b = btnUserInfo.GetComponent<ButtonObject>();

			b.callBackParam = 0;
			b.callBack = callBackUserInfo;
		}
		else
		{
			if (SCAPI_ProfileSearch.Data.IS_FRIEND_POSSIBLE) 
			{
				showFriendButton();

				ButtonObject b = btnFriend.GetComponent<ButtonObject>();

				b.callBackParam = 0;
				b.callBack = callBackAddFriend;
			}
		}
		// From here the close button works, even if the fill coroutines are still running.
		isShow = true;
	}

	/// <summary>
	/// Entry point for ranking views; unlike initUserProfile it has no tutorial check.
	/// </summary>
	public void initUserProfileForSpecialStage(int uid)
	{
		userID = uid;
		StartCoroutine("getSpecialRankingUserProfile");
	}

	/// <summary>
	/// Same preparation as getUserProfile. GlobalParamObject.TermStageType decides which request is
	/// sent; the challenge request passes EventStageID, the other passes the literal 2 in that
	/// position.
	/// </summary>
	private IEnumerator getSpecialRankingUserProfile()
	{
		scrollview.ResetPosition ();
		MenuUtil.SetBool(this.gameObject, null, "switch", true);
		
		totalMaster = 0;

		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow (true);

		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge) {
			SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.CHALLENGE_RANKING_SEARCH, SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID, SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID, userID);
		} else {
			SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIALSTAGE_RANKING_SEARCH, SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID, 2, userID);
		}
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
			/// Loading
			yield return new WaitForSeconds(0.1f);
		}

		// Must mirror the check before the request so the builder reads the response type that was
		// requested.
		if(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge) {
			yield return StartCoroutine ("initChallengeRankingWindow");
		} else {
			yield return StartCoroutine ("initSpecialRankingWindow");
		}
	}

	/// <summary>
	/// Prefers the high-score party and falls back to the accumulated-points party when the former
	/// is null. The shown name comes from the party record unless it is null or empty, then from
	/// USER_DATA. Five party divers (diver1 to diver5) go to the past-party row.
	/// </summary>
	private IEnumerator initSpecialRankingWindow()
	{
		SCAPI_SpecialRankingSearch._RANK_PARTY_INFO pInfo = SCAPI_SpecialRankingSearch.Data.HIGH_SCORE_PARTY_DIVER_INFO != null ?
			SCAPI_SpecialRankingSearch.Data.HIGH_SCORE_PARTY_DIVER_INFO : SCAPI_SpecialRankingSearch.Data.HIGH_ACCU_POINT_PARTY_DIVER_INFO;
		SCAPI_SpecialRankingSearch._USER_DATA userdata = SCAPI_SpecialRankingSearch.Data.USER_DATA;
		///パーティ情報
		SCAPI_SpecialRankingSearch._party_info partylist = pInfo.party_info;
		SaveData.friendPartySetsUserName = string.IsNullOrEmpty(pInfo.user_name) ? userdata.user_name : pInfo.user_name;
		
		setTop(pInfo.user_grade_level, pInfo.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, pInfo.goddess_id);
		yield return 0.1f;
		_partyList.Clear();
		_partyList.Add(makeDiverInfo(partylist.diver1));
		_partyList.Add(makeDiverInfo(partylist.diver2));
		_partyList.Add(makeDiverInfo(partylist.diver3));
		_partyList.Add(makeDiverInfo(partylist.diver4));
		_partyList.Add(makeDiverInfo(partylist.diver5));
		
		yield return 0.1f;
		
		StartCoroutine("setPastParty", _partyList);
		yield return null;
		
		///属性リーダー
		SCAPI_SpecialRankingSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_SpecialRankingSearch.Data.USER_ATTRIBUTE_LEADER;
		_elementLeaderList.Clear();
		_elementLeaderList.Add(makeDiverInfo(elelist.diver0));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver1));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver2));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver3));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver4));
		yield return 0.1f;
		StartCoroutine("setElementLeader", _elementLeaderList);
		yield return null;
		
		
		StartCoroutine ("setTrophy", userdata.master_title_count);
		yield return null;
		
		StartCoroutine ("setGrade", userdata.gradePointList);
		yield return null;

		if(SCAPI_SpecialRankingSearch.Data.IS_FRIEND_POSSIBLE)
		{
			showFriendButton();

			ButtonObject b = btnFriend.GetComponent<ButtonObject>();

			b.callBackParam = 0;
			b.callBack = callBackAddFriend;
		}
		
		isShow = true;
	}

	/// <summary>
	/// Same build as initSpecialRankingWindow from SCAPI_ChallengeRankingSearch, with a single
	/// PARTY_DIVER_INFO record and no fallback.
	/// </summary>
	private IEnumerator initChallengeRankingWindow()
	{
		SCAPI_ChallengeRankingSearch._RANK_PARTY_INFO pInfo = SCAPI_ChallengeRankingSearch.Data.PARTY_DIVER_INFO;
		SCAPI_ChallengeRankingSearch._USER_DATA userdata = SCAPI_ChallengeRankingSearch.Data.USER_DATA;
		///パーティ情報
		SCAPI_ChallengeRankingSearch._party_info partylist = pInfo.party_info;
		SaveData.friendPartySetsUserName = string.IsNullOrEmpty(pInfo.user_name) ? userdata.user_name : pInfo.user_name;
		
		setTop(pInfo.user_grade_level, pInfo.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, pInfo.goddess_id);
		yield return 0.1f;
		_partyList.Clear();
		_partyList.Add(makeDiverInfo(partylist.diver1));
		_partyList.Add(makeDiverInfo(partylist.diver2));
		_partyList.Add(makeDiverInfo(partylist.diver3));
		_partyList.Add(makeDiverInfo(partylist.diver4));
		_partyList.Add(makeDiverInfo(partylist.diver5));

		yield return 0.1f;
		StartCoroutine("setPastParty", _partyList);
		yield return null;

		///属性リーダー
		SCAPI_ChallengeRankingSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_ChallengeRankingSearch.Data.USER_ATTRIBUTE_LEADER;
		_elementLeaderList.Clear();
		_elementLeaderList.Add(makeDiverInfo(elelist.diver0));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver1));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver2));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver3));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver4));
		yield return 0.1f;
		StartCoroutine("setElementLeader", _elementLeaderList);
		yield return null;
		
		
		StartCoroutine ("setTrophy", userdata.master_title_count);
		yield return null;
		
		StartCoroutine ("setGrade", userdata.gradePointList);
		yield return null;
		
		if(SCAPI_ChallengeRankingSearch.Data.IS_FRIEND_POSSIBLE)
		{
			showFriendButton();
			
			ButtonObject b = btnFriend.GetComponent<ButtonObject>();
			
			b.callBackParam = 0;
			b.callBack = callBackAddFriend;
		}
		
		isShow = true;
	}

	/// <summary>
	/// Stores the master ID, rank number and user ID read by the SPECIAL_RANKING_HIGHSCORE request
	/// in getDreamMasterUserProfile.
	/// </summary>
	public void initUserProfileForDreamMaster(int mid, int num, int uid)
	{
		masterID = mid;
		rankNum = num;
		userID = uid;
		StartCoroutine("getDreamMasterUserProfile");
	}

	/// <summary>
	/// Same preparation, request and polling as getUserProfile, then builds from
	/// SCAPI_DreamMasterSearch.
	/// </summary>
	private IEnumerator getDreamMasterUserProfile()
	{
		scrollview.ResetPosition ();
		MenuUtil.SetBool(this.gameObject, null, "switch", true);
		
		totalMaster = 0;

		btnFriend.SetActive(false);
		btnUserInfo.SetActive(false);
		yield return new WaitForSeconds(0.1f);
		
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow (true);

		SingletonMonoBehaviour<ServerClient>.Instance.Request (ServerClient.SEQ.SPECIAL_RANKING_HIGHSCORE, masterID, rankNum, userID);
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy ()) {
			/// Loading
			yield return new WaitForSeconds(0.1f);
		}
		
		yield return StartCoroutine ("initDreamMasterWindow");
	}

	/// <summary>
	/// Reads HIGH_SCORE_INFO with the same name fallback and five-diver past party as the other
	/// ranking windows.
	/// </summary>
	private IEnumerator initDreamMasterWindow()
	{
		SCAPI_DreamMasterSearch._RANK_PARTY_INFO pInfo = SCAPI_DreamMasterSearch.Data.HIGH_SCORE_INFO;
		SCAPI_DreamMasterSearch._USER_DATA userdata = SCAPI_DreamMasterSearch.Data.USER_DATA;
		///パーティ情報
		SCAPI_DreamMasterSearch._party_info partylist = pInfo.party_info;
		SaveData.friendPartySetsUserName = string.IsNullOrEmpty(pInfo.user_name) ? userdata.user_name : pInfo.user_name;

		setTop(pInfo.user_grade_level, pInfo.user_rank, SaveData.friendPartySetsUserName, userdata.total_stars, pInfo.goddess_id);
		yield return 0.1f;
		_partyList.Clear();
		_partyList.Add(makeDiverInfo(partylist.diver1));
		_partyList.Add(makeDiverInfo(partylist.diver2));
		_partyList.Add(makeDiverInfo(partylist.diver3));
		_partyList.Add(makeDiverInfo(partylist.diver4));
		_partyList.Add(makeDiverInfo(partylist.diver5));

		yield return 0.1f;
		
		StartCoroutine("setPastParty", _partyList);
		yield return null;
		
		///属性リーダー
		SCAPI_DreamMasterSearch._USER_ATTRIBUTE_LEADER elelist = SCAPI_DreamMasterSearch.Data.USER_ATTRIBUTE_LEADER;
		_elementLeaderList.Clear();
		_elementLeaderList.Add(makeDiverInfo(elelist.diver0));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver1));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver2));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver3));
		_elementLeaderList.Add(makeDiverInfo(elelist.diver4));
		yield return 0.1f;
		StartCoroutine("setElementLeader", _elementLeaderList);
		yield return null;

		StartCoroutine ("setTrophy", userdata.master_title_count);
		yield return null;
		
		StartCoroutine ("setGrade", userdata.gradePointList);
		yield return null;

		if(SCAPI_DreamMasterSearch.Data.IS_FRIEND_POSSIBLE)
		{
			showFriendButton();

			ButtonObject b = btnFriend.GetComponent<ButtonObject>();

			b.callBackParam = 0;
			b.callBack = callBackAddFriend;
		}

		isShow = true;
	}

	/// <summary>
	/// Fills and reveals the five header widgets with 0.1 s tweens staggered by iconShowDelay:
	/// grade at 0 s, rank 0.05 s, name 0.1 s, crown 0.15 s, goddess 0.2 s. Example: grade 7 gives
	/// sprite 'grade_07', and a goddess image_id of 12 gives textures 'chN_0012_w' and
	/// 'chF_0012_mcb'. goddess_id indexes GoddessDataSets directly, so it must be a valid key
	/// there.
	/// </summary>
	public void setTop(int grade, int rank, string name, int crown, int goddess_id)	
	{
		gradeUISprite.spriteName = string.Format("grade_{0:D2}", grade);
		gradeUISprite.gameObject.SetActive(true);
		
		TweenScale.Begin(gradeUISprite.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = 0*PopUserInfo.iconShowDelay;
		
		userRankUILabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_rank"), rank);
		userRankUILabel.gameObject.SetActive(true);
		
		TweenScale.Begin(userRankUILabel.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = 1*PopUserInfo.iconShowDelay;
		
		userNameUILabel.text = name;
		userNameUILabel.gameObject.SetActive(true);
		
		TweenScale.Begin(userNameUILabel.gameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = 2*PopUserInfo.iconShowDelay;
		
		userCrownValueUILabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "popup_user_info_crown"), crown);
		userCrownGameObject.gameObject.SetActive(true);
		
		TweenScale.Begin(userCrownGameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = 3*PopUserInfo.iconShowDelay;

		GoddessesData.GoddessData goddessData = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[goddess_id];

		goddessColorUIWidget.color = goddessData.bg_color;
		MenuUtil.TextureASync(gameObject, "pos/window/top/megami/megami_name", string.Format("chN_{0:D4}_w", goddessData.image_id), "megami", ".png");
		MenuUtil.TextureASync(gameObject, "pos/window/top/megami/megami_img", string.Format("chF_{0:D4}_mcb", goddessData.image_id), "megami", ".png");
		goddessGameObject.gameObject.SetActive(true);

		TweenScale.Begin(goddessGameObject, 0.1f, new Vector3(1f, 1f, 1f)).delay = 4*PopUserInfo.iconShowDelay;
	}

///<paramref name="info"/>
/// [in] パーティの情報，必ず4件のパーティ情報が格納されている必要があります
	private IEnumerator setCurParty(List<SaveData.DiverInfo> info)
	{
		// Each slot's button passes its index as callBackParam, which ShowDiverDetail uses to read
		// _partyList. Slot 0 gets the master frame for totalMaster as it stands when slot 0 runs,
		// plus the leader mark; index 4 is marked cooperator and other indices invisible. This
		// indexes list_diver, which holds four widgets.
		for(int i = 0; i < info.Count; i ++)
		{
			GameObject g = list_diver[i];

			ButtonObject b = g.GetComponent<ButtonObject>();

			if(b != null)
			{
				b.callBackParam = i;
				b.callBack = SelectParty;
		
				// NTFデバッグ対応はボタンのタップを拡張
				b.callBackTap = SelectParty;
			}

			SaveData.DiverInfo dInfo = info[i];
			MenuDiverInfo diverInfo = g.GetComponent<MenuDiverInfo> ();
			diverInfo.initWithDiverInfo (dInfo);
			diverInfo.showStates (false);

			if (i == 0)
			{
				diverInfo.setFrameMaster(totalMaster);
			}
			if (i == 0)
			{
				diverInfo.setLeader ();
			}
			else if (i == 4)
			{
				diverInfo.setCooperator ();
			}
			else
			{
				diverInfo.setInvisible ();
			}
			
			// Example: slot 3 starts its reveal 3 * 0.05 = 0.15 s after the call.
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = i*PopUserInfo.iconShowDelay;
			yield return null;
		}
		yield return null;
	}

///<paramref name="info"/>
/// [in] パーティの情報，必ず5件のパーティ情報が格納されている必要があります
	private IEnumerator setPastParty(List<SaveData.DiverInfo> info)
	{
		// Same as setCurParty over the five widgets of list_party, except the master frame is
		// applied to slot 0 only when totalMaster is positive. With five divers, slot 0 is leader,
		// slot 4 cooperator and slots 1 to 3 invisible.
		for(int i = 0; i < info.Count; i ++)
		{
			GameObject g = list_party[i];
			ButtonObject b = g.GetComponent<ButtonObject>();
			if(b != null)
			{
				b.callBackParam = i;
				b.callBack = SelectParty;
		
				// NTFデバッグ対応はボタンのタップを拡張
				b.callBackTap = SelectParty;
			}
			
			SaveData.DiverInfo dInfo = info[i];
			MenuDiverInfo diverInfo = g.GetComponent<MenuDiverInfo> ();
			diverInfo.initWithDiverInfo (dInfo);
			diverInfo.showStates (false);
			if (i == 0 && 0 < totalMaster)
			{
				diverInfo.setFrameMaster(totalMaster);
			}
			if (i == 0)
			{
				diverInfo.setLeader ();
			}
			else if (i == 4)
			{
				diverInfo.setCooperator ();
			}
			else
			{
				diverInfo.setInvisible ();
			}
			
			TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = i*PopUserInfo.iconShowDelay;
			yield return null;
		}
		yield return null;
	}

	/// <summary>属性リーダー</summary>
	private IEnumerator setElementLeader(List<SaveData.DiverInfo> info)
	{
		// Wires each slot to SelectElementLeader so taps read _elementLeaderList, re-collapses
		// each widget before tweening so the reveal replays on every load, and repositions the
		// grid after the last item.
		for(int i = 0; i < info.Count; i ++)
		{
			SaveData.DiverInfo dInfo = info[i];

			GameObject g = list_elementLeader[i];

			ButtonObject b = g.GetComponent<ButtonObject>();

			if(b != null)
			{
				b.callBackParam = i;
				b.callBack = SelectElementLeader;
		
				// NTFデバッグ対応はボタンのタップを拡張
				b.callBackTap = SelectElementLeader;
			}
			
			MenuDiverInfo diverInfo = g.GetComponent<MenuDiverInfo> ();
			diverInfo.initWithDiverInfo (dInfo);
			diverInfo.showStates (false);
			
			g.transform.localScale = new Vector3(1f, 0f, 1f);

			TweenScale.Begin(g, 0.1f, new Vector3(1f, 1f, 1f)).delay = i*PopUserInfo.iconShowDelay;
			yield return null;
		}
		
		elementLeaderDiversTableUIGrid.Reposition ();
		yield return null;
	}

///<paramref name="info"/>
/// マスタートロフィー
	private IEnumerator setTrophy(MASTER_TITLE_COUNT info)
	{
		// Slot 0 shows the '18' frame; slots 1 to 5 show the 'sheep' frame with sprite
		// trophy_sheep_ plus master_icon[i]. Each count is shown as 'x' plus the count and added
		// to totalMaster, and a positive count activates the slot's effect. Example: counts
		// 0,2,0,1,0,0 give totalMaster 3, effects on slots 1 and 3, and effectStart is started.
		for(int i = 0; i < PopUserInfo.MAX_TROPHY; i ++)
		{
			GameObject g = list_master[i];
			string path = string.Format("icon/frame/{0}", i == 0 ? "18" : "sheep");
			MenuUtil.Active(g, path, true);
			if(0 < i)
			{
				MenuUtil.SpriteName(g, "icon/frame/sheep/type", string.Format("trophy_sheep_{0}", PopUserInfo.master_icon[i]));
			}

			int mc = info.getInfoFromIndex(i);
			MenuUtil.LabelText(g, "icon/count", string.Format("x{0}", mc), false);

			totalMaster += mc;
			if(0 < mc)
			{
				GameObject p = g.transform.FindChild("effect").gameObject;
				MenuUtil.SetLayer(p, 25);
				p.SetActive(true);
			}

			MenuUtil.LabelText(g, "title", master_title[i], false);
			// Grows the slot from the collapsed scale left by initMasterObject or closePopup to
			// full size.
			TweenScale.Begin(g, 0.05f , new Vector3(1f, 1f, 1f));
			yield return new WaitForSeconds(0.01f);
		}
		if(0 < totalMaster)
		{
			StartCoroutine("effectStart");
		}
		masterListUIGrid.Reposition ();
		yield return null;
	}

	/// <summary>
	/// Hides all pooled grade widgets, then activates and fills one per entry, creating more from
	/// scorePrefab when the list is longer than the pool. Example: a pool of 5 and 3 entries leaves
	/// widgets 3 and 4 hidden; 7 entries adds two new ones. An empty list leaves every widget
	/// hidden.
	/// </summary>
	private IEnumerator setGrade(List<GRADE_POINT_LIST> info)
	{
		foreach( GameObject grade in list_grade ) {
			grade.SetActive(false);
		}

		for(int i = 0; i < info.Count; i ++)
		{
			GameObject g;

			if (list_grade.Count > i) {
				g = list_grade[i];
			} else {
				g = NGUITools.AddChild(gradeListUIGrid.gameObject, scorePrefab);
				list_grade.Add(g);
			}

			g.SetActive(true);

			UserInfoItemScore userInfoItemScore = g.GetComponent<UserInfoItemScore>();
			userInfoItemScore.Setup(info[i].season_name, info[i].grade_level);

			g.transform.localScale = new Vector3(1f, 0f, 1f);

			TweenScale.Begin(g, 0.05f, new Vector3(1f, 1f, 1f));
			yield return null;
		}
		gradeListUIGrid.Reposition ();
		yield return null;
	}

	private void showUserInfoButton()
	{
		btnFriend.SetActive(false);
		btnUserInfo.SetActive(true);
	}

	/// <summary>
	/// Public so other code can switch the popup to the friend-request button; it always hides the
	/// user-info button.
	/// </summary>
	public void showFriendButton()
	{
		btnFriend.SetActive(true);
		btnUserInfo.SetActive(false);
	}
	
	/// <summary>
	/// Overload for DIVER_PARAM records: null yields a default-constructed DiverInfo rather than
	/// null, so callers always get an entry to add. Unlike the diver_info overload it copies the
	/// overdive-skill data and leaves Exp and the max-level fields at their defaults.
	/// </summary>
	private SaveData.DiverInfo makeDiverInfo(DIVER_PARAM item)
	{
		SaveData.DiverInfo res = new SaveData.DiverInfo();
		
		if(item == null)
		{
			return res;
		}
		
		res.DiverID = item.diver_id;
		res.Level = item.diver_level;
		res.SkillLevel = item.diver_skill_level;
		res.hp = item.diver_life;
		res.atk = item.diver_attack;
		res.heal = item.diver_heal;
		res.overlap_count = item.diver_overlap_reinforce_count;
		res.diver_life_promote = item.diver_life_promote;
		res.diver_attack_promote = item.diver_attack_promote;
		res.diver_heal_promote = item.diver_heal_promote;
		res.custom_od_skill_release_count = item.custom_od_skill_release_count;
		res.overDiveSkill = item.overdiveSkill;
		res.customOverDiveSkill = item.customOverdiveSkill;
		
		return res;
	}
	
	private void SelectCurParty(int index, int param)
	{
		ShowDiverDetail(index, param, _partyList);
	}

	/// <summary>
	/// Tap handler for both party rows, whose data live in _partyList; param carries the slot index
	/// set by the fill coroutine.
	/// </summary>
	private void SelectParty(int index, int param)
	{
		ShowDiverDetail(index, param, _partyList);
	}

	/// <summary>属性リーダー</summary>
	private void SelectElementLeader(int index, int param)
	{
		ShowDiverDetail(index, param, _elementLeaderList);
	}

	/// <summary>
	/// Does nothing while another MPopup is active. Otherwise it creates popup type 3 on the side
	/// scroll, looks up static diver data by DiverID, and fills the profile window for list[param],
	/// the tapped slot. The scroller gets only slots with a positive DiverID, e.g. IDs 10,0,25,0,3
	/// give [0,2,4].
	/// </summary>
	private void ShowDiverDetail(int idx, int param, List<SaveData.DiverInfo> list)
	{
		if(MenuSubRoot.MPopup.IsActive() == true) return;

		GameObject sideScroll = GameObject.Find ("menu_sub_root/scroll_side");
		if(MenuSubRoot.MPopup.CreatePopup(sideScroll, 3, true, null))
		{
			DiverProfileWindow win = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow> ();
			SaveData.DiverInfo info = list[param];
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
			DiverProfile prof = win.makeDiverProfileWithDiverInfoData (info, diverData);

			win.initWithDiverProfile (prof);
			///ダイバー心奏名前
			if(info.DiverID == 1)
			{
				///フレンドのパーティセットを表示しているので、ユーザーの心奏名ではなく、フレンドの名前を表示する
				win.setDiverName(SaveData.friendPartySetsUserName);
			}
			
			win.hideLock ();
			win.hideSound ();
			win.callBack = callBackProfile;

			List<int> idxList = new List<int>();
			for(int i = 0; i < list.Count; i ++)
			{
				if(0 < list[i].DiverID)
				{
					idxList.Add(i);
				}
			}

			DiverProfileScroller scroller = sideScroll.GetComponent<DiverProfileScroller> ();
			scroller.CreateList(idxList, null);
			scroller.SetCallback(callBackProfile, 0);

			scroller.SetFriendPartyID(param, MenuSubRoot.MPopup);
			// A new list holding the same DiverInfo entries, so later rebuilds of _partyList or
			// _elementLeaderList do not change it.
			SaveData.friendPartySets = new List<SaveData.DiverInfo>(list);
		}
	}

	/// <summary>
	/// Returns false without closing while a webview is open under the sub root or a
	/// DiverProfileWindow is showing; otherwise closes through Close when shown.
	/// </summary>
	public bool OpenToClose()
	{
		// 5.13 ウェブビュー開いているときは呼ばれないように
		if( Menu.MenuSubRoot != null && Menu.MenuSubRoot.transform.Find( "webview(Clone)" ) != null )
		{
			return false;
		}
		// 既にポップアップが開いている時は呼ばれないように
		if ( DiverProfileWindow.IsShow )
			return false;

		// isShow is read before Close clears it, so the return value reflects whether the popup
		// was open at the call.
		bool isOpen = isShow;
		if( isOpen ) Close();
		
		return isOpen;
	}
}
