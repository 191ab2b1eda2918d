/*
 * Shows one unlock-condition row: a toggle for whether the condition is met and a text label, and
 * DisableToggle hides the toggle and recentres the label for rows with no checkbox.
 */
using UnityEngine;

namespace RailMap
{
	public class SubstoryCondition : MonoBehaviour
	{
		[SerializeField] private UICompositeToggle m_toggle = null;
		[SerializeField] private UILabel m_label = null;

		public void SetConditionSatisfy(bool isSatisfyCondition)
		{
			m_toggle.booleanValue = isSatisfyCondition;
		}

		public void SetConditionText(string text)
		{
			m_label.text = text;
		}

		public void DisableToggle()
		{
			m_toggle.gameObject.SetActive(false);

			m_label.leftAnchor.target = null;
			m_label.ResetAndUpdateAnchors();
			m_label.pivot = UIWidget.Pivot.Center;
			m_label.transform.localPosition = Vector3.zero;
		}
	}
}
