/*
 * Drives the mission list screen. Start locks the menu, asks the server for both the normal and
 * the term mission lists, and waits for both before the first build. The mode and view toggles
 * flip static fields and rebuild through StartSetupMission, which slides the scroll view out
 * before SetupMission refills the pooled rows. Tapping a row takes one of three paths. An
 * unfinished browse mission is posted and its page opened, a cleared mission has its reward
 * claimed, and an unfinished mission gets a confirm callback in the detail popup that jumps to its
 * stage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using Beltelio.Lobi.SDK;

public class MenuMission : MonoBehaviour
{
	/// <summary>
	/// Filled with missionId then missionDay, so id 5 on day 3 gives "UIViewMissionItem_5_3".
	/// SetupMission writes 1 under this key, and UIViewMissionItem treats the default 0 as unread.
	/// </summary>
	public const string PrefsKey_MissionNew = "UIViewMissionItem_{0}_{1}";

	public enum MissionMode
	{
		Normal,
		Term,
	}

	public enum ViewMode
	{
		Unrecieved,
		Recieved,
	}

	/// <summary>
	/// Static, so the choice outlives the screen object; Start overwrites it from SaveData each
	/// time the screen opens.
	/// </summary>
	public static MissionMode missionMode = MissionMode.Normal;
	/// <summary>
	/// Static and not saved, so the last view stays selected whenever the screen reopens within the
	/// same run.
	/// </summary>
	public static ViewMode viewMode = ViewMode.Unrecieved;

	[SerializeField]
	UITable table;
	[SerializeField]
	UIScrollView scroll;
	[SerializeField]
	ButtonObject buttonBack;
	[SerializeField]
	GameObject prefabMissionItem;
	[SerializeField]
	UICompositeToggle toggleMissionMode;
	[SerializeField]
	UICompositeToggle toggleViewMode;
	[SerializeField]
	UITweener tweenHasUnrecieveReward;
	[SerializeField]
	UITweener tweenHasUnrecieveReward_Normal;
	[SerializeField]
	UITweener tweenHasUnrecieveReward_Term;
	[SerializeField]
	TweenScale tweenNotice;
	[SerializeField]
	UILabel labelNotice;
	[SerializeField]
	TweenPosition tweenScroll;

	/// <summary>
	/// Pool of row views reused by every rebuild; it only grows, and surplus rows are hidden.
	/// </summary>
	List<UIViewMissionItem> list = new List<UIViewMissionItem>();

	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so it is null whenever no mission screen exists.
	/// </summary>
	public static MenuMission instance = null;
	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	IEnumerator Start()
	{
		// Holds the menu locked until both mission lists have arrived and the first build has
		// started.
		Menu.Instance.IsLock = true;

		// The template stays inactive; SetupMission activates the clones it uses.
		prefabMissionItem.SetActive(false);

		buttonBack.callBack = delegate(int i, int p)
		{
			// Back is ignored while a popup is open.
			if (MenuSubRoot.MPopup.Object) return;
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
			Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.HOME_ROOT, true);				// メニューのshowをクリアする場合は、trueを引数に入れてください
		};
		buttonBack.enableBack();

		// The saved mode is applied before the first build so the list and the toggle agree.
		toggleMissionMode.indexValue = (int)SaveData.Data.missionMode;
		missionMode = SaveData.Data.missionMode;
		toggleViewMode.indexValue = (int)viewMode;

		if (tweenHasUnrecieveReward)
		{
			tweenHasUnrecieveReward.Play(false);
		}
		if (tweenHasUnrecieveReward_Normal)
		{
			tweenHasUnrecieveReward_Normal.Play(false);
		}
		if (tweenHasUnrecieveReward_Term)
		{
			tweenHasUnrecieveReward_Term.Play(false);
		}

		// StartSetupMission builds directly only while tweenScroll is disabled at factor 0, so
		// these resets prepare the first call.
		tweenNotice.ResetToBeginning();
		tweenScroll.ResetToBeginning();

		// ミッション情報取得
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectEnable(true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_NORMAL);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_LIST_TERM);

		// Both list requests are queued together and this loop yields one frame at a time until
		// the client reports idle.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		StartSetupMission();
		Menu.Instance.IsLock = false;
	}
	public void OnClick_ChangeViewMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		// Taps during the scroll slide are dropped so a second rebuild cannot overlap the one in
		// progress.
		if (tweenScroll.enabled) return;
		viewMode = viewMode == ViewMode.Unrecieved ? ViewMode.Recieved : ViewMode.Unrecieved;
		toggleViewMode.indexValue = (int)viewMode;
		StartSetupMission();
	}
	public void OnClick_ChangeMissionMode()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		if (tweenScroll.enabled) return;
		missionMode = (missionMode == MissionMode.Normal) ? MissionMode.Term : MissionMode.Normal;
		toggleMissionMode.indexValue = (int)missionMode;
		StartSetupMission();
		// Saved so Start restores the same mode next time.
		SaveData.Data.missionMode = missionMode;
	}

	// クリアしたミッションのダイアログ表示
	public void OpenPopup(UIViewMissionItem item)
	{
		// OpenPopup: does nothing while the list is sliding.
		if (tweenScroll.enabled) return;

		// An unfinished browse mission skips the popup and goes straight to the post-and-open
		// path.
		if (item.info.isBrowseMission && item.info.status == MissionInfo.Status.None)
        {
            StartCoroutine(StartAcireMissionApiForBrowse(item.info));
            return;
        }

        // クリア済みの場合
        if (item.info.status == MissionInfo.Status.Cleared)
		{
            // API通信で、ユーザーの報酬獲得済みにする
            StartCoroutine(StartAcireMissionAPI(item.info));
		}

		// 新しいポップアップ表示
		Menu.MenuSubRoot.OpenPopup(16);
		// Relies on OpenPopup having created the popup object synchronously.
		UIViewMissionItem popup = MenuSubRoot.MPopup.Object.GetComponent<UIViewMissionItem>();
		popup.Setup(item.info);

		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();

		// 未クリアだったら使用できる機能
		if (item.info.status == MissionInfo.Status.None)
		{
			var detailPopup = MenuSubRoot.MPopup.Object.GetComponent<PopupMissionDetail>();
			if (detailPopup != null)
			{
				SetPopupCallback(detailPopup, item.info);
			}
		}
	}

	// ポップアップにコールバックを登録する
	private void SetPopupCallback(PopupMissionDetail popup, MissionInfo missionInfo)
	{
		// Kinds not listed leave callback null; it is still added, and OnClick_Close skips null
		// entries.
		System.Action callback = null;
		switch (missionInfo.missionKind)
		{
			case MissionInfo.Kind.StageCleared:
				callback = () => { MoveStage(missionInfo.stageIdType, missionInfo.missionParam1); };
				break;
			case MissionInfo.Kind.MastersStageCleared:
				callback = () => { Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_LIST, false, 20, null); };
				break;
			case MissionInfo.Kind.ChallengersStageCleared:
				callback = () => { Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_LIST, false, 20, null); };
				break;
		}
		popup.AddConfirmButtonCallback(callback);
	}

	// ステージページに移動
	private void MoveStage(MissionInfo.StageType stageType, int stageID)
	{
		// Special and Weekly use integer division, so a missionParam1 of 123 passes 12.
		switch (stageType)
		{
			case MissionInfo.StageType.Normal:
				SaveData.Data.selectStageNo = stageID;
				SingletonMonoBehaviour<GlobalParamObject>.Instance.stageNo = stageID;
				Menu.Instance.ChangeMenu(Menu.MENU_ID.QUEST);
				break;
			case MissionInfo.StageType.Special:
				StartCoroutine(ChangeSceneTermStage(stageID / 10));
				break;
			case MissionInfo.StageType.Weekly:
				StartCoroutine(ChangeSceneWeekStage(stageID / 10));
				break;
			case MissionInfo.StageType.DreamMasters:
				Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_CHALLENGE_LIST, false, 20, null);
				break;
		}
	}

	// 期間限定ステージのSelect画面表示
	private IEnumerator ChangeSceneTermStage(int stageID)
	{
		// Supplies the five steps that ChangeSceneSpecialStage runs for a term stage.
		yield return ChangeSceneSpecialStage(
			() => SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TERM_MASTER_GET, 0),
			() =>
			{
				// The master step succeeds only if RESULT is 1 and the stage id appears in either
				// term list.
				if (SCAPI_TermEventStageMaster.Data.RESULT != 1) { return false; }
				var t1 = SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.FirstOrDefault(i => i.id == stageID);
				var t2 = SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.FirstOrDefault(i => i.id == stageID);
				// When the id appears in both lists, the no-ranking entry wins.
				var data = t1 != null ? t1 : t2;
				if (data == null) { return false; }
				return true;
			},
			() =>
			{
				var t1 = SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_NO_RANKING_DATA.FirstOrDefault(i => i.id == stageID);
				var t2 = SCAPI_TermEventStageMaster.Data.TERM_EVENT_STAGE_MASTER_RANKING_ENTRY_ENABLED_DATA.FirstOrDefault(i => i.id == stageID);
				var data = t1 != null ? t1 : t2;
				// The master check above already ensured data is non-null here.
				int scheduleID = data.schedule_master_id;
				SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.EVENT_STAGELEVEL_LIST_TERM, scheduleID, stageID);
			},
			() =>
			{
				var term_data = SCAPI_TermEventStageMaster.Data;
				var level_data = SCAPI_EventStageLevelList_Base.Data;
				return term_data.RESULT == 1
					&& level_data.RESULT == 1;
			},
			(MenuSpecialRoot root) =>
			{
				root.SetTermMaster();
				root.SetTermLevelList(stageID);
				root.SetSelectTermStage(stageID);
				root.ChangeScreen(MenuSpecialRoot.SceneTag.TERM_LEVEL_SELECT, 20);
				Menu.Instance.ActiveHeader(true);
				Menu.Instance.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);
			});
	}

	// 週間限定ステージのSelect画面表示
	private IEnumerator ChangeSceneWeekStage(int stageID)
	{
		yield return ChangeSceneSpecialStage(
			() => SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_MASTER_GET),
			() =>
			{
				var master = SCAPI_WeekEventStageMaster.Data;
				// The week master step succeeds only when the id is in the week list.
				return master.WEEK_EVENT_STAGE_MASTER_LIST.FirstOrDefault(i => i.id == stageID) != null;
			},
			() => SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_WEEK_LEVEL_GET, stageID),
			() =>
			{
				var masterData = SCAPI_WeekEventStageMaster.Data;
				var levelData = SCAPI_WeekEventStageGrade.Data;
				// An empty grade list counts as failure even when RESULT is 1.
				if (levelData.WEEK_EVENT_STAGE_GRADE_DATA.Count < 1) { return false; }
				return masterData.RESULT == 1
					&& levelData.RESULT == 1;
			},
			root =>
			{
				Menu.Instance.ActiveHeader(true);
				Menu.Instance.ActiveFooterTab(FooterRoot.TAB_ID.TAB_QUEST);

				root.SetWeekMaster();
				// A negative return means the stage was not found; the special menu is already
				// shown, but the level screen is not opened.
				if (root.SetSelectWeekStage(stageID) < 0)
				{
					Debug.LogError("Week Stageが見つかりませんでした");
					return;
				}
				root.ChangeScreen(MenuSpecialRoot.SceneTag.WEEK_LEVEL_SELECT, 20);
			});
	}

	// 特別ステージ内の各ステージのSelect画面表示
	private IEnumerator ChangeSceneSpecialStage(System.Action masterRequest, System.Func<bool> isSuccessMasterRequest, System.Action levelRequest, System.Func<bool> isSuccessLevelRequest, System.Action<MenuSpecialRoot> moveToLevelSelect)
	{
		// ChangeSceneSpecialStage sends the entrance request and the master request together and
		// waits. It then sends the level request and waits, then switches menus. A failed check
		// ends the coroutine silently and leaves the current menu in place.
		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.SPECIAL_TOP_ENTRANCE);
		masterRequest();
		yield return new WaitUntil(() => { return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy(); });

		if (!isSuccessMasterRequest()) { yield break; }

		SingletonMonoBehaviour<ServerClient>.Instance.PopupConnectShow(true);
		levelRequest();
		yield return new WaitUntil(() => { return !SingletonMonoBehaviour<ServerClient>.Instance.IsBusy(); });

		if (!isSuccessLevelRequest()) { yield break; }

		// The special root is created by this menu change, so the code waits a frame and then
		// polls each frame until FindObjectOfType returns it.
		Menu.MenuSubRoot.ChangeMenu((int)SUB_MENU.MENU_SPECIAL_ROOT, false, 0, null);
		yield return new WaitForEndOfFrame();

		MenuSpecialRoot menuSpecialRoot = null;
		yield return new WaitUntil(() => {
			menuSpecialRoot = FindObjectOfType<MenuSpecialRoot>();
			return menuSpecialRoot != null;
		});

		moveToLevelSelect(menuSpecialRoot);
	}

	private IEnumerator StartAcireMissionApiForBrowse(MissionInfo info)
    {
        // Status changes before the request, so a second tap on the row no longer matches the
        // browse branch in OpenPopup.
        info.status = MissionInfo.Status.Recieved;
        SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_POST, (int)info.missionKind, info.missionId);
        while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
        {
            yield return null;
        }
        // The list is rebuilt and the page opened only when the post reports RESULT 1.
        if (SCAPI_MissionPost.Data.RESULT == 1)
        {
            StartSetupMission();
            if (info.missionKind == MissionInfo.Kind.BrowseLobi)
            {
                CommunityBridge.OpenCommunityPage();
            }
            else if (info.missionKind == MissionInfo.Kind.BrowseLobi)
            {
                CommunityBridge.OpenGroupPage(info.browseUrl);
            }
            else
            {
                // Other browse kinds open browseUrl externally, and only when it is non-empty.
                var url = info.browseUrl;
                if (!string.IsNullOrEmpty(url))
                {
                    SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
                    Application.OpenURL(url);
                }
            }
        }
    }

    /// <summary>
    /// 新ミッション周りAPI
    /// </summary>
    private IEnumerator StartAcireMissionAPI(MissionInfo info)
	{
		// ミッション完了状態取得API
		info.status = MissionInfo.Status.Recieved;
		// Each type sends its claim and lowers the matching local completed count by one; Daily
		// and Term share a sequence and both send missionDay.
		if (info.missionType == MissionInfo.Type.Normal)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_NORMAL
						, info.missionId);
			// 報酬受取済みにするので、未取得のミッション報酬総数を現在データより減らす
			SCAPI_SummaryInfomation.Data.COMPLETED_NORMAL_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Daily)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM
						, info.missionDay, info.missionId);
			// 報酬受取済みにするので、未取得のミッション報酬総数を現在データより減らす
			SCAPI_SummaryInfomation.Data.COMPLETED_DAILY_MISSION_COUNT--;
		}
		else if (info.missionType == MissionInfo.Type.Term)
		{
			SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.MISSION_ACIRE_TERM
						, info.missionDay, info.missionId);
			// 報酬受取済みにするので、未取得のミッション報酬総数を現在データより減らす
			SCAPI_SummaryInfomation.Data.COMPLETED_TERM_MISSION_COUNT--;
		}

		SingletonMonoBehaviour<ServerClient>.Instance.ResetRequestedTime(ServerClient.SEQ.USER_SUMMARY_INFOMATION);
		SingletonMonoBehaviour<ServerClient>.Instance.Request(ServerClient.SEQ.PRESENTBOX_LIST);

		// Waits for the claim and the present box list before the rebuild, so the rows show the
		// claimed state.
		while (SingletonMonoBehaviour<ServerClient>.Instance.IsBusy())
		{
			yield return null;
		}

		StartSetupMission();
	}

	/// <summary>
	/// StartSetupMission builds at once only when the slide is idle at its start. Otherwise it
	/// plays the slide in reverse and builds when that reverse play finishes. The first call after
	/// Start is direct, and any later call follows SetupMission's forward play and takes the
	/// reverse path.
	/// </summary>
	void StartSetupMission()
	{
		// Hides the notice for every rebuild; SetupMission shows it again when needed.
		tweenNotice.Play(false);
		// まだ最初の表示だったり、ScrollViewを差し替え途中ではなかったら
		if (!tweenScroll.enabled && tweenScroll.tweenFactor == 0f)
		{
			SetupMission();
		}
		else
		{
			tweenScroll.Play(false);
			// EventDelegate.Set replaces any earlier handler, so repeated calls during one slide
			// build once. Clearing inside makes the handler run a single time.
			EventDelegate.Set(tweenScroll.onFinished, () =>
			{
				if (tweenScroll.direction == AnimationOrTween.Direction.Reverse)
				{
					SetupMission();
				}
				tweenScroll.onFinished.Clear();
			});
		}
	}

	void SetupMission()
	{
		// ミッション一覧を表示
		List<MissionInfo> list = new List<MissionInfo>();
		if (missionMode == MissionMode.Normal)
		{
			// Picks one of four server lists by mode and view.
			list = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Normal.Data.RECEIVED_USER_MISSION_LIST : SCAPI_MissionList_Normal.Data.USER_MISSION_LIST;
		}
		else
		{
			list = viewMode == ViewMode.Recieved ? SCAPI_MissionList_Term.Data.RECEIVED_USER_TERM_MISSION_LIST : SCAPI_MissionList_Term.Data.USER_TERM_MISSION_LIST;
		}
		// Adds rows until the pool covers the list; rows are never removed.
		while (this.list.Count < list.Count)
		{
			var go = table.gameObject.AddChild(prefabMissionItem);
			this.list.Add(go.gameObject.GetComponent<UIViewMissionItem>());
		}
		for (int i = 0; i < this.list.Count; i++)
		{
			var item = this.list[i];
			if (i < list.Count)
			{
				item.gameObject.SetActive(true);
				item.Setup(list[i]);
			}
			else
			{
				item.gameObject.SetActive(false);
			}

			// Runs after Setup, so a new mission shows as new on this build and as read on later
			// ones. Hidden rows use the info from their last Setup.
			PlayerPrefs.SetInt(string.Format(PrefsKey_MissionNew, item.info.missionId, item.info.missionDay), 1);
		}
		table.Reposition();
		scroll.ResetPosition();

		if (tweenHasUnrecieveReward)
		{
			// The overall badge shows only in the received view, while the per-mode badges show
			// only in the unreceived view.
			tweenHasUnrecieveReward.Play(viewMode == ViewMode.Recieved
				&& (SCAPI_SummaryInfomation.hasUnrecievedReward_Normal
				|| SCAPI_SummaryInfomation.hasUnrecievedReward_Term));
		}
		if (tweenHasUnrecieveReward_Normal)
		{
			tweenHasUnrecieveReward_Normal.Play(viewMode == ViewMode.Unrecieved
				&& SCAPI_SummaryInfomation.hasUnrecievedReward_Normal);
		}
		if (tweenHasUnrecieveReward_Term)
		{
			tweenHasUnrecieveReward_Term.Play(viewMode == ViewMode.Unrecieved
				&& SCAPI_SummaryInfomation.hasUnrecievedReward_Term);
		}

		// NoMissions
		if (list.Count == 0 || list.All(x => !x.canDisplay))
		{
			tweenNotice.Play(true);
			labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_no_display_notice");
		}
		else
		{
			// 期間限定のミッションなら何かメッセージを出す
			if (missionMode == MissionMode.Term)
			{
				tweenNotice.Play(true);
				if (viewMode == ViewMode.Unrecieved)
				{
					labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_recieve_limit_notice");
				}
				else if (viewMode == ViewMode.Recieved)
				{
					labelNotice.text = SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "mission_recieve_count_notice");
				}
			}
		}

		// Slides the list in; once it has played forward, the next StartSetupMission takes the
		// reverse path.
		tweenScroll.Play(true);
	}
}
