/*
 * Lists the unlock conditions of a substory stage in a popup that locks the menu while it exists.
 * A caller picks the data source with SetMasterCondition (by main-stage id) or SetLevelCondition
 * (by stage id), which fills the title and one row per condition. Pressing OK plays the close
 * animation, runs the registered after-close action and clears the running flag. After that,
 * Destroy removes the popup and unlocks the menu.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

namespace RailMap
{
	public class SubstoryPopup : MonoBehaviour
	{
		[SerializeField] private Transform m_transform = null;
		[SerializeField] private UILabel m_title = null;
		[SerializeField] private GameObject m_parent = null;
		[SerializeField] private GameObject m_head = null;
		[SerializeField] private Transform m_foot = null;
		[SerializeField] private GameObject m_conditions = null;
		[SerializeField] private UIGrid m_grid = null;
		[SerializeField] private ButtonObject m_okButton = null;

		private bool m_isRunning = false;
		private Action callbackAfterCloseAnimation = null;

		private void Start()
		{
			Menu.Instance.IsLock = true;

			// The button's two int arguments are ignored; any press starts the close sequence.
			m_okButton.callBack = (int dummy1, int dummy2) =>
			{
				StartCoroutine(CloseWaiting());
			};
			m_okButton.enableBack();
		}

		public void SetMasterCondition(int stageNo)
		{
			// The flag is set before the lookup, so it stays true even when no matching substory
			// is found and nothing is filled in, until CloseWaiting clears it.
			m_isRunning = true;

			// 適用条件一覧を取得する
			var subStoryData =
			System.Linq.Enumerable.FirstOrDefault(SCAPI_StageInfo.Data.SUBSTORY_STAGE_LIST, _substory => _substory.cond_main_stage_id == stageNo);
			if (subStoryData == null) return;
			var conditions = subStoryData.stageUnlockConditionStatus;

			m_title.text = subStoryData.stage_name;
			SetConditions(conditions);
		}

		public void SetLevelCondition(int stageID)
		{
			m_isRunning = true;

			// 適用条件一覧を取得する
			var subStoryStageGradeListData = System.Linq.Enumerable
				.FirstOrDefault(SCAPI_SubstoryStageGradeList.Data.SUBSTORY_STAGE_GRADE_LIST_DATA,
					_substory => _substory.stage_id == stageID);
			if (subStoryStageGradeListData == null) return;
			var conditions = subStoryStageGradeListData.stageUnlockConditionStatus;

			m_title.text = subStoryStageGradeListData.stage_name_sub;
			SetConditions(conditions);
		}

		private void SetConditions(List<SCAPI_StageInfo._stageUnlockConditionStatus> conditionList)
		{
			// 空だった場合はダミー文枠を配置する
			if (conditionList.Count < 1)
			{
				var conditionObj = NGUITools.AddChild(m_head, m_conditions);
				var condition = conditionObj.GetComponent<SubstoryCondition>();
				condition.SetConditionText(SingletonMonoBehaviour<MessageData>.Instance.Get("menu", "none"));
				condition.DisableToggle();

				m_foot.SetSiblingIndex(conditionList.Count + 1);
				m_grid.Reposition();
			}

			foreach (var data in conditionList)
			{
				var conditionObj = NGUITools.AddChild(m_parent, m_conditions);
				var condition = conditionObj.GetComponent<SubstoryCondition>();
				condition.SetConditionSatisfy(data.cond_clear);
				condition.SetConditionText(data.cond_text);
			}

			// The foot goes to sibling index Count + 1, e.g. three conditions give index 4, before
			// the grid is laid out again.
			m_foot.SetSiblingIndex(conditionList.Count + 1);
			m_grid.Reposition();
		}

		public void SetActionAfterCloseWaiting(Action act)
		{
			callbackAfterCloseAnimation = act;
		}

		public bool IsRunning()
		{
			return m_isRunning;
		}

		private IEnumerator CloseWaiting()
		{
			SoundManager.Instance.PlaySE_ButtonSysOK();

			MenuUtil.SetBool(gameObject, null, "switch", false);
			// Waits about a third of a second for the close animation before the callback runs.
			yield return new WaitForSeconds(0.33333333333333f);

			if (callbackAfterCloseAnimation != null)
			{
				callbackAfterCloseAnimation();
			}

			m_isRunning = false;
		}

		public void Destroy()
		{
			m_transform.parent = null; 
			GameObject.Destroy(gameObject);
			Menu.Instance.IsLock = false;
		}
	}
}
