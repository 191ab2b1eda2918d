/*
 * Fills one row of the cooperator/friend list from a SaveData.FriendInfo and sends taps on that
 * row to two different popups. initWithFriendInfo builds the diver icon, the over-dive skill icons
 * and the stat labels, and hooks the icon's two callbacks. setParent must run before onSelect or
 * CallBackDiverInfo, because it attaches or reuses the user-info popup that both handlers use. The
 * icon's callBack opens the friend's user profile in that shared popup. Its callBackTap opens a
 * diver profile window through MenuSubRoot.MPopup. While the user-info popup is shown its layer is
 * raised, and a close callback that runs once restores it.
 */
using UnityEngine;

public class MenuCooperatorList : MonoBehaviour
{
	/// <summary>
	/// CallBackDiverInfo builds its profile from SaveData.GetCooperatorIndex(diverIndex), not from
	/// fInfo, so this must match the row's friend; it stays -1 unless a caller sets it.
	/// </summary>
	public int diverIndex = -1;
	
	SaveData.DiverInfo dInfo = null;
	SaveData.FriendInfo fInfo = null;
	DiversData.DiverData dData = null;
	
	[SerializeField]
	private UIGrid _odskillGrid;
	
	[SerializeField]
	private GameObject _odSkillItemPrefab;
	
	[SerializeField]
	private OverDiveSkillItem _csskill;
	
	/// <summary>
	/// Prefab loaded once in Awake; map_user_window is the live instance placed under the parent
	/// given to setParent.
	/// </summary>
	GameObject map_user_info = null;
	GameObject map_user_window = null;
	PopUserInfo map_user_window_info = null;
	/// <summary>
	/// Layer the popup instance had when setParent attached it; the close callback from
	/// SetPopupUserInfoLayer puts it back.
	/// </summary>
	int map_user_window_default_layer = 0;
	
	/// <summary>
	/// These values are the ints setFriendButton receives.
	/// </summary>
	private enum PageType
	{
		Friend   = 1000,
		Request  = 2000,
		Search   = 3000
	}
	
	GameObject root = null;
	GameObject parent = null;
	GameObject diver = null;
	int index = 0;
	MenuPopup MPopup = null;
	bool bViewPopWindow = false;
	
	/// <summary>
	/// DiverID whose profile window shows the friend's user name instead of the diver name.
	/// </summary>
	readonly int hero_id = 1;
	private static readonly string prefab_diver = "menu/menu_diver/diver_info";
	
	void Awake()
	{
		// Needs a child named "base"; every label, sprite and widget path used below is relative
		// to it.
		root = this.transform.FindChild( "base" ).gameObject;
		parent = null;
		// Empty placeholders so the fields are non-null until initWithFriendInfo replaces them.
		dInfo = new SaveData.DiverInfo();
		fInfo = new SaveData.FriendInfo();
		dData = new DiversData.DiverData();
		map_user_info = Resources.Load("popup_user_info") as GameObject;
		map_user_window = null;
		index = 0;
	}
	
	void Update()
	{
		if( MPopup != null ){
			MPopup.Update();
		}
	}
	
	public void initWithFriendInfo( SaveData.FriendInfo info )
	{
		fInfo = info;
		dInfo = SaveData.GetFriendInfoToDiverInfo( info );
		dData = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[info.DiverID];
		
		// diver icon
		GameObject t = NGUITools.AddChild(this.gameObject.transform.FindChild("base/diver_icon/pos").gameObject,Resources.Load(prefab_diver) as GameObject);
		diver = t;
		// These messages are handled by components on the diver_info prefab; the icon is forced
		// into its mini layout with stars on the left.
		t.SendMessage( "initWithDiverInfo" , dInfo );
		t.SendMessage( "setMiniMode" );
		t.SendMessage( "showStarLeft" , true );
		
		if( info.MasterCnt > 0 ){
			t.SendMessage("setFrameMaster", info.MasterCnt );
		}
		
		ButtonObject btn = t.GetComponent< ButtonObject >();
		if( btn != null ){
			// callBack goes to onSelect (user profile) and callBackTap to the diver profile
			// window.
			btn.callBackParam = 0;
			btn.callBack = callBackFaceIcon;
			btn.callBackTap = CallBackDiverInfo;
		}
		
		// Two-digit sprite name, e.g. GradeLevel 3 gives "grade_03".
		MenuUtil.SpriteName( root , "grade" , string.Format("grade_{0:00}", info.GradeLevel ) );
		// Background and stat panel use the element colour of the diver's main attribution; the
		// name bar uses its dark variant.
		MenuUtil.WidgetColor( root , "background" , SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor( dData.attribution ) );
		MenuUtil.WidgetColor( root , "states/bg" , SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementColor( dData.attribution ) );
		MenuUtil.WidgetColor( root , "name" , SingletonMonoBehaviour<GlobalParamObject>.Instance.getElementDarkColor( dData.attribution ) );
		
		MenuUtil.LabelText( root, "name/txt" ,fInfo.UserName,false);
		
		// ODスキル
		for(int i = 0; i < info.overDiveSkill.Count; i++)
		{
			// One icon per over-dive skill, named after its release_od value; skills not yet
			// released are shown locked.
			GameObject go = NGUITools.AddChild(_odskillGrid.gameObject, _odSkillItemPrefab);
			go.name = info.overDiveSkill[i].release_od.ToString();
			ButtonObject btn2 = go.GetComponent< ButtonObject >();
			OverDiveSkillItem item = go.GetComponent<OverDiveSkillItem>();
			item.setIcon(info.overDiveSkill[i].skill_id);
			if(!info.overDiveSkill[i].skill_released)
			{
				item.lockItem();
			}
		}
		// Lets the grid lay out the newly added children on its next update.
		_odskillGrid.repositionNow = true;
		
		// カスタムバースト
		if(info.custom_od_skill_release_count > 0)
		{
			// The custom skill slot is only made visible when the release count is positive, but
			// its lock state and icon are set either way.
			_csskill.gameObject.SetActive(true);
		}
		_csskill.setLock(!fInfo.customOverDiveSkill.skill_released);
		if(fInfo.customOverDiveSkill.skill_released)
		{
			_csskill.setIcon(fInfo.customOverDiveSkill.skill_id);
		}
		
		// Turns on the child under "friend/" whose name equals info.Type.
		MenuUtil.Active(root , "friend/" + info.Type, true );
		// Shows the point bonus with a plus sign, e.g. 10 becomes "+10".
		MenuUtil.LabelText( root, "point/value" ,string.Format("+{0}", info.GachaPoint),false);

		// Must follow the assignments above, since setStates reads dInfo and dData.
		setStates();
	}
	
	void setStates()
	{
		// Each stat line uses a format string from MessageData; the skill line fills in both the
		// current level and the skill's max_lv.
		MenuUtil.LabelText(root , "states/level/main" , 		string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fl_level") ,dInfo.Level) ,false );
		
		SkillsData.SkillData sData = SingletonMonoBehaviour<RootController>.Instance.skillData.SkillSets[ dData.skill_id ];
		MenuUtil.LabelText(root , "states/skilllevel/main" , 	string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fl_skilllevel") ,dInfo.SkillLevel ,sData.max_lv ) ,false );
		MenuUtil.LabelText(root , "states/hp/main" , 			string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fl_hp") ,dInfo.hp ),false );
		MenuUtil.LabelText(root , "states/atk/main" , 			string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fl_atk") ,dInfo.atk ) , false );
		MenuUtil.LabelText(root , "states/heal/main" , 			string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu","fl_heal") ,dInfo.heal ) ,false);
	}
	
	public void setFBInfo( MenuFacebookAPI.FBFriendInfo fbinfo )
	{
		// Shows the Facebook badge whenever fbinfo is given, but loads the profile picture only if
		// the friend has a FaceBookListID.
		if( fbinfo != null )
		{
			// facebook icon
			MenuUtil.Active( root , "name/fb" , true );
			if( fInfo.FaceBookListID != null ){
				// The cache file name comes from the picture URL, and WebFileManager fills the
				// texture from that file or URL.
				string fileName = MenuFacebookAPI.GetFacebookIconFilename(fbinfo.fbUserData.picture.data.url);
				SingletonMonoBehaviour<WebFileManager>.Instance.Texture( root , "name/fb/fb_profile_icon" , fileName , 
				                        fbinfo.fbUserData.picture.data.url , WebFileManager.TYPE.FACEBOOK );
			}
		}
	}
	
	/// <summary>
	/// Chooses which action buttons the row shows for the page type in i, and keeps i in index.
	/// </summary>
	public void setFriendButton(int i)
	{
		switch(i)
		{
		case (int)PageType.Friend:
			MenuUtil.Active(root , "btn/btn_lift" , true );
			MenuUtil.Active(root , "btn/btn_no" , false );
			MenuUtil.Active(root , "btn/btn_yes" , false );
			MenuUtil.Active(root , "btn/btn_demand" , false );
			
			break;
		case (int)PageType.Request:
			MenuUtil.Active(root , "btn/btn_lift" , false );
			MenuUtil.Active(root , "btn/btn_no" , true );
			MenuUtil.Active(root , "btn/btn_yes" , true );
			MenuUtil.Active(root , "btn/btn_demand" , false );
			break;
		case (int)PageType.Search:
			MenuUtil.Active(root , "btn/btn_lift" , false );
			MenuUtil.Active(root , "btn/btn_no" , false );
			MenuUtil.Active(root , "btn/btn_yes" , false );
			MenuUtil.Active(root , "btn/btn_demand" , false );
			// Search and any unknown value hide all action buttons plus the Facebook mark and
			// selection frame.
			MenuUtil.Active(root , "diver_icon/fb" , false );
			MenuUtil.Active(root , "select" , false );
			break;
		default:
			MenuUtil.Active(root , "btn/btn_lift" , false );
			MenuUtil.Active(root , "btn/btn_no" , false );
			MenuUtil.Active(root , "btn/btn_yes" , false );
			MenuUtil.Active(root , "btn/btn_demand" , false );
			MenuUtil.Active(root , "diver_icon/fb" , false );
			MenuUtil.Active(root , "select" , false );
			break;
		}
		index = i;
	}
	
	/// <summary>
	/// Rows share one user-info popup per parent: Unity names instances "&lt;prefab&gt;(Clone)", so
	/// an instance already under the parent is reused and only the first row creates one.
	/// </summary>
	public void setParent( GameObject g)
	{
		parent = g;
		//パーツを挿入する場所を指定
		if( g.transform.FindChild( "popup_user_info(Clone)" ) ){
			map_user_window = g.transform.FindChild( "popup_user_info(Clone)" ).gameObject;
		}else{
			map_user_window = NGUITools.AddChild( parent, map_user_info );
		}
		map_user_window_default_layer = map_user_window.layer;
		// Keeps the first PopUserInfo found, so a later setParent does not replace it.
		map_user_window_info = map_user_window_info ?? map_user_window.GetComponent<PopUserInfo>();
		MenuUtil.SetLayer( map_user_window , map_user_window_default_layer );
	}
	
	/// <summary>
	/// Opens the user profile in the shared popup, with the "switch" flag set, for the friend's
	/// UserID, or for the player's own USER_ID when fInfo is null.
	/// </summary>
	public void onSelect()
	{
		if( bViewPopWindow ){
			return;
		}
		MenuUtil.SetBool( map_user_window, null ,"switch" , true );
		SetPopupUserInfoLayer();

		int userId = (fInfo == null) ? SaveData.Data.USER_ID : fInfo.UserID;
		map_user_window.SendMessage( "initUserProfile", userId );
	}
	
	public void callBackFaceIcon(int n , int i)
	{
		onSelect();
	}
	
	public void CallBackDiverInfo(int n , int i)
	{
		// Does nothing while the user-info popup's "switch" flag is on, so the diver window does
		// not open over the user profile.
		if( MenuUtil.GetBool( map_user_window , null ,"switch") ){
					return;
		}
		SetPopupUserInfoLayer();
		// Only one MenuSubRoot popup at a time; it is created under the side scroll object.
		if (MenuSubRoot.MPopup.IsActive () == true) {return;}
		GameObject adasd = GameObject.Find("menu_sub_root/scroll_side");
		if( MenuSubRoot.MPopup.CreatePopup( adasd , 3 , false , null ) )//parent
		{
			DiverProfileWindow t = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.FriendInfo f = SaveData.GetCooperatorIndex( diverIndex );
			SaveData.DiverInfo diver = SaveData.GetFriendInfoToDiverInfo( f );
			DiversData.DiverData d = (SingletonMonoBehaviour<RootController>.Instance).diverData.DiverSets[ diver.DiverID ];
			DiverProfile p = t.makeDiverProfileWithDiverInfoData( diver , d );
			t.initWithDiverProfile( p );
			// For the hero the window shows the friend's user name; lock and sound controls are
			// hidden in every case.
			if( diver.DiverID == hero_id ){
				t.setDiverName( f.UserName );
			}
			t.hideLock();
			t.hideSound();
		}
	}
	
	/// <summary>
	/// Closes the sub-root popup only when one exists.
	/// </summary>
	private void CallBackClose(int idx , int parm)
	{
		if(MenuSubRoot.MPopup != null)
		{
			Menu.MenuSubRoot.ClosePopup();
		}
	}
	
	/// <summary>
	/// True if str contains "ALL" or the element name of the diver's main or sub attribution, e.g.
	/// attribution 1 and str "RED_BLUE" matches "RED".
	/// </summary>
	public bool isElement(string str)
	{
		if( str.Contains("ALL") )
		{
			return true;
		}
		
		bool b = false ;
		
		string[] element = new string[]{"WHITE","RED","BLUE","GREEN","PURPLE"};
		
		// The array has five names, so attribution is used directly as an index in the range 0–4.
		string ele = element[ dData.attribution ];
		
		if( str.Contains( ele ) )
		{
			b = true;
		}
		
		// A negative attribution_sub means no sub element, and it is skipped.
		if( 0 <= dData.attribution_sub )
		{
			ele = element[ dData.attribution_sub ];
			if( str.Contains( ele ) )
			{
				b = true;
			}
		}
		return b;
	}
	
	/// <summary>
	/// Clears the icon's click and press handlers; diver exists only after initWithFriendInfo.
	/// </summary>
	public void hideButton( )
	{
		UIEventTrigger ut = diver.GetComponent<UIEventTrigger>();
		
		ut.onClick = null;
		ut.onPress = null;
		
	}
	
	/// <summary>
	/// Gives the popup the prefab's layer while it is shown; on close the callback restores the
	/// default layer and unregisters itself, so it runs once.
	/// </summary>
	private void SetPopupUserInfoLayer()
	{
		MenuUtil.SetLayer( map_user_window, map_user_info.layer );
		map_user_window_info.SetCloseCallback(()=>{
			MenuUtil.SetLayer( map_user_window, map_user_window_default_layer );
			map_user_window_info.SetCloseCallback( null );
		});
	}
}
