/*
 * Computes the bonus an over-dive skill gains from how far a diver's current count exceeds the
 * count recorded when that skill was released. Entry points read both counts from different diver
 * representations: the in-field DiverObject, also reachable by index through
 * GameFieldDiverManager, saved DiverInfo, and DiverData. All of them pass the counts to
 * CalcExpandValue, which applies the skill's CONST and LIMIT parameters.
 */
using UnityEngine;
using static DiversData;

public class ODSkillExpandTool
{
    /// <summary>
    ///     根据角色信息计算角色的OD技能威力加成
    /// </summary>
    public static int GetExpandValueByDiverObject( DiverObject diver, OverDiveSkillData odskill )
    {
        if( diver == null || odskill == null )
        {
            return 0;
        }

        int current_od = diver.OverlapCount;
        int release_od = 0;
        
        if( diver.OverdiveSkill != null )
        {
            // Scans from the end and stops at the first released entry with a matching skill_id,
            // so the last match in the list wins. With no match, release_od stays 0 and the whole
            // current count feeds the bonus.
            for( int i = diver.OverdiveSkill.Count - 1; i >= 0; i -- )
            {
                DiversData.JSON_OverDiveSkill skill = diver.OverdiveSkill[i];
                if( skill.skill_released && odskill.id == skill.skill_id )
                {
                    release_od = skill.release_od;
                    break;
                }
            }
        }

        int value = CalcExpandValue( current_od, release_od, odskill );
        return value;
    }



    /// <summary>
    ///     根据角色的位置加成OD技能威力
    /// </summary>
    public static int GetExpandValueByDiverObjectIndex( int diverIndex, OverDiveSkillData odskill )
    {
        // Also yields 0 when the field manager singleton does not exist, as well as when the index
        // finds no diver.
        if( odskill == null || SingletonMonoBehaviour<GameFieldDiverManager>.Instance == null )
            return 0;

        var diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
        var diver = diver_manager.Diver( diverIndex );
        if( diver == null )
            return 0;

        return GetExpandValueByDiverObject( diver, odskill );
    }



    /// <summary>
    ///     根据角色信息计算角色的OD技能威力加成
    /// </summary>
    public static int GetExpandValueByDiverInfo( SaveData.DiverInfo diver, OverDiveSkillData odskill )
    {
        if( diver == null || odskill == null )
        {
            return 0;
        }

        // Saved data supplies the current count as overlap_count; the release count comes from the
        // same backward scan in GetODSkill_ReleaseOD.
        int current_od = diver.overlap_count;
        int release_od = GetODSkill_ReleaseOD( diver, odskill );
        int value = CalcExpandValue( current_od, release_od, odskill );
        return value;
    }



    public static int GetODSkill_ReleaseOD( SaveData.DiverInfo diver, OverDiveSkillData odskill )
    {
        if( diver == null || odskill == null )
        {
            return 0;
        }

        int release_od = 0;

        if( diver.overDiveSkill != null )
        {
            for( int i = diver.overDiveSkill.Count - 1; i >= 0; i--)
            {
                DiversData.JSON_OverDiveSkill skill = diver.overDiveSkill[ i ];
                if( skill.skill_released && odskill.id == skill.skill_id )
                {
                    release_od = skill.release_od;
                    break;
                }
            }
        }

        return release_od;
    }



    /// <summary>
    ///     计算OD技能的威力加成
    /// </summary>
    public static int CalcExpandValueFormDiverData( DiversData.DiverData diver, OverDiveSkillData odskill )
    {
        int current_od = 0;
        int release_od = 0;
        int expand = 0;

        // A null diver is not rejected here: both counts stay 0 and CalcExpandValue still runs.
        if( diver != null )
        {
            // For this representation the current count is custom_od_skill_release_count.
            current_od = diver.custom_od_skill_release_count;
            if( diver.overdiveSkill != null )
            {
                for( var i = diver.overdiveSkill.Count - 1; i >= 0; --i )
                {
                    var skill = diver.overdiveSkill[ i ];
                    if( skill.skill_released && odskill.id == skill.skill_id )
                    {
                        release_od = skill.release_od;
                        break;
                    }
                }
            }
        }

        expand = CalcExpandValue( current_od, release_od, odskill );
        return expand;
    }



    /// <summary>
    ///     计算OD技能威力
    /// </summary>
    public static int CalcExpandValue( int current_od, int release_od, OverDiveSkillData odskill )
    {
        int expand = 0;
        float convert = 0f;
        int limit = 0;

        // TryParse leaves its output at 0 on a missing or unparsable value. A missing CONST
        // therefore makes the bonus 0, and a missing LIMIT caps any positive bonus at 0.
        if( odskill.skill_params.ContainsKey( "CONST" ) )
            float.TryParse( odskill.skill_params[ "CONST" ], out convert );

        if( odskill.skill_params.ContainsKey( "LIMIT" ) )
            int.TryParse( odskill.skill_params[ "LIMIT" ], out limit );

        // Example: CONST 1.5, current 5, release 2 gives floor(1.5 × 3) = 4; with LIMIT 3 the
        // result is 3. When current does not exceed release the bonus stays 0.
        if( current_od > release_od )
        {
            expand = Mathf.FloorToInt( convert * (current_od - release_od) );
        }
        
        // The cap applies only from above, so a negative result from a negative CONST, or a
        // negative LIMIT, passes through unchanged.
        expand = expand > limit ? limit : expand;

        return expand;
    }
}
