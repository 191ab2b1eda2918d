/*
 * Every interval seconds it shifts this object's x so the next child sits at the origin and
 * reports that child through onCenter; past the last child it moves the first child one spacing
 * beyond the last and keeps going.
 */
using System;
using UnityEngine;

/// <summary>
/// 子 (バナー) を一定時間ごとに順に中央へ送るスクロール. 中央に来た子を onCenter で知らせる.
/// 最後の子の次は先頭の子を最後の子の後ろへ回して (使い回して) 送り, SetupWrapContent の呼び出し先に
/// (元の子, 使い回す子) を渡す. 子は 1 件に 1 つなので, 最後の次に出る元の子は回した子そのもの.
/// </summary>
public class UIAutoScrollOnChild : MonoBehaviour
{
	// 1 件を表示しておく秒数
	[SerializeField] private float interval = 4.0f;

	public event Action<GameObject> onCenter;

	private Action<Transform, Transform> onWrap;
	private int index;
	private float time;

	/// <summary>
	/// Restarts the cycle at the first child with the timer at zero, so call it again after the
	/// children are rebuilt.
	/// </summary>
	public void SetupWrapContent(Action<Transform, Transform> callback)
	{
		onWrap = callback;
		index = 0;
		time = 0;
	}

	void Update()
	{
		int count = transform.childCount;
		// With zero or one child there is nothing to cycle, and the timer does not advance.
		if (count <= 1)
		{
			return;
		}
		time += Time.deltaTime;
		if (time < interval)
		{
			return;
		}
		// The timer is reset to zero rather than reduced by interval, so a long frame still
		// advances only one child.
		time = 0;
		index++;
		if (index >= count)
		{
			Transform first = transform.GetChild(0);
			Transform last = transform.GetChild(count - 1);
			// The spacing comes from the last two children. With children at x 0, 300 and 600, the
			// first child moves to 600 + 300 = 900. Here count is at least 2, so the child at
			// count - 2 exists.
			first.localPosition = last.localPosition + (last.localPosition - transform.GetChild(count - 2).localPosition);
			first.SetAsLastSibling();
			index = count - 1;
			if (onWrap != null)
			{
				onWrap(first, first);
			}
		}
		Transform child = transform.GetChild(index);
		Vector3 pos = transform.localPosition;
		// Moving this object by minus the child's x puts that child at the parent's origin; y and
		// z stay as they were.
		transform.localPosition = new Vector3(-child.localPosition.x, pos.y, pos.z);
		if (onCenter != null)
		{
			onCenter(child.gameObject);
		}
	}
}
