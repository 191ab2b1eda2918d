/*
 * Builds the event reward screen with two tabs: a ranking tab that lists prizes grouped by rank
 * band, and a point tab that lists rewards earned at point targets. Awake sets up the challenge
 * header. Start wires the back button, title and term text, opens the tab stored in
 * GlobalParamObject, and then shows or hides the tab strip according to the two event flags.
 * Opening a tab destroys the other tab's window, then either requests data from ServerClient in a
 * coroutine or reuses the static SCAPI reply, and creates a window prefab under windowBase. Rows
 * are created through ScrollViewController callbacks that stack them from the top and grow the
 * scroll widget as they go.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ServerClientAPI.ResponseData;
using UnityEngine;

public class PointRankingReward : MonoBehaviour
{
    /// <summary>
    /// Vertical spacing in pixels between point reward rows, so row n sits at y = -n * 140.
    /// </summary>
    private const int _rewarditemsize = 140;
    
    [SerializeField]
    private ButtonObject _backButtonObj;
    [SerializeField] 
    private GameObject _enableRanking;
    [SerializeField] 
    private GameObject _enableReward;

    [SerializeField] 
    private GameObject _prefabRankingRewardWindow;
    [SerializeField] 
    private GameObject _prefabRankingRewardItem;

    [SerializeField] 
    private GameObject _prefabPointRewardWindow;
    [SerializeField] 
    private GameObject _prefabPointRewardItem;
    
    [SerializeField] 
    private UILabel _lblSingleTabs;
    [SerializeField] 
    private GameObject _tabsObject;
    [SerializeField] 
    private GameObject _infoObject;
    
    [SerializeField] 
    private SpecialListChallenge _challengeListItem;
    [SerializeField] 
    private GameObject _challengeBgImageObj;

    [SerializeField] 
    private UILabel _lblTitle;
    [SerializeField] 
    private UILabel _lblDesc;
    [SerializeField] 
    private UILabel _lblRankingTerm;

    /// <summary>
    /// The values match the RewardTab number from GlobalParamObject: 1 is the ranking tab and 2 is
    /// the point tab.
    /// </summary>
    public enum TABS
    {
        RANKING = 1,
        REWARD
    }

    /// <summary>
    /// The tab chosen at Start, which the back button callback reads when it fires.
    /// </summary>
    private TABS curTab = TABS.RANKING;
    
    /// <summary>
    /// Prize entries grouped into rank bands, with one inner list per displayed ranking item. It
    /// stays null until parseRankingRewardList first runs and is then kept for the life of the
    /// screen.
    /// </summary>
    private List<List<SpecialRankingRewardData>> _rankingRewardList;
    private RankingRewardWindow _rankingRewardWindow;
    private PointRewardWindow _pointRewardWindow;
    public GameObject windowBase;
    /// <summary>
    /// Set once a list has been built on this screen. While it is false, opening the tab always
    /// sends a fresh request.
    /// </summary>
    private bool bInTabRanking = false;
    private bool bInTabPoint = false;
    /// <summary>
    /// Running height in pixels of the ranking items created so far, which is also the y offset of
    /// the next item. It is reset to zero before each rebuild.
    /// </summary>
    private int bListSize;

    /// <summary>
    /// Runs before Start, so the challenge header is set before any tab is built.
    /// </summary>
    private void Awake()
    {
        checkChallenge();   
    }

    // Use this for initialization
    private void Start()
    {
        initBackButton();
        initTitle();
        initTermMsg();

        // check Tab
        curTab = (TABS)SingletonMonoBehaviour<GlobalParamObject>.Instance.RewardTab;
        initTab();
        
        // check isExistTabs
        checkTab();
    }

    private void initBackButton()
    {
        if (_backButtonObj)
        {
            // In challenge events the back button returns to the challenge list; otherwise it
            // returns to the special menu root whatever the tab.
            _backButtonObj.callBack = delegate(int i, int j)
            {
                if(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_LIST, false);
                else if(curTab == TABS.REWARD)
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false);
                else
                    Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false);
                SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
            };
            _backButtonObj.enableBack();
        }
    }
    
    private void initTitle()
    {
        _lblTitle.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventTitle;
        _lblDesc.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventSubTitle;
    }

    private void initTermMsg()
    {
        System.DateTime sTime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingStartAt);
        System.DateTime eTime = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingEndAt);

        // Only the end date carries a time, with hours and minutes zero-padded. Example: start
        // March 1 and end March 15 14:05 local time give "3/1～3/15 14:05", which is then placed
        // into the localized term template.
        string sdate = (string.Format("{0}/{1}～{2}/{3} {4:00}:{5:00}",
            sTime.Month, sTime.Day, eTime.Month, eTime.Day, eTime.Hour, eTime.Minute));
        _lblRankingTerm.text = string.Format(
                SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_reward_term"),
                sdate);
    }

    private void initTab()
    {
        if (curTab == TABS.RANKING)
            onTabRanking();
        else
            onTabReward();
    }

    private void checkTab()
    {
        // default Tab Hide
        _lblSingleTabs.gameObject.SetActive(false);
        _tabsObject.SetActive(false);
        _infoObject.SetActive(false);
        
        // check Tab Location
        if(SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRankingFlag && SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRewardFlag)
        {
            _tabsObject.SetActive(true);
            _infoObject.SetActive(true);
        }
        else
        {
            if (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRankingFlag)
            {
                _infoObject.SetActive(true);
                _lblSingleTabs.gameObject.SetActive(true);
                _lblSingleTabs.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_ranking");
            }

            // With only the reward flag set, the info panel stays hidden and the single label
            // names the reward tab. The two single-flag branches never both run, because both
            // flags true took the branch above.
            if (SingletonMonoBehaviour<GlobalParamObject>.Instance.PointRewardFlag)
            {
                _infoObject.SetActive(false);
                _lblSingleTabs.gameObject.SetActive(true);
                _lblSingleTabs.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_tab_reward");
            }
        }
    }

    private void checkChallenge()
    {
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            _challengeBgImageObj.SetActive(true);
            _challengeListItem.gameObject.SetActive(true);
            // Finds the grade data for the current event stage. LINQ First throws if no entry has
            // a matching stage_id.
            var infoData = SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA.First(x => x.stage_id == SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
            _challengeListItem.SetData(infoData);
        }
    }
    
    private void onTabRanking()
    {
        // Returning while the ranking panel is already active keeps a repeated tap from rebuilding
        // the list.
        if (_enableRanking.activeSelf)
            return;
        
        _enableRanking.SetActive(true);
        _enableReward.SetActive(false);
        
        // Only one reward window lives under windowBase at a time, so the point window is
        // destroyed when switching tabs.
        if (null != _pointRewardWindow)
            Destroy(_pointRewardWindow.gameObject);
        
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            // A request is sent unless the stored reply has RESULT 1 and a list was already built
            // here; otherwise the cached _rankingRewardList is reused.
            if (SCAPI_ChallengeRankingReward.Data.RESULT != 1 || bInTabRanking == false)
            {
                // The coroutine is started by name, so renaming GetRankingRewardData would stop
                // the request without any compile error.
                StartCoroutine("GetRankingRewardData");
            }
            else
            {
                makeRankingRewardList();
            }
        }
        else
        {
            if (SCAPI_SpecialRankingReward.Data.RESULT != 1 || bInTabRanking == false)
            {
                StartCoroutine("GetRankingRewardData");
            }
            else
            {
                makeRankingRewardList();
            }
        }
    }
    
    private IEnumerator GetRankingRewardData()
    {
        // Challenge events request by schedule, event and stage id; other events request by
        // schedule id and the special battle stage kind.
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.CHALLENGE_RANKING_REWARD,
                SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID,
                SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
        }
        else
        {
            SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIALSTAGE_RANKING_REWARD,
                SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID,
                (int)ServerDataDefine.STAGE_KIND.SPECIAL_BATTLE);
        }

        // Polls once per frame until ServerClient reports it is no longer busy.
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }
        
        // parseRankingRewardList empties the reply's PRIZE_LIST while grouping, so it runs only on
        // the first fetch and later builds reuse the grouped list.
        if (_rankingRewardList == null)
            parseRankingRewardList();

        makeRankingRewardList();

        yield return null;
    }

    /// <summary>
    /// Example with (start, end) pairs (1,1), (1,1), (2,3), (0,0): the bands become [(1,1),(1,1)]
    /// and [(2,3)], and the unranked band [(0,0)] is appended last.
    /// </summary>
    private void parseRankingRewardList()
    {
        List<SpecialRankingRewardData> rankingRewardResults;
        if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
        {
            rankingRewardResults = SCAPI_ChallengeRankingReward.Data.PRIZE_LIST;
        }
        else
        {
            rankingRewardResults = SCAPI_SpecialRankingReward.Data.PRIZE_LIST;
        }

        // Created before the empty check, so an empty reply still leaves a non-null, empty list
        // for makeRankingRewardList.
        _rankingRewardList = new List<List<SpecialRankingRewardData>>();

        if (rankingRewardResults.Count <= 0)
            return;

        // Entries with no rank range (end ≤ 0 and start ≤ 0) form one group that is shown after
        // all ranked bands.
        List<SpecialRankingRewardData> listRankingRewardZero = rankingRewardResults.Where(item => item.ranking_end <= 0 && !(item.ranking_start > 0)).ToList<SpecialRankingRewardData>();
        // Removes from the reply's list itself, so PRIZE_LIST shrinks as bands are taken out.
        rankingRewardResults.RemoveAll(listRankingRewardZero.Contains);
    
        while (rankingRewardResults.Count > 0)
        {
            var first = rankingRewardResults.First();
            // Collects every remaining entry that shares the first entry's ranking_start, keeping
            // first-appearance order. ranking_end is not compared.
            List<SpecialRankingRewardData> sorting = rankingRewardResults.Where(item => first.ranking_start == item.ranking_start).ToList<SpecialRankingRewardData>();
            rankingRewardResults.RemoveAll(sorting.Contains);

            _rankingRewardList.Add(sorting);
        }
        
        if (0 < listRankingRewardZero.Count)
            _rankingRewardList.Add(listRankingRewardZero);
    }

    private void makeRankingRewardList()
    {
        bInTabRanking = true;
        bListSize = 0;
        // A new window is created on each build and attached under windowBase.
        _rankingRewardWindow = NGUITools.AddChild(windowBase, _prefabRankingRewardWindow).GetComponent<RankingRewardWindow>();
        var scrollviewcontroller = _rankingRewardWindow.m_scrollviewcontroller;
        if (0 < _rankingRewardList.Count)
        {
            // The controller calls callbackCreateRankingRewardItem for each band. With no bands,
            // the scrollbar is hidden and the window stays empty.
            scrollviewcontroller.CreateListStart(_rankingRewardWindow.m_Container, _rankingRewardList.Count, callbackCreateRankingRewardItem);
            _rankingRewardWindow.m_scrollbarObj.SetActive(true);
        }
        else
        {
            _rankingRewardWindow.m_scrollbarObj.SetActive(false);
        }
    }

    private GameObject callbackCreateRankingRewardItem(GameObject parent, int index)
    {
        var obj = NGUITools.AddChild(parent, _prefabRankingRewardItem);
        // The offset accumulates, so placement relies on the calls arriving in index order.
        // Example: bands of 2 and 1 entries; the first sits at y 0 and adds 190, and the second
        // sits at y -190 and brings bListSize to 310.
        obj.transform.localPosition = new Vector3(0f, -bListSize, 0f);
        // A height of 120 for the first entry plus 70 per extra entry matches RankingRewardItem's
        // frame height and row spacing.
        bListSize += 120 + 70 * (_rankingRewardList[index].Count - 1);
        var rankingRewardItem = obj.GetComponent<RankingRewardItem>();
        rankingRewardItem.initItemWithList(_rankingRewardList[index]);
        // After each item, the widget is resized to the total height so far at a width of 600, and
        // the scrollbars are refreshed.
        _rankingRewardWindow.m_widget.SetDimensions(600, bListSize);
        _rankingRewardWindow.m_scrollview.UpdateScrollbars(true);
        // Only the first item resets the scroll view to its start position.
        if (index == 0)
        {
            _rankingRewardWindow.m_scrollview.ResetPosition();
        }
        return obj;
    }
    
    private Vector3 posRankingReward(int num)
    {
        return new Vector3(-10, -(num * _rewarditemsize), 0f);
    }
    
    private void onTabReward()
    {
        // Same guard as the ranking tab: no rebuild while the reward panel is already active.
        if (_enableReward.activeSelf)
            return;
        
        _enableRanking.SetActive(false);
        _enableReward.SetActive(true);
        
        if (null != _rankingRewardWindow)
            Destroy(_rankingRewardWindow.gameObject);
        
        // Point data is requested again unless the stored reply has RESULT 1 and a point list was
        // already built here.
        if (SCAPI_SpecialPointReward.Data.RESULT != 1 || bInTabPoint == false)
            StartCoroutine("GetPointRewardData");
        else
            makePointRewardList();
    }
    
    /// <summary>
    /// Requests point rewards for the current schedule and event, polls each frame until the client
    /// is idle, then builds the list from SCAPI_SpecialPointReward.Data.
    /// </summary>
    private IEnumerator GetPointRewardData()
    {
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIALSTAGE_POINT_REWARD,
            SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID, 
            SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID);
        
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }
        
        makePointRewardList();

        yield return null;
    }
    
    private void makePointRewardList()
    {
        bInTabPoint = true;
        _pointRewardWindow = NGUITools.AddChild(windowBase, _prefabPointRewardWindow).GetComponent<PointRewardWindow>();
        // Shows the player's current points with group separators; for example, 12345 becomes
        // "12,345 pt" in a culture that uses commas.
        _pointRewardWindow.m_point.text = string.Format("{0:n0} pt", SCAPI_SpecialPointReward.Data.CURRENT_POINT);
        var scrollviewcontroller = _pointRewardWindow.m_scrollviewcontroller;
        if (0 < SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST.Count)
        {
            // posPointReward is also passed to the controller, so it can place rows in the same
            // grid.
            scrollviewcontroller.CreateListStart(_pointRewardWindow.m_gridObject, SCAPI_SpecialPointReward.Data.POINT_REWARD_LIST.Count, callbackCreatePointRewardItem, posPointReward);
            _pointRewardWindow.m_scrollbarObj.SetActive(true);
        }
        else
        {
            _pointRewardWindow.m_scrollbarObj.SetActive(false);
        }
    }
    
    private GameObject callbackCreatePointRewardItem(GameObject parent, int index)
    {
        var obj = NGUITools.AddChild(parent, _prefabPointRewardItem);
        obj.transform.localPosition = posPointReward(index);
        // SendMessage reaches initItemWithIndex on the prefab's components, which read the same
        // index from the static point list.
        obj.SendMessage("initItemWithIndex", index);
        // Example: index 3 sits at y -420, so the widget becomes 500 high once the 80 pixel bottom
        // margin is added.
        int itemOffset = Mathf.Abs((int)obj.transform.localPosition.y);
        int bottomMargin = 80;
        _pointRewardWindow.m_widget.SetDimensions(600, itemOffset + bottomMargin);
        _pointRewardWindow.m_scrollview.UpdateScrollbars(true);
        if (index == 0)
        {
            _pointRewardWindow.m_scrollview.ResetPosition();
        }
        return obj;
    }
    
    private Vector3 posPointReward(int num)
    {
        // x is fixed at -10, and y steps down by _rewarditemsize per index, starting at 0.
        return new Vector3(-10, -(num * _rewarditemsize), 0f);
    }
}
