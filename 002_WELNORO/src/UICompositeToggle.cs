using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 値に応じて toggleList のウィジェットの表示を切り替える。
/// booleanValue : 1つなら true で表示、2つ以上なら [0] が false、[1] が true の表示
/// indexValue   : [index] だけを表示
/// bitMaskValue : ビットが立っている番号を表示
/// countValue   : 先頭から count 個を表示
/// </summary>
public class UICompositeToggle : MonoBehaviour
{
	public List<UIWidget> toggleList = new List<UIWidget>();

	private int current;

	public bool booleanValue
	{
		get { return current != 0; }
		set { Apply(value ? 1 : 0, i => toggleList.Count == 1 ? value : i == (value ? 1 : 0)); }
	}

	public int indexValue
	{
		get { return current; }
		set { Apply(value, i => i == value); }
	}

	public int bitMaskValue
	{
		get { return current; }
		set { Apply(value, i => (value & (1 << i)) != 0); }
	}

	public int countValue
	{
		get { return current; }
		set { Apply(value, i => i < value); }
	}

	private void Apply(int newValue, Func<int, bool> visible)
	{
		current = newValue;
		for (int i = 0; i < toggleList.Count; i++)
		{
			if (toggleList[i] != null)
			{
				toggleList[i].gameObject.SetActive(visible(i));
			}
		}
	}
}
