/*
 * Sets up the party for a battle from the saved formation slots plus the friend or guest. Each
 * diver is bound to its face icon, charge number displays and active skill, in that slot order.
 * The leader and friend skills are then loaded, and party HP and healing are computed with HP
 * starting full. The rest of the class adjusts each diver's and the party's combo charge from
 * combo results, and closes the charge displays. It also plays the leader-skill defence animation
 * on the root found during Initialize.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// バトルのダイバー側の管理
/// ステージ開始時にパーティ (編成とフレンド) を組み, リーダースキルを読み込み,
/// スキル攻撃中のダイバーとコンボ・回復の計算を受け持つ.
/// </summary>
public class GameFieldDiverManager : GameFieldManager<GameFieldDiverManager>
{
	// パーティ
	public DiverManager diver_manager = new DiverManager();

	// リーダースキル (読み込んだスキルすべてを種類で呼び出す)
	public LeaderSkill leaderSkill = new LeaderSkill();

	// スキル攻撃中のダイバーと, 残りの攻撃回数・攻撃力
	public DiverObject skillAttackDiver;
	public int skillAttackDiverAttackCount;
	public int skillAttackDiverAttackPower;

	// スキルで宝石を消しているダイバー
	public DiverObject skillBlockDeleteDiver;

	// スキルで宝石を消す時のSE (空なら通常の消去SE)
	public string skillSETag = string.Empty;

	/// <summary>
	/// パーティを組む. 中断からの再開でも同じ編成で組み直す (状態は PlayData が戻す).
	/// </summary>
	public void Initialize(bool reload)
	{
		GlobalParamObject global = SingletonMonoBehaviour<GlobalParamObject>.Instance;
		GameObject panel = SingletonMonoBehaviour<GameSystem>.Instance.Panel_Bottom;

		diver_manager = new DiverManager();
		// The static skill list is cleared so that skills from an earlier battle are not kept. The
		// root stored here is what StartLeaderSkillDefenceAnimation later triggers.
		LeaderSkill.Skills.Clear();
		LeaderSkill.l_skill_root = panel.transform.Find("leader_skill").gameObject;
		skillAttackDiver = null;
		skillBlockDeleteDiver = null;
		skillAttackDiverAttackCount = 0;
		skillAttackDiverAttackPower = 0;
		skillSETag = string.Empty;

		// 編成 (先頭がリーダー) とフレンド
		List<SaveData.DiverInfo> infos = new List<SaveData.DiverInfo>();
		// Empty or missing slots are skipped, so the list is compacted and face_i follows
		// compacted order, not the slot numbers.
		foreach (int index in global.divers)
		{
			SaveData.DiverInfo info = SaveData.GetDiverInfoIndex(index);
			if (info != null && info.DiverID > 0)
			{
				infos.Add(info);
			}
		}
		SaveData.FriendInfo friend = SaveData.GetCooperatorIndex(global.friendIndex);
		if (friend != null && friend.DiverID > 0)
		{
			// The friend is appended last, after all own divers.
			infos.Add(SaveData.GetFriendInfoToDiverInfo(friend));
		}

		Dictionary<int, DiversData.DiverData> sets = SingletonMonoBehaviour<RootController>.Instance.diverData.DiverSets;
		for (int i = 0; i < infos.Count; i++)
		{
			DiverObject.TYPE type = DiverObject.TYPE.MEMBER;
			if (i == 0)
			{
				type = DiverObject.TYPE.LEADER;
			}
			else if (friend != null && i == infos.Count - 1)
			{
				type = (friend.Type == "guest") ? DiverObject.TYPE.GUEST : DiverObject.TYPE.FRIEND;
			}

			string path = string.Format("diver/face_{0}", i);
			Transform face = panel.transform.Find(path);
			FaceIconObject icon = face.gameObject.GetComponent<FaceIconObject>();
			DiverObject diver = new DiverObject(i, type, infos[i], icon,
				face.Find("charge_number").gameObject, face.Find("charge_number_sub").gameObject);

			// Every DiverID must be a key in DiverSets, or the dictionary indexer throws.
			DiversData.DiverData data = sets[infos[i].DiverID];
			diver.skill = Skill.Create(data.skill_id, infos[i].SkillLevel, diver);
			diver.AddSkillGauge(0);
			diver_manager.Add(diver);
		}

		Transform gauge = panel.transform.Find("life_guage");
		diver_manager.SetGauge(gauge.GetComponent<UISlider>(), gauge.Find("value").GetComponent<UILabel>());

		// リーダーとフレンドのリーダースキル
		LeaderSkill leader = null;
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			DiverObject diver = diver_manager.Diver(i);
			if (diver.Type == DiverObject.TYPE.MEMBER)
			{
				continue;
			}
			// The leader loads its skill into slot 0 and the friend or guest into slot 1.
			int index = (diver.Type == DiverObject.TYPE.LEADER) ? 0 : 1;
			LeaderSkill skill = LeaderSkill.Load(sets[diver.DiverID].skill_id_auto, index, diver.Element, diver.DiverType);
			// The first non-null result is kept, which is the leader's whenever its load succeeds;
			// a fresh LeaderSkill is the fallback if none loads.
			if (leader == null)
			{
				leader = skill;
			}
		}
		leaderSkill = (leader != null) ? leader : new LeaderSkill();

		// HP and heal totals depend on the divers added above, so these calls must come after the
		// loop. The battle then starts at full HP, with the displayed value matching it.
		diver_manager.CalcPartyHitpoint();
		diver_manager.CalcPartyHealPoint();
		diver_manager.Hitpoint = diver_manager.MaxHitpoint;
		diver_manager.DispHitpoint = diver_manager.Hitpoint;

		SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance.Initialize(diver_manager.GetDivers());
	}

	/// <summary>
	/// リーダースキルの回復補正 (回復しないスキル中は 0)
	/// </summary>
	public int LeaderHealRate(int heal)
	{
		// While NoHeal is set, every heal passed through here becomes 0.
		return SingletonMonoBehaviour<GameSystem>.Instance.NoHeal ? 0 : heal;
	}

	/// <summary>
	/// スキル力のあるマルチ宝石で閉じたコンボ: そのターンのチャージに skillPow ％を上乗せ
	/// </summary>
	public void CalcSkillPow(ComboInfo comboInfo)
	{
		// skillPow is a percentage: with skillPow 50 and ChargePoint 200 a diver gains 100 combo
		// charge. The int cast drops any fraction.
		float rate = comboInfo.skillPow / 100f;
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			DiverObject diver = diver_manager.Diver(i);
			diver.ChargePointCombo += (int)(diver.ChargePoint * rate);
			diver.ChargePointComboSub += (int)(diver.ChargePointSub * rate);
		}
		// The party's own charge total gets the same bonus as each diver.
		diver_manager.ChargePointCombo += (int)(diver_manager.ChargePoint * rate);
	}

	/// <summary>
	/// マルチ宝石の生命力: コンボの回復宝石の数だけパーティの回復を上乗せ
	/// </summary>
	public void CalcBreakMultiGem(ComboInfo comboInfo)
	{
		if (0 < comboInfo.heal_num)
		{
			// One party heal is added per heal gem in the combo: Healpoint 30 with 3 gems adds 90,
			// and it adds 0 while NoHeal is set.
			diver_manager.ChargePointCombo += LeaderHealRate(diver_manager.Healpoint) * comboInfo.heal_num;
		}
	}

	// チャージ表示を閉じる
	public void DeleteChargeNumber()
	{
		for (int i = 0; i < diver_manager.GetDiverNum(); i++)
		{
			DiverObject diver = diver_manager.Diver(i);
			// Both the main and the sub charge display of every diver receive the "end" trigger.
			MenuUtil.SetTrigger(diver.ChargeNumber, null, "end");
			MenuUtil.SetTrigger(diver.ChargeNumberSub, null, "end");
		}
	}

	// ダメージ軽減の演出
	public void StartLeaderSkillDefenceAnimation()
	{
		MenuUtil.SetTrigger(LeaderSkill.l_skill_root, null, "ls_def");
	}
}
