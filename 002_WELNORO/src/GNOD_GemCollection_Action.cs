/*
 * Holds static per-element tallies for one gem clear, shared by every gem skill. CollectGems
 * empties both dictionaries, then counts the selected blocks per element into GemDic. The skills
 * read GemDic through CalcGemTypeCount and track the largest amount granted per element in
 * GemMaxValueDic. CollectGems therefore has to run before the skills are evaluated for a
 * selection.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

// 宝石消滅アクション：コレクションタイプ
public class GNOD_GemCollection_Action : OverDiveSkillData
    , IOverDiveSkillForDiver
{
    public int targetDiverIndex { get; set; }

    public override OverDiveSkillData Clone( int diverIndex )
    {
        GNOD_GemCollection_Action clone = base.Clone( diverIndex ) as GNOD_GemCollection_Action;
        clone.targetDiverIndex = diverIndex;
        return clone;
    }

	public static Dictionary<ELEMENT,int> GemDic = new Dictionary<ELEMENT, int>();
	public static Dictionary<ELEMENT,int> GemMaxValueDic = new Dictionary<ELEMENT, int>();

	public static void CollectGems(List<BlockObject> selList)
	{
		GemDic.Clear();
		GemMaxValueDic.Clear();
		foreach( BlockObject blk in selList )
		{
			if(GemDic.ContainsKey(blk.getElement()))
			{
				GemDic[blk.getElement()]++;
			}else{
				GemDic.Add(blk.getElement(),1);
			}
		}
	}

	public int CalcGemTypeCount(ELEMENT e)
	{
		int count = 0;
		// ANY sums the five colour elements. Any other element that was not collected counts as 0.
		if (e == ELEMENT.ANY)
		{
			count = CalcGemTypeCount(new List<ELEMENT>(){ELEMENT.WHITE,ELEMENT.RED,ELEMENT.BLUE,ELEMENT.GREEN,ELEMENT.PURPLE});
		}else
		{
			if(GemDic.ContainsKey(e))
			{
				count = GemDic[e];
			}
		}
		return count;
	}

	public int CalcGemTypeCount(List<ELEMENT> elements)
	{
		var vals = GemDic.Where (x => elements.Contains(x.Key));
		int count = 0;
		foreach (KeyValuePair<ELEMENT,int> kv in vals)
		{
			count += kv.Value;
		}
		return count;
	}
}
