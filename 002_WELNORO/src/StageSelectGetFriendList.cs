/*
 * Groups the player's friends by the stage each one is on and puts a cursor with up to five friend
 * icons at that stage on the map. Update, called each frame, runs a state machine. It refreshes
 * the server friend list when stale, asks Facebook for friends, merges game and Facebook friends
 * into one group per stage, then switches each cursor on or off by screen position. posList must
 * be assigned before the merge step, since cursor placement reads it. Tapping a cursor first
 * expands a closed group, then opens the tapped friend's popup on MenuStageSelect.
 */
using UnityEngine;
using System.Collections.Generic;
using static SCAPI_FriendList;

public class StageSelectGetFriendList {

    /// <summary>
    /// Pairs a game friend record with its Facebook data, which stays null for friends added only
    /// from saved data.
    /// </summary>
    public class FriendData {
        public SaveData.FriendInfo  info;
        public facebook.FBUserData fbinfo;
    }

    /// <summary>
    /// One stage's group: friends in the order they were merged, the number of icons shown (0 to
    /// 5), whether it is expanded, and its cursor object.
    /// </summary>
    public class FriendClearStageInfo {

        public List<FriendData>  friendInfo = new List<FriendData>();
        public int  dispCount;
        public bool bOpen;
        public GameObject   obj;
    }

     //list 
     private Dictionary<int,FriendClearStageInfo> friendClearStageList = new Dictionary<int, FriendClearStageInfo>();

    private int Seq = 0;
    bool bBusy;
    /// <summary>
    /// The object given to the constructor. Cursors go under its "Panel/Scroll View" child, and
    /// MenuStageSelect is taken from it on selection.
    /// </summary>
    GameObject  gameObject;
    GameObject  f_cursor;
    /// <summary>
    /// Maps stage number to map position object; key 0 is the fallback position for stages without
    /// an entry.
    /// </summary>
    public Dictionary<int, GameObject> posList;

    public StageSelectGetFriendList(GameObject parent) {
        gameObject = parent;
        f_cursor    = Resources.Load("map_root/frend_cursor") as GameObject;
        friendClearStageList.Clear();

        bBusy = true;
    }
    ~StageSelectGetFriendList() {
    }

    /// <summary>
    /// States: 0 decides whether to refresh the server list, 1 waits for it and asks Facebook for
    /// friends, 2 waits for Facebook and builds the groups, 3 runs every frame afterwards. bBusy
    /// turns false once groups are built or when there is no connection.
    /// </summary>
    public void Update() {

        switch( Seq ) {

        //---------------------------------------------------
        // サーバから、フレンド情報を取得
        //---------------------------------------------------
        case 0:
            {
                do {
                    if( SingletonMonoBehaviour<ServerClient>.Instance.ConnectActive == false ) {
                        // With no connection the machine jumps to 3 without building groups, so no
                        // cursors appear.
                        bBusy = false;
                        Seq = 3;
                        break;
                    }
                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true ) {
                        break;
                    }

                    long diff = SingletonMonoBehaviour<ServerClient>.Instance.ServerTime - SingletonMonoBehaviour<ServerClient>.Instance.RequestedTime( ServerClient.SEQ.FRIEND_LIST );
                    // The server list is requested only when the last request is more than 600000
                    // ServerTime units old. Otherwise state 1 is skipped and the saved friend list
                    // is used as it is.
                    if( diff > 600000 ) {
                        SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.FRIEND_LIST );
                        Seq ++;
                    }
                    else {
                        Seq = 2;
                    }

                    bBusy = true;

                } while( false );
            }
            break;
        case 1:
            {
                do {
                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() == true ) {
                        break;
                    }

                    // On a server error the groups are cleared and state 2 still runs, rebuilding
                    // them from saved data.
                    if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() == true ) {
                        friendClearStageList.Clear();
                        Seq ++;
                    }
                    else {
                        if( SCAPI_FriendList.Data != null &&
                            SCAPI_FriendList.Data.RESULT == (int)SCAPI.RESULT.OK ) {
                            // The Facebook request is made only after an OK reply; either way
                            // state 2 waits for the Facebook API to go idle.
                            SingletonMonoBehaviour<MenuFacebookAPI>.Instance.Request( (int)MenuFacebookAPI.FB_SEQ.FRIEND_LIST );
                        }
                        Seq ++;
                    }
                } while( false );
            }
            break;
        //---------------------------------------------------
        // FBからフレンド情報を取得
        //---------------------------------------------------
        case 2:
            {
                do {
                    if( SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsBusy() == true ) {
                        break;
                    }
                    setFriendList();
                    bBusy = false;
                    Seq ++;
                } while( false );
            }
            break;
        case 3:
            {
                bBusy = false;

                // 画面表示エリアにあるか？
                foreach( KeyValuePair<int,FriendClearStageInfo> item in friendClearStageList ) {
                    FriendClearStageInfo info = item.Value;
                    // A cursor counts as on screen while its world y is strictly between -1.2 and
                    // 1.2; e.g. y 0.5 is shown and y 1.3 is hidden.
                    float pos_y = info.obj.transform.position.y;
                    if( pos_y < 1.2f && pos_y > -1.2f ) { 
                        // A cursor that comes back into view is reactivated closed, and its count
                        // and open state are sent again.
                        if( info.obj.activeSelf == false ) {
                            info.obj.SetActive( true );
                            info.bOpen = false;
                            dispUpdate( info );
                        }
                    }
                    else {
                        // A cursor that leaves the view is collapsed before it is hidden, so it
                        // comes back closed.
                        if( info.bOpen == true ) {
                            info.bOpen = false;
                            MenuUtil.SetBool( info.obj, null, "open", info.bOpen );
                        }
                        info.obj.SetActive( false );
                    }
                }


            }
            break;
        }
    }

    /// <summary>
    /// Builds groups in three passes. Saved game friends come first, then Facebook players are
    /// merged in, then each group gets one cursor with its buttons, position and icons.
    /// </summary>
    private void setFriendList() {
        GameObject  root        = gameObject.transform.Find( "Panel/Scroll View" ).gameObject;
        friendClearStageList.Clear();
        foreach( SaveData.FriendInfo info in SaveData.Data.friendList ) {
            // Friends are grouped at the stage after their last cleared one, capped at the last
            // stage; e.g. cleared 7 gives 8, and a friend who cleared the final stage stays on it.
            int stageNo = Mathf.Min( info.ClearStageNo + 1, SaveData.GetStageMax() );
            if( friendClearStageList.ContainsKey( stageNo ) == false )
            {
                FriendClearStageInfo info2 = new FriendClearStageInfo();

                FriendData _tmp      = new FriendData();
                _tmp.info = info;
                _tmp.fbinfo = null;
                info2.friendInfo.Add( _tmp );

                friendClearStageList.Add( stageNo, info2 );
            }
            else
            {
                FriendClearStageInfo info2 = friendClearStageList[stageNo];
                
                FriendData _tmp      = new FriendData();
                _tmp.info = info;
                _tmp.fbinfo = null;
                info2.friendInfo.Add( _tmp );
            }
        }
        if( SingletonMonoBehaviour<MenuFacebookAPI>.Instance.IsLogin() == true ) {
            foreach( KeyValuePair<int, MenuFacebookAPI.FBFriendInfo> item in SingletonMonoBehaviour<MenuFacebookAPI>.Instance.fbGamePlayUserDataMap ) {
                MenuFacebookAPI.FBFriendInfo fb_info = item.Value;
                // A Facebook player is matched to a saved friend by user ID, falling back to the
                // game data already on the Facebook entry. Players with neither are skipped, so
                // the stage 0 default never reaches the groups.
                SaveData.FriendInfo gameInfo = SaveData.GetFriendUserID( fb_info.UserID );
                if( gameInfo == null )
                {
                    gameInfo = fb_info.gameUserData;
                }
                fb_info.gameUserData = gameInfo;
                int stageNo = gameInfo != null ? Mathf.Min( gameInfo.ClearStageNo + 1, SaveData.GetStageMax() ) : 0;
                if( fb_info.gameUserData != null )
                {
                    if( friendClearStageList.ContainsKey( stageNo ) == false )
                    {
                        FriendClearStageInfo info2 = new FriendClearStageInfo();

                        FriendData _tmp      = new FriendData();
                        gameInfo.Type = "fbfriend";
                        _tmp.info = gameInfo;
                        _tmp.fbinfo = fb_info.fbUserData;
                        info2.friendInfo.Add( _tmp );

                        friendClearStageList.Add( stageNo, info2 );
                    }
                    else
                    {
                        // A friend already in this stage's group from saved data only gets the
                        // Facebook data attached, so nobody appears twice there; otherwise a new
                        // Facebook friend entry is added.
                        FriendData _tmp = searchFriendData( stageNo, gameInfo.UserID );
                        if( _tmp == null ) {

                            FriendClearStageInfo info2 = friendClearStageList[stageNo];
                            _tmp = new FriendData();
                            gameInfo.Type = "fbfriend";
                            _tmp.info = gameInfo;
                            _tmp.fbinfo = fb_info.fbUserData;
                            info2.friendInfo.Add( _tmp );
                        }
                        else {
                            _tmp.fbinfo = fb_info.fbUserData;
                        }
                    }
                }
            }
        }
        if( friendClearStageList.Count > 0 ) {
            foreach( KeyValuePair<int,FriendClearStageInfo> item in friendClearStageList ) {
                int stageNo = item.Key;
                FriendClearStageInfo info2 = item.Value;

                //------ cursor image
                GameObject  obj = NGUITools.AddChild( root, f_cursor );

                // Each of the five buttons encodes stage and slot as 50000 + stage * 5 + slot.
                // E.g. stage 12, slot 3 gives 50063, which selectCallback splits back into 63 / 5
                // = 12 and 63 % 5 = 3.
                int callbackBaseValue = 50000 + stageNo * 5;
                for( int i=0;i<5;i++ )
                {
                    ButtonObject cursor = obj.transform.Find( string.Format( "friend_{0:D2}", i+1 ) ).GetComponent<ButtonObject>();
                    if( cursor != null )
                    {
                        cursor.callBackParam = callbackBaseValue + i;
                        cursor.callBack = selectCallback;
                    }
                }
                //---- pos_x
                if( posList.ContainsKey( stageNo ) ) {
                    Vector3 v3 = posList[stageNo].transform.position;
                    obj.transform.position = v3;
                }
                else {
                    int default_pos = 0;
                    if( posList.ContainsKey( default_pos ) ) {
                        Vector3 v3 = posList[default_pos].transform.position;
                        obj.transform.position = v3;
                    }

                }
                int cnt = 0;
                // At most the first five friends of a group get icons.
                for( int i=0;i<5 && i < info2.friendInfo.Count;i++ )
                {
                    GameObject  card = obj.transform.Find( string.Format( "friend_{0:D2}", i+1 ) ).gameObject;
                    if( card != null ) {
                        // Without Facebook data or a Facebook list ID, the icon is the face of the
                        // friend's diver, if that diver is known. Otherwise the Facebook profile
                        // picture is fetched by its URL.
                        if( info2.friendInfo[i].fbinfo == null || info2.friendInfo[i].info.FaceBookListID == null ) {
                            SaveData.FriendInfo gameInfo = info2.friendInfo[i].info;
                            if( SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey( gameInfo.DiverID ) ) {
                                DiversData.DiverData diverInfo = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[gameInfo.DiverID];
                                MenuUtil.TextureASync( card, "frame/image", "chF_" + string.Format( "{0:D4}", diverInfo.image_id ) );
                            }
                        }
                        else {
                            string web_icon_url = MenuFacebookAPI.GetFacebookIconFilename( info2.friendInfo[i].fbinfo.picture.data.url );
                            SingletonMonoBehaviour<WebFileManager>.Instance.Texture( card, "frame/image", web_icon_url, info2.friendInfo[i].fbinfo.picture.data.url, WebFileManager.TYPE.FACEBOOK );
                        }
                        cnt ++;
                    }
                }
                info2.dispCount = Mathf.Min( cnt, 5 );
                info2.obj = obj;
                dispUpdate( info2 );
            }
        }
    }

    /// <summary>
    /// Pushes the shown count and the expanded state to the cursor object as "fnd_no" and "open".
    /// </summary>
    public void dispUpdate( FriendClearStageInfo info )
    {
        MenuUtil.SetInteger( info.obj, null, "fnd_no", info.dispCount );
        MenuUtil.SetBool( info.obj, null, "open", info.bOpen );
    }

    /// <summary>
    /// Searches only the given stage's group, which must already exist in the dictionary.
    /// </summary>
    private FriendData searchFriendData( int clear_stage, int user_id ) {
        FriendClearStageInfo info = friendClearStageList[clear_stage];
        foreach( FriendData data in info.friendInfo ) {
            if( data.info.UserID == user_id ) {
                return data;
            }
        }
        return null;
    }
    /// <summary>
    /// Taps are ignored while the menu is moving, and only parameters from 50000 to 59999 are
    /// decoded.
    /// </summary>
    private void selectCallback( int idx, int param )
    {
        if( Menu.MenuSubRoot.IsMoveMenu() == true ) {
            return ;
        }

        if( param >= 50000 && param < 60000 ) {
            int fselect = param - 50000;
            int stage = fselect / 5;
            int index = fselect % 5;
            FriendClearStageInfo info2 = friendClearStageList[stage];
            // A collapsed group with more than one icon expands on the first tap. A single-friend
            // group or an open group goes straight to the friend popup.
            if( info2.bOpen == false && info2.dispCount > 1 )
            {
                info2.bOpen = true;
                MenuUtil.SetBool(info2.obj, null, "open", info2.bOpen);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
            else
            {
                if (info2.friendInfo.Count > index)
                {
                    var gi = SaveData.GetFriendUserID(info2.friendInfo[index].info.UserID);
                    // isfriend is true when the user ID is not found among the saved friends.
                    var isfriend = (gi == null) ? true : false;

                    MenuStageSelect m = gameObject.GetComponent<MenuStageSelect>();
                    m.InitPopupFriendInfo(info2.friendInfo[index].info,isfriend);
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
    }

    public bool IsBusy() {
        return bBusy;
    }

}
