/*
 * At game start, with chance skill_rate out of 100, raises every diver's skill gauge by
 * skill_parameter + skill_expand, with a charge effect and a sound per diver. Invoke does not
 * change the gauges itself. It queues one GameStart effect per diver, then one 2-second wait, on
 * the over-dive skill manager. ToString fills the description placeholders the same way as the
 * damage-mitigation skill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// ゲーム開始時、潜降員全体がスキルゲージを上げるOD技能
public class DiverSkillCharge_All : DiverSkillCharge_Base , IOverDiveSkillForDiver
{
    protected bool once = false;
    public int targetDiverIndex { get; set; }   // 对象：潜降员index，本身没有对象

    public override OverDiveSkillData Clone( int diverIndex )
    {
        var r = base.Clone( diverIndex ) as DiverSkillCharge_All;
        r.targetDiverIndex = diverIndex;
        return r;
    }

    public override void Invoke()
    {
        var rand = UnityEngine.Random.Range(0, 100);
        // Nothing is registered when the roll fails, including the wait.
        if (rand < this.skill_rate)
        {
            List<DiverObject> divers = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.GetDivers();
            foreach (DiverObject diver in divers)
            {
                // Calling InvokeEffect here only builds the iterator; the gauge increase, icon
                // effect and sound happen only when whoever holds it iterates it.
                var od_skill_effect = new OverDiveSkillEffectData(OverDiveSkillTiming.GameStart, this.InvokeEffect(diver), -1);
                od_skill_effect.sort = 5;
                SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(od_skill_effect);
            }

            // A single wait follows all the per-diver entries rather than one per diver.
            var od_skill_effect_wait = OverDiveSkillEffectData.Wait(OverDiveSkillTiming.GameStart, 2.0f, 6);
            SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.RegisterOverDiveSkillEffect(od_skill_effect_wait);

        }
    }

    IEnumerator InvokeEffect( DiverObject diver )
    {
        diver.AddSkillGauge(skill_parameter + skill_expand);
        NGUITools.AddChild(diver.GetFaceIconObject(), effectChargeUp);
        SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("goddess_charge");

        // The lone yield means the whole effect completes within its first step.
        yield return null;
    }

    public override string ToString()
    {
        int limit = 0;
        if( skill_params.ContainsKey( "LIMIT" ) )
            int.TryParse( skill_params[ "LIMIT" ], out limit );
        int expand = this.skill_expand;
        if( expand == 0 )
            expand = ODSkillExpandTool.GetExpandValueByDiverObjectIndex( this.targetDiverIndex, this );

        return skill_description.Replace( "[PERCENT]",  Mathf.Min( this.skill_rate, 100 ).ToString() )
                            .Replace( "[PARAMETER]", ( this.skill_parameter + expand ).ToString() )
                            .Replace( "[LIMIT]", ( this.skill_parameter + limit ).ToString() );
    }
}
