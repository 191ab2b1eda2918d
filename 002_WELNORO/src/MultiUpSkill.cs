/*
 * Load reads each generic parameter dictionary into a target entry naming an element, diver type,
 * status and rate. Each rate query returns the rate of the first entry whose status matches and
 * whose element, or diver type, matches. If no entry matches, it returns 1.
 */
using System.Collections.Generic;

/// <summary>
/// 「MultiStatusUp」new_TYPEは複数枠を使っているスキルが該当する
/// 最初に（リスト）のデータを取り出し　あとはそのデータに基づいて帯域ステへ反映する
/// </summary>
public class MultiUpSkill : RateUpSkill
{
	/// <summary>
	/// Keys missing from a dictionary leave the element at NONE, the rate at 1 and the other enum
	/// fields at their default values.
	/// </summary>
	private class Param
	{
		public ELEMENT targetElem = ELEMENT.NONE;
		public DiverObject.DIVER_TYPE targetDiverType;
		public DiverObject.STATUS_TYPE targetStatus;
		public float targetRate = 1.0f;
	}

	private List<Param> paramList = new List<Param>();

	/// <summary>
	/// Keys other than the four handled are ignored. diverColor and diverType are parsed with the
	/// trigger element and trigger diver type passed along to StringParser.
	/// </summary>
	private void SetParamList()
	{
		for (int i = 0; i < skillData.genericParamDic.Count; i++)
		{
			Param param = new Param();
			foreach (var pair in skillData.genericParamDic[i])
			{
				switch (pair.Key)
				{
					case "diverColor":
						param.targetElem = StringParser.String2Element(pair.Value,triggerElement);
						break;
					case "diverType":
						param.targetDiverType = StringParser.String2DiverType(pair.Value,triggerDiverType);
						break;
					case "statusType":
						param.targetStatus = StringParser.String2StatusType(pair.Value);
						break;
					case "rate":
						param.targetRate = StringParser.String2Float(pair.Value);
						break;
				}
			}
			paramList.Add(param);
		}
	}

    protected override void CallOnLoad(int index)
    {
        // This appends to paramList without clearing it. Every rate query reads paramList, so each
        // returns 1 until this has run.
        SetParamList();
    }

    /// <summary>
    /// Only the first matching LIFE entry counts, and later matches are not multiplied in. elemSub
    /// matches only when it is not NONE. For example, entries LIFE RED 1.5 then LIFE ANY 2.0 give
    /// 1.5 for a RED diver.
    /// </summary>
    protected override float LifeRate(ELEMENT elem, ELEMENT elemSub)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.LIFE)
			{
				if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem ||
						(elemSub != ELEMENT.NONE && elemSub == paramList[i].targetElem))
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Type queries ignore the element fields. An entry that matches both the element and the type
	/// query is therefore applied twice in RateUpSkill's product.
	/// </summary>
	protected override float LifeRate(DiverObject.DIVER_TYPE type)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.LIFE)
			{
				if (type == paramList[i].targetDiverType)
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}

	protected override float HealRate(ELEMENT elem, ELEMENT elemSub)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.HEAL)
			{
				if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem ||
						(elemSub != ELEMENT.NONE && elemSub == paramList[i].targetElem))
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}

	protected override float HealRate(DiverObject.DIVER_TYPE type)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.HEAL)
			{
				if (type == paramList[i].targetDiverType)
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}

	/// <summary>
	/// Unlike the life and heal queries, attack matching never looks at a sub element.
	/// </summary>
	protected override float AtkRate(ELEMENT elem)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.ATTACK)
			{
				if (paramList[i].targetElem == ELEMENT.ANY || elem == paramList[i].targetElem)
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}

	protected override float AtkRate(DiverObject.DIVER_TYPE type)
	{
		for (int i = 0; i < paramList.Count; i++)
		{
			if (paramList[i].targetStatus == DiverObject.STATUS_TYPE.ATTACK)
			{
				if (type == paramList[i].targetDiverType)
				{
					return paramList[i].targetRate;
				}
			}
		}
		return 1.0f;
	}
}
