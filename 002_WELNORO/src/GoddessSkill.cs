/*
 * Holds the run-time state of the goddess chosen in SaveData for one battle: which skill it has,
 * the per-kind behaviour object, the started and one-shot flags, and the targeted enemy indices.
 * Create reads the goddess data once to pick the skill and build the behaviour. The battle then
 * queries which phase fires the skill and calls ActivateDiverAfter or ActivateEnemyAfter. Write
 * and Restore move the started flag, one-shot flag and target list to and from PlayData for a
 * suspended game.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 女神のスキル
/// 18コンボで呼んだ女神が場にいる間の効果 (攻撃の倍率), 発動のタイミング, 声, 中断データを持つ.
/// スキルの種類ごとの振る舞い (ダメージカット等) は ToBehave で取り出す.
/// </summary>
public class GoddessSkill
{
	// 女神スキルの種類
	public enum SKILL
	{
		NONE,			// 女神の加護 (攻撃の倍率のみ)
		DAMAGE_CUT,		// ダメージカット
		ADD_ATTACK,		// 追撃
		SCORE_UP,		// スコアアップ (1度だけ発動)
	}

	public SKILL Skill { get; private set; }

	// 女神を呼べる (女神を設定している)
	public bool SkillActive { get; private set; }

	// このターンにスキルを発動した
	public bool skillActivateOneTurn;

	private int goddessID;
	private bool skillStarted;
	private bool skillOneShot;
	private List<int> targetIndex = new List<int>();

	// 種類ごとの振る舞い (無ければ null)
	private object behave;

	public static GoddessSkill Create()
	{
		GoddessSkill skill = new GoddessSkill();
		skill.goddessID = SaveData.Data.setGoddess;
		// Goddess id 0 means none is set.
		skill.SkillActive = (skill.goddessID != 0);
		skill.Skill = SKILL.NONE;
		GoddessesData.GoddessData d = skill.data;
		// With no data for the id, Skill stays NONE and behave stays null.
		if (d != null)
		{
			skill.Skill = (SKILL)d.skill;
			switch (skill.Skill)
			{
				// Skill becomes DAMAGE_CUT only on this path, so behave is always a DamageCut when
				// Skill is DAMAGE_CUT.
				case SKILL.DAMAGE_CUT:	skill.behave = new DamageCut(d.skill_rate); break;
				case SKILL.ADD_ATTACK:	skill.behave = new AddAttack(GameFieldObject.GetNowSetGoddessElement(), d.skill_point); break;
				case SKILL.SCORE_UP:	skill.behave = new DreamMastersScoreUp(d.skill_rate); break;
			}
		}
		return skill;
	}

	private GoddessesData.GoddessData data
	{
		get
		{
			Dictionary<int, GoddessesData.GoddessData> sets = SingletonMonoBehaviour<RootController>.Instance.goddessData.GoddessDataSets;
			// Looked up on each use, so it returns null for an id that has no entry.
			return sets.ContainsKey(goddessID) ? sets[goddessID] : null;
		}
	}

	public T ToBehave<T>() where T : class
	{
		// Returns null when behave is null or of another type.
		return behave as T;
	}

	//--------------------
	// 効果
	//--------------------
	// 女神が場にいる間の攻撃の倍率
	public float GetRate()
	{
		GameFieldGoddessManager manager = SingletonMonoBehaviour<GameFieldGoddessManager>.Instance;
		if (!manager.InGameGoddess())
		{
			return 1.0f;
		}
		// The manager's factor is read on a base of 10000. Example: a result of 15000 gives a rate
		// of 1.5.
		return manager.GetEighteenPowerUpDamage(10000) / 10000f;
	}

	// 女神の攻撃の属性と攻撃力 (追撃のほかは攻撃しない)
	public ELEMENT GetAttackElement()
	{
		AddAttack add = ToBehave<AddAttack>();
		return (add != null) ? add.GetAttackElement() : ELEMENT.NONE;
	}

	public int GetAttackPoint()
	{
		AddAttack add = ToBehave<AddAttack>();
		return (add != null) ? add.GetAttackPoint() : 0;
	}

	//--------------------
	// 発動の状態
	//--------------------
	public bool IsSkillStarted()
	{
		return skillStarted;
	}

	public void SetSkillStart(bool start)
	{
		skillStarted = start;
		// Stopping the skill also drops the targets.
		if (!start)
		{
			targetIndex.Clear();
		}
	}

	// 1度だけ発動するスキル
	public bool IsSkillOneShot()
	{
		return skillOneShot;
	}

	// ダイバーの攻撃の後 / 敵の攻撃の後に発動するスキル (女神の残りターンもここで減る).
	// ダメージカットは敵の攻撃の後, ほかはダイバーの攻撃の後.
	public bool IsSkillDiverAfter()
	{
		// This and IsSkillEnemyAfter are exact opposites, so every skill fires in exactly one of
		// the two phases.
		return Skill != SKILL.DAMAGE_CUT;
	}

	public bool IsSkillEnemyAfter()
	{
		return Skill == SKILL.DAMAGE_CUT;
	}

	// ダイバーの状態を変えるスキル
	public bool IsSkillDiverStatus()
	{
		return false;
	}

	// 生きている敵がいる時だけ発動する
	public bool IsCheckEnemyAlive()
	{
		return SingletonMonoBehaviour<GameSystem>.Instance.enemy_manager.GetEnemyAliveList().Count > 0;
	}

	// 狙っていた敵が倒れた
	public void EnemyDead(int index)
	{
		targetIndex.Remove(index);
	}

	// 女神が帰った
	public void InActivate()
	{
		skillStarted = false;
		skillActivateOneTurn = false;
		targetIndex.Clear();
	}

	// カットイン
	public void CutIn_Attack()
	{
		GoddessesData.GoddessData d = data;
		prd_Skill_CutIn cutin = Object.FindObjectOfType<prd_Skill_CutIn>();
		if (cutin != null && d != null)
		{
			Texture face = Resources.Load(string.Format("goddess_{0:D4}", d.image_id)) as Texture;
			cutin.StartGoddessSkillCutIn(face, d.god_name);
		}
	}

	// 追撃はダイバーの攻撃の後に女神の攻撃を要求し, スコアアップは1度発動したら続く
	public void ActivateDiverAfter()
	{
		// skillOneShot is set true only for SCORE_UP and is reset to false for every other skill.
		skillStarted = true;
		skillOneShot = (Skill == SKILL.SCORE_UP);
		if (Skill == SKILL.ADD_ATTACK)
		{
			SingletonMonoBehaviour<GameFieldGoddessManager>.Instance.AdditionalAttackReq();
		}
	}

	// ダメージカットは敵の攻撃の後にバリアを張り直す
	public void ActivateEnemyAfter()
	{
		skillStarted = true;
		NotCutinTurnActivate();
	}

	public void NotCutinTurnActivate()
	{
		if (Skill == SKILL.DAMAGE_CUT)
		{
			// Non-null here, because Create builds a DamageCut whenever Skill is DAMAGE_CUT.
			ToBehave<DamageCut>().BarrierEffect();
		}
	}

	//--------------------
	// 声
	//--------------------
	public void SetupVoice()
	{
		GoddessesData.GoddessData d = data;
		if (d == null)
		{
			return;
		}
		SoundManager sound = SingletonMonoBehaviour<SoundManager>.Instance;
		// 呼び出し・戦闘の声は3つのうちから1つ
		sound.LoadVoice(goddessID, "voice_18", d.voice_18[Random.Range(0, d.voice_18.Length)]);
		sound.LoadVoice(goddessID, "voice_18_extend", d.voice_18_extend);
		sound.LoadVoice(goddessID, "voice_18_battle", d.voice_18_battle[Random.Range(0, d.voice_18_battle.Length)]);
		sound.LoadVoice(goddessID, "voice_18_bye", d.voice_18_bye);
	}

	public void PlayVoiceStart()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(goddessID, "voice_18");
	}

	public void PlayVoiceExtend()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(goddessID, "voice_18_extend");
	}

	public void PlayVoiceBattle()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(goddessID, "voice_18_battle");
	}

	public void PlayVoiceBye()
	{
		SingletonMonoBehaviour<SoundManager>.Instance.PlayVoice(goddessID, "voice_18_bye");
	}

	//--------------------
	// 中断と再開
	//--------------------
	public void Write(PlayData._GODDESS_INFO info)
	{
		info.skillStarted = skillStarted;
		info.skillOneShot = skillOneShot;
		// A copy, so later changes to targetIndex do not alter the saved info.
		info.targetIndex = new List<int>(targetIndex);
	}

	public void Restore(PlayData._GODDESS_INFO info)
	{
		skillStarted = info.skillStarted;
		skillOneShot = info.skillOneShot;
		// Saved info with no list restores as an empty one.
		targetIndex = (info.targetIndex != null) ? new List<int>(info.targetIndex) : new List<int>();
	}
}
