/*
 * Lets one diver guard against a single enemy attack type. Invoke(int) returns 1 when param equals
 * the int value of guardAttackType and 0 otherwise. The base type is NONE, which subclasses
 * override. The first Invoke or ToString call adds skill_expand into skill_rate once, keeping the
 * prior rate in def_skill_rate for the description. Overlap stacks another skill's rate.
 */
using UnityEngine;

public class GuardEnemyAttack_Base : OverDiveSkillData
	, IOverDiveSkillForDiver
{
	protected virtual EnemyAttackManager.ATTACK_TYPE guardAttackType{
		get { return EnemyAttackManager.ATTACK_TYPE.NONE; }
	}

    public int targetDiverIndex { get; set; }

    public override OverDiveSkillData Clone( int diverIndex )
    {
        //!< スキル説明がこのインスタンス事に存在するので表示の一意だが、静的情報はトグルなので主に厳格化目的で
        GuardEnemyAttack_Base clone = base.Clone( diverIndex ) as GuardEnemyAttack_Base;
        clone.targetDiverIndex = diverIndex;
        return clone;
    }

	
	private bool once = false;
	/// <summary>
	/// Holds skill_rate as it was before the one-time expand was added.
	/// </summary>
	private int def_skill_rate = 0;

	void setExpandValue()
	{
		// For example, rate 20 with expand 5 leaves def_skill_rate 20 and skill_rate 25. Later
		// calls change nothing.
		if(!once)
		{
			def_skill_rate = skill_rate;
			skill_rate += skill_expand;
			once = true;
		}
	}

    public override void Invoke()
    {
		setExpandValue();
    }

	public override int Invoke(int param)
	{
		return (param == ((int)guardAttackType)) ? 1 : 0;
	}

    public override void Overlap( OverDiveSkillData overlap )
    {
        ///!< 効果量を加算してしまおう
        skill_rate += overlap.skill_rate;
    }

	//!< 説明文取得、パーセント顕示
	public override string ToString()
	{
		// Runs the one-time expand so def_skill_rate is filled before display.
		setExpandValue();
		int limitValue = 0;
		if( this.skill_params.ContainsKey( "LIMIT" ) )
		{
			int.TryParse( this.skill_params[ "LIMIT" ], out limitValue );
		}
		int expand_value = this.skill_expand;
		if(expand_value == 0)
		{
			expand_value = ODSkillExpandTool.GetExpandValueByDiverObjectIndex(targetDiverIndex,this);
		}
		// [PERCENT] is capped at 100, and [LIMIT] is built from the rate before expand.
		return this.skill_description
			.Replace( "[PERCENT]", Mathf.Min(def_skill_rate + expand_value, 100).ToString() )
					.Replace( "[PARAMETER]", (this.skill_parameter).ToString())
				.Replace( "[LIMIT]", ( def_skill_rate + limitValue ).ToString() );
	}
	public override string ToString(int current_od,int release_od)
	{
		int limitValue = 0;
		if( this.skill_params.ContainsKey( "LIMIT" ) )
		{
			int.TryParse( this.skill_params[ "LIMIT" ], out limitValue );
		}
		// This version uses the current skill_rate plus an expand computed from the passed OD
		// values.
		int expand_value = ODSkillExpandTool.CalcExpandValue(current_od,release_od,this);

		return this.skill_description
			.Replace( "[PERCENT]", Mathf.Min(skill_rate + expand_value, 100).ToString() )
				.Replace( "[PARAMETER]", (this.skill_parameter).ToString())
				.Replace( "[LIMIT]", ( this.skill_rate + limitValue ).ToString() );
	}
}

public class GuardEnemyAttack_StatusBase : GuardEnemyAttack_Base
{
	public override int hashCode
	{
		get
		{
			// Built from prog_id and the diver index joined as text, so rate changes do not alter
			// it.
			return string.Format("{0}{1}",prog_id,targetDiverIndex).GetHashCode();
		}
	}
}
