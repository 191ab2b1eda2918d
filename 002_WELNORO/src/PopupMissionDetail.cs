/*
 * Detail popup built on the row view: Setup adds the base fields, complete and received markers,
 * and one cloned reward view per reward. The confirm button runs the callbacks registered by
 * MenuMission in order and then closes, while back only closes.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PopupMissionDetail : UIViewMissionItem {

	[SerializeField]
	UITable table;
	[SerializeField]
	ButtonObject buttonBack;
	[SerializeField]
	GameObject goMissionComplete;
    [SerializeField]
    GameObject goRecievedReward;
    [SerializeField]
	UITable tableReward;


	List<System.Action> callbacks = new List<System.Action>();

	public override void Setup (MissionInfo info) 
	{
		base.Setup(info);

        // The complete marker shows for any status but None, and the received marker shows only
        // when the status is Cleared.
        goMissionComplete.SetActive(info.status != MissionInfo.Status.None);
        goRecievedReward.SetActive(info.status == MissionInfo.Status.Cleared);

        // The base Setup has already filled viewReward; here it serves as a hidden template for
        // the clones.
        viewReward.gameObject.SetActive(false);
		foreach( MissionReward reward in info.rewardList )
		{
			var obj = tableReward.gameObject.AddChild(viewReward.gameObject);
			obj.GetComponent<UIViewReward>().Setup( reward );
			obj.SetActive( true );
		}
		tableReward.Reposition();
		// The outer table lays out again because the reward table's size changed.
		table.repositionNow = true;
	}

	protected override void Start()
	{
		buttonBack.callBack = delegate(int i, int p)
		{
			Close();
		};
		buttonBack.enableBack();
	}

	public void Close()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysNG();
		Menu.MenuSubRoot.ClosePopup();
	}

	public void OnClick_Close()
	{
		// Runs callbacks in the order they were added; null entries, such as the one added for an
		// unhandled mission kind, are skipped.
		foreach (var cb in callbacks)
		{
			if (cb != null) { cb(); }
		}

		Close();
	}

	public void AddConfirmButtonCallback(System.Action callback)
	{
		callbacks.Add(callback);
	}
}
