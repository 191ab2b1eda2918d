/*
 * Grants a bonus for one gem clear when the cleared gems match the diver's elements. Invoke
 * resolves the target diver, succeeding only once GameFieldDiverManager exists. Invoke(int) treats
 * param as an element and returns amounts from skill_rate plus skill_expand. Across skills in the
 * same clear, the best amount per element is kept in GemMaxValueDic and only the increase over it
 * is returned. For example, skills of 30, 50 and 40 return 30, 20 and 0.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class GNOD_GemAttack_Base : GNOD_GemCollection_Action
{
	/// <summary>
	/// Built fresh on each read. The list stays empty until Invoke has found the diver, so
	/// Invoke(int) returns 0 before then. A sub element of NONE is skipped.
	/// </summary>
	protected virtual List<ELEMENT> elements
	{
		get {
			List<ELEMENT> elems = new List<ELEMENT> ();
			if(null != diver)
			{
				elems.Add(diver.Element);
				if(ELEMENT.NONE != diver.ElementSub)
				{
					elems.Add(diver.ElementSub);
				}
			}
			return elems;
		}
	}

	protected bool once = false;
	protected DiverObject diver = null;

	public override void Invoke()
	{
		if(once)
		{
			return;
		}
		// once is set only when the manager exists, so earlier calls try again.
		if(SingletonMonoBehaviour<GameFieldDiverManager>.Instance)
		{
			DiverManager diverMgr = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
			diver = diverMgr.Diver(targetDiverIndex);
			once = true;
		}
	}

	public override int Invoke( int param )
	{
		int ret = 0;
		ELEMENT elem = (ELEMENT)param;

		//条件に合う属性が無い場合何もしない
		if(!elements.Contains(elem))
		{
			return ret;
		}

		// The count covers every element in the list, e.g. red 2 plus blue 3 gives 5 for a
		// red/blue diver.
		int count = CalcGemTypeCount(elements);

		// The match must be exact, not a minimum: parameter 4 with 5 gems returns 0.
		if( count != this.skill_parameter )
		{
			return ret;
		}

		int oldGemValue = 0;
		ret = this.skill_rate + this.skill_expand;
		if(true == GNOD_GemCollection_Action.GemMaxValueDic.ContainsKey(elem))
		{
			oldGemValue = GNOD_GemCollection_Action.GemMaxValueDic[elem];
			// A larger amount replaces the record and only the difference is returned. An equal or
			// smaller one returns 0.
			if(ret > oldGemValue)
			{
				GNOD_GemCollection_Action.GemMaxValueDic[elem] = ret;
				ret -= oldGemValue;
			}else{
				ret = 0;
			}
		}else{
			GNOD_GemCollection_Action.GemMaxValueDic.Add(elem,ret);
		}

		return ret;
	}
	//!< 説明文取得、パーセント顕示
	public override string ToString()
	{
		int limitValue = 0;
		if( this.skill_params.ContainsKey( "LIMIT" ) )
		{
			int.TryParse( this.skill_params[ "LIMIT" ], out limitValue );
		}
		// Here skill_rate is the granted amount, so [PERCENT] shows it plus the bonus, while
		// [PARAMETER] is the required gem count.
		int expand_value = this.skill_expand;
		if(expand_value == 0)
		{
			expand_value = ODSkillExpandTool.GetExpandValueByDiverObjectIndex(targetDiverIndex,this);
		}
		return this.skill_description
			.Replace( "[PERCENT]", ( this.skill_rate + expand_value ).ToString() )
			.Replace( "[PARAMETER]", (this.skill_parameter).ToString())
			.Replace( "[LIMIT]", ( this.skill_rate + limitValue ).ToString() );
	}
	public virtual string ToString(int current_od,int release_od)
	{
		int limitValue = 0;
		if( this.skill_params.ContainsKey( "LIMIT" ) )
		{
			int.TryParse( this.skill_params[ "LIMIT" ], out limitValue );
		}
		// The bonus is computed from the passed current and release OD values instead of being
		// read from the stored expand.
		int expand_value = ODSkillExpandTool.CalcExpandValue(current_od,release_od,this);

		return this.skill_description
			.Replace( "[PERCENT]", ( this.skill_rate + expand_value ).ToString() )
				.Replace( "[PARAMETER]", (this.skill_parameter).ToString())
				.Replace( "[LIMIT]", ( this.skill_rate + limitValue ).ToString() );
	}
}

public class GNOD_GemAttack_All : GNOD_GemAttack_Base
{
	protected override List<ELEMENT> elements
	{
		get {
			// Matches and counts all five colour elements, whatever the diver's own elements are.
			List<ELEMENT> elems = new List<ELEMENT> () {ELEMENT.WHITE,ELEMENT.RED,ELEMENT.BLUE,ELEMENT.GREEN,ELEMENT.PURPLE};
			return elems;
		}
	}
}
public class GNOD_GemAttack_White : GNOD_GemAttack_Base
{
}
public class GNOD_GemAttack_Purple : GNOD_GemAttack_Base
{
}
public class GNOD_GemAttack_Red : GNOD_GemAttack_Base
{
}
public class GNOD_GemAttack_Blue : GNOD_GemAttack_Base
{
}
public class GNOD_GemAttack_Green : GNOD_GemAttack_Base
{
}
