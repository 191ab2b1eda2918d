/*
 * Two Unity components for menu screens. MenuPlayerInfo fills its labels once in Awake from the
 * shared SaveData.Data. PointRankingDetail builds a ranking page. Awake shows the challenge
 * background. Start sets up the profile popup, back button, title, list and info area. The list is
 * filled by a coroutine that sends a server request, waits for the client to go idle, then builds
 * one scroll row per top-ranked entry plus the player's own rank and face icon. The
 * GlobalParamObject's TermStageType picks the challenge or special-stage variant of the back
 * target, request, row content, background and info area.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Each label reference is optional and a null one is skipped, so a screen can show any subset of
/// these values.
/// </summary>
public class MenuPlayerInfo : MonoBehaviour
{
	[SerializeField]
	private UILabel lblCurRank;
	[SerializeField]
	private UILabel lblMaxRank;
	[SerializeField]
	private UILabel lblNextRank;
	[SerializeField]
	private UILabel lblGem;
	[SerializeField]
	private UILabel lblMoney;
	[SerializeField]
	private UILabel lblDiverPoint;
	[SerializeField]
	private UILabel lblDiver;
	[SerializeField]
	private UILabel lblGoddess;
	[SerializeField]
	private UILabel lblExchangePoint;
	[SerializeField]
	private UILabel lblCrown;

	void Awake()
	{
		var sd = SaveData.Data;

		if (null != lblCurRank)
		{
			lblCurRank.text = sd.playerRank.ToString();
		}
		if (null != lblMaxRank)
		{
			// The maximum gets a leading slash, so a max of 200 shows as /200.
			lblMaxRank.text = string.Format("/{0}", SaveData.Data.playerRankMax);
		}
		if (null != lblNextRank)
		{
			lblNextRank.text = sd.rankupRemainExp.ToString();
		}

		// The gem count is the sum of both point kinds: GiftPoint 30 and BuyPoint 20 show as 50.
		int gem = sd.GiftPoint + sd.BuyPoint;
		if (null != lblGem)
		{
			lblGem.text = gem.ToString();
		}
		if (null != lblMoney)
		{
			lblMoney.text = sd.Money.ToString();
		}
		if (null != lblDiverPoint)
		{
			lblDiverPoint.text = sd.GachaPoint.ToString();
		}

		int diverCount = sd.diverList.Count - 1;		//「ダイバー0」を省く
		int cardMax = sd.CardMax;
		if (null != lblDiver)
		{
			// With 11 entries in diverList and CardMax 100, this shows 10/100.
			lblDiver.text = string.Format("{0}/{1}", diverCount, cardMax);
		}
		if (null != lblGoddess)
		{
			lblGoddess.text = sd.goddessList.Count.ToString();
		}
		if (null != lblExchangePoint)
		{
			lblExchangePoint.text = sd.ExChangePoint.ToString();
		}
		if (null != lblCrown)
		{
			lblCrown.text = sd.TotalStars.ToString();
		}
	}
}

public class PointRankingDetail : MonoBehaviour
{
	/// <summary>
	/// Vertical spacing between rows, in pixels; posRankingDetail multiplies it by the row index.
	/// </summary>
	const int _detailitemsize = 74;

	[SerializeField]
	ButtonObject _backButtonObj;
	[SerializeField]
	GameObject _prefabRankingDetailWindow;
	[SerializeField]
	GameObject _prefabRankingDetailItem;

	[SerializeField]
	GameObject _prefabPopUserInfo;
	/// <summary>
	/// Set in initUserInfo; each row's click handler opens profiles through it.
	/// </summary>
	PopUserInfo _popUserInfo;

	[SerializeField]
	UILabel _lblTitle;
	[SerializeField]
	UILabel _lblDesc;
	[SerializeField]
	GameObject _rewardButtonObj;
	[SerializeField]
	UILabel _lblRankingTerm;
	[SerializeField]
	GameObject _rankingDescMsg;

	[SerializeField]
	SpecialListChallenge _challengeListItem;
	[SerializeField]
	GameObject _challengeBgImageObj;

	[SerializeField]
	GameObject windowBase;

	/// <summary>
	/// Top-ranking entries copied from the server reply; setItem indexes into this list by row
	/// number.
	/// </summary>
	List<SCAPI_SpecialRankingDetail_Base._TOP_RANKING_LIST> _rankingDetailList;
	RankingDetailWindow _rankingDetailWindow;
	
	/// <summary>
	/// Becomes true only inside makeRankingDetailList, so until the list has been built once,
	/// initList always takes the request path.
	/// </summary>
	bool bInTabDetail;

	void Awake()
	{
		initBg();
	}

	/// <summary>
	/// initUserInfo runs first, so _popUserInfo is assigned before any row is created.
	/// </summary>
	void Start()
	{
		initUserInfo();
		initBackButton();
		initTitle();
		initList();
		initInfoArea();
	}

	void initUserInfo()
	{
		GameObject userInfoObj = NGUITools.AddChild(gameObject, _prefabPopUserInfo);
		_popUserInfo = userInfoObj.GetComponent<PopUserInfo>();
	}

	void initBackButton()
	{
		if (_backButtonObj)
		{
			// Back goes to the challenge list for challenge stages and to the special-stage root
			// otherwise, then plays the OK sound.
			_backButtonObj.callBack =
				delegate(int _a, int _b) {
					if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
					{
						Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_LIST);
					}
					else
					{
						Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT);
					}

					SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
				};

			_backButtonObj.enableBack();
		}
	}

	void initTitle()
	{
		_lblTitle.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventTitle;
		_lblDesc.text = SingletonMonoBehaviour<GlobalParamObject>.Instance.EventSubTitle;

		// The reward button shows for every stage type except Challenge.
		_rewardButtonObj.SetActive(SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType != TermStageType.Challenge);
	}

	void initInfoArea()
	{
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
		{
			_lblRankingTerm.gameObject.SetActive(false);
			_rankingDescMsg.SetActive(false);

			_challengeListItem.gameObject.SetActive(true);
			// First throws if no grade entry has the current EventStageID, so the level list must
			// hold that stage before this screen opens.
			var levelData = SCAPI_EventStageLevelList_Base.Data.TERM_EVENT_STAGE_GRADE_DATA.First(x => x.stage_id == SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID);
			_challengeListItem.SetData(levelData);
		}
		else
		{
			var startAt = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingStartAt);
			var endAt = SingletonMonoBehaviour<ServerClient>.Instance.GetTimeLocalTime(SingletonMonoBehaviour<GlobalParamObject>.Instance.RankingEndAt);
			// The start shows month and day only, while the end adds an hour and minute padded to
			// two digits, so 9 and 5 become 09:05.
			var termStr = string.Format("{0}/{1}～{2}/{3} {4:00}:{5:00}", startAt.Month, startAt.Day, endAt.Month, endAt.Day, endAt.Hour, endAt.Minute);

			// termStr goes wherever the looked-up message has {0}.
			_lblRankingTerm.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "special_reward_term"), termStr);
			// The description message shows only while isResult is set.
			_rankingDescMsg.SetActive(SingletonMonoBehaviour<GlobalParamObject>.Instance.isResult);

			_challengeListItem.gameObject.SetActive(false);
		}
	}

	void initBg()
	{
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
		{
			_challengeBgImageObj.SetActive(true);
		}
	}

	void initList()
	{
		// On the first call from Start, bInTabDetail is still false, so the request runs. The
		// direct build needs both a successful reply and a list built before.
		if (getApiResult().RESULT != 1 || !bInTabDetail)
		{
			// The coroutine is started by name, so this string must match the method name exactly.
			StartCoroutine("GetRankingDetailData");
		}
		else
		{
			makeRankingDetailList();
		}
	}

    /// <summary>
    /// Sends the ranking request for the current stage type and polls once per frame until the
    /// client is no longer busy. After that it copies the top list from the reply and builds the
    /// view.
    /// </summary>
    IEnumerator GetRankingDetailData()
    {
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(
				ServerClient.SEQ.CHALLENGE_RANKING_DETAIL,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventStageID
			);
		}
		else
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(
				ServerClient.SEQ.SPECIALSTAGE_RANKING_DETAIL,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.ScheduleMasterID,
				SingletonMonoBehaviour<GlobalParamObject>.Instance.EventMasterID,
				2
			);
		}

        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }

        _rankingDetailList = getApiResult().TOP_RANKING_LIST;

        makeRankingDetailList();
		yield return null;
    }

    /// <summary>
    /// Each call adds a fresh window under windowBase. An empty list creates no rows and hides the
    /// scrollbar. The player's own rank is filled in either way.
    /// </summary>
    void makeRankingDetailList()
    {
		bInTabDetail = true;

		GameObject windowDetail = NGUITools.AddChild(windowBase, _prefabRankingDetailWindow) as GameObject;
        _rankingDetailWindow = windowDetail.GetComponent<RankingDetailWindow>();

        ScrollViewController svCtrl = _rankingDetailWindow.m_scrollviewcontroller;

		if (0 < _rankingDetailList.Count)
		{
			// The scroll controller gets the container, the row count, the creation callback and
			// the position function.
			svCtrl.CreateListStart(
				_rankingDetailWindow.m_Container,
				_rankingDetailList.Count,
				callbackCreateRankingDetailItem,
				posRankingDetail);
			_rankingDetailWindow.m_scrollBarObj.SetActive(true);
		}
		else
		{
			_rankingDetailWindow.m_scrollBarObj.SetActive(false);
		}

		initMyRank();
    }

	void initMyRank()
	{
		var apiResult = getApiResult();

        if (apiResult.RESULT == 1)
        {
            // The face icon is added only for a successful reply. It shows the local diver whose
            // inventory ID matches the reply's diver_inventory_id.
            int idx = SaveData.DiverInventoryIDToIndex(apiResult.USER_DATA.diver_inventory_id);
            SaveData.DiverInfo diver = SaveData.GetDiverInfoIndex(idx);

            GameObject obj = NGUITools.AddChild(_rankingDetailWindow.m_faceicon, _rankingDetailWindow.prefabDiverInfo);
            // SendMessage calls by name, so the icon prefab needs methods called initWithDiverInfo
            // and setMiniMode. Initialization is sent before the mini-mode switch.
            obj.SendMessage("initWithDiverInfo", diver);
            obj.SendMessage("setMiniMode");
        }

		int rank = apiResult.OWN_RANKING.ranking;
		if (0 < rank)
		{
			// 参加中
			_rankingDetailWindow.m_rankvalue.text = string.Format(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "rank_rank"), rank);
		}
		else
		{
			// 未参加
			_rankingDetailWindow.m_rankvalue.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "not_joined");
		}
	}

    GameObject callbackCreateRankingDetailItem(GameObject parent, int index)
    {
        GameObject obj = NGUITools.AddChild(parent, _prefabRankingDetailItem) as GameObject;
        obj.transform.localPosition = posRankingDetail(index);
        setItem(obj, index);

        // The widget height follows the row just created: its y offset plus 47, at a fixed width
        // of 600. Index 3 sits at y -222, giving a height of 269.
        int detailsizey = Mathf.Abs((int)obj.transform.localPosition.y);
		int detailsizex = 47;
        _rankingDetailWindow.m_widget.SetDimensions(600, detailsizey + detailsizex);
        _rankingDetailWindow.m_scrollview.UpdateScrollbars(true);

        // The scroll position is reset only when the first row is created.
        if (index == 0)
        {
            _rankingDetailWindow.m_scrollview.ResetPosition();
        }

        return obj;
    }

    /// <summary>
    /// Challenge rows show the clear time and other rows show the accumulated point. The face icon
    /// uses diver1 from the entry's party.
    /// </summary>
    void setItem(GameObject go, int index)
    {
		var detail = go.GetComponent<MenuSpecialRanking.RankingDetailListItem>();

        var listItem = _rankingDetailList[index];

		detail.SetUserName(listItem.user_name);
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
		{
			detail.SetClearDateTime(listItem.clear_date);
		}
		else
		{
			detail.SetScore(listItem.accu_point);
		}
		detail.SetUserRank(listItem.user_rank);
		detail.SetRanking(listItem.ranking);
		detail.SetEmblem(listItem.user_grade_level);
		detail.SetFaceIcon(listItem.party_info.diver1.diverId);
		// The lambda captures this row's own entry, so each row opens its own user's profile.
		detail.OnClick = () => _popUserInfo.initUserProfileForSpecialStage(listItem.user_id);
    }

    Vector3 posRankingDetail(int num)
    {
        // Row n sits 74·n pixels down at x -10; for example, row 3 is at (-10, -222, 0).
        var vec3 = new Vector3(-10, -(num * _detailitemsize), 0);

        return vec3;
    }

	public void callBackPointReward()
	{
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_POINT_REWARD);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}

	/// <summary>
	/// Both stage types read the reply from SCAPI_SpecialRankingDetail_Base.Data.
	/// </summary>
	SCAPI_SpecialRankingDetail_Base.RankingDetail getApiResult()
	{
		if (SingletonMonoBehaviour<GlobalParamObject>.Instance.TermStageType == TermStageType.Challenge)
		{
			return SCAPI_SpecialRankingDetail_Base.Data;
		}
		else
		{
			return SCAPI_SpecialRankingDetail_Base.Data;
		}
	}
}
