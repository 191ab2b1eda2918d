/*
 * Shows one MissionInfo as a list row and serves as the base class of the detail popup. Setup
 * fills the labels, picks the status toggle from the status and the read flag in PlayerPrefs, and
 * chooses which widgets blink. It then restarts the child tweens and schedules UpdateTimer every 5
 * seconds. UpdateTimer keeps the time-left or progress text current and clears canDisplay once a
 * non-normal mission has expired, which MenuMission reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIViewMissionItem : MonoBehaviour 
{
	[SerializeField]
	UILabel labelMissionTitle;
	[SerializeField]
	UILabel labelMissionLimit;
	[SerializeField]
	UILabel labelMissionReward;
	[SerializeField]
	UICompositeToggle toggleMissionType;
	[SerializeField]
	UICompositeToggle toggleMissionStatus;
	[SerializeField]
	protected UIViewReward viewReward;
	[SerializeField]
	BlinkingObject blinkingNotice;
	[SerializeField]
	GameObject goDisableCover;

	/// <summary>
	/// Assigned by Setup and read by MenuMission to route taps and build prefs keys.
	/// </summary>
	public MissionInfo info;

	protected virtual void Start()
	{

	}

	protected virtual void Update()
	{

	}

	public virtual void Setup(MissionInfo info)
	{
		this.info = info;

		if (labelMissionTitle)
		{
			labelMissionTitle.text = info.missionTitle;
		}
		if (labelMissionReward)
		{
			labelMissionReward.text = info.rewardTitle;
		}
		if (toggleMissionType)
		{
			toggleMissionType.indexValue = (int)info.missionType;
		}

		UpdateMissionStatus();

		// Shows the first reward, or null when the list is empty.
		viewReward.Setup( 0 < info.rewardList.Count ? info.rewardList[0] : null );

		if (labelMissionLimit)
		{
			labelMissionLimit.text = string.Empty;
			labelMissionLimit.gameObject.SetActive( true );
		}

		if (goDisableCover)
		{
			goDisableCover.SetActive(false);
		}

		// A received mission blinks only the reward label. Missions with progress, or unfinished
		// non-normal ones, alternate between the reward and the limit labels.
		if (blinkingNotice)
		{
			if (info.status == MissionInfo.Status.Recieved)
			{
				blinkingNotice.list = new List<UIWidget> { labelMissionReward };
			}
			else if (0 < info.progress.total)
			{
				blinkingNotice.list = new List<UIWidget> { labelMissionReward, labelMissionLimit };
			}
			else if (info.missionType != MissionInfo.Type.Normal && info.status == MissionInfo.Status.None)
			{
				blinkingNotice.list = new List<UIWidget> { labelMissionReward, labelMissionLimit };
			}
			else
			{
				blinkingNotice.list = new List<UIWidget> { labelMissionReward };
			}
		}

		// リセットした上でアニメさせる(広告バナー遷移等で戻った時対応)
		foreach (var item in GetComponentsInChildren<UITweener>(true))
		{
			item.ResetToBeginning();
		}
		// With one widget or fewer there is nothing to alternate, so the notice stays fully
		// visible.
		if (blinkingNotice && blinkingNotice.list.Count <= 1)
		{
			blinkingNotice.GetComponent<UIWidget>().alpha = 1.0f;
		}

		// A pooled row set up again must not keep a second repeating timer.
		if (IsInvoking())
		{
			CancelInvoke();
		}

		// The first call is immediate, so the limit text appears without a 5-second gap.
		InvokeRepeating( "UpdateTimer", 0f, 5f );
	}

	// ミッション状態の切り替え
	public void UpdateMissionStatus()
	{
		if (toggleMissionStatus)
		{
			toggleMissionStatus.gameObject.SetActive(true);

			// Unread means the key was never written, since GetInt returns the default 0.
			bool isUnread = PlayerPrefs.GetInt(string.Format(MenuMission.PrefsKey_MissionNew, info.missionId, info.missionDay), 0) == 0;
			// NewNone replaces None only for unread missions; any other status is shown as its own
			// value.
			toggleMissionStatus.indexValue = info.status == MissionInfo.Status.None
				&& isUnread
				? (int)MissionInfo.StatusType.NewNone
				: (int)info.status;
		}
	}

	protected virtual void UpdateTimer()
	{
		if (!gameObject || info == null)
		{
			return;
		}

		// Received missions keep whatever text they last had.
		if (info.status == MissionInfo.Status.Recieved)
		{
			return;
		}

		var msg = SingletonMonoBehaviour<MessageData>.Instance;

		if (info.missionType != MissionInfo.Type.Normal && info.status == MissionInfo.Status.None)
		{
			TimeSpan delta = (info.endAt - DateTime.UtcNow);
			// canDisplay turns false once endAt has passed, and SetupMission uses it for the
			// no-missions notice.
			info.canDisplay = 0 < delta.TotalSeconds;

			if (labelMissionLimit)
			{
				string leftTimeString;
				// The largest unit wins. A delta of 1 day 3 hours shows days as 1, 0 days 2 hours
				// shows hours as 2, and 30 seconds shows minutes as Max(1, 0) = 1. A zero or
				// negative delta shows the finished text and covers the row.
				if( 0 < delta.Days )
				{
					leftTimeString = string.Format( msg.Get("menu", "dc_sale_days"), delta.Days );
				}
				else if( 0 < delta.Hours )
				{
					leftTimeString = string.Format( msg.Get("menu", "dc_sale_hours"), delta.Hours );
				}
				else if( 0 < delta.Ticks )
				{
					leftTimeString = string.Format( msg.Get("menu", "dc_sale_minutes"), Mathf.Max(1, delta.Minutes ) );
				}
				else
				{
					leftTimeString = msg.Get("menu", "mission_limit_finished");
					if (goDisableCover)
					{
						goDisableCover.SetActive(true);
					}
					if (toggleMissionStatus)
					{
						toggleMissionStatus.gameObject.SetActive(false);
					}
				}

				// With progress, the count comes first, then a full-width space and the time text.
				if (0 < info.progress.total)
				{
					labelMissionLimit.text = 
						string.Format( msg.Get("menu", "mission_progress"), info.progress.comp, info.progress.total ) + "　" + leftTimeString;
				}
				else
				{
					labelMissionLimit.text = leftTimeString;
				}
			}
		}
		else if( 0 < info.progress.total )
		{
			// Normal missions, and finished ones not yet received, show only the progress count
			// when a total exists.
			labelMissionLimit.text = string.Format( msg.Get("menu", "mission_progress"), info.progress.comp, info.progress.total );
		}
	}
}
