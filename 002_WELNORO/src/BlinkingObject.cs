using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shows the widgets of <see cref="list"/> one after another, fading each in and out; with a single
/// widget it stays shown.
/// </summary>
public class BlinkingObject : MonoBehaviour
{
	public List<UIWidget> list = new List<UIWidget>();
	public float showTime = 2.0f;	//!< １つを表示している秒数
	public float fadeTime = 0.3f;	//!< 切り替えの秒数

	int index;
	float time;

	void Update()
	{
		if (list == null || list.Count <= 0)
		{
			return;
		}
		if (list.Count == 1)
		{
			SetAlpha(0, 1f);
			return;
		}
		if (index >= list.Count)
		{
			index = 0;
			time = 0f;
		}

		time += Time.deltaTime;
		float cycle = showTime + fadeTime * 2f;
		if (time >= cycle)
		{
			time -= cycle;
			index = (index + 1) % list.Count;
		}

		// フェードイン, 表示, フェードアウト
		float alpha = 1f;
		if (time < fadeTime)
		{
			alpha = time / fadeTime;
		}
		else if (time > fadeTime + showTime)
		{
			alpha = (cycle - time) / fadeTime;
		}
		for (int i = 0; i < list.Count; i++)
		{
			SetAlpha(i, i == index ? alpha : 0f);
		}
	}

	void SetAlpha(int i, float alpha)
	{
		if (list[i] != null)
		{
			list[i].alpha = alpha;
		}
	}
}
