/*
 * Base for over-dive skills that reduce damage to one diver, optionally only for one element.
 * Invoke(int) reads its argument as an ELEMENT and, if a rate roll passes, returns the reduction
 * amount. Overlap merges stacked copies. ToString fills the description placeholders using the
 * bonus looked up for targetDiverIndex.
 */
using UnityEngine;

// 属性耐性OD技能


// ダメージを軽減するスキル基本クラス
public class DamageMitigate_Base : OverDiveSkillData, IOverDiveSkillForDiver
{
    public int targetDiverIndex { get; set; }   // 应用对象：潜降员index

    /// <summary>
    /// NONE, returned here, makes Invoke(int) match every element; an override can restrict the
    /// reduction to one element.
    /// </summary>
    public virtual ELEMENT element { get { return ELEMENT.NONE; } }

    // 上書き
    public override void Overlap( OverDiveSkillData overlap )
    {
        // Only the parameter stacks; this instance keeps its own rate and bonus.
        skill_parameter += overlap.skill_parameter;
    }



    // 複製
    public override OverDiveSkillData Clone( int diverIndex )
    {
        var r = base.Clone( diverIndex ) as DamageMitigate_Base;
        r.targetDiverIndex = diverIndex;
        return r;
    }



    public override int hashCode
    {
        // Skills that share prog_id, skill_rate and element get the same value whatever their
        // skill_parameter.
        get { return ( prog_id.GetHashCode()
                    + skill_rate.GetHashCode()
                    + element.GetHashCode() ).GetHashCode(); }
    }



    public override void Invoke()
    {
        // no impl
    }



    public override int Invoke( int param )
    {
        var elem = (ELEMENT)param;
        var reduce = 0;

        if( element == ELEMENT.NONE || elem == element )
        {
            // Integer Range excludes 100, giving 0..99, so skill_rate 30 passes on 30 of 100
            // values and a rate of 100 or more always passes.
            var chance = UnityEngine.Random.Range( 0, 100 );
            if( chance < skill_rate )
            {
                reduce = skill_parameter + skill_expand;
            }
        }

        return reduce;
    }



    public override string ToString()
    {
        int limit = 0;
        if( skill_params.ContainsKey( "LIMIT" ) )
            int.TryParse( skill_params[ "LIMIT" ], out limit );
        int expand = this.skill_expand;
        // While no bonus is stored, it is computed from the target diver's current state for
        // display.
        if( expand == 0 )
            expand = ODSkillExpandTool.GetExpandValueByDiverObjectIndex( this.targetDiverIndex, this );

        return skill_description.Replace( "[PERCENT]", Mathf.Min( this.skill_rate, 100 ).ToString() )
                            .Replace( "[PARAMETER]", ( this.skill_parameter + expand ).ToString() )
                            .Replace( "[LIMIT]", ( this.skill_parameter + limit ).ToString() );
    }
}
