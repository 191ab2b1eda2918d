/*
 * Sleep status for divers. It supplies its apply effect, status effect and start sound to the
 * shared base class, and its CountdownStatus override shows each diver's remaining turns on a
 * label under the diver's status effect.
 */
using UnityEngine;

/// <summary>
/// 催眠: ダイバーを指定ターン眠らせる (行動不能). 仕組みは魅了と同じ.
/// </summary>
public class EnemyAttackHypnosis : EnemyAttackDiverStatusChange
{
	public EnemyAttackHypnosis()
	{
		pfEffectGen = Resources.Load("INGame/FX_DM_Hypnosis") as GameObject;
		pfEffect = Resources.Load("INGame/FX_Status_Hypnosis_01") as GameObject;
		applySEName = "hypnosis_start";
	}

	protected override EnemyAttackManager.ATTACK_TYPE attackType
	{
		get { return EnemyAttackManager.ATTACK_TYPE.HYPNOSIS; }
	}

	~EnemyAttackHypnosis()
	{
	}

	// 残りターンを状態異常エフェクトに表示
	protected override void CountdownStatus(EnemyAttackDiverStatusChange.BadStatusInfo info)
	{
		DiverObject diver = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager.Diver(info.diver_index);
		// A diver without a status effect shows no number.
		if (diver.StatusEffect != null)
		{
			MenuUtil.LabelText(diver.StatusEffect, "03_chain/count_label", info.count.ToString(), false);
		}
	}
}
