/*
 * Fetches, caches and shows the friend score ranking for one stage in a horizontal scroll list.
 * The owner calls Update every frame. It steps through a small sequence: use the shared cache or
 * ask the server, store the answer, build the list items once, then keep the edge arrows in step
 * with scrolling. The stageRankingList dictionary is shared with the caller, so an answer stored
 * here is reused when the same stage is opened again.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The friend score ranking of the stage shown in the stage info popup: the player and their friends
/// by high score on that stage. A stage is asked of the server once while the map is open (the map
/// keeps the answer per stage); the entries are listed in the popup's scroll view, first place first,
/// and tapping one opens that user's profile.
/// </summary>
public class FriendScoreRankManager
{
	private GameObject stageWindow;
	private GameObject rankInfo;
	private GameObject popupUserInfo;
	private Dictionary<int, Dictionary<int, MenuStageSelect.friendRankingInfo>> stageRankingList;
	private int stageNo;
	private RailMap.StageInfoFriendRanking ranking;
	private List<GameObject> items = new List<GameObject>();
	/// <summary>
	/// Sequence step: 0 check or request, 1 wait for the answer, 2 build the list, 3 update the
	/// arrows only.
	/// </summary>
	private int Seq = 0;

	public FriendScoreRankManager(GameObject stageWindow, GameObject rankInfo, GameObject popupUserInfo, Dictionary<int, Dictionary<int, MenuStageSelect.friendRankingInfo>> stageRankingList, int stageNo, RailMap.StageInfoFriendRanking ranking)
	{
		this.stageWindow = stageWindow;
		this.rankInfo = rankInfo;
		this.popupUserInfo = popupUserInfo;
		this.stageRankingList = stageRankingList;
		this.stageNo = stageNo;
		this.ranking = ranking;
		// The arrows stay hidden until step 3 finds items outside the panel.
		ranking.LeftArrowEnable(false);
		ranking.RightArrowEnable(false);
	}

	public void Update()
	{
		ServerClient sc = SingletonMonoBehaviour<ServerClient>.Instance;
		switch (Seq)
		{
		// If the client is busy, Seq stays 0 and the request is tried again next frame.
		case 0:
			// 取得済みのステージは通信しない
			if (stageRankingList.ContainsKey(stageNo))
			{
				Seq = 2;
			}
			else if (!sc.ConnectActive)
			{
				// Offline, nothing is fetched or built, and step 3 returns early because items is
				// empty.
				Seq = 3;
			}
			else if (!sc.IsBusy())
			{
				sc.Request(ServerClient.SEQ.STAGE_INFO_RANKING, stageNo);
				Seq = 1;
			}
			break;
		case 1:
			if (sc.IsBusy())
			{
				break;
			}
			if (!sc.IsError() && SCAPI_StageInfoRanking.Data != null && SCAPI_StageInfoRanking.Data.RESULT == (int)SCAPI.RESULT.OK)
			{
				SetRanking(SCAPI_StageInfoRanking.Data.FRIEND_SCORE_RANKING_LIST);
			}
			// SetRanking files the answer under the stage id the server returns, so this check
			// finds a list only when that id equals stageNo; a failed call also ends at 3.
			Seq = stageRankingList.ContainsKey(stageNo) ? 2 : 3;
			break;
		case 2:
			CreateList();
			Seq = 3;
			break;
		case 3:
			UpdateArrow();
			break;
		}
	}

	/// <summary>
	/// Keeps the answer for its stage: the entries by rank (0 is first place), each with its party.
	/// </summary>
	private void SetRanking(SCAPI_StageInfoRanking._FRIEND_SCORE_RANKING_LIST data)
	{
		if (data == null || data.ranking == null)
		{
			return;
		}
		Dictionary<int, MenuStageSelect.friendRankingInfo> list = new Dictionary<int, MenuStageSelect.friendRankingInfo>();
		foreach (SCAPI_StageInfoRanking._ranking rank in data.ranking)
		{
			MenuStageSelect.friendRankingInfo info = new MenuStageSelect.friendRankingInfo();
			info.user_id = rank.user_id;
			info.hi_score = rank.high_score;
			if (rank.party_info != null)
			{
				SCAPI_StageInfoRanking._diver_info[] divers = { rank.party_info.diver1, rank.party_info.diver2, rank.party_info.diver3, rank.party_info.diver4, rank.party_info.diver5 };
				foreach (SCAPI_StageInfoRanking._diver_info diver in divers)
				{
					// 空きの枠は DiverID 0
					SaveData.DiverInfo member = new SaveData.DiverInfo();
					if (diver != null)
					{
						member.DiverID = diver.diverId;
						member.Level = diver.diverLevel;
						member.SkillLevel = diver.diverSkillLevel;
					}
					info.party.Add(member);
				}
			}
			// Keys follow the server's order: three entries get keys 0, 1 and 2, shown as ranks 1
			// to 3.
			list[list.Count] = info;
		}
		stageRankingList[data.stage_id] = list;
	}

	private void CreateList()
	{
		ScrollViewController scrollView = ranking.GetScrollViewController();
		Dictionary<int, MenuStageSelect.friendRankingInfo> list = stageRankingList[stageNo];
		UIWidget widget = rankInfo.GetComponent<UIWidget>();
		float width = (widget != null) ? widget.width : 0f;
		items.Clear();
		// Items are placed side by side one item width apart; with a width of 200, index 2 sits at
		// x = 400.
		scrollView.CreateListStart(scrollView.gameObject, list.Count, (parent, index) => CreateItem(parent, list[index], index), index => new Vector3(width * index, 0f, 0f));
	}

	private GameObject CreateItem(GameObject parent, MenuStageSelect.friendRankingInfo info, int index)
	{
		GameObject obj = NGUITools.AddChild(parent, rankInfo);
		MenuUtil.SetLayer(obj, stageWindow.layer);
		obj.SetActive(true);
		MenuUtil.LabelText(obj, "rank_value", (index + 1).ToString());
		MenuUtil.LabelText(obj, "name", UserName(info.user_id));
		MenuUtil.LabelText(obj, "score_value", info.hi_score.ToString("#,0"));
		// 顔はパーティのリーダー
		Dictionary<int, DiversData.DiverData> diverSets = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
		// A party is empty when the server sent no party_info; then no face icon is set.
		if (info.party.Count > 0 && diverSets.ContainsKey(info.party[0].DiverID))
		{
			// The image id is padded to four digits, so image_id 12 loads "chF_0012".
			MenuUtil.TextureASync(obj, "faceicon", "chF_" + string.Format("{0:D4}", diverSets[info.party[0].DiverID].image_id));
		}
		ButtonObject button = obj.GetComponent<ButtonObject>();
		if (button != null)
		{
			// The button passes the user id, which selectCallback forwards to the profile popup.
			button.callBackParam = info.user_id;
			button.callBack = selectCallback;
		}
		items.Add(obj);
		return obj;
	}

	private static string UserName(int userId)
	{
		if (userId == SaveData.Data.USER_ID)
		{
			return SaveData.Data.UserName;
		}
		SaveData.FriendInfo friend = SaveData.GetFriendUserID(userId);
		// An id that is neither the player nor a saved friend shows as an empty name.
		return (friend != null) ? friend.UserName : string.Empty;
	}

	/// <summary>
	/// An arrow shows on the side where entries lie outside the region seen.
	/// </summary>
	private void UpdateArrow()
	{
		if (items.Count == 0)
		{
			return;
		}
		UIScrollView view = ranking.GetScrollViewController().GetComponent<UIScrollView>();
		if (view == null)
		{
			return;
		}
		// NGUI lists the panel's world corners with bottom-left at 0 and top-right at 2, so the x
		// values compared here are the panel's left and right edges.
		Vector3[] corners = view.panel.worldCorners;
		ranking.LeftArrowEnable(items[0].transform.position.x < corners[0].x);
		ranking.RightArrowEnable(items[items.Count - 1].transform.position.x > corners[2].x);
	}

	private void selectCallback(int idx, int param)
	{
		// Taps are ignored while the menu is moving.
		if (Menu.MenuSubRoot.IsMoveMenu())
		{
			return;
		}
		popupUserInfo.SendMessage("initUserProfile", param);
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
	}
}
