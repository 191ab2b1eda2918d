/*
 * Builds a popup that lists ranking conditions, one row per AddCondition call, each row copied
 * from a hidden template row into a table. Start hides the template, moves the tail widget behind
 * the rows and lays out the table. It then sizes the window to the rows, or shows the body text
 * when there are none. Rows added after Start are not counted in that sizing. OnClick_Close clears
 * the back handler, sets the "switch" flag off and hands the object to MenuUtil.DestroyObject.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MenuSpecialRanking
{
	public class RankingDetailCondition : MonoBehaviour
	{
		const int WINDOW_ADJUST_SIZE = 176;

		[SerializeField]
		UILabel m_LabelTitle;
		[SerializeField]
		UILabel m_LabelBody;
		[SerializeField]
		UITable m_TableConditions;
		[SerializeField]
		UIScrollView m_ScrollViewConditions;
		[SerializeField]
		RankingDetailConditionParts m_Parts;
		[SerializeField]
		UIWidget m_WidgetListHead;
		[SerializeField]
		UIWidget m_WidgetListTail;
		[SerializeField]
		UIWidget m_WidgetWindow;
		[SerializeField]
		UIPanel m_BasePanel;
		[SerializeField]
		ButtonObject m_ButtonObject;
		[SerializeField]
		UIButton m_Button;

		// Use this for initialization
		void Start()
		{
			// The back button runs whatever delegates are registered on m_Button's onClick, so
			// back behaves like pressing that button.
			m_ButtonObject.callBack = (int _dummy1, int _dummy2) =>
			{
				EventDelegate.Execute(m_Button.onClick);
			};
			m_ButtonObject.gameObject.layer = 19;
			m_ButtonObject.enableBack();
			m_Parts.gameObject.SetActive(false);
			// Detaching and re-attaching moves the tail to the end of the table's child order, so
			// after Reposition it sits below every added row.
			m_WidgetListTail.gameObject.transform.parent = null;
			m_WidgetListTail.gameObject.transform.parent = m_TableConditions.gameObject.transform;
			m_TableConditions.Reposition();
			if(GetCount() > 0)
			{
				// The gap between the head and tail widgets is the list height, for example 300
				// for a tall enough set of rows.
				int HeightList = (int)Mathf.Abs(m_WidgetListTail.gameObject.transform.localPosition.y - m_WidgetListHead.gameObject.transform.localPosition.y);
				// The window only shrinks to fit when the list height plus the padding stays under
				// the root's manual height. For example 300 + 176 = 476 is used if manualHeight
				// exceeds 476; otherwise the prefab height is kept.
				if(HeightList + WINDOW_ADJUST_SIZE < m_BasePanel.root.manualHeight)
				{
					m_WidgetWindow.height = HeightList + WINDOW_ADJUST_SIZE;
				}
				m_LabelBody.gameObject.SetActive(false);
			}
			else
			{
				// With no rows, the window gets a fixed height and the body label is shown in
				// place of a list.
				m_WidgetWindow.height = 376;
				m_LabelBody.gameObject.SetActive(true);
			}
			StartCoroutine(Coroutine_ResetScrollView());
			MenuUtil.SetBool(this.gameObject, null, "switch", true);
		}

		IEnumerator Coroutine_ResetScrollView()
		{
			yield return null;	//WindowWidgetの大きさを正しく反映させるために毎回Startが必要
			yield return null;	//WindowWidgetの大きさを正しく反映させるために毎回Startが必要
			yield return null;	//WindowWidgetの大きさを正しく反映させるために毎回Startが必要
			// The scroll view is reset only after the three waited frames, once the resized window
			// has been applied.
			m_ScrollViewConditions.ResetPosition();
		}

		// Update is called once per frame
		void Update()
		{
		}

		public void SetTitle (string Text)
		{
			if(m_LabelTitle != null)
			{
				m_LabelTitle.text = Text;
			}
		}

		public void SetBody (string Text)
		{
			if(m_LabelBody != null)
			{
				m_LabelBody.text = Text;
			}
		}

		public void AddCondition(string Title = "", string Body = "", List<int> DiverList = null, List<int> ElementList = null, string Element = "")
		{
			// Clones the template row under the table; the clone is activated below because Start
			// deactivates the template.
			GameObject obj = MenuUtil.AddChild(m_TableConditions.gameObject, m_Parts.gameObject, false);
			RankingDetailConditionParts prt = obj.GetComponent<RankingDetailConditionParts>();
			prt.SetText(Title, Body, Element);
			prt.gameObject.SetActive(true);
			if(DiverList != null)
			{
				foreach(int iDivID in DiverList)
				{
					prt.SetDiver(iDivID);
				}
			}
			if(ElementList != null)
			{
				foreach(int iElementID in ElementList)
				{
					// Element IDs arrive as plain ints and are cast to ELEMENT one icon at a time.
					prt.SetElement((ELEMENT)iElementID);
				}
			}
		}

		public int GetCount()
		{
			// Two table children are not condition rows, so they are subtracted; the result is
			// clamped at zero, e.g. 5 children gives 3.
			return Mathf.Max(0, m_TableConditions.GetChildList().Count - 2);
		}

		public void OnClick_Close()
		{
			// An empty callback stops further back presses while the closing popup is still alive.
			m_ButtonObject.callBack = (int _dummy1, int _dummy2) =>
			{
			};
			SingletonMonoBehaviour<SoundManager>.Instance.PlaySE_ButtonSysOK();
			MenuUtil.SetBool(this.gameObject, null, "switch", false);
			MenuUtil.DestroyObject(this.gameObject, 10);
		}
	}
}
