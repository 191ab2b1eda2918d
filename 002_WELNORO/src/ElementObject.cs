using UnityEngine;

/// <summary>
/// 属性アイコン (ElementObject プレハブ). ElementIDSmall に入れた属性の小さいアイコンを出す
/// </summary>
public class ElementObject : MonoBehaviour
{
	[SerializeField]
	private UISprite m_icon;

	public ELEMENT ElementIDSmall
	{
		set { m_icon.spriteName = "atb_icon_48_" + value.Suffix(); }
	}
}
