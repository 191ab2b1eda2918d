/*
 * Applies a charm status to divers, giving the shared status-change base its charm prefabs and
 * start sound. CountdownStatus writes the remaining turn count into the diver's status effect
 * label.
 */
using UnityEngine;


public class EnemyAttackCharm : EnemyAttackDiverStatusChange
{
	public EnemyAttackCharm ()
	{
        pfEffectGen = Resources.Load("INGame/FX_DM_Charm") as GameObject;
        pfEffect = Resources.Load("INGame/FX_Status_Charm_01") as GameObject;
        applySEName = "charm_start";
	}

    protected override EnemyAttackManager.ATTACK_TYPE attackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.CHARM; }
    }

	
	~EnemyAttackCharm ()
	{
	}

	protected override void CountdownStatus(EnemyAttackDiverStatusChange.BadStatusInfo info)
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;
		DiverObject diver = diver_manager.Diver (info.diver_index);
		
		// The label is updated only when the diver has a status effect object.
		if (diver.StatusEffect != null) {
			MenuUtil.LabelText (diver.StatusEffect, "03_chain/count_label", info.count.ToString (), false);
		}
	}
}
