using UnityEngine;

/// <summary>
/// スペシャル回想メニューパーツ.
/// </summary>
public class RecollectionParts : MonoBehaviour
{
	/// <summary>ボタン. </summary>
	public ButtonObject	m_button		= null;
	/// <summary>タイトル. </summary>
	public UILabel		m_title			= null;
	/// <summary>説明. </summary>
	public UILabel		m_description	= null;
} // RecollectionParts.
