using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// リーダースキル: 繋げ方でコンボボーナス. A leader skill that, when the deleted gems of a turn
/// meet its shape, adds a bonus combo worth the skill's rate to the turn's combos (and shows the
/// combo cut-in).
/// </summary>
public abstract class ComboRate : LeaderSkill
{
	/// <summary>
	/// 宝石を消し終わった時. 形を満たしていればボーナスコンボを加える.
	/// </summary>
	public abstract void Combo();

	/// <summary>
	/// 繋げている途中（予測表示用）.
	/// </summary>
	public abstract void ComboCheck();

	/// <summary>
	/// 何も繋げていない時.
	/// </summary>
	public virtual void ResetComboCheck()
	{
	}

	/// <summary>
	/// このターンに消した宝石が condition を満たしたら, data.rate の倍率分のボーナスコンボを加える.
	/// 倍率はマルチ宝石の強化値に直して加える（例: rate 0.2, コンボ倍率 0.1 なら強化値 2）.
	/// </summary>
	protected void FieldCombo(SkillData data, Func<List<BlockObject>, bool> condition)
	{
		GameFieldObject field = SingletonMonoBehaviour<GameSystem>.Instance.field;
		if (!condition(field.selectedBlocks))
		{
			return;
		}
		float comboRate = SingletonMonoBehaviour<RootController>.Instance.gameSystemData.AttackData.dmgRateCombo;
		ComboInfo bonus = new ComboInfo();
		bonus.element = ELEMENT.MULTI;
		bonus.multi_level = comboRate > 0f ? Mathf.Max(1, Mathf.RoundToInt(data.rate / comboRate)) : 1;
		field.ComboCtx.ComboInfoList.Add(bonus);
		SingletonMonoBehaviour<GameFieldCutInManager>.Instance.StartComboCutIn(1f + bonus.multi_level * comboRate);
	}
}
