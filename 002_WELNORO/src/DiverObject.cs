/*
 * Holds one battle diver. Its element, type and base stats are read at construction, either from
 * saved server values or from master data plus promotions. It also holds the per-turn gem charges
 * for its main and sub element, its optional Skill with the face-icon gauge, and turn counters for
 * buff and poison. Base stats and image are kept apart from the current ones, so SetStatusWeak can
 * swap in another diver's master stats and face and SetStatusDefault can put them back. Most
 * methods skip the face icon when FaceIcon is null.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 戦闘中のダイバー1人分
/// 能力値 (虚弱で別のダイバーの姿になっている間はその能力), 宝石から溜めた攻撃 (チャージ),
/// スキル, 状態異常, バフ, 毒攻撃, 顔アイコンを持つ.
/// </summary>
public class DiverObject
{
	// パーティでの立場
	public enum TYPE
	{
		LEADER,
		MEMBER,
		FRIEND,
		GUEST,
	}

	// ダイバーのタイプ
	public enum DIVER_TYPE
	{
		NONE,
		BALANCE,
		ATTACK,
		HEAL,
		GUARD,
	}

	// 能力の種類
	public enum STATUS_TYPE
	{
		NONE,
		LIFE,
		ATTACK,
		HEAL,
	}

	// 主属性・副属性
	public enum ELEMENT_TYPE
	{
		MAIN,
		SUB,
		/// <summary>
		/// MAX is the count of element types and sizes chargePointTotalElement, with MAIN in slot 0
		/// and SUB in slot 1.
		/// </summary>
		MAX,
	}

	// 状態 (ACTIVE は NORMAL と同じ: 状態異常でない)
	public enum STATUS
	{
		NORMAL,
		/// <summary>
		/// ACTIVE shares NORMAL's value, so a diver set to ACTIVE compares equal to NORMAL in every
		/// status check.
		/// </summary>
		ACTIVE = NORMAL,
		LOCK,		// 魅了・催眠 (行動不能)
		WEAK,		// 虚弱 (別のダイバーの姿)
	}

	public int Index { get; private set; }
	public TYPE Type { get; private set; }
	public int DiverID { get; private set; }
	public int OverlapCount { get; private set; }
	public DIVER_TYPE DiverType { get; private set; }
	public ELEMENT Element { get; private set; }
	public ELEMENT ElementSub { get; private set; }

	// 能力値 (現在の姿)
	public int Hitpoint { get; private set; }
	public int AttackPower { get; private set; }
	public int Healpoint { get; set; }

	// オーバーダイブスキル
	public List<DiversData.JSON_OverDiveSkill> OverdiveSkill { get; private set; }
	public DiversData.JSON_CustomOverDiveSkill CustomOverdiveSkill { get; private set; }

	// 宝石から溜めた攻撃 (主属性・副属性) と, マルチ宝石のコンボ分
	public int ChargePoint;
	public int ChargePointSub;
	public int ChargePointCombo;
	public int ChargePointComboSub;
	// 選択中の宝石で溜まる見込みの攻撃
	public int ChargePointEstimate;
	// 属性ごとに1ターンに1度だけ計算する攻撃の合計
	private int[] chargePointTotalElement = new int[(int)ELEMENT_TYPE.MAX];

	// スキル (無ければ null)
	public Skill skill;
	// このターンにスキルを使った
	public bool currentTurnInSkillUsed;

	// 状態異常
	public STATUS Status = STATUS.NORMAL;
	public GameObject StatusEffect;

	// 攻撃バフ: 残りターンの間, 攻撃を buffAtkRate ％にして buffAtkDmg を足す
	public int buffAtkDmg;
	public int buffAtkRate = 100;
	public int buffTurnLeft;

	// 毒攻撃 (スキル): 残りターンの間, 敵に毒を与える
	public int poisonDmg;
	public int poisonRate;
	public int poisonTurnLeft;
	public string poisonTarget = string.Empty;

	// 顔アイコンと攻撃チャージ表示
	public FaceIconObject FaceIcon { get; private set; }
	public GameObject ChargeNumber { get; private set; }
	public GameObject ChargeNumberSub { get; private set; }

	// 元の姿の能力
	private int baseHitpoint;
	private int baseAttackPower;
	private int baseHealpoint;
	private int baseImageID;

	public DiverObject(int index, TYPE type, SaveData.DiverInfo info, FaceIconObject faceIcon, GameObject chargeNumber, GameObject chargeNumberSub)
	{
		Index = index;
		Type = type;
		DiverID = info.DiverID;
		OverlapCount = info.overlap_count;
		OverdiveSkill = info.overDiveSkill;
		CustomOverdiveSkill = info.customOverDiveSkill;
		FaceIcon = faceIcon;
		ChargeNumber = chargeNumber;
		ChargeNumberSub = chargeNumberSub;

		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[DiverID];
		Element = ElementUtil.Element(data.attribution);
		// A negative sub attribution in master data means no sub element.
		ElementSub = (data.attribution_sub >= 0) ? ElementUtil.Element(data.attribution_sub) : ELEMENT.NONE;
		// BALANCE is passed to the parser as the fallback type.
		DiverType = StringParser.String2DiverType(data.type_name, DIVER_TYPE.BALANCE);
		baseImageID = data.image_id;

		// 自分のダイバーはサーバーの能力値 (強化込み), フレンド等は基本値に強化を足す
		if (0 < info.hp || 0 < info.atk || 0 < info.heal)
		{
			// Any positive saved stat means the whole saved set is used; only when hp, atk and
			// heal are all 0 or less are master base values plus promotion counts used.
			baseHitpoint = info.hp;
			baseAttackPower = info.atk;
			baseHealpoint = info.heal;
		}
		else
		{
			baseHitpoint = data.base_life + info.diver_life_promote;
			baseAttackPower = data.base_attack + info.diver_attack_promote;
			baseHealpoint = data.base_heal + info.diver_heal_promote;
		}
		// Current stats start equal to the base ones.
		Hitpoint = baseHitpoint;
		AttackPower = baseAttackPower;
		Healpoint = baseHealpoint;

		if (FaceIcon != null)
		{
			// Gives the icon this diver's party position and shows the original face and elements.
			FaceIcon.Index = index;
			FaceIcon.SetFaceIcon(baseImageID, DiverID);
			FaceIcon.SetElements(Element, ElementSub);
		}
	}

	//--------------------
	// 属性とチャージ
	//--------------------
	public ELEMENT GetElement(ELEMENT_TYPE type)
	{
		// Any type other than MAIN gives the sub element.
		return (type == ELEMENT_TYPE.MAIN) ? Element : ElementSub;
	}

	public int GetChargePoint(ELEMENT_TYPE type)
	{
		return (type == ELEMENT_TYPE.MAIN) ? ChargePoint : ChargePointSub;
	}

	public void SetChargePoint(ELEMENT_TYPE type, int point)
	{
		if (type == ELEMENT_TYPE.MAIN)
		{
			ChargePoint = point;
		}
		else
		{
			ChargePointSub = point;
		}
	}

	public int GetChargePointTotalElement(ELEMENT_TYPE type)
	{
		return chargePointTotalElement[(int)type];
	}

	public void SetChargePointTotalElement(ELEMENT_TYPE type, int point)
	{
		chargePointTotalElement[(int)type] = point;
	}

	// ターンのチャージを空にする
	public void ClearChargePoint()
	{
		ChargePoint = 0;
		ChargePointSub = 0;
		ChargePointCombo = 0;
		ChargePointComboSub = 0;
		// The per-element totals are cleared too, ready for the next turn.
		for (int i = 0; i < chargePointTotalElement.Length; i++)
		{
			chargePointTotalElement[i] = 0;
		}
	}

	// スキルで宝石を消した時の攻撃の割合
	public float AttackPowerSkillRate
	{
		// 0 when the diver has no skill.
		get { return (skill != null) ? skill.AttackRate() : 0f; }
	}

	//--------------------
	// スキル
	//--------------------
	public void AddSkillGauge(int num)
	{
		if (skill == null)
		{
			return;
		}
		// Clamped to 0..SkillGaugeMax: 8 of 10 plus 5 gives 10, and DecSkillGauge(3) at 1 gives 0.
		// The icon count is redrawn after each change.
		skill.SkillGauge = Mathf.Clamp(skill.SkillGauge + num, 0, skill.SkillGaugeMax);
		dispSkillGauge();
	}

	public void DecSkillGauge(int num)
	{
		AddSkillGauge(-num);
	}

	private void dispSkillGauge()
	{
		if (FaceIcon != null && skill != null)
		{
			FaceIcon.SetSkillChargeCount(skill.SkillGauge, skill.SkillGaugeMax);
		}
	}

	// スキルの進行
	public Skill.RESULT UpdateSkill()
	{
		// Without a skill it reports END_DO_NOTHING.
		return (skill != null) ? skill.Update() : Skill.RESULT.END_DO_NOTHING;
	}

	// スキルで宝石を消す
	public void UpdateSkillField()
	{
		if (skill != null)
		{
			skill.UpdateField();
		}
	}

	//--------------------
	// 状態異常
	//--------------------
	// 虚弱: 指定したダイバーの姿と能力になる
	public void SetStatusWeak(int imageID, int diverID)
	{
		// Uses diverID's master base stats with no promotions, and imageID sets the face apart
		// from diverID. Status is left as the caller set it, and the base values stay untouched
		// for SetStatusDefault.
		DiversData.DiverData data = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets[diverID];
		Hitpoint = data.base_life;
		AttackPower = data.base_attack;
		Healpoint = data.base_heal;
		if (FaceIcon != null)
		{
			FaceIcon.SetFaceIcon(imageID, diverID);
		}
	}

	// 元の姿と能力に戻す
	public void SetStatusDefault()
	{
		// Also resets Status to NORMAL, so this both ends the status and restores the stats.
		Status = STATUS.NORMAL;
		Hitpoint = baseHitpoint;
		AttackPower = baseAttackPower;
		Healpoint = baseHealpoint;
		if (FaceIcon != null)
		{
			FaceIcon.SetFaceIcon(baseImageID, DiverID);
		}
	}

	// 状態異常が解けた演出
	public void SetStatusClearEffect()
	{
		// Loads the prefab on every call and adds it under the face icon object.
		GameObject pf = Resources.Load("INGame/FX_Status_Clear") as GameObject;
		NGUITools.AddChild(GetFaceIconObject(), pf);
	}

	//--------------------
	// バフ表示
	//--------------------
	public void SetBuffMsg(int turn, bool start)
	{
		GameObject icon = GetFaceIconObject();
		// The turn count is written before the node is shown; the "start" trigger plays only when
		// start is true, so later updates redraw the count without replaying.
		MenuUtil.LabelText(icon, "pos_scl/buff/turn_label", turn.ToString(), false);
		Transform buff = icon.transform.Find("pos_scl/buff");
		if (buff != null)
		{
			buff.gameObject.SetActive(true);
			if (start)
			{
				MenuUtil.SetTrigger(buff.gameObject, null, "start");
			}
		}
	}

	public void HideBuffMsg()
	{
		Transform buff = GetFaceIconObject().transform.Find("pos_scl/buff");
		if (buff != null)
		{
			buff.gameObject.SetActive(false);
		}
	}

	//--------------------
	// 顔アイコン
	//--------------------
	public GameObject GetFaceIconObject()
	{
		// Uses FaceIcon directly, so this, GetFacePosition and the buff methods need a face icon.
		return FaceIcon.gameObject;
	}

	public Vector3 GetFacePosition()
	{
		return FaceIcon.transform.position;
	}
}
