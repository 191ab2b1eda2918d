/*
 * Wires the two arrow buttons so a press reports the pressed arrow object up the hierarchy to an
 * ArrowsClick handler. It also shows the page counter as "current/max". With one page or none,
 * both arrows are hidden.
 */
using UnityEngine;

/// <summary>
/// ガチャウィンドウの左右の矢印とページ数表示。矢印が押されるとウィンドウ（GachaWindow.ArrowsClick）へ知らせる。
/// ページは端から端へ回り込むので、2ページ以上あれば両方の矢印を出す。
/// </summary>
public class GachaArrow : MonoBehaviour
{
	[SerializeField] public GameObject left;
	[SerializeField] public GameObject right;
	[SerializeField] UILabel lblPage;

	int maxPage;

	void Start()
	{
		EventDelegate.Set(left.GetComponent<UIButton>().onClick, () => onArrow(left));
		EventDelegate.Set(right.GetComponent<UIButton>().onClick, () => onArrow(right));
	}

	void onArrow(GameObject go)
	{
		// The arrow GameObject itself is passed, so the receiver tells left from right by
		// comparing it with the left and right fields.
		gameObject.SendMessageUpwards("ArrowsClick", go);
	}

	public void initWithPages(int maxPage)
	{
		this.maxPage = maxPage;
		left.SetActive(1 < maxPage);
		right.SetActive(1 < maxPage);
		setPage(0);
	}

	public void setPage(int page)
	{
		// The page is zero-based but shown from 1, so page 0 of 3 reads "1/3".
		lblPage.text = string.Format("{0}/{1}", page + 1, maxPage);
	}
}
