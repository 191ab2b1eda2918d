/*
 * Fills in a popup's labels and buttons. SetText writes the title and description and skips any
 * label that is not assigned. SetButtonCallback binds an action to one entry of m_UiButton.
 */
using UnityEngine;

public class PopupParts : MonoBehaviour
{
	public ButtonObject m_button1;

	public ButtonObject m_button2;

	public ButtonObject m_button3;

	public UIButton[] m_UiButton;

	public UILabel m_title;

	public UILabel m_description;

	public void SetText(string Title = "", string Description = "")
	{
		if (m_title != null)
		{
			m_title.text = Title;
		}
		if (m_description != null)
		{
			m_description.text = Description;
		}
	}

	public void SetButtonCallback(int Idx, System.Action Callback = null)
	{
		// Nothing is bound when the callback is null, the array is null or Idx is not below its
		// length; EventDelegate.Set replaces the button's earlier delegates.
		if (Callback != null && m_UiButton != null && Idx < m_UiButton.Length)
		{
			EventDelegate.Set(m_UiButton[Idx].onClick, delegate
			{
				Callback();
			});
		}
	}
}
