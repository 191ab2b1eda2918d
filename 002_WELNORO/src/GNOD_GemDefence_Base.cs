/*
 * Grants a defence amount for one gem clear when the number of LIFE gems matches. Invoke(int)
 * treats param as an element and returns 0 unless the LIFE count equals skill_parameter. It also
 * needs the element to match the subclass's element, or that element to be ANY. A matching skill
 * produces skill_rate plus skill_expand. Unlike the attack skill, the result is the running
 * maximum stored for that element in GemMaxValueDic rather than the increase over it.
 */
using UnityEngine;

public class GNOD_GemDefence_Base : GNOD_GemCollection_Action
{
	protected virtual ELEMENT element
	{
		get { return ELEMENT.NONE; }
	}

	public override int Invoke( int param )
	{
		int ret = 0;
		ELEMENT elem = (ELEMENT)param;
		
		//条件の回復石を数える
		int count = CalcGemTypeCount(ELEMENT.LIFE);

		// The count must match exactly. With parameter 0, a clear containing no LIFE gems also
		// passes.
		if( count != this.skill_parameter )
		{
			return ret;
		}

		//発生した属性が条件と合っているなら成功
		if(element == ELEMENT.ANY || elem == element)
		{
			int oldGemValue = 0;
			ret = this.skill_rate + this.skill_expand;
			if(true == GNOD_GemCollection_Action.GemMaxValueDic.ContainsKey(elem))
			{
				oldGemValue = GNOD_GemCollection_Action.GemMaxValueDic[elem];
				//回復の場合は差分ではなく代入でOK
				if(ret > oldGemValue)
				{
				GNOD_GemCollection_Action.GemMaxValueDic[elem] = ret;
				}else{
					ret = oldGemValue;
				}
			}else{
				GNOD_GemCollection_Action.GemMaxValueDic.Add(elem,ret);
			}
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
		// When skill_expand is still 0, the displayed bonus comes from the lookup by diver index.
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
		// The bonus is derived from the passed current and release OD values.
		int expand_value = ODSkillExpandTool.CalcExpandValue(current_od,release_od,this);
		
		return this.skill_description
			.Replace( "[PERCENT]", ( this.skill_rate + expand_value ).ToString() )
				.Replace( "[PARAMETER]", (this.skill_parameter).ToString())
				.Replace( "[LIMIT]", ( this.skill_rate + limitValue ).ToString() );
	}
}
public class GNOD_GemDefence_All : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        // ANY accepts every incoming element.
        get { return ELEMENT.ANY; }
	}
}
public class GNOD_GemDefence_White : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        get { return ELEMENT.WHITE; }
	}
}
public class GNOD_GemDefence_Purple : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        get { return ELEMENT.PURPLE; }
	}
}
public class GNOD_GemDefence_Red : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        get { return ELEMENT.RED; }
	}
}
public class GNOD_GemDefence_Blue : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        get { return ELEMENT.BLUE; }
	}
}
public class GNOD_GemDefence_Green : GNOD_GemDefence_Base
{
	protected override ELEMENT element
	{
        get { return ELEMENT.GREEN; }
	}
}
