/*
 * Gives one diver extra skill gauge. Invoke rolls 0–99 against skill_rate and acts only while the
 * displayed enemy wave count is above zero. On success it adds skill_parameter to the diver at
 * targetDiverIndex, shows effectChargeUp on that diver's face icon and plays a sound.
 */
using UnityEngine;

public class DiverSkillCharge_Single : DiverSkillCharge_Base
	, IOverDiveSkillForDiver
{
    public int targetDiverIndex { get; set; }

    public override OverDiveSkillData Clone( int diverIndex )
    {
        DiverSkillCharge_Single clone = base.Clone( diverIndex ) as DiverSkillCharge_Single;
        // The copy is bound to the diver index it was cloned for.
        clone.targetDiverIndex = diverIndex;
        return clone;
    }

    /// <summary>手順：内容を発動させる。</summary>
    public override void Invoke()
	{
		int rand = Random.Range( 0, 100 );
		if( rand < this.skill_rate
			&& ( 0 < SingletonMonoBehaviour<EnemyManager>.Instance.EnemyWaveCountDisp ) )
		{
			DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver( this.targetDiverIndex );
			diver.AddSkillGauge( this.skill_parameter );
            GameObject iconParent = diver.GetFaceIconObject();
            NGUITools.AddChild(iconParent, this.effectChargeUp);
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE( "goddess_charge" );
		}
	}
}
