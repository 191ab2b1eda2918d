/*
 * Drives the stage-select map screen. Awake stacks one background per map area from the map data
 * and places a sized stage button on each of that area's anchor points. It records the anchors,
 * buttons and markers by stage number, and Start then sets the first scroll position, the cursor
 * and the area music. Each frame Update advances an integer state machine, made of Seq and a step
 * counter SubSeq, that plays unlock animations and runs the stage-info, popup, goddess, friend and
 * shop-request flows. Update also streams area textures by scroll distance and switches music to
 * the area near the screen centre. Button presses arrive through selectCallback and the goddess
 * callbacks, which only change Seq, SubSeq or shared fields; ChangeScreen either enters a local
 * state or hands off to another menu and leaves the machine in END.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

public class MenuStageSelect : MonoBehaviour
{
	/// <summary>
	/// Values serve two roles: as Seq states read by Update, and as callbackParam values that
	/// selectCallback sorts into numeric bands. Keep new button values inside the right band, or
	/// they will be routed to the wrong handler.
	/// </summary>
	public enum MAP_SEQ
	{
        OPEN_STAGE_WAIT = -100,
        OPEN_STAGE_MOVE = -101,
        OPEN_STAGE = -102,
        LAST_STAGE_OPEN = -1000,
		BACK_MENU = -2,
		WAIT = -1,
		SELECT = 0,
		STAGE_INFO = 10000,	// Base
		/// <summary>
		/// Shares the value 10000 with STAGE_INFO, so a close press and the stage-info state
		/// compare equal; Update switches on the STAGE_INFO name and SelectStageInfo on this one.
		/// </summary>
		STAGE_INFO_CLOSE = 10000,
		STAGE_INFO_GO_TO_DIVE = 10001,
		STAGE_INFO_REWORD_OPEN = 10002,
		STAGE_INFO_REWORD_CLOSE = 10003,
		STAGE_INFO_NATIONAL = 10004,
        STAGE_INFO_RECOLLECTION = 10005,
		POPUP_INFO = 20000,
		FRIEND_INFO = 30000,
		GODDESS_INFO = 40000,
		FRIEND_ID = 50000,
		SC_REQ_AP_HEAL = 60000,
		SC_REQ_AP_HEAL_ITEM = 60001,
		SC_REQ_DFRAME = 60002,
		PLAYER_TOUCH = 60003,
		SPECIAL_STAGE_BUTTON = 60004,
        RANKING_BUTTON = 60005,
        SUBSTORY = 70000,
		END = 99999,
	}
	/// <summary>
	/// Kinds of message popup built by setPopupInfo. Some callers pass raw integers instead of
	/// names: 2, 3, 4, 5 and 7 stand for AP_EMPTY, CARD_OVER, COST_APMAX_OVER, CARD_FRAME_BUY and
	/// CARD_FRAME_BUY_OVER.
	/// </summary>
	enum POPUP_ID {
		NONE = 0,
		NETWORK_ERROR = 1,
		AP_EMPTY = 2,
		CARD_OVER = 3,
		COST_APMAX_OVER = 4,
		CARD_FRAME_BUY = 5,
		CARD_FRAME_BUY_OK = 6,
		CARD_FRAME_BUY_OVER = 7,
		AP_HEAL_OK = 8,
		SEL_FRIEND_REQUEST = 9,
		REGISTED_FRIEND = 10,
		SEND_FRIEND_REQUEST = 11,
	};

    /// <summary>
    /// One record per map area, in ascending area id order, built in Awake and read each frame by
    /// CheckBGPicture to toggle the area and its textures.
    /// </summary>
    public class MapInfo
    {
        /// <summary>
        /// A background texture slot. Only the name is stored at build time; CheckBGPicture loads
        /// the texture through GameResourceManager when the area nears the view, and the unlock
        /// texture, when present, reuses the same loaded image.
        /// </summary>
        public class MapTexture
        {
            public string textureName;
            public UITexture texture;
            public UITexture textureUnlock;
        }

        public GameObject obj;
        public GameObject meg_obj;
        public int areaID;
        public int offsetIndex;
        /// <summary>
        /// Root height truncated to int. Awake uses it to stack the next area, setScrollPos uses it
        /// for the scroll limit, and CheckBGPicture uses it for the visibility distances.
        /// </summary>
        public int height;
        public List<MapTexture> mapTextures = new List<MapTexture>();
    }

    [HideInInspector]
    public List<MapInfo> maps = new List<MapInfo>();
    /// <summary>
    /// Stays 1 except on the 5:8 aspect layout, where backgrounds are resized by this factor and
    /// the texture unload margin in CheckBGPicture is divided by it.
    /// </summary>
    private float offsetScale = 1.0f;
    private const int COMPLETE_STAR_COUNT = 3;

    const string SCENE_TAG_SUBSTORY = "substory";

	/// <summary>
	/// Current state as an int cast from MAP_SEQ. Every flow returns here to SELECT when it
	/// finishes.
	/// </summary>
	private int Seq = (int)MAP_SEQ.SELECT;
	/// <summary>
	/// State that the WAIT state restores once its countdown runs out; set only by SetWait.
	/// </summary>
	private int BackSeq = 0;
	/// <summary>
	/// Step inside the current state. WAIT does not touch it, so callers that call SetWait advance
	/// it themselves and resume at that step.
	/// </summary>
	private int SubSeq = 0;
	/// <summary>
	/// Frame countdown shared by WAIT, the unlock animation states and LAST_STAGE_OPEN.
	/// </summary>
	private int WaitCount = 0;
    /// <summary>
    /// Starting value of the OPEN_STAGE countdown, kept so the cursor lerp can turn WaitCount into
    /// a 0..1 fraction.
    /// </summary>
    private int WaitCountMax = 0;
	/// <summary>
	/// Scroll-view local y captured after Start's first move. Saved scroll positions are stored
	/// relative to it.
	/// </summary>
	private int startScrollPos = 0;
	[SerializeField]
	GameObject scroll = null;
	Transform m_scrollTransform = null;
	/// <summary>
	/// Popup chosen for the next POPUP_INFO pass. UpdatePopupStageInfo step 4 also reads it to
	/// decide whether to open a popup.
	/// </summary>
	private int popupIndex = (int)POPUP_ID.NONE;
	/// <summary>
	/// Index of the last MapInfo (Count - 1), used wherever the last area's height is needed.
	/// </summary>
	private int maps_count = 0;
    /// <summary>
    /// Cleared when an area-open animation starts, which makes eventStart return at once for the
    /// rest of this screen's life.
    /// </summary>
    private bool unlocked_stage_event = true;
    /// <summary>
    /// Scroll view moved by Start and disabled by Update while events or unlock animations run.
    /// </summary>
    [SerializeField]
    UIScrollView m_scrollView;

    [SerializeField]
    GameObject m_cursor;
    GameObject cursor;
    [SerializeField]
    GameObject stage_info;
    GameObject stage_window;
    GameObject unlocked_goddess = null;
    int unlocked_goddess_id = 0;
    GameObject unlocked_effect = null;
    [SerializeField]
    GameObject map_user_info;
    GameObject map_user_window;
    GameObject goddess_window;
    [SerializeField]
    UIPanel m_panel;
    [SerializeField]
    ButtonObject m_specialButton;
    [SerializeField]
    GameObject m_specialBadge;
    [SerializeField]
    ButtonObject m_dreamMasterButton;
    [SerializeField]
    UILabel m_dreamMasterLabel;
    [SerializeField]
    UICompositeToggle m_dreamMasterToggle;

    [SerializeField]
    GameObject friend_rank_info;
    [SerializeField]
    GameObject reward_popup_res;
    GameObject reward_popup_window;

    GameObject popup_userinfo;

    /// <summary>
    /// Stage number to anchor object on the area root. Every stage listed in an area gets an entry,
    /// even one past StageInfoSet.Count that receives no button.
    /// </summary>
    Dictionary<int, GameObject> posList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Stage number to instantiated button, used to reveal the newly unlocked stage.
    /// </summary>
    Dictionary<int, GameObject> btnObjList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Stage number to the symbol's marker object; setCursorPos shows only the selected stage's
    /// marker.
    /// </summary>
    Dictionary<int, GameObject> signObjList = new Dictionary<int, GameObject>();
    /// <summary>
    /// Area being unlocked this visit, copied from the global in Awake and cleared when OPEN_STAGE
    /// finishes.
    /// </summary>
    int unlocked_area_id = 0;
	/// <summary>
	/// Stage just unlocked (0 when none). While it is above zero Update disables scrolling and the
	/// OPEN_STAGE states animate it.
	/// </summary>
	int unlocked_stage_id = 0;
    /// <summary>
    /// Attribution of the unlocked stage, used to pick the child "button_&lt;value&gt;" that is
    /// revealed under st_button_ac.
    /// </summary>
    int unlocked_stage_atr = 0;
    /// <summary>
    /// Highest stage number that is open or being unlocked; centerShowStageNo ignores anchors above
    /// it.
    /// </summary>
    int opendStageNoMax = 0;
	/// <summary>
	/// Blocks selectCallback when true. Update reassigns it each frame from the busy state of the
	/// friend-list, login-bonus and score-ranking helpers, with the last non-null helper deciding,
	/// so a value set by ChangeScreen lasts only until the next Update.
	/// </summary>
	bool bLock = false;
	/// <summary>
	/// Index of the pressed popup button, computed as param - POPUP_INFO (0 to 3); popupNextScreen
	/// uses it to pick an action.
	/// </summary>
	int popupSelect = 0;
	/// <summary>
	/// AP-empty choice: 2 means use the held recovery item, 1 means spend DC points, 0 means go to
	/// the shop.
	/// </summary>
	int selectAPHeal = 0;
	/// <summary>
	/// True when the frame-purchase popup offered to spend DC points instead of sending the player
	/// to the shop.
	/// </summary>
	bool bDCPoint = false;
    /// <summary>
    /// Selected stage. It starts at 1, is set by stage presses and the unlock animation, and feeds
    /// the stage-info popup, briefing and music choice.
    /// </summary>
    int stageNo = 1;
	/// <summary>
	/// Music id now playing, compared against the area's bgmID so the same track is not restarted.
	/// </summary>
	int soundPlayNo = 0;
	/// <summary>
	/// Frames left before music may change again. Update counts it down and it resets to
	/// soundChangeCountMax after each change.
	/// </summary>
	int soundChangeCount = 0;
    /// <summary>
    /// Cool-down of 120 Update frames between music changes.
    /// </summary>
    int soundChangeCountMax = 120;

	[SerializeField]
	GameObject m_goddessObject;
	[SerializeField]
	GameObject m_smallStageButton;
	[SerializeField]
	GameObject m_mediumStageButton;
	[SerializeField]
	GameObject m_largeStageButton;
    [SerializeField]
    GameObject m_substoryPopup;

    StageSelectGetFriendList getFriendList;
    FriendScoreRankManager friendScoreRank;
    List<int> friendPartyList = new List<int>();

	RailMap.RailMapEnd m_railMapEnd;

    /// <summary>
    /// Curtain widget whose height is scaled by RootViewController.fr on the 5:8 layout.
    /// </summary>
    [SerializeField]
    UIWidget m_blackOutCurtain;
    [SerializeField]
    UILabel m_currentCrownCount;
    /// <summary>
    /// Area id whose final stage drives the end-of-map marker and the LAST_STAGE_OPEN sequence;
    /// this area also loads two background textures instead of one.
    /// </summary>
    public const int LAST_AREA_ID = 13;

    GlobalParamObject m_global;
    RailMap.SubstoryPopup m_substoryConditionPopup;
    GameResourceManager grm;
    /// <summary>
    /// Makes step 8 of the stage-info flow wait one extra frame before the AP update request. It is
    /// set true the first time and never reset here, so only the first dive press waits.
    /// </summary>
    bool hasWaitedForTutorial = false;

	/// <summary>
	/// Builds the whole map once. Areas are sorted by id and placed bottom-up, each area's stage
	/// buttons and goddess are created, and the lookup tables are filled. SetRailMapEnd and
	/// PreStart run at the end, so both can rely on maps, posList and the unlock fields.
	/// </summary>
	void Awake() {

        // One user-profile popup is created here and reused by InitPopupFriendInfo and the Android
        // back-key check.
        popup_userinfo = NGUITools.AddChild(this.gameObject, map_user_info);
        MenuUtil.SetLayer(popup_userinfo, map_user_info.layer);

        // The cursor is parented to the scroll content, so it moves with the map and can be placed
        // with stage anchor world positions.
        cursor = NGUITools.AddChild( scroll, m_cursor);
		m_scrollTransform = scroll.transform;

		m_global = SingletonMonoBehaviour<GlobalParamObject>.Instance;

		grm = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance;

		// A positive UnlockedStageNo means a stage was unlocked before entering this screen; the
		// burst effect prefab is loaded only in that case, for use in OPEN_STAGE_WAIT.
		if( m_global.UnlockedStageNo > 0 ) {
            unlocked_stage_id = m_global.UnlockedStageNo;
            unlocked_effect = Resources.Load("map_root/fx_btn_unlock") as GameObject;
		}
		unlocked_area_id = m_global.UnlockedAreaID;

        if (RootViewController.aspect5x8) {
            offsetScale = 1.109375f * RootViewController.fr;
            m_blackOutCurtain.SetDimensions(RootViewController.fw, (int)((float)m_blackOutCurtain.height * RootViewController.fr));
        }

		int apos = 0;
        // Ids are sorted ascending so each area stacks on the one before it. Subtracting ids is a
        // valid comparer at these small id values.
        List<MapData.Area> areaList = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.Values.ToList();
		areaList.Sort((_a, _b) => _a.id - _b.id);
		foreach (MapData.Area _area in areaList) {
			GameObject os = NGUITools.AddChild(scroll, Resources.Load(_area.bgID) as GameObject);
			RailMap.MapRoot root = os.GetComponent<RailMap.MapRoot>();
            if (RootViewController.aspect5x8) {
                root.SetResize(offsetScale);
            }
			float height = root.GetHeight();
			// Centres are spaced by half of each neighbour's height. Example: previous area 2000
			// high and this one 1600 gives apos += 1000 + 800 = 1800. Reading maps[maps.Count - 1]
			// requires area 1 to come first, otherwise maps is still empty here.
			if (_area.id != 1) {
                apos += (int)(maps[maps.Count - 1].height * 0.5f + height * 0.5f);
			}
			// Area 1 is centred at y 3500 and later areas go up from there by apos.
			root.SetPosition(new Vector2(0, 3500 + apos));
            // Areas above 1 start with their "state" animator flag false; CheckBGPicture later
            // sets it from SaveData.IsOpenArea once the area is near the view.
            if (_area.id > 1)
            {
                MenuUtil.SetBool(os, null, "state", false);
            }

			// Each area's goddess button passes its area id to selectGoddessCallback, which opens
			// the goddess detail for that id.
			GameObject meg_obj = NGUITools.AddChild(root.GetGoddess(), m_goddessObject);
			meg_obj.SetActive(true);
			ButtonObject btn = meg_obj.GetComponent<ButtonObject>();
			if (btn != null) {
				btn.callBackParam = _area.id;
                btn.callBack = selectGoddessCallback;
			}
			// Indexed by area id, so every area needs a matching goddess entry. The image name is
			// "chG_" plus the four-digit image id, for example 7 becomes "chG_0007".
			GoddessesData.GoddessData goddess = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[_area.id];
            MenuUtil.TextureASync(meg_obj, "chara/goddess_img", "chG_" + string.Format("{0:D4}", goddess.image_id), "megami", ".png");
            // For an owned goddess that was just unlocked, "state_cl" is left unset and the object
            // is kept, so Update can play its "cl" animation when the unlock event fires. The
            // global id is cleared here so the animation plays only once.
            if (SaveData.CheckGoddessID(_area.id)) {
                if (m_global.UnlockedGoddesID == _area.id) {
                    unlocked_goddess = meg_obj;
                    unlocked_goddess_id = _area.id;
                    m_global.UnlockedGoddesID = 0;
                } else {
                    MenuUtil.SetBool(meg_obj, null, "state_cl", true);
                }
            } else {
                MenuUtil.SetBool(meg_obj, null, "state_cl", false);
            }
            updateGoddessPiece(meg_obj, _area.id);

            // 1-based slot counter in this area; slot n uses anchor GetObjects(n - 1). The
            // continue below skips the increment, so a stage beyond StageInfoSet.Count leaves the
            // next stage on the same anchor index.
            int in_area_index = 1;
			foreach (MapData.AreaStageInfo _info in _area.stageList)
			{
                GameObject pos = root.GetObjects(in_area_index - 1);
                posList.Add(_info.StageNo, pos);

                // Once the tutorial is over, building stage 3 hides anchor index 8 of that area's
                // root.
                if (_info.StageNo == 3 && SaveData.Data.bTutorialEnd)
                {
                    GameObject hidePos = root.GetObjects(8);
                    if (hidePos != null)
                    {
                        hidePos.SetActive(false);
                    }
                }

                // Treats StageInfoSet.Count as the highest stage number with data. Higher stages
                // keep their posList anchor but get no button.
                if (_info.StageNo > SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count)
                {
                    continue;
                }

                MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[_info.StageNo];

				if( info != null ) {

					GameObject button;
					// battle_category 2 gets the large button, 1 the medium one, and any other
					// value the small one.
					switch( info.battle_category ) {
						case 2:		button = NGUITools.AddChild(pos, this.m_largeStageButton);		break;
						case 1:		button = NGUITools.AddChild(pos, this.m_mediumStageButton);		break;
						default:	button = NGUITools.AddChild(pos, this.m_smallStageButton);		break;
					}
					button.SetActive( true );

                    RailMap.StageSymbol symbol = button.GetComponent<RailMap.StageSymbol>();
                    symbol.SetID(_info.StageNo);
                    // The stage number is the callback param, which puts it in selectCallback's
                    // stage band (0 to 9999).
                    symbol.SetButton(selectCallback, _info.StageNo);

					// The just-unlocked stage is drawn in the disabled colour until
					// OPEN_STAGE_WAIT reveals it. It and every open stage raise opendStageNoMax;
					// locked stages get Disable.
					if( unlocked_stage_id == _info.StageNo ) {
						unlocked_stage_atr = (int)info.stage_attribution;
						symbol.ToDisableColor();
                        opendStageNoMax = Mathf.Max(_info.StageNo, opendStageNoMax);
                    } else if (SaveData.IsOpenStage(_info.StageNo)) {
                        opendStageNoMax = Mathf.Max(_info.StageNo, opendStageNoMax);
                        symbol.Enable( (int)info.stage_attribution );
					}
					else {
						symbol.Disable();
					}

                    symbol.SetStageText(_info.StageNo.ToString());
                    // A stage counts as complete at three or more stars, and its number label
                    // turns yellow.
                    bool _clear = SaveData.Stage(_info.StageNo).StarNum >= COMPLETE_STAR_COUNT;
                    symbol.SetTextColor(_clear ? Color.yellow : Color.white);
					// Dictionary.Add throws on a repeated key, so each stage number may appear in
					// only one area's list; the same holds for posList above.
					btnObjList.Add( _info.StageNo, button );
					signObjList.Add( _info.StageNo, symbol.GetObject() );
				}

				in_area_index++;
			}

			MapInfo m = new MapInfo();
			m.obj = os;
			m.meg_obj = meg_obj;
			m.areaID = _area.id;
			m.height = (int)height;

            // Records the texture name and its target widgets without loading anything;
            // AreaTextureEnable loads on demand. The lambda captures this loop's root and m.
            System.Action<string, int> loadTexture = (_fileName, _index) => {
                MapInfo.MapTexture mapTexture = new MapInfo.MapTexture();
                mapTexture.textureName = _fileName;
                mapTexture.texture = root.GetBackgroundTexture(_index);
                mapTexture.textureUnlock = root.GetBackgroundUnlockTexture(_index);
                m.mapTextures.Add(mapTexture);
            };
            // The last area uses two backgrounds, "bg_area_0013_a" and "_b"; other areas use one,
            // for example area 5 gives "bg_area_0005".
            if (_area.id == LAST_AREA_ID)
            {
                loadTexture(string.Format("bg_area_{0:D4}_a", _area.id), 0);
                loadTexture(string.Format("bg_area_{0:D4}_b", _area.id), 1);
            }
            else
            {
                loadTexture(string.Format("bg_area_{0:D4}", _area.id), 0);
            }
            
			maps.Add(m);
		}
		// Must be set before SetRailMapEnd, which reads the last area's height through it.
		maps_count = maps.Count - 1;

        // The end marker sits just above the last area's centre, at the same 3500 + apos height.
        SetRailMapEnd(3500 + apos);

		// Provisional baseline; Start moves the view and captures it again.
		startScrollPos = (int)m_scrollTransform.localPosition.y;
		bLock = false;
		popupSelect = (int)POPUP_ID.NONE;
		selectAPHeal = (int)POPUP_ID.NONE;
		m_panel.Refresh();

        getFriendList = new StageSelectGetFriendList(this.gameObject);
        getFriendList.posList = posList;

        SetSpecialButton();
        SetDreamMastersButton();

		PreStart();

        // Shows total stars over the maximum of three per stage. For example, 50 stages gives
        // "x/150".
        m_currentCrownCount.text = string.Format("{0}/{1}", SaveData.Data.TotalStars, SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count * COMPLETE_STAR_COUNT);
        // Clears the friend ranking cache handed to FriendScoreRankManager, so every visit starts
        // empty.
        stageFriendRankingList.Clear();
	}

    /// <summary>
    /// Opens popup type 12 with the stars-reward web view URL plus "?num=&lt;TotalStars&gt;". It
    /// then finds the web view's clone beside the popup and sets its callback to the home menu's
    /// handler.
    /// </summary>
    public void OnClickButtonCrown()
    {
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        Menu.MenuSubRoot.OpenPopup(12, SCAPI_Config.Data.GAME_CONFIG.webview_url_stars_reward + "?num=" + SaveData.Data.TotalStars, true);	// 12: WEBVIEW
        GameObject obj = MenuSubRoot.MPopup.Object.transform.Find("../webview(Clone)").gameObject;
        if (obj)
        {
            WebViewController wvc = obj.GetComponentInChildren<WebViewController>();
            wvc.callback = MenuHomeRoot.webViewCallback;
        }
    }

    /// <summary>
    /// Hidden until the tutorial ends; after that it sends SPECIAL_STAGE_BUTTON to selectCallback,
    /// and its badge shows while the special-stage info reports an update.
    /// </summary>
    void SetSpecialButton()
    {
        if (!SaveData.Data.bTutorialEnd)
        {
            m_specialButton.gameObject.SetActive(false);
            return;
        }

        m_specialButton.callBackParam = (int)MAP_SEQ.SPECIAL_STAGE_BUTTON;
        m_specialButton.callBack = selectCallback;
        Menu.Instance.CreateExclamation(m_specialBadge);
        m_specialBadge.SetActive(SCAPI_SummaryInfomation.IsUpdateSpecialStage());
    }

    /// <summary>
    /// Hidden until the tutorial ends. While rankings are locked, no callback is attached and the
    /// label shows the lock message formatted with the required user rank.
    /// </summary>
    void SetDreamMastersButton()
    {
        if (!SaveData.Data.bTutorialEnd)
        {
            m_dreamMasterButton.gameObject.SetActive(false);
            return;
        }
        if (SaveData.Data.isUnlockMasters)
        {
            m_dreamMasterButton.callBackParam = (int)MAP_SEQ.RANKING_BUTTON;
            m_dreamMasterButton.callBack = selectCallback;
            m_dreamMasterToggle.booleanValue = true;
        }
        else
        {
            m_dreamMasterLabel.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "masters_button_lock"),
                SaveData.Data.rankingStageUnlockUesrRank);
        }
    }

    /// <summary>
    /// Adds the end-of-map marker above the last area. When the last area's final stage is open but
    /// not cleared and no unlock is pending, it returns early and m_railMapEnd stays null. Awake
    /// calls this before PreStart clears UnlockedStageNo, so the marker always exists when
    /// LAST_STAGE_OPEN needs it.
    /// </summary>
    void SetRailMapEnd(float positionY)
    {
        Dictionary<int, MapData.Area> areaList = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
        
        bool isLastExist = false;
        int stageNo = 0;
        if (areaList.ContainsKey(LAST_AREA_ID))
        {
            MapData.Area area = areaList[LAST_AREA_ID];
            stageNo = area.stageList[area.stageList.Count - 1].StageNo;

            if (SaveData.IsOpenStage(area.stageList[area.stageList.Count - 1].StageNo) &&
                !SaveData.IsClearStage(stageNo) && m_global.UnlockedStageNo == 0)
            {
                return;
            }
            isLastExist = true;
        }

        GameObject obj = NGUITools.AddChild(scroll, Resources.Load("map_root/map_root_end") as GameObject);
        m_railMapEnd = obj.GetComponent<RailMap.RailMapEnd>();
        m_railMapEnd.SetAreaData();


        // Half the last area's height, giving the marker's offset from the last area centre.
        int lastDisposeLocalY = maps[maps_count].height / 2;
        // With area 13 present and its final stage not cleared, the marker takes its last-stage
        // position; otherwise, including when area 13 is absent, it takes the normal one.
        if (isLastExist && !SaveData.IsClearStage(stageNo))
        {
            m_railMapEnd.SetLastPosition(positionY, lastDisposeLocalY, offsetScale);
        }
        else
        {
            m_railMapEnd.SetPosition(positionY, lastDisposeLocalY, offsetScale);
        }

    }

	/// <summary>
	/// Wires the back and cursor buttons, sends the first-tutorial tracking once, and picks the
	/// first state. A pending stage unlock starts the unlock animation; otherwise eventStart runs
	/// and the screen begins in SELECT.
	/// </summary>
	void PreStart() {
        GameObject pObj = this.gameObject;
		if (pObj != null) {
            ButtonsObject obj = pObj.GetComponent<ButtonsObject>();
			if (obj != null) {
				obj.callBackParam = (int)MAP_SEQ.BACK_MENU;
				obj.callBack = selectCallback;
			}
		}
        // bFirstTutorialEnd is saved as true before tracking, so the two tracking events fire only
        // once per save.
        if (!SaveData.Data.bFirstTutorialEnd)
        {
            SaveData.Data.bFirstTutorialEnd = true;
            SaveData.Save();
            AppsFlyerScript.TrackEvent("Tutorial", "FirstEnd");
            PartyTrackScript.TrackEvent(PartyTrackScript.EventID_FirstTutorialEnd);
        }

        // The unlock animation plays only when a stage was unlocked, no goddess unlock animation
        // is pending, and no event is running; otherwise the unlock is left to eventStart and the
        // events.
        if (unlocked_stage_id > 0 && unlocked_goddess == null && !SingletonMonoBehaviour<EventManager>.Instance.IsActive())
        {
            bool isLastStage = false;
            Dictionary<int, MapData.Area> areaList = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
            if (areaList.ContainsKey(LAST_AREA_ID))
            {
                MapData.Area area = areaList[LAST_AREA_ID];
                // Unlocking the final stage of area 13 goes through LAST_STAGE_OPEN, which first
                // plays the end marker's release and then falls into the normal stage reveal.
                isLastStage = area.stageList[area.stageList.Count - 1].StageNo == unlocked_stage_id;
            }

            if (isLastStage)
            {
                Seq = (int)MAP_SEQ.LAST_STAGE_OPEN;
            }
            else
            {
                Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;
            }

            // 60 frames before the reveal in OPEN_STAGE_WAIT, or before the marker release in
            // LAST_STAGE_OPEN step 1.
            WaitCount = 60;

            // Clearing the global means a later visit does not replay the unlock. The button locks
            // stay on until OPEN_STAGE finishes.
            m_global.UnlockedStageNo = 0;
            ButtonObject.ButtonLockEvent = true;
            FlickButtonObject.ButtonLock = true;
        }
        else
        {
            eventStart();
            Seq = (int)MAP_SEQ.SELECT;
        }

        SubSeq = 0;
		// Tapping the player's frame on the cursor sends PLAYER_TOUCH, which opens the player's
		// own profile.
		ButtonObject btn_user = cursor.transform.Find( "user_root/frame" ).GetComponent<ButtonObject>();
		if (btn_user != null) {
			btn_user.callBackParam = (int)MAP_SEQ.PLAYER_TOUCH;
			btn_user.callBack = selectCallback;
		}
		Menu.MenuSubRoot.toBackTab = 0;

        if (!SingletonMonoBehaviour<EventManager>.Instance.IsActive())
        {
            // The login bonus check exists only when no event is active; Update runs it only after
            // the friend list is no longer busy.
            lbcheck = new MenuLoginBonusCheck();
        }

        if (SaveData.Data.bTutorialEnd)
        {
            // Score ranking data is loaded only after the tutorial and is keyed by the stage
            // anchors.
            scoreRankingMgr = new StageScoreRankingManager(posList);
        }
    }

    StageScoreRankingManager scoreRankingMgr;
    MenuLoginBonusCheck lbcheck;
    Action actionButton0;
    Action actionButton1;
    Action actionButton2;
    Action actionButton3;

    /// <summary>
    /// Sets the starting scroll. Moving by -3268 - startScrollPos brings local y to -3268, which
    /// becomes the new baseline; the stored stage offset or a reset is applied on top. Start also
    /// places the cursor and starts the area music.
    /// </summary>
    void Start() {
		m_scrollView.MoveRelative(new Vector3(0, -3268 - startScrollPos, 0));
		startScrollPos = (int)m_scrollTransform.localPosition.y;

		// After an area unlock, the view is aimed at the "pos_witch" point of maps[id - 2]; with
		// consecutive ids starting at 1, that is the area below the new one. Otherwise, after the
		// tutorial, the view is aimed at the last selected stage.
		if( m_global.UnlockedAreaID >= 2 ) {
			int i = m_global.UnlockedAreaID - 2;
			Vector3 pos = maps[i].obj.transform.Find( "pos_witch" ).gameObject.transform.position;
			setScrollPos( pos );
		}
        else if(SaveData.Data.bTutorialEnd)
        {
			stageNo = m_global.stageNo;
            if (posList.ContainsKey(stageNo))
            {
                setScrollPos(posList[stageNo].transform.position);
            }
        }

        // -1 when area 13 is absent, so any unlocked stage then takes the relative-move branch.
        int lastStageNo = -1;
        Dictionary<int, MapData.Area> areaList = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets;
        if (areaList.ContainsKey(LAST_AREA_ID))
        {
            MapData.Area area = areaList[LAST_AREA_ID];
            lastStageNo = area.stageList[area.stageList.Count - 1].StageNo;
        }

		// setScrollPos only writes m_global.stage_scroll_pos; the move happens here. Unlocking the
		// final stage resets the view instead.
		if (unlocked_stage_id != lastStageNo) {
			m_scrollView.MoveRelative(new Vector3(0, m_global.stage_scroll_pos, 0));
		}
        else
        {
            m_scrollView.ResetPosition();
        }

		if( m_global.stageNo > 0 ) {
            setCursorPos(m_global.stageNo);
		}

		setCursorImage();

        // Starts the selected stage's area music and arms the 120-frame cool-down, so Update does
        // not switch tracks straight away.
        if (m_global.stageNo > 0)
        {
            MapData.StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[m_global.stageNo];
            if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.ContainsKey(stageInfo.area_id))
            {
                int bgmID = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets[stageInfo.area_id].bgmID;
                SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(bgmID, 30);
                soundPlayNo = bgmID;
                soundChangeCount = soundChangeCountMax;
            }
        }
    }

    /// <summary>
    /// Sets animator flags "switch_01" through "switch_06" from the six stored piece counts, true
    /// when a count is above zero. It then shows the owned state, except for the goddess whose
    /// unlock animation is still pending.
    /// </summary>
    void updateGoddessPiece(GameObject meg_obj, int id) {
        for (int i = 1; i <= 6; i++) {
            int num = SaveData.GoddessPiece(id, i);
            if (num > 0) {
                MenuUtil.SetBool(meg_obj, null, "switch_" + string.Format("{0:D2}", i), true);
            } else {
                MenuUtil.SetBool(meg_obj, null, "switch_" + string.Format("{0:D2}", i), false);
            }
        }

        if (unlocked_goddess != null) {
            if (unlocked_goddess_id == id) {
                return;
            }
        }

        if (SaveData.CheckGoddessID(id)) {
            if (!MenuUtil.GetBool(meg_obj, null, "state_cl")) {
                MenuUtil.SetBool(meg_obj, null, "state_cl", true);
            }
        }
    }

    /// <summary>
    /// Shows the first diver of the current party on the cursor, as "chF_" plus the four-digit
    /// image id, if that diver id exists in the diver data.
    /// </summary>
    void setCursorImage() {
		int index = SaveData.GetPartySetsIndex( SaveData.Data.partyIndex, 0 );
		SaveData.DiverInfo diverInfo = SaveData.GetDiverInfoIndex( index );
		if( SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets.ContainsKey( diverInfo.DiverID ) ) {
			DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			MenuUtil.TextureASync( cursor, "user_root/frame/image", "chF_" + string.Format( "{0:D4}", diverData.image_id ), null, ".png" );
		}
	}

    /// <summary>
    /// Places the cursor 0.1 world units left of the stage anchor; with bPos false only the markers
    /// change. Only that stage's sign marker stays active. A stage with no posList entry throws
    /// when bPos is true.
    /// </summary>
    void setCursorPos(int stageNo, bool bPos = true )
    {
		if( bPos ) {
            Vector3 pos = posList[stageNo].transform.position;
            pos.x += -0.1f;
            this.cursor.transform.position = pos;
        }

        foreach (KeyValuePair<int, GameObject> sign in this.signObjList)
        {
            if(sign.Key == stageNo) {
                sign.Value.SetActive(true);
            }
            else {
                sign.Value.SetActive(false);
            }
        }
    }

    /// <summary>
    /// True when the selected stage's anchor lies within 1.0 of world y 0, or when the stage has no
    /// anchor; Update's music choice then keeps stageNo.
    /// </summary>
    bool visibleCursor()
    {
        if (!posList.ContainsKey(stageNo))
        {
            return true;
        }
        return Mathf.Abs(posList[stageNo].transform.position.y) <= 1.0f ? true : false;
    }

    /// <summary>
    /// Returns the anchor closest to world y 0 among stages no higher than opendStageNoMax,
    /// counting only those within 2.0. Example: anchors at y 1.5 and -0.3 give the second one; if
    /// none is within 2.0, stageNo is returned.
    /// </summary>
    int centerShowStageNo()
    {
        float length = 2.0f;
        int cs_no = stageNo;
        foreach (KeyValuePair<int, GameObject> sign in this.posList)
        {
            if (sign.Key > this.opendStageNoMax) continue;

            float len = Mathf.Abs(sign.Value.transform.position.y);
            if (len < length)
            {
                length = len;
                cs_no = sign.Key;
            }

        }
        return cs_no;
    }

	/// <summary>
	/// Converts a world position into a scroll offset from stage 1's anchor, scaled by half the
	/// screen height and negated. Example: screenHeight 1136 and a difference of 1.5 give -852. The
	/// offset is clamped at minus the summed area heights less half the last area, and only stored
	/// in the global for Start to apply.
	/// </summary>
	void setScrollPos(Vector3 pos) {
        int mapAllHeight = maps.Sum(_value => _value.height) - maps[maps_count].height / 2;
		Vector3 base_pos = posList[1].transform.position;
		float posy = pos.y - base_pos.y;
		int scroll = (int)( -RootViewController.screenHeight/2f * posy );
        scroll = Mathf.Max(scroll, -mapAllHeight);
		m_global.stage_scroll_pos = scroll;
	}
	
	/// <summary>
	/// Starts story events if no event is running and the "unlock_stg" update request is not taken.
	/// It tries "unlock_stg", then "unlock_stg2", for the first uncleared stage, then starts
	/// "result_unlock_stg" for a just-unlocked stage. After an area-open animation,
	/// unlocked_stage_event is false and this does nothing.
	/// </summary>
	void eventStart() {
        if (!unlocked_stage_event)
        {
            return;
        }
		if( SingletonMonoBehaviour<EventManager>.Instance.IsActive() ) {
			return;
		}
		if( !SingletonMonoBehaviour<EventManager>.Instance.RequestUpdate( "unlock_stg" ) ) {
			// Checks stages 1 through GetStageMax() - 1 and stops at the first uncleared one,
			// whether or not either event starts.
			for( int i=1; i<SaveData.GetStageMax(); i++ ) {
				if( !SaveData.IsClearStage( i ) ) {
					if( !SingletonMonoBehaviour<EventManager>.Instance.Start( "unlock_stg", i, 0, 0, true ) ) {
						if( SingletonMonoBehaviour<EventManager>.Instance.Start( "unlock_stg2", i, 0, 0, true ) ) {
						}
					}
					break;
				}
			}

			if( unlocked_stage_id > 0 ) {
                SingletonMonoBehaviour<EventManager>.Instance.Start("result_unlock_stg", unlocked_stage_id, 0, 0, true);

                // Without an area unlock, an UnlockedStageNo above the stage count sets
                // IsAllStageClear, and the global unlock number is cleared.
                if (unlocked_area_id == 0)
                {
                    if (m_global.UnlockedStageNo > SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.Count)
                    {
                        m_global.IsAllStageClear = true;
                    }
                    m_global.UnlockedStageNo = 0;
                }
			}
		}
	}

	/// <summary>
	/// Runs every frame. For each area it takes interval, which is the full height for the first
	/// area and the mean of this and the previous height for the others, and front, which is
	/// interval - 100 / offsetScale. Areas whose distance from the view is within front are shown
	/// and textured. Areas between front and interval are hidden but keep their textures, and areas
	/// beyond interval release them. Example: heights 2000 and 1600 give interval 1800 and front
	/// 1700 at scale 1.
	/// </summary>
	private void CheckBGPicture() {
		float w = m_scrollTransform.localPosition.y;
		for (int i=0; i<maps.Count; i++) {
            float interval = i == 0 ? maps[i].height : maps[i].height * 0.5f + maps[i - 1].height * 0.5f;
            float front = interval - 100 / offsetScale;
			if( Mathf.Abs( maps[i].obj.transform.localPosition.y + w ) <= front ) {
				// Piece and owned flags are refreshed when an area becomes visible again, in case
				// they changed while it was hidden.
				if( !maps[i].obj.activeSelf ) {
					maps[i].obj.SetActive( true );
					updateGoddessPiece( maps[i].meg_obj, maps[i].areaID );
				}
				AreaTextureEnable(maps[i]);
				// The area being unlocked is skipped, so it keeps the false state Awake gave it
				// until Update fires its "open" trigger.
				if(maps[i].areaID == unlocked_area_id) {
				}
				else if( maps[i].areaID > 1 ) {
					MenuUtil.SetBool( maps[i].obj, null, "state", SaveData.IsOpenArea( maps[i].areaID ) );
				}
			} else {
				maps[i].obj.SetActive( false );
                if (Mathf.Abs(maps[i].obj.transform.localPosition.y + w) > interval)
                {
                    AreaTextureDisable(maps[i]);
                }
			}
		}
	}

    /// <summary>
    /// For each texture slot, starts an asynchronous load if none is loaded or loading, with a
    /// callback that assigns the result. If the texture is already loaded, it is assigned directly.
    /// It is called every frame while the area is visible, so a finished load is picked up on the
    /// next pass even without the callback.
    /// </summary>
    private void AreaTextureEnable(MapInfo info)
    {
        foreach (MapInfo.MapTexture mapTexture in info.mapTextures)
        {
			string fileName = mapTexture.textureName;

			if (!grm.IsLoading(fileName) && !grm.IsLoaded(fileName))
			{
				grm.LoadTexture(fileName, delegate ()
                {
					mapTexture.texture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
                    if(mapTexture.textureUnlock != null)
                    {
                        mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
                    }
				});
            }
			else if(grm.IsLoaded(fileName))
			{
				mapTexture.texture.mainTexture = Gallerex.Sdk.Util.UnitySingleton<GameResourceManager>.Instance.Texture(fileName);
                if (mapTexture.textureUnlock != null)
                {
                    mapTexture.textureUnlock.mainTexture = mapTexture.texture.mainTexture;
                }
            }
        }
    }

    /// <summary>
    /// Clears both widgets and releases each texture name. It is called every frame while the area
    /// stays beyond its interval distance.
    /// </summary>
    private void AreaTextureDisable(MapInfo info)
    {
        foreach (MapInfo.MapTexture mapTexture in info.mapTextures)
        {
            mapTexture.texture.mainTexture = null;
            if (mapTexture.textureUnlock != null)
            {
                mapTexture.textureUnlock.mainTexture = null;
            }
            grm.Release(mapTexture.textureName);
        }
    }

	/// <summary>
	/// Passed to the end marker's LastStageRelease. When the release finishes, it hands over to the
	/// normal stage reveal with a 60-frame delay and buttons locked.
	/// </summary>
	void LastStageReleaseCallback() {
		Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;

		WaitCount = 60;
		ButtonObject.ButtonLockEvent = true;
		FlickButtonObject.ButtonLock = true;
	}

	/// <summary>
	/// Per-frame driver. It gates scrolling, consumes the global unlock event, advances the current
	/// state, and then runs texture streaming, music switching and the helper managers that set
	/// bLock. The state switch has no case for END, so after a hand-off to another menu only the
	/// shared per-frame work continues.
	/// </summary>
	void Update() {
		if( m_scrollView != null ) {
			// Scrolling stays off while an event runs or while unlocked_stage_id is above zero;
			// OPEN_STAGE clears it at the end of the animation.
			m_scrollView.enabled = SingletonMonoBehaviour<EventManager>.Instance.IsActive() || unlocked_stage_id > 0 ? false : true;
		}

		// The global flag is consumed once. A pending goddess unlock plays its "cl" animation
		// first; otherwise an area unlock of id 2 or more fires "open" on maps[id - 1], which is
		// the unlocked area when ids run from 1 in order. It then starts the stage reveal and
		// turns off later eventStart calls.
		if( m_global.UnlockedEvent ) {
			m_global.UnlockedEvent = false;
			if( unlocked_goddess != null ) {
                MenuUtil.SetBool(unlocked_goddess, null, "cl", true);
                unlocked_goddess = null;
			} else if( m_global.UnlockedAreaID >= 2 ) {
                MenuUtil.SetTrigger(maps[m_global.UnlockedAreaID - 1].obj, null, "open");
                m_global.UnlockedAreaID = 0;
                Seq = (int)MAP_SEQ.OPEN_STAGE_WAIT;
                WaitCount = 60;
                unlocked_stage_event = false;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("area_open");
                ButtonObject.ButtonLockEvent = true;
            }
		}

		switch( Seq ) {
            case (int)MAP_SEQ.OPEN_STAGE_WAIT:
                // After the countdown, the unlocked stage's button is revealed: the
                // attribution-specific active child is switched on, the shadow hidden, the number
                // label set to white, and the burst effect spawned at the button. A 30-frame pause
                // to OPEN_STAGE_MOVE follows.
                if (--WaitCount <= 0)
                {
                    if (unlocked_stage_id > 0)
                    {
                        if (btnObjList.ContainsKey(unlocked_stage_id))
                        {
                            GameObject stageObj = btnObjList[unlocked_stage_id];
                            stageObj.transform.Find("st_button_ac/button_" + unlocked_stage_atr).gameObject.SetActive(true);
                            stageObj.transform.Find("st_button_shadow").gameObject.SetActive(false);
                            MenuUtil.WidgetColor(stageObj, "st_num_label", new Color(1, 1, 1, 1.0f));

                            // エフェクト
                            GameObject eobj = NGUITools.AddChild(scroll, unlocked_effect);
                            eobj.transform.position = stageObj.transform.position;
                            eobj.SetActive(true);

                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("stage_open");
                        }
                    }
                    WaitCount = 30;
                    Seq = (int)MAP_SEQ.OPEN_STAGE_MOVE;
                }
                break;
            case (int)MAP_SEQ.OPEN_STAGE_MOVE:
				// Records the unlocked stage as the global selection and arms a 40-frame cursor
				// slide.
				if (--WaitCount <= 0) {

                    m_global.stageNo = unlocked_stage_id;
                    WaitCountMax = WaitCount = 40;
					Seq = (int)MAP_SEQ.OPEN_STAGE;
				}
                break;
			case (int)MAP_SEQ.OPEN_STAGE:
                // t runs from 39/40 down to 0, and Lerp(a, b, t) gives b at t 1 and a at t 0. The
                // cursor therefore slides from stage n - 1 to the unlocked stage n; at WaitCount
                // 20, t is 0.5, halfway. The slide is skipped if either anchor is missing.
                WaitCount--;
				int _no = unlocked_stage_id - 1;
				float t = (float)WaitCount / WaitCountMax;
				if( cursor != null && posList.ContainsKey(unlocked_stage_id) && posList.ContainsKey(_no)) {
                    Vector3 pos = Vector3.Lerp(posList[unlocked_stage_id].transform.position, posList[_no].transform.position, t);
                    pos.x += -0.1f;
                    cursor.transform.position = pos;
                }
                // Ends the animation: selects the stage, unlocks buttons, runs eventStart, saves
                // the selection and clears the unlock fields, which re-enables scrolling.
                if( WaitCount <= 0 ) {
					stageNo = unlocked_stage_id;
					setCursorPos(unlocked_stage_id, false);
					ButtonObject.ButtonLockEvent = false;
					FlickButtonObject.ButtonLock = false;
					eventStart();
                    if(posList.ContainsKey(unlocked_stage_id))
                    {
                        SaveData.Data.selectStageNo = unlocked_stage_id;
                    }
                    m_global.UnlockedStageNo = 0;
					Seq = (int)MAP_SEQ.SELECT;
					unlocked_stage_id = 0;
					unlocked_area_id = 0;
				}
                break;
			case (int)MAP_SEQ.WAIT:
				// Uses < 0, so SetWait(x, 20) keeps the machine in WAIT for 21 Update frames
				// before Seq returns to BackSeq.
				if( --WaitCount < 0 ) {
					Seq = BackSeq;
					WaitCount = 0;
				}
                break;
			case (int)MAP_SEQ.SELECT:
                // Idle state. It checks achievements; on the Android back key, an open profile
                // popup is closed first, and only when none is open and the user info is not shown
                // does the screen leave for home.
                SingletonMonoBehaviour<MenuSystem>.Instance.CheckAchievement();
                if (SingletonMonoBehaviour<MenuSystem>.Instance.IsPressBackKey_Android())
                {
                    PopUserInfo pops = this.popup_userinfo.GetComponent<PopUserInfo>();
                    if (!Menu.Instance.IsUserInfoOpen())
                    {
                        if (pops == null || !pops.OpenToClose())
                        {
                            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false);
                            bLock = true;
                            Seq = (int)MAP_SEQ.END;
                            SubSeq = 0;
                        }
                    }
                }
                break;
			// The case also matches STAGE_INFO_CLOSE, since both are 10000.
			case (int)MAP_SEQ.STAGE_INFO:
				UpdatePopupStageInfo();
                break;
			case (int)MAP_SEQ.POPUP_INFO:
				UpdatePopupInfo();
                break;
			case (int)MAP_SEQ.FRIEND_INFO:
				UpdatePopupFriendInfo();
                break;
			case (int)MAP_SEQ.GODDESS_INFO:
				UpdatePopupGoddessInfo();
                break;
			case (int)MAP_SEQ.SC_REQ_AP_HEAL:
			case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM:
			case (int)MAP_SEQ.SC_REQ_DFRAME:
				UpdateScReq();
                break;
            case (int)MAP_SEQ.SUBSTORY:
                // Waits until the substory condition popup stops running, then destroys it and
                // returns to SELECT.
                if (!m_substoryConditionPopup.IsRunning())
                {
                    m_substoryConditionPopup.Destroy();
                    m_substoryConditionPopup = null;
                    Seq = (int)MAP_SEQ.SELECT;
                    SubSeq = 0;
                }
                break;
            // Step 0 waits for the server client to go idle. Step 1 counts the 60 frames from
            // PreStart and, when WaitCount reaches exactly 0, starts the marker release. Step 2
            // has no case and idles until LastStageReleaseCallback moves Seq.
            case (int)MAP_SEQ.LAST_STAGE_OPEN:
                switch (SubSeq)
                {
                    case 0:
                        if (!SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
                        {
                            SubSeq++;
                        }
                        break;
                    case 1:
                        if (--WaitCount == 0)
                        {
                            m_railMapEnd.LastStageRelease(LastStageReleaseCallback);
                            SubSeq++;
                        }
                        break;
                }
                break;
		}

		CheckBGPicture();

		// Music switch after the cool-down: it uses the selected stage if its anchor is near the
		// centre, otherwise the centre-most open stage. It plays that stage's area track when it
		// differs from the current one, then restarts the 120-frame cool-down.
		if(soundChangeCount > 0) {
			soundChangeCount--;
		}
		if(soundChangeCount <= 0) {
			if( SingletonMonoBehaviour<SoundManager>.Instance.ReadyBGM() ) {
				int no = stageNo;
				if( !visibleCursor() ) {
					no = centerShowStageNo();
				}
				if(SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet.ContainsKey(no)) {
					MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[no];

					if (SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets.ContainsKey( info.area_id )) {
						int soundNo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaSets[info.area_id].bgmID;
						if(soundPlayNo != soundNo) {
							SingletonMonoBehaviour<SoundManager>.Instance.PlayBGM(soundNo, 30);
							soundPlayNo = soundNo;
							soundChangeCount = soundChangeCountMax;
						}
					}
				}
			}
		}

        // Each helper that exists overwrites bLock in turn, so the score ranking manager's busy
        // state has the final word. The login bonus check runs only after the friend list is no
        // longer busy.
        if (getFriendList != null)
        {
            getFriendList.Update();
            bLock = getFriendList.IsBusy() ? true : false;
        }

        if (getFriendList != null && !getFriendList.IsBusy() && lbcheck != null)
	    {
            lbcheck.Update();
            bLock = lbcheck.IsBusy() ? true : false;
	    }

        if (scoreRankingMgr != null)
        {
            scoreRankingMgr.Update();
            bLock = scoreRankingMgr.IsBusy() ? true : false;
        }
	}

	/// <summary>
	/// Builds the stage-info window for stageNo. All its buttons carry STAGE_INFO band params,
	/// which go through SelectStageInfo; the recollection button appears only for cleared stages
	/// and the national ranking button only for score-ranking stages. The menu is locked, and after
	/// 20 frames of WAIT the machine returns to step 1, where it idles.
	/// </summary>
	void InitPopupStageInfo() {
        stage_window = NGUITools.AddChild(this.gameObject, stage_info);
        MenuUtil.SetLayer(stage_window, stage_info.layer);
        RailMap.RailMapStageInfo info = stage_window.GetComponent<RailMap.RailMapStageInfo>();
        info.SetCloseButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_CLOSE);
        info.SetOkButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_GO_TO_DIVE);
        info.SetCrownButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_REWORD_OPEN);
        if (SaveData.IsClearStage(stageNo))
        {
            info.SetRecollectionButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_RECOLLECTION);
        }
        else
        {
            info.RecollectionButtonOff();
        }

        if(scoreRankingMgr != null && scoreRankingMgr.IsScoreRankingStage(stageNo))
        {
            info.SetNationalButton(selectCallback, (int)MAP_SEQ.STAGE_INFO_NATIONAL);
        }
        setStageInfo(info, stageNo);

        MenuUtil.SetBool( stage_window, null, "switch", true );

		popupIndex = (int)POPUP_ID.NONE;

		Menu.Instance.IsLock = true;

        if (SaveData.Data.bTutorialEnd)
        {
            // After the tutorial, a friend ranking manager fills the window's ranking area,
            // sharing the profile popup and the per-visit ranking cache.
            friendScoreRank = new FriendScoreRankManager(stage_window, friend_rank_info, popup_userinfo, stageFriendRankingList, stageNo, info.GetFriendRanking());
        }
        else
        {
            info.FriendRankingOff();
        }


		SetWait( Seq, 20 );
		SubSeq ++;
	}

	/// <summary>
	/// Records the chosen stage globally and in the save, stores the scroll as an offset from
	/// startScrollPos, and fills the window. A stage with no save record shows 0 crowns. The
	/// substory entry appears only when the stage is cleared and has a substory quest.
	/// </summary>
	void setStageInfo(RailMap.RailMapStageInfo stageInfo, int _stageNo) {
		if( stageInfo == null ) return;

		RootController root = SingletonMonoBehaviour<RootController>.Instance;
		
		m_global.stageNo = _stageNo;
        SaveData.Data.selectStageNo = _stageNo;
		m_global.stage_scroll_pos = (int)m_scrollTransform.localPosition.y - startScrollPos;

		stageInfo.SetStageData(root.mapData.StageInfoSet[_stageNo]);
        SaveData.StageInfo store = SaveData.Stage(_stageNo);
        stageInfo.SetCrown(store != null ? store.StarNum : 0);
        stageInfo.SetDropItems(_stageNo);
        stageInfo.SetBonusItem(_stageNo);
        if (SaveData.IsClearStage(_stageNo) && SCAPI_StageInfo.HasSubstoryQuest(_stageNo))
        {
            stageInfo.SetSubstory(_stageNo);
        }
        else
        {
            stageInfo.SubstoryOff();
        }
        stageInfo.SetGems(_stageNo);
    }

    /// <summary>
    /// Shows the three crown score thresholds for stageNo with "#,0" grouping, for example 12345
    /// becomes "12,345". After the wait it idles at step 6 until STAGE_INFO_REWORD_CLOSE.
    /// </summary>
    void InitScoreRewardPopup()
    {
        reward_popup_window = NGUITools.AddChild(this.gameObject, reward_popup_res);
        MenuUtil.SetLayer(reward_popup_window, reward_popup_res.layer);
        ButtonObject btn_ok = reward_popup_window.transform.Find("pos/btn_ok").gameObject.GetComponent<ButtonObject>();
        if (btn_ok != null)
        {
            btn_ok.callBackParam = (int)MAP_SEQ.STAGE_INFO_REWORD_CLOSE;
            btn_ok.callBack = selectCallback;
        }
        MapData.StageInfo stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
        MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_01/point_value", stageInfo.star1_score.ToString("#,0"), false);
        MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_02/point_value", stageInfo.star2_score.ToString("#,0"), false);
        MenuUtil.LabelText(reward_popup_window, "pos/crown_info/info_03/point_value", stageInfo.star3_score.ToString("#,0"), false);

        MenuUtil.SetBool(reward_popup_window, null, "switch", true);

        SetWait(Seq, 20);
        SubSeq ++;
    }

	/// <summary>
	/// Steps of the stage-info flow: 0 build; 1 idle with friend ranking updates; 2 close; 3 check
	/// AP and card space; 4 destroy and route; 5 reward popup; 6 idle; 7 remove reward popup and
	/// return to 1; 8 request an AP update; 9 wait for its result and go to 3.
	/// </summary>
	void UpdatePopupStageInfo() {
		switch( SubSeq ) {
			case 0:
				InitPopupStageInfo();
                break;
			case 1:
                if (SaveData.Data.bTutorialEnd && friendScoreRank != null)
                {
                    friendScoreRank.Update();
                }
                break;
			case 2:
				Menu.Instance.IsLock = false;
				MenuUtil.SetBool( stage_window, null, "switch", false );
				SetWait( Seq, 20 );
				SubSeq = 4;
                break;
			case 3:
				MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
                // apCurrrent is apMax when AP is exactly full, otherwise ap + apMax. Example: ap
                // 30, apMax 50 and use_ap 60 give apCurrrent 80, so the cost fits. Cards are not
                // full, and 60 > 30 with ap not above apMax, so the result is AP_EMPTY. A cost
                // above apCurrrent, or above an ap that already exceeds apMax, gives
                // COST_APMAX_OVER.
                int apCurrrent = SaveData.Data.ap == SaveData.Data.apMax ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
                if (info.use_ap > apCurrrent)
                {
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    popupIndex = (int)POPUP_ID.COST_APMAX_OVER;
                    SetWait(Seq, 20);
                    SubSeq = 4;
                }
                else if (SaveData.IsCardMax(true))
                {
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    popupIndex = (int)POPUP_ID.CARD_OVER;
                    SetWait(Seq, 20);
                    SubSeq = 4;
                }
                else if (info.use_ap > SaveData.Data.ap)
                {
                    if (SaveData.Data.ap > SaveData.Data.apMax)
                    {
                        popupIndex = (int)POPUP_ID.COST_APMAX_OVER;
                    }
                    else
                    {
                        popupIndex = (int)POPUP_ID.AP_EMPTY;
                    }
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    SetWait(Seq, 20);
                    SubSeq = 4;
                }
                else
                {
                    ChangeScreen("briefing");
                    MenuUtil.SetBool(stage_window, null, "switch", false);
                    Menu.Instance.IsLock = false;
                }
                break;
			case 4:
				// The window is destroyed before routing; the three popup reasons open POPUP_INFO,
				// and any other value returns to SELECT.
				UnityEngine.Object.Destroy( stage_window );
				stage_window = null;
                friendScoreRank = null;
                if (popupIndex == (int)POPUP_ID.AP_EMPTY)
                {
                    ChangeScreen("popup_info");
                }
                else if (popupIndex == (int)POPUP_ID.CARD_OVER)
                {
                    ChangeScreen("popup_info");
                }
                else if (popupIndex == (int)POPUP_ID.COST_APMAX_OVER)
                {
                    ChangeScreen("popup_info");
                }
                else
                {
                    Seq = (int)MAP_SEQ.SELECT;
                    SubSeq = 0;
                }
                break;
            case 5:
                InitScoreRewardPopup();
                break;
            case 6:
                break;
            case 7:
                if(reward_popup_window)
                {
                    UnityEngine.GameObject.Destroy(reward_popup_window);
                    reward_popup_window = null;
                }
                SubSeq = 1;
                break;
            case 8:
                // The first pass through step 8 only sets the flag, delaying the AP update request
                // by one frame; later passes send it at once.
                if (hasWaitedForTutorial)
                {
                    SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
                    SubSeq = 9;
                }
                else
                {
                    hasWaitedForTutorial = true;
                }
                break;
            case 9:
                // Stays at step 9 until the AP update result reads OK, then reruns the AP checks
                // in step 3.
                if (SCAPI_ApUpdate.Data.RESULT == (int)SCAPI.RESULT.OK){
                    SubSeq = 3;
                }
                break;
        }
	}

	/// <summary>
	/// Remembers the popup kind and restarts POPUP_INFO at step 0, which builds it.
	/// </summary>
	void setPopup(int popupID) {
		popupIndex = popupID;
		ChangeScreen("popup_info");
	}

	void InitPopupInfo() {
		setPopupInfo(popupIndex);

		SetWait( Seq, 20 );
		SubSeq ++;
	}

	/// <summary>
	/// Opens one shared popup layout and fills its texts for the given kind. Buttons send
	/// POPUP_INFO + n, and actionButtonN holds what button n does. All four actions are cleared
	/// first, so a handler from an earlier popup cannot run.
	/// </summary>
	void setPopupInfo(int _id) {
        this.actionButton0 = null;
        this.actionButton1 = null;
        this.actionButton2 = null;
        this.actionButton3 = null;
        switch (_id) {
			case ((int)POPUP_ID.NETWORK_ERROR): {
				Menu.MenuSubRoot.OpenPopup( 4 );	// 4: 1ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}
                        
				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_title" ), false );
				string str = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "pr_error_net_txt" ) );
				MenuUtil.LabelText( pop, "pos/txt", str, false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
				break;
			}
			case ((int)POPUP_ID.AP_EMPTY): {
				Menu.MenuSubRoot.OpenPopup( 5 );	// 5: ２ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_2btn(Clone)" ).gameObject;
				ButtonObject noBtn = pop.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				if( noBtn != null ) {
					noBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					noBtn.callBack = selectCallback;
					noBtn.enableBack();
				}
				ButtonObject yesBtn = pop.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				if( yesBtn != null ) {
					yesBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					yesBtn.callBack = selectCallback;
				}
				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_short_ap_title" ), false );
				selectAPHeal = (int)POPUP_ID.NONE;
				// The recovery-item path is chosen only if at least one of item 1001 is held;
				// InitScReq later looks up the same item.
				SaveData.ItemInfo store = SaveData.FindItem( 1001 );
				if( store != null && store.ItemNum > 0 ) {
					// Offers, in order of preference, the held item (2), DC points (1) or the shop
					// (0); the yes action branches on this value.
					selectAPHeal = 2;
					MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_ap_heal_txt" ), false );
					MenuUtil.LabelText( pop, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_ap_heal_btn" ), false );
				} else if( SaveData.GetDCNum() > 0 ) {
					selectAPHeal = 1;
					MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_txt" ), false );
					MenuUtil.LabelText( pop, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_btn" ), false );
				} else {
					selectAPHeal = (int)POPUP_ID.NONE;
					MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_buy_drop_txt" ), false );
					MenuUtil.LabelText( pop, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_go_to_shop_btn" ), false );
                }
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
                actionButton1 = delegate
                {
                    switch (selectAPHeal)
                    {
                        case 2:
                            ChangeScreen("sc_req_ap_heal_item");
                            break;
                        case 1:
                            ChangeScreen("sc_req_ap_heal");
                            break;
                        default:
                            ChangeScreen("go_to_shop");
                            Menu.Instance.bShopDCMode = true;
                            break;
                    }
                };
				break;
			}
			case ((int)POPUP_ID.CARD_OVER): {
				Menu.MenuSubRoot.OpenPopup( 6 );	// 6: ３ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_3btn(Clone)" ).gameObject;
				ButtonObject closebtn = pop.transform.Find( "pos/btn_close" ).GetComponent<ButtonObject>();
				if( closebtn != null ) {
					closebtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					closebtn.callBack = selectCallback;
					closebtn.enableBack();
				}
				ButtonObject btn01 = pop.transform.Find( "pos/btn_01" ).GetComponent<ButtonObject>();
				if( btn01 != null ) {
					btn01.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					btn01.callBack = selectCallback;
					MenuUtil.LabelText( pop, "pos/btn_01/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_extend_btn" ), false );
				}
				ButtonObject btn02 = pop.transform.Find( "pos/btn_02" ).GetComponent<ButtonObject>();
				if( btn02 != null ) {
					btn02.callBackParam = (int)MAP_SEQ.POPUP_INFO + 2;
					btn02.callBack = selectCallback;
					MenuUtil.LabelText( pop, "pos/btn_02/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_intension_btn" ), false );
				}
				ButtonObject btn03 = pop.transform.Find( "pos/btn_03" ).GetComponent<ButtonObject>();
				if( btn03 != null ) {
					btn03.callBackParam = (int)MAP_SEQ.POPUP_INFO + 3;
					btn03.callBack = selectCallback;
					MenuUtil.LabelText( pop, "pos/btn_03/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_pop_sell_btn" ), false );
				}
				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_diver_count_over_title" ), false );
				string str = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_diver_count_over_txt" ), SaveData.GetCardOverNum() );
				MenuUtil.LabelText( pop, "pos/txt", str, false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
                // Extend button: when the frame purchase limit is reached, popup 7
                // (CARD_FRAME_BUY_OVER) opens; otherwise popup 5 (CARD_FRAME_BUY).
                actionButton1 = delegate
                {
                    if (SaveData.IsCardFrameMax(SaveData.DIVER_FRAME_BUY_NUM))
                    {
                        setPopup(7);
                    }
                    else
                    {
                        setPopup(5);
                    }
                };
                actionButton2 = delegate { ChangeScreen("go_to_powerup"); };
                actionButton3 = delegate { ChangeScreen("go_to_diverview"); };
				break;
			}
			case ((int)POPUP_ID.COST_APMAX_OVER): {
				Menu.MenuSubRoot.OpenPopup( 4 );	// 4: 1ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_error_short_ap_title" ), false );
				string str = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_cost_apmax_over" ) );
				MenuUtil.LabelText( pop, "pos/txt", str, false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
				break;
			}
			case ((int)POPUP_ID.CARD_FRAME_BUY): {
				Menu.MenuSubRoot.OpenPopup( 5 );	// 5: ２ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_2btn(Clone)" ).gameObject;
				ButtonObject noBtn = pop.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				if( noBtn != null ) {
					noBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					noBtn.callBack = selectCallback;
					noBtn.enableBack();
				}
				ButtonObject yesBtn = pop.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				if( yesBtn != null ) {
					yesBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					yesBtn.callBack = selectCallback;
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_title" ), false );
				// Having DC points turns the yes button into a frame purchase request; without
				// them it leads to the shop in DC mode.
				if( SaveData.GetDCNum() > 0 ) {
					bDCPoint = true;
					MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_use_drop_txt" ), false );
					MenuUtil.LabelText( pop, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_use_drop_btn" ), false );
				} else {
					bDCPoint = false;
					MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_diver_frame_buy_drop_txt" ), false );
					MenuUtil.LabelText( pop, "pos/btn_yes/ok_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "ss_go_to_shop_btn" ), false );
                }
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
                actionButton1 = delegate
                {
                    if (bDCPoint)
                    {
                        ChangeScreen("sc_req_dframe");
                    }
                    else
                    {
                        ChangeScreen("go_to_shop");
                        Menu.Instance.bShopDCMode = true;
                    }
                };
				break;
			}
			case ((int)POPUP_ID.CARD_FRAME_BUY_OK): {
				Menu.MenuSubRoot.OpenPopup( 9 );	// 9: 1ボタンポップアップ小
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn_small(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_title" ), false );
				string str = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_extend_diver_txt" ), SaveData.Data.CardMax );
				MenuUtil.LabelText( pop, "pos/txt", str, false );
                // After a frame purchase, the stage start checks run again with raw ids 4, 3 and 2
                // (COST_APMAX_OVER, CARD_OVER, AP_EMPTY); if all pass, the flow goes straight to
                // the briefing.
                actionButton0 = delegate
                {
                    MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
                    int apCurrrent = SaveData.Data.ap == SaveData.Data.apMax ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
                    if (info.use_ap > apCurrrent)
                    {
                        setPopup(4);
                    }
                    else if (SaveData.IsCardMax(true))
                    {
                        setPopup(3);
                    }
                    else if (info.use_ap > SaveData.Data.ap)
                    {
                        if (SaveData.Data.ap > SaveData.Data.apMax)
                        {
                            setPopup(4);
                        }
                        else
                        {
                            setPopup(2);
                        }
                    }
                    else
                    {
                        ChangeScreen("briefing");
                    }
                };
				break;
			}
			case ((int)POPUP_ID.CARD_FRAME_BUY_OVER): {
				Menu.MenuSubRoot.OpenPopup( 9 );	// 9: 1ボタンポップアップ小
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn_small(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_title" ), false );
				MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_error_diver_count_over_txt" ), false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
				break;
			}
			case ((int)POPUP_ID.AP_HEAL_OK): {
				Menu.MenuSubRoot.OpenPopup( 9 );	// 9: 1ボタンポップアップ小
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn_small(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_recovery_ap_title" ), false );
				MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "sr_recovery_ap_txt" ), false );
                // The same stage start checks as above, run again after AP recovery.
                actionButton0 = delegate
                {
                    MapData.StageInfo info = SingletonMonoBehaviour<RootController>.Instance.mapData.StageInfoSet[stageNo];
                    int apCurrrent = SaveData.Data.ap == SaveData.Data.apMax ? SaveData.Data.apMax : SaveData.Data.ap + SaveData.Data.apMax;
                    if (info.use_ap > apCurrrent)
                    {
                        setPopup(4);
                    }
                    else if (SaveData.IsCardMax(true))
                    {
                        setPopup(3);
                    }
                    else if (info.use_ap > SaveData.Data.ap)
                    {
                        if (SaveData.Data.ap > SaveData.Data.apMax)
                        {
                            setPopup(4);
                        }
                        else
                        {
                            setPopup(2);
                        }
                    }
                    else
                    {
                        ChangeScreen("briefing");
                    }
                };
				break;
			}
			case ((int)POPUP_ID.SEL_FRIEND_REQUEST): {
				Menu.MenuSubRoot.OpenPopup( 5 );	// 5: ２ボタンポップアップ
				GameObject pop = base.gameObject.transform.Find( "../common_popup_2btn(Clone)" ).gameObject;
				ButtonObject noBtn = pop.transform.Find( "pos/btn_no" ).GetComponent<ButtonObject>();
				if( noBtn != null ) {
					noBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					noBtn.callBack = selectCallback;
					noBtn.enableBack();
				}
				ButtonObject yesBtn = pop.transform.Find( "pos/btn_yes" ).GetComponent<ButtonObject>();
				if( yesBtn != null ) {
					yesBtn.callBackParam = (int)MAP_SEQ.POPUP_INFO + 1;
					yesBtn.callBack = selectCallback;
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ), false );
				MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_txt" ), false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
                // Yes resumes the friend flow at step 5, which sends the friend request.
                actionButton1 = delegate { Seq = (int)MAP_SEQ.FRIEND_INFO; SubSeq = 5; };
                break;
			}
			case ((int)POPUP_ID.REGISTED_FRIEND): {
				Menu.MenuSubRoot.OpenPopup( 9 );	// 9: 1ボタンポップアップ小
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn_small(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ), false );
				MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_error_registered_txt" ), false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
				break;
			}
			case ((int)POPUP_ID.SEND_FRIEND_REQUEST): {
				Menu.MenuSubRoot.OpenPopup( 9 );	// 9: 1ボタンポップアップ小
				GameObject pop = base.gameObject.transform.Find( "../common_popup_1btn_small(Clone)" ).gameObject;
				ButtonObject okbtn = pop.transform.Find( "pos/btn_ok" ).GetComponent<ButtonObject>();
				if( okbtn != null ) {
					okbtn.callBackParam = (int)MAP_SEQ.POPUP_INFO;
					okbtn.callBack = selectCallback;
					okbtn.enableBack();
				}

				MenuUtil.LabelText( pop, "pos/title_txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_select_title" ), false );
				MenuUtil.LabelText( pop, "pos/txt", SingletonMonoBehaviour<MessageData>.Instance.Get( "menu", "fr_friend_send_apply_txt" ), false );
                actionButton0 = delegate { Seq = (int)MAP_SEQ.SELECT; SubSeq = 0; };
                break;
			}
		}
	}

    /// <summary>
    /// Runs the action for the pressed button index 0 to 3; an unset action does nothing.
    /// </summary>
    void popupNextScreen()
    {
        switch (popupSelect)
        {
            case 0:
                if (actionButton0 != null)
                {
                    actionButton0();
                }
                break;
            case 1:
                if (actionButton1 != null)
                {
                    actionButton1();
                }
                break;
            case 2:
                if (actionButton2 != null)
                {
                    actionButton2();
                }
                break;
            case 3:
                if (actionButton3 != null)
                {
                    actionButton3();
                }
                break;
        }
    }

    /// <summary>
    /// Step 0 locks the menu and builds the popup, and after the wait step 1 idles until
    /// selectCallback records the press. Step 2 closes the popup and waits, and step 3 unlocks the
    /// menu and runs the action. Every action set in setPopupInfo changes Seq or SubSeq; a press
    /// that maps to no action leaves step 3 repeating.
    /// </summary>
    void UpdatePopupInfo() {
		switch( SubSeq ) {
			case 0:
				Menu.Instance.IsLock = true;
				InitPopupInfo();
                break;
			case 1:
				/* selectCallbackへ */
                break;
			case 2:
				Menu.MenuSubRoot.ClosePopup();
				SetWait( Seq, 20 );
				SubSeq ++;
                break;
			case 3:
				Menu.Instance.IsLock = false;
				popupNextScreen();
                break;
		}
	}

    /// <summary>
    /// True only during the three stage unlock animation states, when selectCallback ignores all
    /// presses. LAST_STAGE_OPEN is not included.
    /// </summary>
    bool isMapEvent()
    {
        switch(Seq) {
            case (int)MAP_SEQ.OPEN_STAGE_MOVE:
            case (int)MAP_SEQ.OPEN_STAGE_WAIT:
            case (int)MAP_SEQ.OPEN_STAGE:
                return true;
        }

        return false;
    }

    /// <summary>
    /// Handles stage-info window buttons. Close and dive act from any step. Reward open and
    /// national ranking act only from idle step 1, and reward close only at step 6 when no wait is
    /// running.
    /// </summary>
    void SelectStageInfo(int id)
    {
        switch ((MAP_SEQ)id)
        {
            case MAP_SEQ.STAGE_INFO_CLOSE:
                SubSeq = 2;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                break;
            case MAP_SEQ.STAGE_INFO_GO_TO_DIVE:
                SubSeq = 8;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                break;
            case MAP_SEQ.STAGE_INFO_REWORD_OPEN:
                if (SubSeq == 1)
                {
                    SubSeq = 5;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case MAP_SEQ.STAGE_INFO_REWORD_CLOSE:
                if (SubSeq == 6
                    && Seq != (int)MAP_SEQ.WAIT)
                {
                    if(reward_popup_window)
                    {
                        MenuUtil.SetBool(reward_popup_window, null, "switch", false);
                    }

                    SetWait(Seq, 20);
                    SubSeq = 7;
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case MAP_SEQ.STAGE_INFO_NATIONAL:
                if (SubSeq == 1)
                {
                    Menu.Instance.IsLock = false;
                    if (stage_window != null)
                    {
                        MenuUtil.SetBool(stage_window, null, "switch", false);
                    }
                    ChangeScreen("go_to_score_ranking");
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
                break;
            case MAP_SEQ.STAGE_INFO_RECOLLECTION:
                EventManager eventManager = SingletonMonoBehaviour<EventManager>.Instance;
                m_global.isEventRecollectionFlag = true;
                // A stage that is the last in any saved area replays its dive event with
                // "witch_unlock" reserved as the clear trigger.
                bool toBeEventLastStage = SaveData.Data.areaList.Any(_area => _area.Stage[_area.Stage.Count - 1].StageNo == stageNo);
                if (toBeEventLastStage)
                {
                    eventManager.reserveClearTrigger = "witch_unlock";
                    eventManager.Start("dive", stageNo, 0, 0, true);
                }
                else
                {
                    m_global.SpecialStageType = (int)StageType.Normal;
                    // Start with false is tried first. If it returns false, the "clear_stg" event
                    // is requested and the scene switches to "MpEvent"; otherwise the dive event
                    // starts with "clear_stg" reserved.
                    if (!eventManager.Start("dive", stageNo, 0, 0, false))
                    {
                        eventManager.Request("clear_stg", stageNo, 0);
                        SingletonMonoBehaviour<RootViewController>.Instance.ChangeScene("MpEvent", false);
                    }
                    else
                    {
                        eventManager.reserveClearTrigger = "clear_stg";
                        eventManager.Start("dive", stageNo, 0, 0, true);
                    }
                }
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                break;
        }
    }

	/// <summary>
	/// Central button handler. It ignores presses while the menu moves, while bLock is set and
	/// during unlock animations. Every press other than back is reported to EventManager.Touch with
	/// its index. Params are then routed by band, and the 60000-range buttons are checked
	/// separately.
	/// </summary>
	void selectCallback(int idx, int param) {
		if (Menu.MenuSubRoot.IsMoveMenu()) return;

        if (bLock) return;
        if (isMapEvent()) return;

		if( param == (int)MAP_SEQ.BACK_MENU ) {
			ChangeScreen("back_home");
		} else {
			SingletonMonoBehaviour<EventManager>.Instance.Touch( idx );
		}

        // Button params are split into bands. 0 to 9999 is a stage number, 10000 to 19999 is a
        // stage-info button, and 20000 to 49999 is a popup button. The back button's negative value
        // is handled above, and the 60000-range values fall outside all three bands, so they are
        // handled only by the checks further down.
        if (param >= 0 && param < (int)MAP_SEQ.STAGE_INFO)
        {
            stageNo = param;
            // An open stage moves the cursor and opens stage info. A locked stage with a substory
            // quest opens the condition popup instead, and any other locked stage gets only the
            // Touch call.
            if (SaveData.IsOpenStage(stageNo))
            {
                setCursorPos(stageNo);
                ChangeScreen("stage_info");
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("sys_stageselect01A");
            }
            else if (SCAPI_StageInfo.HasSubstoryQuest(stageNo))
            {
                GameObject subPopup = NGUITools.AddChild(this.gameObject, m_substoryPopup);
                MenuUtil.SetLayer(subPopup, stage_info.layer);
                m_substoryConditionPopup = subPopup.GetComponent<RailMap.SubstoryPopup>();
                m_substoryConditionPopup.SetMasterCondition(stageNo);
                ChangeScreen(SCENE_TAG_SUBSTORY);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }
        }
        else if (param >= (int)MAP_SEQ.STAGE_INFO && param < (int)MAP_SEQ.POPUP_INFO)
        {
            SelectStageInfo(param);
        }
        else if (param >= (int)MAP_SEQ.POPUP_INFO && param < (int)MAP_SEQ.FRIEND_ID)
        {
            // Popup presses count only at step 1, when the popup is idle. Param 20000, the close
            // or no button, plays the NG sound.
            if (SubSeq == 1)
            {
                popupSelect = param - (int)MAP_SEQ.POPUP_INFO;
                SubSeq ++;
                if (param == (int)MAP_SEQ.POPUP_INFO) {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
                } else {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                }
            }
        }
        if (param == (int)MAP_SEQ.PLAYER_TOUCH)
        {
            // Null opens the logged-in player's own profile.
            InitPopupFriendInfo(null, false);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else if (param == (int)MAP_SEQ.SPECIAL_STAGE_BUTTON)
        {
            ChangeScreen("go_to_special");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
        else if (param == (int)MAP_SEQ.RANKING_BUTTON)
        {
            ChangeScreen("go_to_score_ranking");
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
        }
    }

	/// <summary>
	/// Stores everything the briefing reads: the stage, scroll offset and area stage info, a Normal
	/// stage type, not cleared, and continue allowed.
	/// </summary>
	void setStageInfo() {
		SaveData.Data.selectStageNo = stageNo;
		m_global.stageNo = stageNo;
		m_global.stage_scroll_pos = (int)m_scrollTransform.localPosition.y - startScrollPos;
		m_global.stageInfo = SingletonMonoBehaviour<RootController>.Instance.mapData.AreaStageInfoSets[stageNo];
		m_global.SpecialStageType = (int)StageType.Normal;
		m_global.GameCleard = false;
		m_global.GameContinueEnable = true;
	}

	/// <summary>
	/// Parks the machine in WAIT for Count + 1 frames, then returns to nextSeq with SubSeq
	/// unchanged.
	/// </summary>
	void SetWait( int nextSeq, int Count ) {
		WaitCount = Count;
		BackSeq = nextSeq;
		Seq = (int)MAP_SEQ.WAIT;
	}

	/// <summary>
	/// Maps a tag to the next step. Local tags set Seq and reset SubSeq; leaving tags call
	/// ChangeMenu, set bLock and park Seq in END. Unknown tags do nothing.
	/// </summary>
	void ChangeScreen( string tag ) {
		if( tag == "briefing" ) {
			setStageInfo();
            // Players who have not finished the tutorial go to the friend selection screen instead
            // of the briefing root.
            if (SaveData.Data.bTutorialEnd)
            {
                Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.BRIEFING_ROOT, false);
            }
            else
            {
                Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.BRIEFING_FRIEND_SELECT, false);
            }
            bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if( tag == "stage_info" ) {
            Seq = (int)MAP_SEQ.STAGE_INFO;
            SubSeq = 0;
        } else if( tag == "sc_req_ap_heal" ) {
            Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL;
            SubSeq = 0;
        } else if( tag == "sc_req_ap_heal_item" ) {
            Seq = (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM;
            SubSeq = 0;
        } else if( tag == "sc_req_dframe" ) {
            Seq = (int)MAP_SEQ.SC_REQ_DFRAME;
            SubSeq = 0;
        } else if( tag == "popup_info" ) {
            Seq = (int)MAP_SEQ.POPUP_INFO;
            SubSeq = 0;
        } else if( tag == "go_to_shop" ) {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.SHOP_ROOT, false);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        } else if( tag == "go_to_powerup" ) {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.POWERUP_ROOT, false);
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if( tag == "go_to_diverview" ) {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.DIVERSVIEW_VIEW, false);
            Menu.Instance.bDiversViewSellMode = true;
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
		} else if( tag == "back_home" ) {
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, false);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        }else if( tag == "go_to_special" ) {
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false);
			bLock = true;
			Seq = (int)MAP_SEQ.END;
			SubSeq = 0;
            
            // Leaving for special stages clears the stored stage info.
            m_global.ClearStageInfo();
		} else if( tag == "go_to_score_ranking" ) {
            // Score ranking opens on the currently selected stage.
            m_global.ScoreRankingStageNo = this.stageNo;
            Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SCORE_RANKING_ROOT, false);
            bLock = true;
            Seq = (int)MAP_SEQ.END;
            SubSeq = 0;
        } else if (tag == SCENE_TAG_SUBSTORY) {
            Seq = (int)MAP_SEQ.SUBSTORY;
            SubSeq = 0;
        }
	}

    bool bFacebookFriendRequest = false;
    int FacebookFriendUserID = 0;

	/// <summary>
	/// Sends "initUserProfile" with the friend's user id, or with the player's own id when info is
	/// null.
	/// </summary>
	public void InitPopupFriendInfo(SaveData.FriendInfo info, bool bFacebookFriend = false) {
        int userId = (info == null) ? SaveData.Data.USER_ID : info.UserID;
        popup_userinfo.SendMessage("initUserProfile", userId);
    }

	/// <summary>
	/// Fills party slot idx (0-based, so 0 fills "diver_01"). An empty slot, or a diver id of 0 or
	/// less, hides the stars and face. Star i is shown when i &lt;= rarity, so rarity 2 shows three
	/// stars. A sub-attribution of -1 leaves its icon untouched, and an overlap count shows as
	/// "+n".
	/// </summary>
	void partyInfo(int idx, SaveData.DiverInfo info) {
		GameObject diver = map_user_window.transform.Find( "pos/divers/diver_" + string.Format( "{0:D2}", idx+1 ) ).gameObject;

		if (info == null)
		{
			for (int i = 0; i < 5; i++)
			{
				diver.transform.Find("stars/star_" + string.Format("{0:D2}", i + 1)).gameObject.SetActive(false);
			}
			diver.transform.Find("faceicon").gameObject.SetActive(false);
			return;
		}

		if (info.DiverID <= 0)
		{
			for (int i = 0; i < 5; i++)
			{
				diver.transform.Find("stars/star_" + string.Format("{0:D2}", i + 1)).gameObject.SetActive(false);
			}
			diver.transform.Find("faceicon").gameObject.SetActive(false);
			return;
		}

        ButtonObject callBack = diver.GetComponent<ButtonObject>();
        if (callBack  != null)
        {
            callBack.callBackParam = idx;
            callBack.callBack = selectPartyInfo;
        }

        DiversData.DiverData diverData = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[info.DiverID];
        for (int i = 0; i < 5; i++) {
			diver.transform.Find("stars/star_" + string.Format("{0:D2}", i+1)).gameObject.SetActive(i <= diverData.rarity ? true:false );
		}

        MenuUtil.SpriteName(diver, "faceicon/faceiconmat", "party_faceicon_longframe_" + ElementUtil.Suffix((ELEMENT)diverData.attribution));
        MenuUtil.TextureASync(diver, "faceicon/faceicon", "chF_" + string.Format("{0:D4}", diverData.image_id), null, ".png");
		MenuUtil.LabelText( diver, "faceicon/level_value", "Lv." + info.Level, false );
		MenuUtil.SpriteName( diver, "faceicon/atb_icon", "atb_icon_128_" + ElementUtil.Suffix((ELEMENT)diverData.attribution) );
		MenuUtil.SpriteName( diver, "faceicon/rare_frame", "party_faceicon_frame_" + MenuFaceIcon.GetFaceIconRareSuffix( diverData.rarity ) );
		MenuUtil.SpriteName( diver, "faceicon/atb_frame", "atb_frame_" + ElementUtil.Suffix((ELEMENT)diverData.attribution) );
		if( diverData.attribution_sub != -1 ) {
			MenuUtil.Active( diver, "faceicon/atb_icon_sub", true );
			MenuUtil.SpriteName( diver, "faceicon/atb_icon_sub", "atb_icon_128_" + ElementUtil.Suffix((ELEMENT)diverData.attribution_sub) );
		}
		if( info.overlap_count > 0 ) {
			MenuUtil.Active( diver, "faceicon/overlap_count" );
			MenuUtil.LabelText( diver, "faceicon/overlap_count", string.Format( "+{0}", info.overlap_count ), false );
		}
    }

    /// <summary>
    /// Opens diver profile popup 3 for friend party slot param. Diver id 1 shows the friend's user
    /// name. A list of the slots whose diver id is above zero lets the side scroller page through
    /// the party. The button sound plays even if the popup is not created.
    /// </summary>
    void selectPartyInfo(int idx, int param) {
        GameObject scrollSide = GameObject.Find( "menu_sub_root/scroll_side" );
        if( MenuSubRoot.MPopup.CreatePopup( scrollSide, 3 ) ) {	// 3: ダイバープロフィール
			DiverProfileWindow popup = MenuSubRoot.MPopup.Object.GetComponent<DiverProfileWindow>();
			SaveData.DiverInfo diverInfo = SaveData.friendPartySets[param];
			DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverInfo.DiverID];
			DiverProfile diverInfoProfile = popup.makeDiverProfileWithDiverInfoData(diverInfo, data);
			popup.initWithDiverProfile(diverInfoProfile);
			if (diverInfo.DiverID == 1)
			{
				popup.setDiverName(SaveData.friendPartySetsUserName);
			}
			popup.hideLock();
			popup.hideSound();
			popup.callBack = callBackProfile;
			friendPartyList.Clear();
			for( int i=0; i<SaveData.friendPartySets.Count; i++ ) {
				if( 0 < SaveData.friendPartySets[i].DiverID ) {
					friendPartyList.Add( i );
				}
			}
			DiverProfileScroller scroller = scrollSide.GetComponent<DiverProfileScroller>();
			scroller.CreateList( friendPartyList );
			scroller.SetCallback( callBackProfile );
			scroller.SetFriendPartyID( param, MenuSubRoot.MPopup );
		}
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
    }

	void callBackProfile(int idx, int param) {
		Menu.MenuSubRoot.ClosePopup();
	}

	/// <summary>
	/// Friend flow steps: 1 waits for the server, 2 idles until selectPopupFriendInfo, 3 closes and
	/// waits, and 4 destroys the window, then returns to SELECT or asks to send a request. Step 5
	/// sends the request when idle, and step 6 reads the result.
	/// </summary>
	void UpdatePopupFriendInfo() {
		switch( SubSeq ) {
			case 1:
				if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					SubSeq ++;
				}
                break;
			case 2:
				/* selectPopupFriendInfoへ */
                break;
			case 3:
                MenuUtil.SetBool(map_user_window, null, "switch", false);
                SetWait( Seq, 20 );
				SubSeq ++;
                break;
			case 4:
				UnityEngine.Object.Destroy( map_user_window );
				map_user_window = null;
                // With no accept press, or no target user id, the flow returns to SELECT;
                // otherwise the send-request confirmation popup opens.
                if (!bFacebookFriendRequest || FacebookFriendUserID == 0) {
                    Seq = (int)MAP_SEQ.SELECT;
                    SubSeq = 0;
                }
                else {
                    setPopup((int)POPUP_ID.SEL_FRIEND_REQUEST);
				}
                break;
			case 5:
				if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.FRIEND_REQUEST, FacebookFriendUserID );
					SubSeq ++;
				}
				break;
			case 6:
				if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
						/* エラー */
					}
					// Success and the three duplicate results each open a popup; any other result
					// leaves the flow at step 6.
					int result = SCAPI_FriendRequest.Data.RESULT;
					switch( result ) {
						 case (int)SCAPI.RESULT.OK:
							setPopup( (int)POPUP_ID.SEND_FRIEND_REQUEST );
							break;
						 case (int)SCAPI.RESULT.ERROR_DUPLICATE_FRIEND_REQUEST:
						 case (int)SCAPI.RESULT.ERROR_DUPLICATE_FRIEND_DECISION:
						 case (int)SCAPI.RESULT.ERROR_DUPLICATE_FRIEND:
							setPopup( (int)POPUP_ID.REGISTED_FRIEND );
							break;
					}
				}
				break;
		}
	}

	/// <summary>
	/// Only acts at step 2. Param 0 declines, and any other value accepts and marks a friend
	/// request.
	/// </summary>
	void selectPopupFriendInfo(int idx, int param) {
		if( SubSeq == 2 ) {
			if( param == 0 ) {
                bFacebookFriendRequest = false;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
            } else {
                bFacebookFriendRequest = true;
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            }

            SubSeq ++;
        }
	}

	/// <summary>
	/// Loads and shows the goddess detail for id, resized on the 5:8 layout. Cancel sends -1 and
	/// select sends the id, both to closeGoddessCallback. SubSeq 1 is set directly, with no wait.
	/// </summary>
	void InitPopupGoddessInfo(int id) {
		GameObject obj = Resources.Load( "megami_detail" ) as GameObject;
		goddess_window = NGUITools.AddChild( this.gameObject, obj );
		MenuUtil.SetLayer( goddess_window, obj.layer );
		GoddessDetail goddessDetail = goddess_window.GetComponent<GoddessDetail>();
		goddessDetail.SetID( id );
        if (RootViewController.aspect5x8) {
            goddessDetail.SetResize((int)(1760f * RootViewController.fr), 1.12f*RootViewController.fr);
        }
		goddessDetail.SetCancelButton( closeGoddessCallback, -1 );
		goddessDetail.SetSelectButton( closeGoddessCallback, id );
		goddessDetail.SetDetail();

        MenuUtil.SetTrigger( goddess_window, null, "start" );
		
		SubSeq = 1;
	}

	/// <summary>
	/// Step 1 idles until closeGoddessCallback sets step 2; step 2 plays "end" and waits, and step
	/// 3 destroys the window and returns to SELECT.
	/// </summary>
	void UpdatePopupGoddessInfo() {
		switch( SubSeq ) {
			case 1:
				/* closeGoddessCallbackへ */
                break;
			case 2:
                MenuUtil.SetTrigger(goddess_window, null, "end");
                SetWait( Seq, 20 );
				SubSeq ++;
                break;
			case 3:
				UnityEngine.Object.Destroy( goddess_window );
				goddess_window = null;
				Seq = (int)MAP_SEQ.SELECT;
				SubSeq = 0;
                break;
		}
	}

	/// <summary>
	/// Opens a goddess only from SELECT, while the menu is not moving.
	/// </summary>
	void selectGoddessCallback(int idx, int param) {
        if (Menu.MenuSubRoot.IsMoveMenu()) return;

        if (Seq != (int)MAP_SEQ.SELECT) return;

		Seq = (int)MAP_SEQ.GODDESS_INFO;
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
		InitPopupGoddessInfo( param );
	}

	/// <summary>
	/// Always starts the close. Selecting a different goddess that is owned makes it current and
	/// sends GODDESS_SET when its inventory id is above zero. The voice then comes from whichever
	/// goddess is current afterwards.
	/// </summary>
	void closeGoddessCallback(int idx, int param) {
		SubSeq = 2;
		switch( param ) {
			case -1: {
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
				break;
			}
			default: {
				if( SaveData.Data.setGoddess != param && SaveData.CheckGoddessID( param ) ) {
					SaveData.Data.setGoddess = param;
					int grid = SaveData.GetGoddessInfo( param ).InventoryGID;
					if( grid > 0 ) {
						SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.GODDESS_SET, grid, 1 );
					}
				}
				GoddessesData.GoddessData info = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets[SaveData.Data.setGoddess];
				SingletonMonoBehaviour<SoundManager>.Instance.ResetVoice();
				SingletonMonoBehaviour<SoundManager>.Instance.LoadVoice( 0, "voice_select", info.voice_select );
				SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonFix();
				SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice( 0, "voice_select" );
				break;
			}
		}
	}

	/// <summary>
	/// Sends the request for the current shop state. Item recovery sends ITEM_USE for item 1001
	/// followed by AP_UPDATE, and relies on the item still being held.
	/// </summary>
	void InitScReq() {
		switch( Seq ) {
			case (int)MAP_SEQ.SC_REQ_AP_HEAL: {
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SHOP_AP );
				break;
			}
			case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM: {
				SaveData.ItemInfo store = SaveData.FindItem( 1001 );
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.ITEM_USE, store.ID, 1 );
                SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.AP_UPDATE);
				break;
			}
			case (int)MAP_SEQ.SC_REQ_DFRAME: {
				SingletonMonoBehaviour<ServerClient>.Instance.Request( ServerClient.SEQ.SHOP_DIVER_WAKU );
				break;
			}
		}
		SubSeq ++;
	}

	/// <summary>
	/// Step 0 locks the menu and sends the request. Step 1 waits until the server is idle and reads
	/// RESULT from the API that matches Seq. OK opens the matching success popup, and anything else
	/// opens the network error popup. The empty error branch leaves RESULT as the only deciding
	/// value.
	/// </summary>
	void UpdateScReq() {
		switch( SubSeq ) {
			case 0:
				Menu.Instance.IsLock = true;
				InitScReq();
                break;
			case 1:
				if( !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy() ) {
					if( SingletonMonoBehaviour<ServerClient>.Instance.IsError() ) {
						/* エラー */
					}
					int result = 0;
					switch( Seq ) {
						case (int)MAP_SEQ.SC_REQ_AP_HEAL: {
							result = SCAPI_ShopAP.Data.RESULT;
							break;
						}
						case (int)MAP_SEQ.SC_REQ_DFRAME: {
							result = SCAPI_ShopDiverWaku.Data.RESULT;
							break;
						}
						case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM: {
							result = SCAPI_ShopItem.Data.RESULT;
							break;
						}
					}
					if( result == (int)SCAPI.RESULT.OK ) {
						switch( Seq ) {
							case (int)MAP_SEQ.SC_REQ_DFRAME: {
								setPopup( (int)POPUP_ID.CARD_FRAME_BUY_OK );
								break;
							}
							case (int)MAP_SEQ.SC_REQ_AP_HEAL:
							case (int)MAP_SEQ.SC_REQ_AP_HEAL_ITEM: {
								setPopup( (int)POPUP_ID.AP_HEAL_OK );
								break;
							}
						}
					} else {
						setPopup( (int)POPUP_ID.NETWORK_ERROR );
					}
					Menu.Instance.IsLock = false;
				}
                break;
		}
	}

    /// <summary>
    /// Friend ranking cache passed to FriendScoreRankManager along with the stage number, and
    /// cleared in Awake.
    /// </summary>
    Dictionary<int, Dictionary<int, friendRankingInfo>> stageFriendRankingList = new Dictionary<int, Dictionary<int, friendRankingInfo>>();

	/// <summary>
	/// One friend's ranking entry: user id, best score as a long, and party divers.
	/// </summary>
	public class friendRankingInfo
	{
		public int user_id;
		public long hi_score;
		public List<SaveData.DiverInfo> party = new List<SaveData.DiverInfo>();
	}
}
