/*
 * Fills the bottom area of an event level screen and pages its horizontal grid. setBottom first
 * lets setPoint fill or remove the ranking and point-reward panels, and hides the arrows and
 * paging when both are removed. Pages are 640 units wide. An arrow click runs a coroutine that
 * slides the panel frame by frame, wraps the page index and snaps panel position and clip offset
 * to the page. Swipes end in onScrollFinished, which takes the centered child's index as the page.
 * pageTempCount is the page index shared by both paths, and scrollMoveState keeps arrow scrolls
 * from overlapping.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static Menu;
using System;
using System.Linq;

public class MenuLevelParts : MonoBehaviour
{
	[SerializeField]
	public GameObject m_scrollObject;
	[SerializeField]
	public GameObject m_rewardObject;
	[SerializeField]
	public Transform  m_rewardBoneObject;
	[SerializeField]
	public GameObject m_recollectionObject;
	[SerializeField]
	public ButtonObject m_backButton;
	[SerializeField]
	public ButtonObject m_rewardButton;
	[SerializeField]
	public ButtonObject m_recollectionButton;
	[SerializeField]
	public UIScrollView m_scrollView;
	[SerializeField]
	public UIWidget m_rewardWidget;
	[SerializeField]
	public BoxCollider m_rewardCollider;
	[SerializeField]
	public ButtonObject m_pointRewardButton;
	[SerializeField]
	public ButtonObject m_pointRankingButton;
	[SerializeField]
	public GameObject m_bottomObject;
	[SerializeField]
	public UIGrid m_grid;
	[SerializeField]
	public UIWrapContent m_wrap;
	[SerializeField]
	public GameObject m_pointObject;
	[SerializeField]
	public GameObject m_rankObject;

	//ページボタンオブジェクト
	[SerializeField]
	private GameObject m_buttonsObject;

	//下部矢印ボタンオブジェクト
	[SerializeField]
	private GameObject m_arrowsObject;

	//下部現在ポイント
	[SerializeField]
    private UILabel m_curPoint;
    
    //下部獲得ポイント
	[SerializeField]
    private UILabel m_nextPoint;

    //報酬アイテム
	[SerializeField]
    private GameObject m_rewardItem;
    
    //報酬ベースダイバー
    [SerializeField]
    private GameObject m_faceIconObject;
    
    //ランキングランク
    [SerializeField]
    private UILabel m_rankPointTitle;
    
    //ランキングポイント
    [SerializeField]
    private UILabel m_rankPoint;
    
    //獲得ポイント合計
    [SerializeField]
    private GameObject m_getTotal;
    [SerializeField]
    private UILabel m_lblTitle;	//タイトルテキスト
    [SerializeField]
    private UILabel m_lblTerm;	//期間テキスト
    [SerializeField]
    private GameObject m_lblCaution;	//注意文

    

	public ButtonObject m_btnRanking;	//ランキングへ

	//報酬獲得済みオブジェクト
	public GameObject m_completeObj;
	
	//
    //場所を戻す時用の変数
    private int pageTempCount;
    
    
	//スクロール移動状態
	public enum ScrollMoveState
	{
		/// <summary>
		/// ready means no arrow scroll is running; ArrowsClick sets move and ScrollMoveDoing clears
		/// it when done.
		/// </summary>
		ready = 0,	//未操作
		move = 1,
	}
	
	//MenuSpecialRootが持つ変数
	private MenuSpecialRoot.EventInfo _eInfo = new MenuSpecialRoot.EventInfo();

	//スクロールポジションを戻すための変数
	private int _curPage = -1;

	private MenuLevelParts.ScrollMoveState scrollMoveState;
	
    public void setBottom(MenuSpecialRoot.EventInfo info)
    {
	    _eInfo = info;
	    // setPoint must run first because it destroys and nulls the rank and point objects that
	    // the next check tests.
	    setPoint();
	
		// ポイント報酬機能配置されてない時は矢印ボタン、ランキングとポイント報酬は消す
	    if(m_pointObject == null && m_rankObject == null) {
			m_arrowsObject.SetActive(false);
			// With neither panel present, paging is turned off entirely.
			m_grid.transform.parent.GetComponent<UIScrollView>().enabled = false;
	    }

		UICenterOnChild center = m_grid.GetComponent<UICenterOnChild>();
		// Each snap to a child calls onScrollFinished, so the page index follows swipes.
		center.onFinished = this.onScrollFinished;

		m_grid.Reposition();
    }
    
	/// <summary>
	/// Width of one page: child i sits at x = i * 640 and the panel at -page * 640.
	/// </summary>
	private static readonly int pWidth = 640;	//1ページあたりの横ドット数
	public void onScrollFinished()
	{
		// Needs at least two pages.
		if( 2 > m_grid.transform.childCount ) return;

	    //スクロールの基準となるオブジェクトのインデックス取得
	    int centerIndex = 0;
	    UIScrollView scrollview = m_grid.transform.parent.GetComponent<UIScrollView>();
	    List<Transform> childList = m_grid.GetChildList();
	    UICenterOnChild center = m_grid.GetComponent<UICenterOnChild>();
	    // If nothing is centered, the index stays 0.
	    if(center != null && center.centeredObject != null)
	    {
	        for(int i = 0; i < childList.Count; i++ )
	        {
	            if(center.centeredObject == childList[i].gameObject )
	            {
	                centerIndex = i;
	                break;
	            }
	        }
	    }
	
	    // The swiped-to page becomes the arrow buttons' starting page.
	    pageTempCount = centerIndex;
	    
	    if(centerIndex != -1)
	    {
	        ResetScrollPos();
	    }
	
	    m_wrap.SortAlphabetically();
    }
    
    private void setPoint()
    {
		// Ranking events show the player's rank when the level list result code is 1, or
		// "not_joined" when the rank is 0 or less.
		if (_eInfo.master.point_ranking_flag || _eInfo.master.score_ranking_flag) {
			m_rankObject.SetActive(true);
			if (SCAPI_EventStageLevelList_Base.Data.RESULT == 1) {
				var temp = SCAPI_EventStageLevelList_Base.Data.POINT_OWN_RANKING;
				if (temp.ranking > 0)
					m_rankPoint.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), temp.ranking);
				else
					m_rankPoint.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined"));
			}
		} 
		else if (_eInfo.levels.Any(x => x.is_challenge_target))
		{
			m_rankObject.SetActive(true);

			// Otherwise, shows the challenge-target level with the highest grade_type and how many
			// players cleared it.
			var temp = _eInfo.levels
				.Where(x => x.is_challenge_target)
				.OrderByDescending(x=>x.grade_type)
				.First();
			m_rankPointTitle.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "challenge_cleared_count_title"),temp.sub_title);
			m_rankPoint.text = string.Format( SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "player_count"),temp.challenge_cleared_count);
			
		}
		else
		{
			// With neither case, the rank object is destroyed and nulled, which setBottom then
			// tests.
			NGUITools.DestroyImmediate(m_rankObject);
			m_rankObject = null;
		}

        if (_eInfo.master.point_reward_flag)
        {
            m_pointObject.SetActive(true);
			if (SCAPI_EventStageLevelList_Base.Data.RESULT == 1) {
				var temp = SCAPI_EventStageLevelList_Base.Data.ACCU_POINT_REWARD_DATA;
				// "{0:n0}" gives digit grouping and no decimals, e.g. 12345 becomes "12,345 pt"
				// under an English culture.
				m_curPoint.text = string.Format("{0:n0} pt",temp.accu_point);
				m_nextPoint.text = string.Format("{0:n0} pt",temp.accu_point_next_reward_remain_point);
				if(temp.accu_point_reward_complete)
				{
					// Once every reward is collected, the remaining count is cleared and the
					// completed marker shown.
					m_nextPoint.text = string.Empty;
					m_completeObj.SetActive(true);
				}
				
				//アイコン設定
				var temp2 = SCAPI_EventStageLevelList_Base.Data.ACCU_POINT_REWARD_DATA.accu_point_next_reward;
				// With no next reward no icon is added; the return ends setPoint, since nothing
				// follows.
				if(temp2 == null)
				{
					return;
				}
				
				//ベース
				if(temp2.reward_category == 4 & temp2.diver_info != null)
				{
					// A face icon clone at 70% scale, without subject or over-dive marks and
					// without touch.
					GameObject obj = NGUITools.AddChild(m_rewardItem, m_faceIconObject);
					MenuFaceIcon icon = obj.GetComponent<MenuFaceIcon>();
					icon.transform.localScale = new Vector3(0.7f,  0.7f, 0.7f);
					icon.SetFaceIcon(temp2.diver_info.id, 1);
					icon.DisableSubject();
					icon.DisableOverDive();
                    icon.HideTouch();
				}
				else if(temp2.reward_category == 6)
				{
					GameObject obj = NGUITools.AddChild(m_rewardItem, m_faceIconObject);
					MenuFaceIcon icon = obj.GetComponent<MenuFaceIcon>();
					icon.transform.localScale = new Vector3(0.7f,  0.7f, 0.7f);
					
					var skillDic = SingletonMonoBehaviour<RootController>.Instance.overDiveSkillDictionary;
					
					//覚醒ダイバーIDがDictionaryに見つかるか
					if(!skillDic.ContainsKey(temp2.reward_item_id))
					{
						// A category 6 reward whose id is missing from the dictionary leaves the
						// cloned icon without a skill icon.
						return;
					}
					
					//ベースのスキルアイコンを取得
					icon.SetCSIcon(skillDic[temp2.reward_item_id].skill_icon);
					icon.DisableSubject();
					icon.DisableOverDive();
                    icon.HideTouch();
				}
				else
				{
					//アイコン
					int iconNo = temp.accu_point_next_reward.reward_item_icon;
					MenuUtil.SetItemIcon(m_rewardItem, null, SaveData.GetIconSpriteName(iconNo),
						SaveData.GetIconFrameSpriteName(iconNo),
						SaveData.GetIconBGSpriteName(iconNo),
						SaveData.GetIconSpriteColor(iconNo), -1, pWidth / 10);
				}
			}
        }
        else
        {
	       // Destroyed and nulled when the event has no point rewards.
	       NGUITools.DestroyImmediate(m_pointObject);
	       m_pointObject = null;
        }
    }
    
    
    public void setTotalMsg()
    {
    	// The total view shows the caution text, while setResultMsg shows the ranking button
    	// instead.
    	m_getTotal.SetActive(true);
    	m_lblTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_type_total");
    	setTerm();
    	m_lblCaution.SetActive(true);
    }
    
    public void setResultMsg()
    {
	    m_getTotal.SetActive(true);
	    m_lblTitle.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_type_result");
	    setTerm();
	    m_btnRanking.gameObject.SetActive(true);
    }
    
    private void setTerm()
    {
		DateTime start = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingStartAt);
		DateTime end = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingEndAt);
		// Shows start month/day, end month/day and end hour:minute padded to two digits; the start
		// time is not shown.
		string period = string.Format( "{0}/{1}～{2}/{3} {4:00}:{5:00}", start.Month, start.Day, end.Month, end.Day, end.Hour, end.Minute);
		m_lblTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_reward_term"), period );
    }
    
    
    
    public void ArrowsClick(GameObject go)
    {
		// Only one arrow scroll at a time, and none while the user drags or a spring animation
		// runs.
		if (scrollMoveState == MenuLevelParts.ScrollMoveState.move){
			return;
		}
		
		UIScrollView scrollView = m_grid.transform.parent.GetComponent<UIScrollView>();
	    SpringPanel sp = scrollView.GetComponent<SpringPanel>();
		if (scrollView.isDragging || (sp != null && sp.enabled)) {
			return;
	    }

	    scrollMoveState = MenuLevelParts.ScrollMoveState.move;
	    
	    // A button name other than "left" or "right" keeps the page, so the panel moves one step
	    // left and snaps back.
	    bool isRigth = false;
	    if(go.name == "left")
	    {
	        pageTempCount--;
	    }
	    else if(go.name == "right")
	    {
	        pageTempCount++;
	        isRigth = true;
	    }

	    StartCoroutine(ScrollMoveDoing(isRigth));
    }
    
    //スクロール移動処理
    private IEnumerator ScrollMoveDoing(bool rigth)
    {
	    UIScrollView _scrollView = m_grid.transform.parent.GetComponent<UIScrollView>();

	    // The target is the page's panel x, e.g. page 2 gives -1280; moving right uses speed -50
	    // per frame.
	    int targetValue = pageTempCount * -pWidth;
	    float speed = 50;
	    if(rigth) speed *= -1;

	    bool breakOn = false;
	    SpringPanel springPanel = _scrollView.GetComponent<SpringPanel>();

	    while(true)
	    {
		    // A drag or spring animation ends the slide early, and the snap below still runs.
		    if (_scrollView.isDragging || (springPanel != null && springPanel.enabled)) {
			    breakOn = true;
			    break;
		    }

		    Vector3 pos = _scrollView.transform.localPosition;
		    pos.x += speed;
		    _scrollView.transform.localPosition = pos;
	       
		    // Moving the clip offset opposite to the panel keeps the clip area in place on screen
		    // while the content slides.
		    Vector3 clipOffset = _scrollView.panel.clipOffset;
		    clipOffset.x -= speed;
		    _scrollView.panel.clipOffset = clipOffset;

		    // Stops once strictly past the target, so it can overshoot by up to 50; e.g. going
		    // from -640 to -1280, the 13th step lands at -1330.
		    if((rigth && pos.x < targetValue)
		    || (!rigth && pos.x > targetValue))
		    {
		        break;
		    }
	
		    yield return null;
	    }
	    
	    // Wraps after the slide ran toward the unwrapped target. With 3 pages, going right from
	    // the last gives 3 → 0, and going left from the first gives -1 → 2.
	    PageReset();

		_curPage = pageTempCount;
		ResetScrollPos();
		
		// Recentering keeps UICenterOnChild in line with the new page.
		m_grid.GetComponent<UICenterOnChild>().Recenter();
		
		scrollMoveState = MenuLevelParts.ScrollMoveState.ready;
    }
    
    //現在のページへのスクロール準備
    private void PageReset()
    {
	    int count =  m_grid.GetChildList().Count;
	    if(pageTempCount >= count)
	    {
	        pageTempCount = pageTempCount % count;
	    }
	    else if(pageTempCount < 0 )
	    {
	        // Any negative index goes to the last page.
	        pageTempCount = count - 1;
	    }
    }

    //現在のページにスクロールバーを戻す
    private void ResetScrollPos()
	{
	    //唯一のスクロールバーオブジェクト取得
	    UIScrollView scrollview = m_grid.transform.parent.GetComponent<UIScrollView>();
	    
	    //スクロールバーを指定したページに移動する
	    scrollview.panel.clipOffset = new Vector2(pageTempCount * pWidth, 0);
	    // For page 2 the clip offset becomes 1280 and the panel x -1280, so both together show
	    // that page.
	    scrollview.transform.localPosition = new Vector3(-(pageTempCount * pWidth), 0, 0);
	
	    //基準オブジェクトのポジションが正しくない場合は正しい値に整える
	    if(scrollview.centerOnChild != null && scrollview.centerOnChild.centeredObject != null)
	    {
	        GameObject obj = scrollview.centerOnChild.centeredObject;;
	        float posX  = obj.transform.localPosition.x;
	        float pageX = pageTempCount * pWidth;
	        // If the centered child is not at page * 640, every child is placed at i * 640 so that
	        // page indexes match child order.
	        if(posX != pageX)
	        {
		        for(int i = 0; i <  m_grid.transform.childCount; i++)
		        {
		            Transform tr = m_grid.transform.GetChild(i);
		            Vector3 pos = tr.localPosition;
		            pos.x = i * pWidth;
		            tr.localPosition = pos;
		        }
	        }
	    }
    }
}
