/*
 * Scrolls a pair of labels leftward through a clip view at speed units per second. Call SetAnother
 * and SetScreenSize before SetString, because SetString reads the follow flag and the clip size to
 * place the label; after that, Update moves the label every frame.
 */
using UnityEngine;

/// <summary>
/// クリップビューの中を右から左へ流れるラベル (ホームのお知らせのテロップ).
/// 2 つを組にして同じ文字列を入れ, 後ろの側 (follow) は前の側のすぐ後ろを流れる.
/// 左端から出切ったラベルは相手の後ろについて流れ続ける.
/// </summary>
public class LabelScrollController : MonoBehaviour
{
	// 1 秒あたりの移動量
	[SerializeField] private float speed = 80.0f;

	private LabelScrollController another;
	private bool bFollow;
	private Vector2 screenSize;
	private UILabel label;

	public void SetAnother(LabelScrollController lc, bool follow)
	{
		another = lc;
		bFollow = follow;
	}

	public void SetScreenSize(Vector2 size)
	{
		screenSize = size;
	}

	public void SetString(string str)
	{
		label = GetComponent<UILabel>();
		if (label == null)
		{
			return;
		}
		label.text = str;
		// 前の側はクリップの右端から, 後ろの側は前の側の文字列の後ろから流す
		float x = screenSize.x * 0.5f;
		if (bFollow)
		{
			x += Width();
		}
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(x, pos.y, pos.z);
	}

	private float Width()
	{
		return label != null ? label.width : 0;
	}

	void Update()
	{
		if (label == null)
		{
			return;
		}
		Vector3 pos = transform.localPosition;
		pos.x -= speed * Time.deltaTime;
		// Once the label's right edge passes the clip's left edge, the label rejoins just behind
		// its partner. For example, with a clip width of 640 and a label width of 300, it wraps
		// when x drops below -620.
		if (pos.x + Width() < -screenSize.x * 0.5f && another != null)
		{
			pos.x = another.transform.localPosition.x + another.Width();
		}
		transform.localPosition = pos;
	}
}
