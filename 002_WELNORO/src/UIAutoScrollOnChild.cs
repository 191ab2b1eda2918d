using System;
using UnityEngine;

/// <summary>
/// 子 (バナー) を一定時間ごとに順に中央へ送るスクロール. 中央に来た子を onCenter で知らせる.
/// 子を使い回して並べ直す時は SetupWrapContent の呼び出し先に (元の子, 使い回す子) を渡す;
/// 子は 1 件に 1 つ置かれ使い回さないので, 今の並べ方では呼ばれない.
/// </summary>
public class UIAutoScrollOnChild : MonoBehaviour
{
	// 1 件を表示しておく秒数
	[SerializeField] private float interval = 4.0f;

	public event Action<GameObject> onCenter;

	private Action<Transform, Transform> onWrap;
	private int index;
	private float time;

	public void SetupWrapContent(Action<Transform, Transform> callback)
	{
		onWrap = callback;
		index = 0;
		time = 0;
	}

	void Update()
	{
		int count = transform.childCount;
		if (count <= 1)
		{
			return;
		}
		time += Time.deltaTime;
		if (time < interval)
		{
			return;
		}
		time = 0;
		index = (index + 1) % count;
		Transform child = transform.GetChild(index);
		Vector3 pos = transform.localPosition;
		transform.localPosition = new Vector3(-child.localPosition.x, pos.y, pos.z);
		if (onCenter != null)
		{
			onCenter(child.gameObject);
		}
	}
}
