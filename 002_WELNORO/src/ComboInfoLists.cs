using System.Collections.Generic;

/// <summary>
/// The combos of the chain being traced or deleted, in chain order, with the per-element gem
/// counts of the chain.
/// </summary>
public class ComboInfoLists
{
	/// <summary>出現したばかりのマルチ宝石の強化値</summary>
	public int ComboDefaultPow = 0;
	/// <summary>マルチ宝石を繋げて合成した時, 強化されていないマルチ宝石１つが加える強化値</summary>
	public int ComboAddPow = 1;

	public bool All;			//!< 攻撃が敵全体に当たる
	public int EventCount;		//!< 消去演出の通し番号（SE の切り替え用）
	public List<ComboInfo> ComboInfoList = new List<ComboInfo>();
	public int[] ElementCount = new int[(int)ELEMENT.E_HEAVY + 1];

	public void Reset()
	{
		ComboInfoList.Clear();
	}

	public void ResetElementCount()
	{
		for (int i = 0; i < ElementCount.Length; i++)
		{
			ElementCount[i] = 0;
		}
	}

	public void ResetEvent()
	{
		EventCount = 0;
	}

	public bool Empty()
	{
		return ComboInfoList.Count <= 0;
	}

	/// <summary>
	/// チャージする宝石（マルチ宝石以外）が残っているコンボが無いか.
	/// </summary>
	public bool ChargeEmpty()
	{
		return Get() == null;
	}

	/// <summary>
	/// チャージする宝石が残っている最初のコンボ.
	/// </summary>
	public ComboInfo Get()
	{
		foreach (ComboInfo info in ComboInfoList)
		{
			if (HasCharge(info))
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// チャージする宝石が残っている, element のコンボ. 同じ属性のコンボは同じ回で消える.
	/// </summary>
	public ComboInfo Get(ELEMENT element)
	{
		foreach (ComboInfo info in ComboInfoList)
		{
			if (info.element == element && HasCharge(info))
			{
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 先頭のコンボを取り出す.
	/// </summary>
	public ComboInfo Pop()
	{
		if (ComboInfoList.Count <= 0)
		{
			return null;
		}
		ComboInfo info = ComboInfoList[0];
		ComboInfoList.RemoveAt(0);
		return info;
	}

	/// <summary>
	/// 強化されていない（コンボにならない）最初のコンボを取り出す. 無ければ null.
	/// </summary>
	public ComboInfo PopDefault()
	{
		for (int i = 0; i < ComboInfoList.Count; i++)
		{
			ComboInfo info = ComboInfoList[i];
			if (info.skillPow <= ComboDefaultPow)
			{
				ComboInfoList.RemoveAt(i);
				return info;
			}
		}
		return null;
	}

	/// <summary>
	/// 属性が無く宝石も残っていないコンボを取り除く.
	/// </summary>
	public void ClearNone()
	{
		ComboInfoList.RemoveAll(info => info.element == ELEMENT.NONE && info.blocks.Count <= 0);
	}

	/// <summary>
	/// マルチ宝石を含むコンボの数.
	/// </summary>
	public int TotalComboCount()
	{
		int count = 0;
		foreach (ComboInfo info in ComboInfoList)
		{
			if (info.blocks.Exists(block => block.Equal(ELEMENT.MULTI)))
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// コンボの強化値の合計.
	/// </summary>
	public float TotalComboSkillRate()
	{
		float rate = 0f;
		foreach (ComboInfo info in ComboInfoList)
		{
			rate += info.skillPow;
		}
		return rate;
	}

	static bool HasCharge(ComboInfo info)
	{
		return info.blocks.Exists(block => !block.Equal(ELEMENT.MULTI));
	}
}
