/*
 * Shows one shop row. setDescription fills the name, heading and price labels and stores the unit
 * suffix before calling setHave, so later setHave calls refresh only the count and reuse that
 * suffix.
 */
using UnityEngine;

/// <summary>
/// ショップの商品1行。商品名、所持数（見出し・数・単位）、価格を表示し、アイコンの置き場所を持つ.
/// </summary>
public class ShopItem : MonoBehaviour
{
	/// <summary>
	/// アイコン（SimpleItemForMenu）を置く親.
	/// </summary>
	public GameObject itemIcon;

	[SerializeField]
	private UILabel _lblName;
	[SerializeField]
	private UILabel _lblHaveTitle;
	[SerializeField]
	private UILabel _lblHave;
	[SerializeField]
	private UILabel _lblPrice;

	private string haveCount;

	/// <summary>
	/// 説明の設定. 見出しが無い商品（ドリームドロップ等）は所持数を出さない.
	/// </summary>
	public void setDescription(string name, string haveTitle, int have, string haveCount, int price)
	{
		_lblName.text = name;
		_lblHaveTitle.text = haveTitle;
		_lblPrice.text = price.ToString();
		this.haveCount = haveCount;
		setHave(have);
	}

	/// <summary>
	/// 所持数の更新.
	/// </summary>
	public void setHave(int have)
	{
		// An empty heading blanks the count; otherwise have 3 with the suffix "pcs" reads "3pcs".
		_lblHave.text = string.IsNullOrEmpty(_lblHaveTitle.text) ? string.Empty : have + haveCount;
	}
}
