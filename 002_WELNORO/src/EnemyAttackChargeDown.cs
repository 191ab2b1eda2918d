/*
 * Lowers the skill gauge of randomly chosen divers. SetEnemyAttackParam reads the amount, filters
 * and target count from its arguments. SetEnemyAttackStart runs setChargeDown with a diver type
 * match first, then an element match, then any diver. It stops at the first pass that hits at
 * least one diver and then plays a sound. Each pass shuffles the diver indices, skips divers that
 * are not in the normal state or are shielded by a guard skill, applies the gauge filters, and
 * stops after targetCount hits.
 */
using UnityEngine;
using System.Linq;

public class EnemyAttackChargeDown : EnemyAttack
{
	/// <summary>
	/// Prefab loaded once and added under the face icon of each diver hit.
	/// </summary>
	GameObject pfEffect;

	public EnemyAttackChargeDown ()
	{
        pfEffect = Resources.Load("INGame/fx_charge_down") as GameObject;
	}

    protected override EnemyAttackManager.ATTACK_TYPE attackType
    {
        get { return EnemyAttackManager.ATTACK_TYPE.CHARGE_DOWN; }
    }


	~EnemyAttackChargeDown ()
	{
	}
	
	/// <summary>
	/// Gauge reduction per hit; a param of 0 or less keeps the previous value, because this field
	/// is not reset.
	/// </summary>
	private int chargeDownCount = 1;

	private int targetCount = 1;
	private DiverObject.DIVER_TYPE targetDiverType = DiverObject.DIVER_TYPE.NONE;
	private ELEMENT targetElem = ELEMENT.NONE;
	/// <summary>
	/// Remaining-gauge limit; only values above zero enable the filter.
	/// </summary>
	private int targetSkillGaugeUnder = -1;
	private bool targetExcludeSkillOk = false; //必殺可能なダイバーは対象外

	public override void SetEnemyAttackParam(int param, string param_str, ELEMENT elem, int enmy_guid)
	{
		// Target filters reset on each call, so keys missing from param_str fall back to these
		// defaults.
		targetCount = 1;
		targetDiverType = DiverObject.DIVER_TYPE.NONE;
		targetSkillGaugeUnder = -1;
		targetExcludeSkillOk = false;
		
		if (0 < param) {
			chargeDownCount = param;
		}

		if (param_str != null) {
			string str;
			str = StringParser.Parse (param_str, "type");

			if (str != null) {
				// Checks are substring matches in this order, so the first keyword found decides
				// the type.
				if (str.Contains ("balance")){
					targetDiverType = DiverObject.DIVER_TYPE.BALANCE;
				} else if (str.Contains ("attack")){
					targetDiverType = DiverObject.DIVER_TYPE.ATTACK;
				} else if (str.Contains ("heal")){
					targetDiverType = DiverObject.DIVER_TYPE.HEAL;
				} else if (str.Contains ("guard")){
					targetDiverType = DiverObject.DIVER_TYPE.GUARD;
				}
			}
			
			str = StringParser.Parse (param_str, "tgt_count");
			
			int i;
			
			// A missing or non-numeric value leaves targetCount at 1.
			if (str != null && int.TryParse(str, out i)) {
				targetCount = i;
			}

			str = StringParser.Parse (param_str, "tgt_skillturn_under");

			if (str != null && int.TryParse(str, out i)) {
				targetSkillGaugeUnder = i;
			}

			str = StringParser.Parse (param_str, "tgt_exclude_skillok");

			if (str != null) {
				if (str.Contains ("on")){
					targetExcludeSkillOk = true;
				} else if (str.Contains ("off")){
					targetExcludeSkillOk = false;
				}
			}
		}

		// No element means the element pass accepts every diver.
		if (elem == ELEMENT.NONE) {
			targetElem = ELEMENT.ANY;
		} else {
			targetElem = elem;
		}
	}


	public override void SetEnemyAttackStart ()
	{
		bool flag = setChargeDown (SEARCH.DIVER_TYPE);
		if (!flag) {
			flag |= setChargeDown (SEARCH.ELEM);
			if (!flag) {
				flag = setChargeDown (SEARCH.RANDOM);
			}
		}

		if (flag) {
            SingletonMonoBehaviour<SoundManager>.Instance.PlaySE("charge_down");
		}
	}
	
	private enum SEARCH {
		DIVER_TYPE,
		ELEM,
		RANDOM,
	};

	/// <summary>
	/// Returns true only when at least one diver's gauge was lowered during this pass.
	/// </summary>
	private bool setChargeDown (SEARCH search_type)
	{
		DiverManager diver_manager = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager;

		int diver_num = diver_manager.GetDiverNum();
		int cnt = 0;
		
		// 入れるダイバー検索用配列作成.
		System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
		for (int i = 0; i < diver_num; i++) {
			list.Add(i);
		}
		
		// shuffle.
		for (int i = (diver_num - 1); 0 < i; i--) {
			// Range(0, i + 1) includes i, so an entry may stay in its own slot during a swap.
			int j = Random.Range(0, i + 1);
			
			int temp = list[i];
			list[i] = list[j];
			list[j] = temp;
		}
		
		for (int i = 0; i < diver_num; i++) {
			int idx = list [i];

			DiverObject diver = diver_manager.Diver (idx);
			
			// 見ないダイバーだったら戻る.
			if (diver.Status != DiverObject.STATUS.NORMAL)
			{
				// 通常状態ではないから対象外.
				continue;
			}
			
			bool targeted_flag = false;
			
			// search_type により、条件外だったら反応なしにする.
			switch (search_type) {
			case SEARCH.DIVER_TYPE:
				// ダイバーの種類が指定されてる.
				if (diver.DiverType == targetDiverType) {
					targeted_flag = true;
				}
				break;
				
			case SEARCH.ELEM:
				// 属性が指定されてる.
				if (diver.Element == targetElem || targetElem == ELEMENT.ANY) {
					targeted_flag = true;
				}
				break;
				
			case SEARCH.RANDOM:
				// ランダム攻撃(任意属性).
				targeted_flag = true;
				break;
			}
			
			if (targeted_flag) {
				// A guard skill bound to this diver index whose Invoke with this attack type
				// returns 1 shields the diver; it is then skipped and a shield effect is shown at
				// its face.
				GuardEnemyAttack_ChargeDown target_skill =
					SingletonMonoBehaviour<GameFieldOverDiveSkillManager>.Instance
						.FirstOrDefaultWithProbability<GuardEnemyAttack_ChargeDown>(x =>
						                                                            x.targetDiverIndex == idx && x.Invoke((int)attackType) == 1);

				//スキル優先の場合、ダイバーが対象外になる
				if (target_skill != null) {
					targeted_flag = false;
					
					//ガード演出 相手の必殺ゲージ増えない
					Vector3 pos = SingletonMonoBehaviour<GameFieldDiverManager>.Instance.diver_manager
						.Diver (idx).GetFacePosition();
					
					SingletonMonoBehaviour<GameFieldEffectManager>.Instance.CreateEffect (GameFieldEffectManager.EFFECT_ID.ODSKILL_DIVER_SHIELD, pos);
				}
			}
			
			// まだ反応してないなら、スキルターン減らすか. targeted_flag が false になってたら実行しない.
			if (targeted_flag && diver.skill != null) {
				if (0 < targetSkillGaugeUnder) {
					// ターン以下.
					if (targetSkillGaugeUnder < (diver.skill.SkillGaugeMax - diver.skill.SkillGauge)) {
						continue;
					}
				}
				
				//必殺可能なダイバーは対象外
				if (targetExcludeSkillOk && diver.skill.IsSkillCharged()){
					continue;
				}

				// チャージダウンのエフェクトを顔アイコンに出す
				GameObject facePos = diver.GetFaceIconObject();
                NGUITools.AddChild(facePos, pfEffect);

                // スキルゲージを減らす
				diver.DecSkillGauge(chargeDownCount);
				
				cnt++;
				
				// 最大数になったら終了.
				if (targetCount <= cnt) {
					break;
				}
			}
		}
		
		return (0 < cnt);
	}

}
