/*
 * Builds leader and friend skills from the skill table and keeps them in the static Skills list.
 * Battle code then asks any loaded skill for the ones of a given class or interface through
 * Invoke, InvokeGetRate or ToBehave. Load picks the subclass from prog_id, copies the table values
 * into skillData and appends the skill, so the list grows with each successful Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// リーダースキル・フレンドスキル
/// ステージ開始時にリーダー (index 0) とフレンドのスキルを Skills に読み込み,
/// 戦闘の各所から種類 (クラス・インターフェース) を指定して呼び出す.
/// </summary>
public class LeaderSkill
{
	// スキルの種類 (スキルデータの prog_id)
	public enum LeaderSkillType
	{
		NONE,
		ELEMENT_ALL,			// 4属性以上のパーティで能力アップ
		ELEMENT_N,				// 属性の攻撃アップ
		BOOST_N,				// 属性の攻撃・HPアップ
		ELEMENT_ATK_HEAL,		// 属性の攻撃・回復アップ
		ELEMENT_LIFE_HEAL,		// 属性のHP・回復アップ
		HEAL_N,					// 属性の回復アップ
		LIFE_N,					// 属性のHPアップ
		ELEMENT2_ATK_N,			// 2属性の攻撃アップ
		ELEMENT2_HEAL_N,		// 2属性の回復アップ
		ELEMENT2_LIFE_N,		// 2属性のHPアップ
		ELEMENT2_ATK_LIFE_N,	// 2属性の攻撃・HPアップ
		ELEMENT2_ATK_HEAL_N,	// 2属性の攻撃・回復アップ
		ELEMENT2_HEAL_LIFE_N,	// 2属性の回復・HPアップ
		ELEMENT2_DMG_N,			// 2属性のダメージ軽減
		GUARD_N,				// 属性のダメージ軽減
		TYPE_ATK_N,				// タイプの攻撃アップ
		TYPE_HEAL_N,			// タイプの回復アップ
		TYPE_LIFE_N,			// タイプのHPアップ
		BERSERK_TYPE,			// タイプの攻撃アップ (狂戦士)
	}

	// 読み込んだスキルのデータ
	public class SkillData
	{
		public LeaderSkillType type = LeaderSkillType.NONE;
		public int index;						// 0: リーダー, 1: フレンド
		public float rate;
		public int num;
		public float greater_rate;
		public float less_rate;
		public List<ELEMENT> elems = new List<ELEMENT>();
		public List<DiverObject.DIVER_TYPE> types = new List<DiverObject.DIVER_TYPE>();
		public List<Dictionary<string, string>> genericParamDic = new List<Dictionary<string, string>>();
	}

	// 読み込まれているスキル
	public static List<LeaderSkill> Skills = new List<LeaderSkill>();

	// スキル発動演出のルート
	public static GameObject l_skill_root;

	public SkillData skillData = new SkillData();

	// スキルを持つダイバーの属性とタイプ (「自分の属性」指定に使う)
	protected ELEMENT triggerElement = ELEMENT.NONE;
	protected DiverObject.DIVER_TYPE triggerDiverType = DiverObject.DIVER_TYPE.NONE;

	/// <summary>
	/// スキルを読み込んで Skills に加える. skillID 0 (スキル無し) や知らない種類は null.
	/// </summary>
	public static LeaderSkill Load(int skillID, int index, ELEMENT element, DiverObject.DIVER_TYPE diverType)
	{
		Dictionary<int, SkillsData.LeaderSkillData> sets = SingletonMonoBehaviour<RootController>.Instance.skillData.LeaderSkillSets;
		// ID 0 means no skill, and an ID missing from the table is treated the same way: null is
		// returned and nothing is added.
		if (skillID == 0 || !sets.ContainsKey(skillID))
		{
			return null;
		}
		SkillsData.LeaderSkillData data = sets[skillID];

		LeaderSkillType type = LeaderSkillType.NONE;
		LeaderSkill skill = null;
		// prog_id is first matched, case-sensitively, against the enum names and mapped through
		// create. Otherwise it is taken as the name of a LeaderSkill subclass, and in that case
		// skillData.type stays NONE.
		if (data.prog_id != null && Enum.IsDefined(typeof(LeaderSkillType), data.prog_id))
		{
			type = (LeaderSkillType)Enum.Parse(typeof(LeaderSkillType), data.prog_id);
			skill = create(type);
		}
		else if (data.prog_id != null)
		{
			// 種類ごとのクラス名 (Beast, Offensive, ...)
			Type t = Type.GetType(data.prog_id);
			if (t != null && typeof(LeaderSkill).IsAssignableFrom(t) && !t.IsAbstract)
			{
				skill = Activator.CreateInstance(t) as LeaderSkill;
			}
		}
		if (skill == null)
		{
			Debug.LogWarning("LeaderSkill: unknown skill " + data.prog_id);
			return null;
		}

		skill.triggerElement = element;
		skill.triggerDiverType = diverType;
		SkillData sd = skill.skillData;
		sd.type = type;
		sd.index = index;
		sd.rate = data.rate;
		sd.num = data.num;
		sd.greater_rate = data.greater_rate;
		sd.less_rate = data.less_rate;
		sd.genericParamDic = data.genericParamDic;
		// colors には属性名かダイバータイプ名が並ぶ
		foreach (string color in data.colors)
		{
			if (string.IsNullOrEmpty(color))
			{
				continue;
			}
			// Each name that parses as a diver type goes to types. Every other non-empty name goes
			// to elems, with the owner's element passed as the second argument.
			DiverObject.DIVER_TYPE dt = StringParser.String2DiverType(color, DiverObject.DIVER_TYPE.NONE);
			if (dt != DiverObject.DIVER_TYPE.NONE)
			{
				sd.types.Add(dt);
			}
			else
			{
				sd.elems.Add(StringParser.String2Element(color, element));
			}
		}
		// 1つも無い時は全属性
		if (sd.elems.Count == 0)
		{
			sd.elems.Add(ELEMENT.ANY);
		}

		// The skill is added before CallOnLoad, so an override already finds itself in Skills.
		Skills.Add(skill);
		skill.CallOnLoad(index);
		return skill;
	}

	private static LeaderSkill create(LeaderSkillType type)
	{
		switch (type)
		{
			case LeaderSkillType.GUARD_N:
			case LeaderSkillType.ELEMENT2_DMG_N:
				return new DamageGuard();
			case LeaderSkillType.TYPE_ATK_N:
			case LeaderSkillType.TYPE_HEAL_N:
			case LeaderSkillType.TYPE_LIFE_N:
			case LeaderSkillType.BERSERK_TYPE:
				return new TypeRate();
			case LeaderSkillType.NONE:
				return null;
		}
		// Every enum value not listed above, such as ELEMENT_ALL or BOOST_N, becomes an
		// ElementRate.
		return new ElementRate();
	}

	// 読み込み直後 (パーティが揃ってから) の処理
	protected virtual void CallOnLoad(int index)
	{
	}

	/// <summary>
	/// T の振る舞いを持つスキルすべてに action を行う
	/// </summary>
	public void Invoke<T>(Action<T> action) where T : class
	{
		foreach (T skill in ToBehave<T>())
		{
			action(skill);
		}
	}

	/// <summary>
	/// T の振る舞いを持つスキルの倍率を掛け合わせる (無ければ 1.0)
	/// </summary>
	public float InvokeGetRate<T>(Func<T, float> getRate) where T : class
	{
		float rate = 1.0f;
		foreach (T skill in ToBehave<T>())
		{
			// Rates multiply: skills returning 1.5 and 2.0 give 3.0.
			rate *= getRate(skill);
		}
		return rate;
	}

	/// <summary>
	/// T の振る舞いを持つスキル
	/// </summary>
	public List<T> ToBehave<T>() where T : class
	{
		// OfType matches by runtime type, so an interface works as T. Results keep load order, and
		// the same static list is used whichever instance this is called on.
		return Skills.OfType<T>().ToList();
	}
}
